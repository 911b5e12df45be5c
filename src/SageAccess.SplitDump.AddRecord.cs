/*
 * Appends one record's number and field values to parallel lists, so index i in every list
 * describes the same record.
 */
using System;

namespace sage50_bridge
{
    partial class SageAccess
    {
        partial class SplitDump
        {
            /// <summary>
            /// Members of s are resolved at run time, so a wrong field name fails only when called.
            /// </summary>
            public void AddRecord(dynamic s)
            {
                recordNumber.Add(s.RecordNumber);
                headerNumber.Add(s.Fields("HEADER_NUMBER").Value);
                deletedFlag.Add(s.Fields("DELETED_FLAG").Value);
                details.Add(s.Fields("DETAILS").Value);
                type.Add(s.Fields("TYPE").Value);
                tranNumber.Add(s.Fields("TRAN_NUMBER").Value);
                // Only the three amounts are converted to decimal.
                amountPaid.Add(Convert.ToDecimal(s.Fields("AMOUNT_PAID").Value));
                amountNet.Add(Convert.ToDecimal(s.Fields("NET_AMOUNT").Value));
                amountTax.Add(Convert.ToDecimal(s.Fields("TAX_AMOUNT").Value));
            }
        }
    }
}
