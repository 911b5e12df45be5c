// Part of the stand-in for Sage Data Objects v22: a record object over one table of the company
// file, or over the records linked to another one, and its fields.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SageDataObject220
{
    public class Record
    {
        internal JObject Buffer = new JObject();
        private readonly Company company;
        private readonly string table;
        private readonly Func<JObject, bool> filter;
        private int current;

        internal Record(Company company, string table, Func<JObject, bool> filter)
        {
            this.company = company;
            this.table = table;
            this.filter = filter;
        }

        public int Count
        {
            get { return Rows().Count; }
        }

        public int RecordNumber
        {
            get { return current; }
            set { Read(value); }
        }

        public Field Fields(string name)
        {
            return new Field(Buffer, name);
        }

        public bool Read(int n)
        {
            return Rows().Contains(n) && MoveTo(n);
        }

        public bool MoveFirst()
        {
            List<int> rows = Rows();
            return rows.Count > 0 && MoveTo(rows[0]);
        }

        public bool MoveLast()
        {
            List<int> rows = Rows();
            return rows.Count > 0 && MoveTo(rows[rows.Count - 1]);
        }

        public bool MoveNext()
        {
            int n = Rows().FirstOrDefault(r => r > current);
            return n > 0 && MoveTo(n);
        }

        public bool MovePrev()
        {
            int n = Rows().LastOrDefault(r => r < current);
            return n > 0 && MoveTo(n);
        }

        public bool Find(bool partial)
        {
            string account = (string)Buffer["ACCOUNT_REF"];
            JArray records = company.Table(table);
            // The partial argument is ignored in this stub, and only an exact ACCOUNT_REF match is
            // found; in Sage Data Objects, Find with partial true also accepts a partial key
            // match.
            int n = Rows().FirstOrDefault(r => (string)records[r - 1]["ACCOUNT_REF"] == account);
            return n > 0 && MoveTo(n);
        }

        public Record Link()
        {
            if (table == "SalesRecord")
            {
                string account = (string)Buffer["ACCOUNT_REF"];
                return new Record(company, "HeaderData", r => (string)r["ACCOUNT_REF"] == account);
            }
            int header = current;
            return new Record(company, "SplitData", r => (int?)r["HEADER_NUMBER"] == header);
        }

        private List<int> Rows()
        {
            JArray rows = company.Table(table);
            return Enumerable.Range(1, rows.Count).Where(n => filter((JObject)rows[n - 1])).ToList();
        }

        private bool MoveTo(int n)
        {
            current = n;
            Buffer = (JObject)company.Table(table)[n - 1];
            return true;
        }
    }

    public class Field
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            { "TYPE", typeof(sbyte) }, { "INVOICE_TYPE_CODE", typeof(sbyte) },
            { "DELETED_FLAG", typeof(short) }, { "TAX_CODE", typeof(short) },
            { "INVOICE_NUMBER", typeof(int) }, { "HEADER_NUMBER", typeof(int) }, { "TRAN_NUMBER", typeof(int) },
            { "FIRST_SPLIT", typeof(int) }, { "LAST_SPLIT", typeof(int) },
            { "NET_AMOUNT", typeof(double) }, { "TAX_AMOUNT", typeof(double) }, { "AMOUNT_PAID", typeof(double) },
            { "DATE", typeof(DateTime) }, { "POSTED_DATE", typeof(DateTime) }, { "INVOICE_DATE", typeof(DateTime) }
        };

        private readonly JObject record;
        private readonly string name;
        private readonly Type type;

        internal Field(JObject record, string name)
        {
            this.record = record;
            this.name = name;
            type = Types.TryGetValue(name, out Type t) ? t : typeof(string);
        }

        public dynamic Value
        {
            get
            {
                JToken v = record[name];
                if (v == null || v.Type == JTokenType.Null)
                {
                    return type == typeof(string) ? null : Activator.CreateInstance(type);
                }
                return v.ToObject(type);
            }
            set
            {
                object v = value;
                record[name] = v == null ? JValue.CreateNull() : new JValue(Convert.ChangeType(v, type));
            }
        }
    }
}
