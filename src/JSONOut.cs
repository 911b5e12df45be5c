/*
 * Wraps each message for standard output in an object whose type field reads error, data or
 * progress, serializes it with Newtonsoft.Json and ends it with a NUL character so a reader can
 * split the stream into records. OptionsJSON holds the request fields read from input.
 */
using System;
using System.Collections.Generic;

namespace sage50_bridge
{
    public class JSError
    {
        public string message;
        public string stack;
        /// <summary>
        /// Serialized along with the other public fields, which lets a reader tell error records
        /// from data and progress ones.
        /// </summary>
        public string type = "error";

        public JSError(Exception e)
        {
            this.message = e.Message;
            this.stack = e.StackTrace;
        }
    }

    public class JSData
    {
        public object data;

        public string type = "data";

        public JSData(object o)
        {
            this.data = o;
        }
    }
    public class JSProgress
    {
        public string activity;
        public int current;
        public int total;
        public string type = "progress";

        public JSProgress(string activity, int current, int total)
        {
            this.activity = activity;
            this.current = current;
            this.total = total;
        }
    }

    public class JSONOut
    {
        public static void Error(Exception e)
        {
            Write(new JSError(e));
        }

        public static void Data(object o)
        {
            Write(new JSData(o));
        }

        public static void Progress(string activity, int current, int total)
        {
            Write(new JSProgress(activity, current, total));
        }

        private static void Write(object o)
        {
            // The trailing '\0' marks where each record ends, since Console.Write adds no line
            // break.
            Console.Write(Newtonsoft.Json.JsonConvert.SerializeObject(o) + '\0');
        }
    }
    public class OptionsJSON
    {
        public string accdata;
        public string username;
        public string password;
        public string action;
        /// <summary>
        /// Int fields left out of the input JSON keep their default of zero.
        /// </summary>
        public int start;
        public int count;
        public string accountRef;
        public string bankCode;
        public string reference;
        public string details;
        public List<int> splits;
        public List<int> headers;
        public List<int> invoiceNumbers;
    }
}
