/*
 * Exposes a COM-registered helper, reached only through its interface because no class interface
 * is generated, whose methods run stored procedure script wizards and hand results back through
 * out parameters. Each wizard method builds a trace object tagged with its own ID, sets its out
 * values, and turns tracing off before returning. Only RunProcedureScriptWizard and
 * ModifyProcedureScriptWizard show a ProcedureScriptDialog. They read the source and script text
 * from it, report 1 on Cancel and 0 otherwise, then dispose it. The other methods show no dialog
 * and report 0 with empty or null text.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IBM.Data.Tools.db2vwiz.clrsp.gui;

namespace IBM.Data.Tools.db2vc2cs
{
    /// <summary>
    /// Provides a proxy for the CLR SP class wizard dialog.
    /// </summary>
    [Guid("02f3e948-8f0d-4fe9-81c4-cce341055f56")]
    [ProgId("IBM.db2vc2cs.SPClassWizHelper.2")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SPClassWizHelper: ISPClassWizHelper
    {
        /// <summary>
        /// Static, so every instance passes the same source name to each trace object it builds.
        /// </summary>
        private static string traceSource = ServerCatalogAccessor.SOURCE;
        /// <summary>
        /// Trace level handed to every Trace constructor in this class.
        /// </summary>
        private static IBM.Data.Tools.db2vutlx.TraceFile.VersionType traceVersion =
            IBM.Data.Tools.db2vutlx.TraceFile.VersionType.PROD;

        public SPClassWizHelper()
        {
            // Trace IDs step by 10 per member (10 here, 20 through 70 for the wizard methods), so
            // trace output can be told apart by member; the same ID is passed back to traceOff.
            int traceID = 10;

            // Set trace here.
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0); 
        }
       /// <summary>
       /// Ignores all three arguments and shows no dialog; it only traces and reports 0 in nResult.
       /// </summary>
       public void RunWizard(string defaultSchemaName,
            string projectLanguage,
            string db2SqlType,
            out int nResult)
        {
            int traceID = 20;

            // Make the trace object on the call.
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

               nResult = 0;

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0); 
            return;
        }
 
        /// <summary>
        /// Shows no dialog, so callers get nResult 0 and an empty csClass on every call.
        /// </summary>
        public void RunCSProcClassWizard(string defaultSchemaName,
         out string csClass,
         out int nResult)
        {
            int traceID = 30;

            // Make the trace object on the call.
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0); 
            
            // Error handling for Cancel
            nResult = 0;
            csClass = "";
            return;
        }

        /// <summary>
        /// Passes the eight description strings unchanged into ProcedureScriptDialog and returns
        /// the generated script and source text. nResult is 1 when the user cancels, leaving both
        /// texts empty, and 0 for any other dialog result.
        /// </summary>
        public void RunProcedureScriptWizard(string schemaName,
            string procedureName,
            string assemblyName,
            string className,
            string methodName,
            string parameterList,
            string dataAccess,
            string options,
            out string scriptText,
            out string sourceText,
            out int nResult)
        {
            int traceID = 40;

            // Make the trace object on the call.
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

            // Out parameters get defaults first so the Cancel path still assigns them, as C#
            // requires of every out value before return.
            nResult = 0;
            sourceText = "";
            scriptText = "";

            // Display the dialog and process the result
            ProcedureScriptDialog dlg = new ProcedureScriptDialog(schemaName, procedureName,
                assemblyName, className, methodName, parameterList, dataAccess, options);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.Cancel)
            {
                nResult = 1;
            }
            else
            {
                // Both texts are copied out here, before dlg.Dispose runs on either branch below.
                sourceText = dlg.GetSourceText();
                scriptText = dlg.GetScriptText();
                nResult = 0;
            }
            dlg.Dispose();

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0);
        }

        /// <summary>
        /// Shows no dialog and, unlike RunProcedureScriptWizard, hands back null rather than empty
        /// strings, so callers must allow for null texts.
        /// </summary>
        public void RunProcedureScriptWizardAdv(string schemaName,
            string procedureName,
            string assemblyName,
            string className,
            string methodName,
            string parameterList,
            string dataAccess,
            string options,
            out string scriptText,
            out string sourceText,
            out int nResult)
        {
            int traceID = 50;

            // Make the trace object on the call.
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

            scriptText = null;
            sourceText = null;
            nResult = 0;

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0);
        }

        /// <summary>
        /// Same flow as RunProcedureScriptWizard, but the dialog is built from an existing script
        /// and the flag true; Cancel gives nResult 1 with empty texts, any other result gives 0
        /// with the dialog's texts.
        /// </summary>
        public void ModifyProcedureScriptWizard(string existingScript,
            out string scriptText,
            out string sourceText,
            out int nResult)
        {
            int traceID = 60;

            // Make the trace object on the call.
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

            nResult = 0;
            scriptText = "";
            sourceText = "";

            // Display the dialog and process the result
            ProcedureScriptDialog dlg = new ProcedureScriptDialog(existingScript, true);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.Cancel)
            {
                nResult = 1;
            }
            else
            {
                sourceText = dlg.GetSourceText();
                scriptText = dlg.GetScriptText();
                nResult = 0;
            }
            dlg.Dispose();

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0);
        }

        /// <summary>
        /// Shows no dialog; returns nResult 0 with empty script and source text.
        /// </summary>
        public void ModifyProcedureScriptWizardAdv(string existingScript,
            out string scriptText,
            out string sourceText,
            out int nResult)
        {
            int traceID = 70;

            // Make the trace object on the call.
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

            nResult = 0;
            scriptText = "";
            sourceText = "";

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0);
        }
    }
}
