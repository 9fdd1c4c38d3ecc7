/*
 * Exposes a COM-registered helper that runs the stored procedure wizard, an SPWizDocument driven
 * through Start, and reports the outcome through out parameters. Each method builds a trace object
 * with its own ID, maps Cancel to nResult 1 and any other result to 0, and turns tracing off
 * before returning. RunWizard saves the finished document, while RunWizard2 returns the text from
 * GetCSText and GetVBText instead.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using IBM.Data.Tools.db2vwiz.sp.gui;
using System.Windows.Forms;

namespace IBM.Data.Tools.db2vc2cs
{
    /// <summary>
    /// Provides a proxy for the stored procedure wizard dialog.
    /// </summary>
    [Guid("925e1758-34dc-4363-bbbf-c2ad7cde150b")]
    [ProgId("IBM.db2vc2cs.SPWizHelper.2")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SPWizHelper : ISPWizHelper
    {
        private static string traceSource = ServerCatalogAccessor.SOURCE;
        private static IBM.Data.Tools.db2vutlx.TraceFile.VersionType traceVersion =
            IBM.Data.Tools.db2vutlx.TraceFile.VersionType.PROD;

        public SPWizHelper()
        {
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
        /// The three strings go to the SPWizDocument constructor unchanged, together with the flag
        /// true.
        /// </summary>
        public void RunWizard( string defaultSchemaName,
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
   
           // Instantiate the dialog box  
            SPWizDocument dlg = new SPWizDocument(
                defaultSchemaName,
                projectLanguage,
                db2SqlType,
                true);

            // Display the dialog and process the result
            DialogResult result = dlg.Start();
            // On Cancel nothing is saved; otherwise Exit is called and then Save, in that order.
            if (result == DialogResult.Cancel)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
                dlg.Exit();
                dlg.Save();
            }

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0); 
            return;
        }
 

        /// <summary>
        /// Builds the document from the language alone, passing null for the schema name and SQL
        /// type.
        /// </summary>
        public void RunWizard2(string language,
            out string cs,
            out string vb,            
            out int nResult)
        {
            int traceID = 30;

            // Make the trace object on the call
            IBM.Data.Tools.db2vutlx.Trace myTrace =
                new IBM.Data.Tools.db2vutlx.Trace(
                ServerCatalogAccessor.TRACE_OBJ_NAME,
                traceVersion,
                1,
                traceSource, traceID);

            // Defaulting both texts to empty means a cancelled run returns empty strings rather
            // than null, and every out value is assigned on both branches.
            cs = "";
            vb = "";
 
            // Instantiate the dialog box  
            SPWizDocument dlg = new SPWizDocument(
                null,
                language,
                null,
                true);

            // Display the dialog and process the result
            DialogResult result = dlg.Start();
            if (result == DialogResult.Cancel) 
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
                cs = dlg.GetCSText();
                vb = dlg.GetVBText();
            }

            // inhibit insignificant messages.
            myTrace.traceOff(traceID, 0); 
            return;
        }
    }
}
