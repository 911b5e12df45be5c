/*
 * Collects a SplitInfo for each detail record linked to one header record, reading them through a
 * Sage data object workspace.
 */
using SageDataObject220;
using System.Collections.Generic;

namespace sage50_bridge
{
    partial class SageAccess
    {
        public List<SplitInfo> getSplitInfosFromHeader(int hID, string accountRef, WorkSpace ws)
        {
            List<SplitInfo> splits = new List<SplitInfo>();
            dynamic header = ws.CreateObject("HeaderData");
            
            // The record number must be set before Link so the details come from this header.
            header.RecordNumber = hID;
            var details = header.Link();
            // With no linked details, the list is returned empty.
            if (details.MoveFirst())
            {
                do
                {
                    splits.Add(new SplitInfo(details.RecordNumber, accountRef, ws));
                } while (details.MoveNext());
            }
            return splits;
        }
    }
}
