/*
 * Mutable result record holding a flag, two decimal totals, a list of split integers and a list of
 * error strings.
 */
using System.Collections.Generic;

namespace sage50_bridge
{
    internal partial class SageAccess
    {
        public class PayInFullResult
        {
            public bool                    imported;
            public List<int>               splitsAllocated;
            public decimal                 receiptValueTotal;
            public decimal                 receiptValueAllocated;
            public List<string>            errors;

            /// <summary>
            /// Lists start empty rather than null, so entries can be appended at once; imported
            /// stays false and both totals stay zero.
            /// </summary>
            public PayInFullResult()
            {
                splitsAllocated = new List<int>();
                errors          = new List<string>();
            }
        }
    }
}
