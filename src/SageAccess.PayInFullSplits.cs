/*
 * Posts one receipt covering the combined outstanding balance of the given split IDs on an
 * account, then allocates that receipt against each split in turn. Split records are read first
 * through SplitInfo, and their Outstanding values are summed into the single item line of a
 * TransactionPost. After a successful Update, the new FIRST_SPLIT ID is used as the payment side
 * of each allocation. Progress goes out through JSONOut while reading and while allocating, and
 * the PayInFullResult is written at the end. Failures before or during posting throw, while a
 * failed allocation for a split is only added to the result's errors.
 */
using SageDataObject220;
using System;
using System.Collections.Generic;
using System.Linq;

namespace sage50_bridge
{
    partial class SageAccess
    {

        public void PayInFullSplits(string accountRef, string bankCode, string reference, string details, List<int> splits)
        {
            Connect();

            List<SplitInfo> splitDetails = new List<SplitInfo>();
            PayInFullResult result = new PayInFullResult();


            // Remove duplicate entries
            splits = splits.Distinct().ToList();
            // Sorting then reversing puts split IDs in descending order, so [5, 2, 9, 2] becomes
            // [9, 5, 2], and this order sets both the reading and the allocation sequence.
            splits.Sort();
            splits.Reverse();

            // Get the split items
            for (int i = 0; i < splits.Count; i++)
            {
                // Each SplitInfo is read from the live workspace here, so the total and the
                // allocations use the Outstanding amounts as they stand at this point.
                splitDetails.Add(new SplitInfo(splits[i], accountRef, Workspace));

                JSONOut.Progress("read", i + 1, splits.Count);
            }


            // Now post the payment using this data
            TransactionPost receiptPost = Workspace.CreateObject("TransactionPost");

            receiptPost.Header.Fields("ACCOUNT_REF").Value = accountRef;
            receiptPost.Header.Fields("BANK_CODE").Value = bankCode;
            receiptPost.Header.Fields("DATE").Value = DateTime.Today;
            receiptPost.Header.Fields("POSTED_DATE").Value = DateTime.Today;
            receiptPost.Header.Fields("TYPE").Value = (byte)3;
            receiptPost.Header.Fields("INV_REF").Value = reference;
            receiptPost.Header.Fields("DETAILS").Value = details;
            result.receiptValueTotal = 0.0M;

            // Loop over splits to get the Payment value
            foreach (SplitInfo s in splitDetails)
            {
                // Every split's Outstanding value counts toward the total, so a negative one
                // lowers the receipt amount even though that split is skipped during allocation.
                result.receiptValueTotal += s.Outstanding;
            }

            dynamic firstSplit = receiptPost.Items.Add();
            firstSplit.Fields("TYPE").Value = (byte)3;
            firstSplit.Fields("NOMINAL_CODE").Value = bankCode;

            firstSplit.Fields("TAX_CODE").Value = 9;
            firstSplit.Fields("NET_AMOUNT").Value = Convert.ToDouble(result.receiptValueTotal);
            firstSplit.Fields("TAX_AMOUNT").Value = 0;
            firstSplit.Fields("DATE").Value = DateTime.Today;
            firstSplit.Fields("DETAILS").Value = details;

            // The check comes after the item line is filled but before Update, so a zero or
            // negative total throws without posting anything.
            if (result.receiptValueTotal <= 0.0M)
            {
                throw new Exception("No payment to make. Oustanding payment is nil.");
            }

            if (receiptPost.Update())
            {
                result.imported = true;
                // Payment to be allocated. Autoallocate it
                int firstSplitId = receiptPost.Header.Fields("FIRST_SPLIT").Value;

                for (int i = 0; i < splitDetails.Count; i++)
                {
                    SplitInfo s = splitDetails[i];
                    if (s.Outstanding > 0.0M)   // Skip items with nothing owing
                    {
                        // Allocate the payment
                        if (receiptPost.AllocatePayment(s.ID, firstSplitId, Convert.ToDouble(s.Outstanding), DateTime.Today))
                        {
                            result.receiptValueAllocated += s.Outstanding;
                            result.splitsAllocated.Add(s.ID);
                        }
                        else
                        {
                            result.errors.Add("Split " + s.ID + ": Failed to allocate payment of " + s.Outstanding);
                        }
                    }

                    JSONOut.Progress("allocate", i + 1, splitDetails.Count);
                }
            }
            else
            {
                throw new Exception("Receipt for " + result.receiptValueTotal + " could not be posted");
            }

            JSONOut.Data(result);
        }

    }

}
