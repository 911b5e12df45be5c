/*
 * Posts one receipt to the given account for the combined outstanding balance of the splits read
 * from the listed headers, then allocates that receipt against each split that still owes money.
 * Header numbers are deduplicated and handled highest first, with progress reported through
 * JSONOut for both the reading stage and the allocating stage. A PayInFullResult holding the
 * totals, the allocated split IDs and per-split errors is written out at the end. Connect runs
 * first and returns at once if a connection already exists.
 */
using SageDataObject220;
using System;
using System.Collections.Generic;
using System.Linq;

namespace sage50_bridge
{
    partial class SageAccess
    {
        public void PayInFullHeaders(string accountRef, string bankCode, string reference, string details, List<int> headers)
        {
            Connect();

            var splits = new List<SplitInfo>();

            PayInFullResult ret = new PayInFullResult();

            // Duplicates are dropped so that no header's splits are read and paid twice; for
            // example 5, 2, 5 becomes 5, 2 after the sort and reverse.
            headers = headers.Distinct().ToList();
            headers.Sort();
            headers.Reverse(); // Pay in reverse order to avoid script errors

            for (int i = 0; i < headers.Count; ++i)
            {
                splits.AddRange(getSplitInfosFromHeader(headers[i], accountRef, Workspace));
                JSONOut.Progress("read", i+1, headers.Count);
            }

            TransactionPost receiptPost = Workspace.CreateObject("TransactionPost");

            // sales ledger header record
            receiptPost.Header.Fields("ACCOUNT_REF").Value = accountRef;
            receiptPost.Header.Fields("BANK_CODE").Value = bankCode;
            receiptPost.Header.Fields("DATE").Value = DateTime.Today;
            receiptPost.Header.Fields("POSTED_DATE").Value = DateTime.Today;
            receiptPost.Header.Fields("TYPE").Value = (byte) 3;
            receiptPost.Header.Fields("INV_REF").Value = reference;
            receiptPost.Header.Fields("DETAILS").Value = details;

            // The receipt amount is the sum of every split's Outstanding, so splits owing 40, 0
            // and 60 give one posting of 100 that covers all the headers.
            ret.receiptValueTotal = 0.0m;
            foreach (var split in splits)
                ret.receiptValueTotal += split.Outstanding;

            // sales ledger detail record - this will hold the payment
            var item = receiptPost.Items.Add();

            item.Fields("TYPE").Value = (byte) 3;
            item.Fields("NOMINAL_CODE").Value = bankCode;
            item.Fields("TAX_CODE").Value = 9;
            item.Fields("NET_AMOUNT").Value = (double) ret.receiptValueTotal;
            item.Fields("TAX_AMOUNT").Value = 0;
            item.Fields("DATE").Value = DateTime.Today;
            item.Fields("DETAILS").Value = details;

            // This check comes before Update, so a nil or negative total throws without posting
            // anything.
            if (ret.receiptValueTotal <= 0.0m)
                throw new Exception("No payment to make. Oustanding payment is nil.");

            if (receiptPost.Update())
            {
                ret.imported = true;

                // FIRST_SPLIT is read only after a successful Update and is passed as the source
                // split for each allocation below.
                int firstSplitId = receiptPost.Header.Fields("FIRST_SPLIT").Value;

                for (int i = 0; i < splits.Count; ++i)
                {
                    var split = splits[i];

                    // Skip splits that are already all paid
                    if (split.Outstanding > 0.0m)
                    {
                        // A failed allocation is recorded in errors and the loop carries on, so
                        // one result can hold both allocated splits and error messages.
                        if (receiptPost.AllocatePayment(split.ID, firstSplitId, Convert.ToDouble(split.Outstanding), DateTime.Today))
                        {
                            //Success
                            ret.receiptValueAllocated += split.Outstanding;
                            ret.splitsAllocated.Add(split.ID);
                        }
                        else
                        {
                            ret.errors.Add("Split " + split.ID + ": Failed to allocate payment of " + split.Outstanding);
                        }
                    }

                    // Progress counts every split, including the fully paid ones that were
                    // skipped.
                    JSONOut.Progress("allocate", i+1, splits.Count);
                }
            }
            else
            {
                throw new Exception("Receipt for " + ret.receiptValueTotal + " could not be posted");
            }

            JSONOut.Data(ret);
        }
    }
}
