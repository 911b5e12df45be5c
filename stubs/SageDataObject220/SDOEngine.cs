// Stand-in for Sage Data Objects v22 (SageDataObject220), the COM library of Sage 50 Accounts,
// which no machine here has. It keeps the company in <accdata>/company.json and does the reading,
// posting and allocating on that file. Its registration is always refused.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace SageDataObject220
{
    public class SDOEngine
    {
        public WorkSpaces Workspaces = new WorkSpaces();

        public bool IsRegistered
        {
            get { return false; }
        }

        public bool Register(string serial, string key, string appId, string developer, int version)
        {
            return false;
        }
    }

    public class WorkSpaces
    {
        public WorkSpace Add(string name)
        {
            return new WorkSpace();
        }
    }

    public class WorkSpace
    {
        public bool UI;
        private Company company;

        public bool Connect(string accdata, string username, string password, string machine)
        {
            string path = Path.Combine(accdata ?? "", "company.json");
            if (!File.Exists(path))
            {
                return false;
            }
            Company loaded = new Company(path);
            JToken logon = loaded.Data["logons"]?[username ?? ""];
            if (logon == null || (string)logon != password)
            {
                return false;
            }
            company = loaded;
            return true;
        }

        public void Disconnect()
        {
            company = null;
        }

        public dynamic CreateObject(string name)
        {
            if (name == "TransactionPost")
            {
                return new TransactionPost(company);
            }
            return new Record(company, name, r => true);
        }
    }

    internal class Company
    {
        public readonly JObject Data;
        private readonly string path;

        public Company(string path)
        {
            this.path = path;
            Data = JObject.Parse(File.ReadAllText(path));
        }

        public JArray Table(string name)
        {
            return (JArray)Data[name] ?? throw new ArgumentException("No such table: " + name);
        }

        public void Save()
        {
            File.WriteAllText(path, Data.ToString());
        }
    }
}
