/*
 * Holds the SDO engine and workspace for one company data path and set of credentials, and
 * connects lazily. Every read method calls Connect first, which does nothing once a connection has
 * succeeded. Each read method creates an InvoiceData or HeaderData object, records its Count, and
 * reads records either as a contiguous range or as an explicit list of record numbers. The
 * collected dump is then passed to JSONOut.Data.
 */
using System;
using System.Collections.Generic;
using SageDataObject220;

namespace sage50_bridge
{
    partial class SageAccess
    {
        public SDOEngine sdo;
        public WorkSpace Workspace;

        private bool connected;
        private string accdata;
        private string username;
        private string password;

        public SageAccess(string accdata, string username, string password)
        {
            this.accdata = accdata;
            this.username = username;
            this.password = password;
        }

        public void Connect()
        {
            // Repeated calls reuse the existing engine and workspace. After a failed attempt
            // connected stays false, so the next call builds a new engine and tries again.
            if (connected)
            {
                return;
            }

            sdo = new SDOEngine();
            //  Registration
            if (!sdo.IsRegistered)
            {
                sdo.Register("YOUR_SERIAL",
                        "YOUR_REGISTRATION_KEY",
                    "YOUR_APP_ID",
                    "Example Developer",
                    17);
            }
            Workspace = sdo.Workspaces.Add("Sage50Bridge");

            //  To suppress GUI
            Workspace.UI = false;
            connected = Workspace.Connect(
                accdata,
                username,
                password,
                Environment.MachineName);

            // A false result from Workspace.Connect becomes an exception, so the calling method
            // stops before it reads anything.
            if (!connected)
            {
                throw new Exception("Connection failed");
            }
        }

        public void Disconnect()
        {
            if (!connected)
            {
                return;
            }
            Workspace.Disconnect();
        }

        public void GetInvoicesByRange(int start, int count)
        {
            Connect();
            InvoiceDump ret = new InvoiceDump();
            dynamic si = Workspace.CreateObject("InvoiceData");
            // recordCount reports the object's Count, which does not depend on how many records
            // the range returns.
            ret.recordCount = si.Count;

            for(int offset = 0; offset < count; offset++) {
                si.Read(start + offset);
                // When RecordNumber after Read differs from the number that was requested, the
                // range ends there. This means fewer than count records may be added, down to
                // none.
                if (si.RecordNumber != start + offset) break;
                ret.add(si);
            }
            JSONOut.Data(ret);
        }

        public void GetInvoices(List<int> invoiceNumbers)
        {
            Connect();
            InvoiceDump ret = new InvoiceDump();
            dynamic si = Workspace.CreateObject("InvoiceData");
            ret.recordCount = si.Count;

            foreach (int invoiceNumber in invoiceNumbers)
            {
                // Each listed number is read and added in the order given, and repeated numbers
                // are read and added again.
                si.Read(invoiceNumber);
                ret.add(si);
            }
            JSONOut.Data(ret);
        }

        public void GetHeadersByRange(int start, int count)
        {
            Connect();
            HeaderDump ret = new HeaderDump();
            dynamic data = Workspace.CreateObject("HeaderData");
            ret.recordCount = data.Count;

            for (int offset = 0; offset < count; offset++)
            {
                data.Read(start + offset);
                // This follows the same stopping rule as GetInvoicesByRange and ends the range at
                // the first record number that Read does not land on.
                if (data.RecordNumber != start + offset) break;
                ret.add(data);
            }
            JSONOut.Data(ret);
        }

        public void GetHeaders(List<int> headers)
        {
            Connect();
            HeaderDump ret = new HeaderDump();
            dynamic data = Workspace.CreateObject("HeaderData");
            ret.recordCount = data.Count;

            foreach (int header in headers)
            {
                data.Read(header);
                ret.add(data);
            }
            JSONOut.Data(ret);
        }
    }
}
