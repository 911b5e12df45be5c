using Newtonsoft.Json;

namespace sage50_bridge
{
    partial class SageAccess
    {

        private partial class InvoiceDump
        {
        }

        private partial class HeaderDump
        {
            public int recordCount;
        }
    }
}
