/*
 * Loads one split record for a customer account from a Sage workspace into plain public fields.
 * The constructor finds the account's sales record and its linked header cursor, which is cached
 * per account in a static dictionary shared by all instances. It steps back through headers until
 * one's split range covers the requested ID, then scans that header's splits for the matching
 * record and copies its amounts.
 */
using SageDataObject220;
using System;
using System.Collections.Generic;

namespace sage50_bridge
{
    internal partial class SageAccess
    {
        public class SplitInfo
        {
            /// <summary>
            /// Cursors are reused per account, so a later lookup starts wherever the previous one
            /// left the header cursor.
            /// </summary>
            private static Dictionary<string, object> HeaderCache = new Dictionary<string, object>();

            dynamic splitData;
            public WorkSpace Workspace;
            public int ID;
            public short TaxCode;
            public decimal NetAmount;
            public decimal TaxAmount;
            public decimal PaidAmount;
            public string Details;
            public decimal Outstanding;
            public string AccountRef;

            public SplitInfo(int spId, string accountRef, WorkSpace ws)
            {
                this.Workspace = ws;
                AccountRef = accountRef;
                ID = spId;
                dynamic header;
                if (!HeaderCache.ContainsKey(accountRef))
                {
                    dynamic salesRecord = ws.CreateObject("SalesRecord");
                    salesRecord.Fields("ACCOUNT_REF").Value = accountRef;
                    if (!salesRecord.Find(false))
                    {
                        throw new Exception("Couldn't find customer account: " + accountRef);
                    }
                    header = salesRecord.Link();
                    header.MoveLast();
                    HeaderCache.Add(accountRef, header);
                }
                else
                {
                    header = HeaderCache[accountRef];
                }
                // Find invoice in question
                if (spId > header.Fields("LAST_SPLIT").Value) header.MoveLast();
                // Search only moves backward; the MoveLast above restores the end when the ID lies
                // past the current header. Example: cursor on splits 10–20, spId 25, so jump to
                // last header and step back until a range holds 25.
                while (spId < header.Fields("FIRST_SPLIT").Value || spId > header.Fields("LAST_SPLIT").Value)
                {
                    if (!header.MovePrev())
                    {
                        throw new Exception("Header not found");
                    }
                }
                this.splitData = header.Link();
                // Move to first Split
                splitData.MoveFirst();
                // Find Split in question
                while (splitData.RecordNumber != spId)
                {
                    // Splits are matched by RecordNumber; reaching the end means this header
                    // doesn't hold the ID.
                    if (!splitData.MoveNext())
                    {
                        throw new Exception("Split not found");
                    }
                }

                // Only splits whose TYPE is 1 are accepted.
                if ((byte)splitData.Fields("TYPE").Value != 1)
                {
                    throw new Exception("Split is not a SI: " + spId);
                }
                // Load up our data
                TaxCode = splitData.Fields("TAX_CODE").Value;
                NetAmount = Convert.ToDecimal(splitData.Fields("NET_AMOUNT").Value);
                TaxAmount = Convert.ToDecimal(splitData.Fields("TAX_AMOUNT").Value);
                PaidAmount = Convert.ToDecimal(splitData.Fields("AMOUNT_PAID").Value);
                Details = splitData.Fields("DETAILS").Value;
                // Example: net 100, tax 20, paid 50 gives 70 outstanding.
                Outstanding = NetAmount + TaxAmount - PaidAmount;
            }
        }
    }
}
