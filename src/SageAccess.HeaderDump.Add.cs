/*
 * Appends one record's number and eight named field values, adding one entry to each of nine lists
 * per call.
 */
using System;

namespace sage50_bridge
{
    partial class SageAccess
    {
        private partial class HeaderDump
        {
            public void add(dynamic s)
            {
                // Field values are looked up by name at run time through dynamic binding.
                recordNumber.Add(s.RecordNumber);
                accountRef.Add(s.Fields("ACCOUNT_REF").Value);
                deletedFlag.Add(s.Fields("DELETED_FLAG").Value);
                details.Add(s.Fields("DETAILS").Value);
                invRef.Add(s.Fields("INV_REF").Value);
                type.Add(s.Fields("TYPE").Value);
                // Only the three amounts are converted to decimal; the other values are stored as
                // returned.
                amountPaid.Add(Convert.ToDecimal(s.Fields("AMOUNT_PAID").Value));
                amountNet.Add(Convert.ToDecimal(s.Fields("NET_AMOUNT").Value));
                amountTax.Add(Convert.ToDecimal(s.Fields("TAX_AMOUNT").Value));
            }
        }
    }
}
