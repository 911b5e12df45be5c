// Part of the stand-in for Sage Data Objects v22: posts a header with its splits into the
// company file, and allocates a payment between two splits.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SageDataObject220
{
    public class TransactionPost
    {
        public Record Header;
        public ItemList Items = new ItemList();
        private readonly Company company;

        internal TransactionPost(Company company)
        {
            this.company = company;
            Header = new Record(company, "HeaderData", r => true);
        }

        public bool Update()
        {
            JArray headers = company.Table("HeaderData");
            JArray splits = company.Table("SplitData");
            string account = Header.Fields("ACCOUNT_REF").Value;
            if (Items.Count == 0 || !company.Table("SalesRecord").Any(r => (string)r["ACCOUNT_REF"] == account))
            {
                return false;
            }
            double net = 0, tax = 0;
            Header.Fields("HEADER_NUMBER").Value = headers.Count + 1;
            Header.Fields("FIRST_SPLIT").Value = splits.Count + 1;
            foreach (Record item in Items)
            {
                item.Fields("HEADER_NUMBER").Value = headers.Count + 1;
                item.Fields("TRAN_NUMBER").Value = splits.Count + 1;
                item.Fields("AMOUNT_PAID").Value = 0;
                net += item.Fields("NET_AMOUNT").Value;
                tax += item.Fields("TAX_AMOUNT").Value;
                splits.Add(item.Buffer);
            }
            Header.Fields("LAST_SPLIT").Value = splits.Count;
            Header.Fields("NET_AMOUNT").Value = net;
            Header.Fields("TAX_AMOUNT").Value = tax;
            Header.Fields("AMOUNT_PAID").Value = 0;
            headers.Add(Header.Buffer);
            company.Save();
            return true;
        }

        public bool AllocatePayment(int split, int paymentSplit, double amount, DateTime date)
        {
            JArray splits = company.Table("SplitData");
            if (Math.Min(split, paymentSplit) < 1 || Math.Max(split, paymentSplit) > splits.Count)
            {
                return false;
            }
            JObject[] pair = { (JObject)splits[split - 1], (JObject)splits[paymentSplit - 1] };
            if (pair.Any(s => Math.Round(Amount(s, "NET_AMOUNT") + Amount(s, "TAX_AMOUNT") - Amount(s, "AMOUNT_PAID") - amount, 2) < 0))
            {
                return false;
            }
            foreach (JObject s in pair)
            {
                Pay(s, amount);
                Pay((JObject)company.Table("HeaderData")[(int)s["HEADER_NUMBER"] - 1], amount);
            }
            company.Save();
            return true;
        }

        private static double Amount(JObject record, string name)
        {
            return (double?)record[name] ?? 0;
        }

        private static void Pay(JObject record, double amount)
        {
            record["AMOUNT_PAID"] = Amount(record, "AMOUNT_PAID") + amount;
        }
    }

    public class ItemList : List<Record>
    {
        public Record Add()
        {
            Record item = new Record(null, "SplitData", r => true);
            Add(item);
            return item;
        }
    }
}
