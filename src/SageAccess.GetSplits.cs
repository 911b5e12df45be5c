using System.Collections.Generic;

namespace sage50_bridge
{
    partial class SageAccess
    {
        // achieves "Pagination" of splits by selecting the start index and count from the total set of Splits loaded in Sage 50
        public void GetSplitsByRange(int start, int count)
        {
            Connect();

            var result = new SplitDump();
            dynamic data = Workspace.CreateObject("SplitData");

            // recordCount is the total number of splits in the file, not the number returned here,
            // so a caller can tell how many pages there are.
            result.recordCount = data.Count;

            for (var i = 0; i < count; i++)
            {
                data.Read(start + i);

                // A record that does not read back as the number asked for means the range has run
                // past the end, so the page stops short instead of failing.
                if (data.RecordNumber != start + i)
                    break;

                result.AddRecord(data);
            }

            JSONOut.Data(result);
        }


        // achieves "Pagination" of splits by iterating through a complete list of splits that need to be loaded
        public void GetSplits(List<int> splits)
        {
            Connect();

            var result = new SplitDump();
            dynamic data = Workspace.CreateObject("SplitData");

            result.recordCount = data.Count;

            foreach (var split in splits)
            {
                // Records come out in the order given, and a number listed twice is returned
                // twice.
                data.Read(split);
                result.AddRecord(data);
            }

            JSONOut.Data(result);
        }
    }
}
