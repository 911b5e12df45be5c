/*
 * Holds header records column by column, one list per field, so the same index across all lists
 * describes one record, and turns the whole set into JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace sage50_bridge
{
    partial class SageAccess
    {
        private partial class HeaderDump
        {
            /// <summary>
            /// Callers must append to every list for each record, or the indexes stop lining up.
            /// </summary>
            public List<int> recordNumber = new List<int>();
            public List<string> accountRef = new List<string>();
            public List<Int16> deletedFlag = new List<Int16>();
            public List<string> details = new List<string>();
            public List<string> invRef = new List<string>();
            public List<sbyte> type = new List<sbyte>();
            public List<decimal> amountPaid = new List<decimal>();
            public List<decimal> amountNet = new List<decimal>();
            public List<decimal> amountTax = new List<decimal>();
            /// <summary>
            /// Nothing here keeps this equal to the list lengths.
            /// </summary>
            public int recordCount;
            /// <summary>
            /// Json.NET writes the public fields, giving one object of arrays plus recordCount.
            /// </summary>
            public string toJSON() => JsonConvert.SerializeObject(this);
        }
    }
}
