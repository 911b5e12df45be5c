using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace sage50_bridge.Tests
{
    // Runs the built sage50-bridge.exe under mono, as its callers do, on a fresh copy of the sample company.
    public class BridgeTests : IDisposable
    {
        /// <summary>
        /// Root is the nearest folder, climbing up from the test output folder, that holds a stubs
        /// folder. The built exe and the sample company are both found relative to it. The trailing
        /// '/' is trimmed so that GetDirectoryName goes up one level instead of only dropping the
        /// separator.
        /// </summary>
        private static readonly string Root = FindRoot(AppContext.BaseDirectory);
        /// <summary>
        /// Each instance gets its own random temp folder. xUnit builds a new instance for every
        /// test, so postings made by one test never reach another.
        /// </summary>
        private readonly string accdata = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public BridgeTests()
        {
            File.Copy(Path.Combine(Root, "stubs", "ACCDATA", "company.json"), Path.Combine(accdata, "company.json"));
        }

        public void Dispose()
        {
            Directory.Delete(accdata, true);
        }

        private static string FindRoot(string dir)
        {
            return Directory.Exists(Path.Combine(dir, "stubs")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        /// <summary>
        /// Options starts from the base connection settings and merges the test's anonymous object
        /// over them. Merge replaces values with the same name, which is how a test's password
        /// "wrong" overrides "password" while accdata and username stay.
        /// </summary>
        private string Options(object options)
        {
            JObject o = new JObject { ["accdata"] = accdata, ["username"] = "MANAGER", ["password"] = "password" };
            o.Merge(JObject.FromObject(options));
            return o.ToString();
        }

        /// <summary>
        /// By default "--pipe" is passed and the options go to standard input; any other argument
        /// is passed through as given, such as a file path. Standard input is closed so the process
        /// sees the end of its input. Output is read to the end before WaitForExit, so a full pipe
        /// cannot stall the run. Messages are separated by NUL characters, and empty pieces are
        /// dropped, so a trailing NUL adds no message.
        /// </summary>
        private JObject[] Run(string input, string arg = "--pipe")
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Root, "src", "bin", "Debug", "net48", "sage50-bridge.exe") + " " + arg)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process p = Process.Start(start))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Split('\0', StringSplitOptions.RemoveEmptyEntries).Select(JObject.Parse).ToArray();
            }
        }

        /// <summary>
        /// Only the last message is checked, so any messages before it are ignored here. That last
        /// message must have type "data", and its payload is returned.
        /// </summary>
        private JToken Data(object options)
        {
            JObject last = Run(Options(options)).Last();
            Assert.Equal("data", (string)last["type"]);
            return last["data"];
        }

        /// <summary>
        /// Results hold one array per field, parallel by record. For example, recordNumber [3,1]
        /// goes with amountPaid [100,0].
        /// </summary>
        private static T[] Values<T>(JToken data, string name)
        {
            return data[name].ToObject<T[]>();
        }

        [Fact]
        public void GetSplitsReturnsChosenRecordsAndAPage()
        {
            // Records come back in the order asked for, not table order. recordCount gives the
            // whole table's size, 7 splits, not the number chosen.
            JToken chosen = Data(new { action = "GetSplits", splits = new[] { 3, 1 } });
            Assert.Equal(7, (int)chosen["recordCount"]);
            Assert.Equal(new[] { 3, 1 }, Values<int>(chosen, "recordNumber"));
            Assert.Equal(new[] { 100m, 0m }, Values<decimal>(chosen, "amountPaid"));

            // A page of start 2 and count 2 covers records 2 and 3.
            JToken page = Data(new { action = "GetSplitsByRange", start = 2, count = 2 });
            Assert.Equal(new[] { "Toner", "Consulting" }, Values<string>(page, "details"));
        }

        [Fact]
        public void GetHeadersReturnsChosenRecordsAndAPage()
        {
            JToken chosen = Data(new { action = "GetHeaders", headers = new[] { 2 } });
            Assert.Equal(5, (int)chosen["recordCount"]);
            Assert.Equal(new[] { "XYZ002" }, Values<string>(chosen, "accountRef"));
            Assert.Equal(new[] { 100m }, Values<decimal>(chosen, "amountPaid"));

            JToken page = Data(new { action = "GetHeadersByRange", start = 3, count = 2 });
            Assert.Equal(new[] { 1, 2 }, Values<int>(page, "type"));
        }

        [Fact]
        public void GetInvoicesReturnsChosenRecordsAndAPage()
        {
            JToken chosen = Data(new { action = "GetInvoices", invoiceNumbers = new[] { 3 } });
            Assert.Equal(4, (int)chosen["recordCount"]);
            Assert.Equal(new[] { "PO-103" }, Values<string>(chosen, "custOrderNumber"));

            JToken page = Data(new { action = "GetInvoicesByRange", start = 1, count = 2 });
            Assert.Equal(new[] { 1, 2 }, Values<int>(page, "invRef"));
        }

        [Theory]
        [InlineData("GetSplitsByRange", 6, 7)]
        [InlineData("GetHeadersByRange", 4, 5)]
        [InlineData("GetInvoicesByRange", 3, 4)]
        public void RangeRunningPastTheEndStopsAtTheLastRecord(string action, int start, int last)
        {
            // From 6 with count 10, the 7-split table gives only records 6 and 7, which is
            // Enumerable.Range(6, 2).
            JToken page = Data(new { action, start, count = 10 });
            Assert.Equal(Enumerable.Range(start, last - start + 1), Values<int>(page, "recordNumber"));
        }

        [Fact]
        public void PayInFullSplitsPostsOneReceiptAndAllocatesEachSplit()
        {
            // Splits 4 and 5 together come to 120.12, which is received and allocated in full; the
            // allocation order reported is 5 then 4. The sample holds 7 splits, so the receipt
            // itself is posted as split 8, with type 3 and 120.12 paid.
            JToken result = Data(new { action = "PayInFull", accountRef = "ABC001", bankCode = "1200", reference = "R1", details = "Receipt", splits = new[] { 4, 5 } });
            Assert.True((bool)result["imported"]);
            Assert.Equal(120.12m, (decimal)result["receiptValueTotal"]);
            Assert.Equal(120.12m, (decimal)result["receiptValueAllocated"]);
            Assert.Equal(new[] { 5, 4 }, Values<int>(result, "splitsAllocated"));

            JToken splits = Data(new { action = "GetSplits", splits = new[] { 4, 5, 8 } });
            Assert.Equal(new[] { 96.12m, 24m, 120.12m }, Values<decimal>(splits, "amountPaid"));
            Assert.Equal(new[] { 1, 1, 3 }, Values<int>(splits, "type"));
        }

        [Fact]
        public void PayInFullHeadersPaysWhatIsOutstandingOnTheirSplits()
        {
            // Header 2 already had 100 paid, leaving 140 outstanding on its split 3. After payment
            // it shows 240, and the receipt is posted as new header 6 with the given reference.
            JToken result = Data(new { action = "PayInFull", accountRef = "XYZ002", bankCode = "1200", reference = "R2", details = "Receipt", headers = new[] { 2 } });
            Assert.Equal(140m, (decimal)result["receiptValueTotal"]);
            Assert.Equal(new[] { 3 }, Values<int>(result, "splitsAllocated"));

            JToken headers = Data(new { action = "GetHeaders", headers = new[] { 2, 6 } });
            Assert.Equal(new[] { 240m, 140m }, Values<decimal>(headers, "amountPaid"));
            Assert.Equal(new[] { "2", "R2" }, Values<string>(headers, "invRef"));
        }

        [Fact]
        public void PayInFullWithSplitsAndHeadersPostsAReceiptForEach()
        {
            // Naming both splits and headers yields two data messages, one per receipt. Here split
            // 2 is paid with 60, then header 3 with 120.12 across its splits 4 and 5.
            JObject[] messages = Run(Options(new { action = "PayInFull", accountRef = "ABC001", bankCode = "1200", splits = new[] { 2 }, headers = new[] { 3 } }));
            JToken[] results = messages.Where(m => (string)m["type"] == "data").Select(m => m["data"]).ToArray();
            Assert.Equal(new[] { 60m, 120.12m }, results.Select(r => (decimal)r["receiptValueTotal"]));
            Assert.Equal(new[] { 4, 5 }, Values<int>(results[1], "splitsAllocated"));
        }

        [Fact]
        public void OptionsAreReadFromAFileNamedOnTheCommandLine()
        {
            string file = Path.Combine(accdata, "options.json");
            File.WriteAllText(file, Options(new { action = "GetHeaders", headers = new[] { 4 } }));
            // Standard input is empty and the file path is the only argument. Exactly one message
            // is expected.
            JObject[] messages = Run("", file);
            Assert.Equal(new[] { "Credit note 4" }, Values<string>(messages.Single()["data"], "details"));
        }

        [Fact]
        public void ASplitIsPaidOnceWhetherNamedTwiceOrPaidAgain()
        {
            // Split 1 named twice is paid once, for 120. A second run then finds nothing
            // outstanding and answers with the exact message text checked below.
            JToken result = Data(new { action = "PayInFull", accountRef = "ABC001", bankCode = "1200", splits = new[] { 1, 1 } });
            Assert.Equal(120m, (decimal)result["receiptValueTotal"]);
            Assert.Equal(new[] { 1 }, Values<int>(result, "splitsAllocated"));

            JObject again = Run(Options(new { action = "PayInFull", accountRef = "ABC001", bankCode = "1200", splits = new[] { 1 } })).Last();
            Assert.Equal("No payment to make. Oustanding payment is nil.", (string)again["message"]);
        }

        [Theory]
        [InlineData("{\"action\":\"PayInFull\",\"accountRef\":\"NOPE\",\"splits\":[1]}", "Couldn't find customer account: NOPE")]
        [InlineData("{\"action\":\"PayInFull\",\"accountRef\":\"ABC001\",\"splits\":[6]}", "Split is not a SI: 6")]
        [InlineData("{\"action\":\"GetSplits\",\"password\":\"wrong\",\"splits\":[1]}", "Connection failed")]
        [InlineData("not json", "Unexpected character")]
        public void FailuresAnswerWithAnErrorMessage(string options, string message)
        {
            // JSON cases are merged with the connection options, so only the failure under test
            // differs from a working call. "not json" is sent raw. StartsWith is used because the
            // parser's message carries more text after its start.
            string input = options.StartsWith("{") ? Options(JObject.Parse(options)) : options;
            JObject error = Run(input).Last();
            Assert.Equal("error", (string)error["type"]);
            Assert.StartsWith(message, (string)error["message"]);
        }
    }
}
