/*
 * Implements the Visual Studio IDTWizard entry that creates a new DB2 script file in a project.
 * Execute validates and reads the context array built from the .vsz template and picks the script
 * type from the tag=value custom parameters. It also builds the destination path and reads a
 * connection name from the optional connection XML. CreateScript then asks the connection for a
 * generated script, falls back to a default template when that yields nothing or throws, and
 * writes the text to the destination file.
 */
using EnvDTE;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.Xml;
using System.IO;
using System;
using System.Runtime.InteropServices;
using IBM.Data.Tools.Utilities.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.db2vcnui;
using IBM.Data.Tools.db2vcutl;
using IBM.Data.DB2;
using IBM.Data.Tools.db2vutlx;

namespace IBM.Data.Tools.db2vc2cs
{
    /// <summary>
    /// Visual Studio invokes the Execute method to run a wizard. This method is invoked with a set of 
    /// parameters.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("77d222a3-2552-496e-bdab-f80588a8d19d")]
    public class NewScriptWizard : IDTWizard
    {
        /// <summary>
        /// Exceptions raised here or in CreateScript propagate to Visual Studio; retval is set to
        /// success only after the file has been written.
        /// </summary>
        void IDTWizard.Execute(object Application, IntPtr hwndOwner, ref object[] ContextParams, ref object[] CustomParams, ref wizardResult retval)
        {
            DTE dte = Application as DTE;

            string scriptType = null;
            string filePath = null;
            string objectName = null;

            if (ContextParams == null)
            {
                // The context parameters are created by the adaptive template (.vsz) file 
                // and passed to the wizard object.
                throw new ArgumentException(ServerCatalogAccessor.DecodeString(string.Empty, 9));
            }

            // Indices 3, 4 and 6 are read below, so at least seven entries are required.
            if (ContextParams.Length < 7)
            {
                throw new ArgumentException(ServerCatalogAccessor.DecodeString(string.Empty, 9));
            }

            // extract data received from .vsz adaptive template file
            string projectDir = ContextParams[3] as string;
            string itemName = ContextParams[4] as string;
            string sConnectionInputDataXML = ContextParams[6] as string;

            scriptType = "";

            if (CustomParams == null)
            {
                throw new ArgumentException(ServerCatalogAccessor.DecodeString(string.Empty, 9));
            }

            // parse CustomParams values
            string[] temp;

            for (int i = 0; i < CustomParams.Length; i++)
            {
                object obj = CustomParams[i];
                // A non-string entry makes this cast throw InvalidCastException.
                string CustomParam = (string)obj;

                // The limit of 2 keeps later '=' signs in the value: "a=b=c" gives tag "a" and
                // value "b=c", while an entry with no '=' gives an empty value.
                temp = CustomParam.Split(new char[] { '=' }, 2);        // CustomParam with tag=value format

                string tag = temp.Length > 0 ? temp[0] : "";
                string value = temp.Length > 1 ? temp[1] : "";
                if (ServerCatalogAccessor.DecodeString(string.Empty, 9).Equals(tag))
                {
                    scriptType = value;
                    // Only the first matching tag is used and later duplicates are ignored; with
                    // no match scriptType stays empty.
                    break;
                }
            }

            // Path.Combine returns itemName alone when it is a rooted path.
            filePath = System.IO.Path.Combine(projectDir, itemName);

            // parse connection related parameters
            if (sConnectionInputDataXML != null && sConnectionInputDataXML.Length > 0)
            {
                XmlDocument connectionDataXML = new XmlDocument();
                // With no resolver the parser does not fetch DTDs or external entities referenced
                // by the XML.
                connectionDataXML.XmlResolver = null;
                connectionDataXML.LoadXml(sConnectionInputDataXML);
                System.Xml.XmlNode connectionDataNode = connectionDataXML.SelectSingleNode(ServerCatalogAccessor.DecodeString(string.Empty, 9));
                if (connectionDataNode == null)
                {
                    throw new ArgumentException(ServerCatalogAccessor.DecodeString(string.Empty, 9));
                }
                // XmlNode.Value holds text only for attribute and text nodes; for an element it is
                // null, which CreateScript treats like a missing connection, as it does when no
                // XML was passed.
                objectName = connectionDataNode.Value;
            }

            // The DTE object serves as the OLE service provider from which the shell and data
            // services are obtained.
            CreateScript(dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider, objectName, scriptType, filePath);

            retval = wizardResult.wizardResultSuccess;
        }

        /// <summary>
        /// Writes a script file at destinationFilePath, preferring one generated from the
        /// connection over the default for scriptType.
        /// </summary>
        private void CreateScript(Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp,
                                  string connectionName,
                                  string scriptType,
                                  string destinationFilePath)
        {
            IVsUIShell _vsUIShell = db2vcnui.ServiceHelper.GetService<IVsUIShell>(sp);
            _vsUIShell.SetWaitCursor();

            string script = "";
            string databaseName = null;
            string schemaPrefix = null;

            try
            {
                // All three checks must pass, in this order; HasDatabase also supplies the schema
                // prefix and database name used to open the provider connection.
                if (connectionName != null
                    && MVSDataHelpers.HasConnection(sp, connectionName)
                    && MVSDataHelpers.HasDatabase(sp, connectionName, out schemaPrefix, out databaseName))
                {
                    VSProviderFactory factory = new VSProviderFactory();
                    VSConnection conn = factory.CreateConnection(databaseName, schemaPrefix);

                    // Any exception from the lookups, the connection or script generation is
                    // swallowed by the catch below, leaving script empty so the default is used.
                    script = conn.GenerateScript(scriptType);
                }
            }
            catch
            {
                // fall back to the default script below
            }

            // If no script was generated for the connection, then retrieve default script 
            if (script == null || script.Length == 0)
            {
                // Reached when there is no usable connection, generation threw, or it returned
                // null or an empty string.
                script = db2vcutl.ScriptTemplates.GetDefaultScript(scriptType);
            }

            // File.CreateText overwrites an existing file and writes UTF-8 text.
            StreamWriter sw = File.CreateText(destinationFilePath);
            sw.Write(script);
            sw.Close();
        }    
    }
}
