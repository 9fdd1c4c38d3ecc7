// Stand-in for the product's tracing library (IBM.Data.Tools.db2vutlx): every tracer
// writes one line per call to System.Diagnostics.Trace through TraceWriter.
using System;
using System.Text;
using IBM.Data.Tools.db2vutlx;

namespace IBM.Data.Tools.db2vutlx
{
    internal static class TraceWriter
    {
        internal static void Write(string kind, int id, object text)
        {
            System.Diagnostics.Trace.WriteLine(kind + " " + id + " " + text);
        }
    }

    public enum Product { Engine }

    /// <summary>Debug tracer; its entry, exit and error calls are the extension methods in TraceExtensions.</summary>
    public class d
    {
        public enum a { IFDEBUG }

        public void c(int id, string message)
        {
            TraceWriter.Write("info", id, message);
        }
    }

    /// <summary>Tracer that enters on construction.</summary>
    public class b
    {
        public b(string objectName, d.a level, int version, string component)
        {
            TraceWriter.Write("enter", 0, component + " " + objectName);
        }

        public void a(int id, string message, int rc)
        {
            TraceWriter.Write("error", id, message + " rc=" + rc);
        }

        public void a(int id, int rc)
        {
            TraceWriter.Write("exit", id, rc);
        }
    }

    public class TraceFile
    {
        public enum VersionType { PROD }

        public void traceEnter(string objectName, VersionType version, int level, string source, int id)
        {
            TraceWriter.Write("enter", id, source + " " + objectName);
        }

        public void traceResult(int id, string result)
        {
            TraceWriter.Write("result", id, result);
        }

        public void traceOff(int id, int rc)
        {
            TraceWriter.Write("exit", id, rc);
        }
    }

    /// <summary>Tracer that enters on construction; also holds the function log settings.</summary>
    public class Trace : TraceFile
    {
        public enum Level { Off, Function }

        public static string FUNCTION_TRACE = "db2vc2cs.trc";
        public static string WriteMsg;
        public static Level LOGLEVEL = Level.Function;

        public Trace(string objectName, VersionType version, int level, string source, int id)
        {
            traceEnter(objectName, version, level, source, id);
        }
    }

    public class PerfTracer
    {
        public enum Component { Tools }

        public void miFunctionEntry(string function, Component component, int level, string componentId, int id)
        {
            TraceWriter.Write("enter", id, component + " " + componentId + " " + function);
        }

        public void miFunctionExit(int id, int rc)
        {
            TraceWriter.Write("exit", id, rc);
        }
    }

    public class FunctionTracer : PerfTracer
    {
        public FunctionTracer(string function, Component component, int level, string componentId, int id)
        {
            miFunctionEntry(function, component, level, componentId, id);
        }
    }

    /// <summary>Function log of a message catalog; enters on construction.</summary>
    public class LogUtil
    {
        public const int DB2VC2CS_TRACE = 2;
        private readonly string m_catalog;

        public LogUtil(string catalogPath, Product product, int level, string projectPath, int id)
        {
            m_catalog = catalogPath;
            TraceWriter.Write("enter", id, product + " " + catalogPath + " " + projectPath);
        }

        public void FunctionEntry(int messageId)
        {
            TraceWriter.Write("entry", messageId, m_catalog);
        }

        public void FunctionExit(int id, int rc)
        {
            TraceWriter.Write("exit", id, rc);
        }

        public void FunctionExit(string format, params object[] args)
        {
            TraceWriter.Write("exit", 0, string.Format(format, args));
        }
    }

    public class EncodingInfoBase
    {
        /// <summary>The XML encoding name that the options file uses.</summary>
        public static string a()
        {
            return Encoding.UTF8.WebName;
        }
    }

    public class a : EncodingInfoBase
    {
    }
}

namespace IBM.Data.Tools
{
    /// <summary>The entry, exit and error calls of db2vutlx.d.</summary>
    public static class TraceExtensions
    {
        public static void a(this d tracer, string objectName, d.a level, int version, string component, int id)
        {
            TraceWriter.Write("enter", id, component + " " + objectName);
        }

        public static void a(this d tracer, int id, int rc)
        {
            TraceWriter.Write("exit", id, rc);
        }

        public static void a(this d tracer, int id, string message, int rc)
        {
            TraceWriter.Write("error", id, message + " rc=" + rc);
        }
    }
}
