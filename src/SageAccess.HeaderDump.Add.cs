using System;

namespace sage50_bridge
{
    partial class SageAccess
    {
        private partial class HeaderDump
        {
            public void add(dynamic stuff)
            {
                recordNumber.Add(stuff.RecordNumber);
                accountRef.Add(stuff.Fields("ACCOUNT_REF").Value);
                deletedFlag.Add(stuff.Fields("DELETED_FLAG").Value);
                details.Add(stuff.Fields("DETAILS").Value);
                invRef.Add(stuff.Fields("INV_REF").Value);
                type.Add(stuff.Fields("TYPE").Value);
                amountPaid.Add(Convert.ToDecimal(stuff.Fields("AMOUNT_PAID").Value));
                amountNet.Add(Convert.ToDecimal(stuff.Fields("NET_AMOUNT").Value));
                amountTax.Add(Convert.ToDecimal(stuff.Fields("TAX_AMOUNT").Value));
            }
        }
    }
}
