using System.Collections.Generic;

namespace sage50_bridge
{
    internal partial class SageAccess
    {
        public partial class SplitInfo
        {
            private static Dictionary<string, object> HeaderCache = new Dictionary<string, object>();
        }

        public class PayInFullResult
        {
            public bool                    imported;
            public List<int>               splitsAllocated;
            public decimal                 receiptValueTotal;
            public decimal                 receiptValueAllocated;
            public List<string>            errors;

            public PayInFullResult()
            {
                splitsAllocated = new List<int>();
                errors          = new List<string>();
            }
        }
    }
}
