/*
 * Reads one JSON request from standard input (no argument or --pipe) or from the file named by the
 * first argument, turns it into OptionsJSON, opens SageAccess with its credentials and runs the
 * named action. Results are emitted by SageAccess, and exceptions are written as error records
 * through JSONOut. Once the SageAccess object exists, Disconnect runs in finally whether or not
 * the action throws.
 */
using System;

namespace sage50_bridge
{
    class Program
    {
        static void Main(string[] args)
        {
            OptionsJSON opt;
            SageAccess sa;

            try
            {
                string input;

                if (args.Length < 1 || args[0] == "--pipe")
                {
                    input = Console.In.ReadToEnd();
                }
                else
                {
                    System.IO.StreamReader f = System.IO.File.OpenText(args[0]);
                    input = f.ReadToEnd();
                    f.Close();
                }

                opt = Newtonsoft.Json.JsonConvert.DeserializeObject<OptionsJSON>(input);
            }
            catch (Exception e)
            {
                // A read or parse failure is reported, and Main returns before any connection is
                // attempted.
                JSONOut.Error(e);
                return;
            }

            // The constructor sits outside both try blocks, so an exception from it leaves Main
            // instead of being written as an error record.
            sa = new SageAccess(opt.accdata, opt.username, opt.password);

            try
            {
                switch (opt.action)
                {
                    case "PayInFull":
                        // Both lists may be given in one request; splits are paid before headers,
                        // and a missing or empty list skips its step.
                        if (opt.splits != null && opt.splits.Count > 0) sa.PayInFullSplits(opt.accountRef, opt.bankCode, opt.reference, opt.details, opt.splits);
                        if (opt.headers != null && opt.headers.Count > 0) sa.PayInFullHeaders(opt.accountRef, opt.bankCode, opt.reference, opt.details, opt.headers);
                        break;
                    case "GetSplits":
                        sa.GetSplits(opt.splits);
                        break;
                    case "GetSplitsByRange":
                        // With start or count absent from the input, both arrive here as zero.
                        sa.GetSplitsByRange(opt.start, opt.count);
                        break;
                    case "GetHeaders":
                        sa.GetHeaders(opt.headers);
                        break;
                    case "GetHeadersByRange":
                        sa.GetHeadersByRange(opt.start, opt.count);
                        break;
                    case "GetInvoices":
                        sa.GetInvoices(opt.invoiceNumbers);
                        break;
                    case "GetInvoicesByRange":
                        sa.GetInvoicesByRange(opt.start, opt.count);
                        break;
                    // An unknown or missing action produces no output, though the finally block
                    // still disconnects.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                JSONOut.Error(e);
            }
            finally
            {
                sa.Disconnect();
            }
        }
    }
}
