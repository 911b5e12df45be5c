/*
 * Collects invoice records into parallel per-field lists, one entry per add call, and serializes
 * them to JSON as columns.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace sage50_bridge
{
    partial class SageAccess
    {
        private class InvoiceDump
        {
            public int recordCount;

            /// <summary>
            /// The lists stay aligned by index: entry i in each list belongs to the same record,
            /// since add appends to every list together.
            /// </summary>
            public List<int> recordNumber = new List<int>();
            public List<string> accountRef = new List<string>();
            public List<Int16> deletedFlag = new List<Int16>();
            public List<string> custOrderNumber = new List<string>();
            public List<int> invRef = new List<int>();


            public List<DateTime> date = new List<DateTime>();

            public List<SByte> type = new List<SByte>();

            /// <summary>
            /// The field values are bound at runtime, so a value whose type can't convert to a
            /// list's element type throws during that Add call.
            /// </summary>
            public void add(dynamic s)
            {
                this.recordNumber.Add(s.RecordNumber);
                this.accountRef.Add(s.Fields("ACCOUNT_REF").Value);
                this.deletedFlag.Add(s.Fields("DELETED_FLAG").Value);
                this.custOrderNumber.Add(s.Fields("CUST_ORDER_NUMBER").Value);
                this.invRef.Add(s.Fields("INVOICE_NUMBER").Value);
                this.date.Add(s.Fields("INVOICE_DATE").Value);
                this.type.Add(s.Fields("INVOICE_TYPE_CODE").Value);
            }

            public string toJSON()
            {
                // Each public list becomes a JSON array next to recordCount.
                return JsonConvert.SerializeObject(this);
            }
        }
    }
}
