/*
 * Holds per-field lists of record values plus a count, and serializes the whole object to a JSON
 * string with Json.NET.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace sage50_bridge
{
    partial class SageAccess
    {
        partial class SplitDump
        {
            /// <summary>
            /// Set separately from the lists; nothing here ties it to their lengths.
            /// </summary>
            public int recordCount;
            public List<int> recordNumber = new List<int>();
            public List<int> headerNumber = new List<int>();
            public List<short> deletedFlag = new List<short>();
            public List<string> details = new List<string>();
            public List<sbyte> type = new List<sbyte>();
            public List<int> tranNumber = new List<int>();
            public List<decimal> amountPaid = new List<decimal>();
            public List<decimal> amountNet = new List<decimal>();
            public List<decimal> amountTax = new List<decimal>();


            public String toJSON()
            {
                // Default Json.NET settings write each public field under its own name, so each
                // list becomes a JSON array.
                return JsonConvert.SerializeObject(this);
            }
        }
    }
}
