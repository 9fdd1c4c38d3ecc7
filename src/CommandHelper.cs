/*
 * A COM-visible helper that host code calls through ICommandHelper2 to start external tools, show
 * modal dialogs and pass requests on to other library helpers. Tools start in one of two ways.
 * LaunchDB2Tool builds a path under the directory returned by GetDB2Path. LaunchOptimTool looks up
 * an XML tool definition file, found by GetOptimConfigFile through environment variables, and
 * starts the executable named by one of its nodes. LaunchOptimTool, IsOptimToolExisting and
 * IsCommandCenterDefined each reload that file on every call, so the only state the methods share
 * is the static fields created at type load. ReadFileContents and CopyFileToWriter report I/O
 * failures through a null or false result instead of throwing.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualStudio.Data;
using IBM.Data.Tools.db2vcmui.gui;
using db2u = IBM.Data.Tools.db2vutlx;

namespace IBM.Data.Tools.db2vc2cs
{
    /// <summary>
    /// The COM interface for command tree helper, all methods defined in this interface are exposed through COM
    /// </summary>
    [Guid("c5f3c3d7-890a-433e-a15d-739ace145bbf")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("IBM.db2vc2cs.CommandHelper.3")]
    public class CommandHelper : ICommandHelper2
    {
#pragma warning disable 1591
        // Debugging instrumentation data
        static private db2u.d s_launchTrace = new db2u.d();
        static private db2u.d s_devCenterTrace = new db2u.d();
        static private db2u.d s_controlCenterTrace = new db2u.d();
        static private db2u.d s_replicationCenterTrace = new db2u.d();
        static private db2u.d s_commandCenterTrace = new db2u.d();
        static private db2u.d s_taskCenterTrace = new db2u.d();
        static private db2u.d s_healthCenterTrace = new db2u.d();
        static private db2u.d s_journalCenterTrace = new db2u.d();
        static private db2u.d s_infoCenterTrace = new db2u.d();
        static private db2u.d s_selectConnectionTrace = new db2u.d();
        static private db2u.d s_collectGarbageTrace = new db2u.d();
        static private db2u.d s_optionsFileNameTrace = new db2u.d();
        static private db2u.d s_getOptionsXmlTrace = new db2u.d();
        static private db2u.d s_setOptionsXmlTrace = new db2u.d();
        static private db2u.d s_xmlEncodingTrace = new db2u.d();
        static private db2u.d s_chooseFontTrace = new db2u.d();
        static private db2u.d s_convertConnectionTrace = new db2u.d();
        static private db2u.d s_modelXmlTrace = new db2u.d();
        static private db2u.d s_formatIdentifierTrace = new db2u.d();
        static private db2u.d s_parseIdentifierTrace = new db2u.d();
        static private db2u.d s_quotedNameTrace = new db2u.d();
        static private db2u.d s_providerTrace = new db2u.d();
        static private db2u.d s_cacheSaveTrace = new db2u.d();
        static private db2u.d s_readFileTrace = new db2u.d();
        static private db2u.d s_copyFileTrace = new db2u.d();
        /// <summary>
        /// Decoded once when the type initializes, then passed as the component argument by every
        /// instrumented method.
        /// </summary>
        static private String s_traceComponent = ServerCatalogAccessor.DecodeString("ComponentName", 0);
        /// <summary>
        /// Only some methods read this field. GetModelXML, IsProviderInstalled, ForceCacheSave,
        /// GetDB2Path, ReadFileContents and CopyFileToWriter pass db2u.d.a.IFDEBUG directly, so
        /// changing this value does not affect them.
        /// </summary>
        static private db2u.d.a s_traceLevel = db2u.d.a.IFDEBUG;
#pragma warning restore 1591

        // Helper method to launch executable files in DB2 path
        void LaunchDB2Tool(string toolName, string arguments)
        {
            // This opening call is paired with the call in the finally block, so the pair runs
            // both when the launch succeeds and when the exception is rethrown.
            s_launchTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 13), s_traceLevel, 1, s_traceComponent, 0);
            try
            {
                // Prepare the process to run
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // GetDB2Path returns null when no install path can be found, and Path.Combine then
                // throws ArgumentNullException. That exception reaches the catch below and is
                // rethrown to the COM caller.
                String db2Path = CommandHelper.GetDB2Path();
                // The tool directory is a fixed subdirectory under the install path. It is also
                // used as the working directory, so a tool can find files next to it.
                String toolDirectory = System.IO.Path.Combine(db2Path, ServerCatalogAccessor.DecodeString("BF", 13));
                String toolPath = System.IO.Path.Combine(toolDirectory, toolName);
                s_launchTrace.c(0, ServerCatalogAccessor.DecodeString("IDS_StartingTool", 13) + toolPath + ServerCatalogAccessor.DecodeString("Space", 13) + arguments);
                // With shell execute the shell resolves FileName. CreateNoWindow is ignored in
                // this mode, and only WindowStyle affects the window.
                startInfo.UseShellExecute = true;
                // Because ErrorDialog is false, a failed start shows no system dialog. It raises
                // an exception instead, which the catch records and passes on.
                startInfo.ErrorDialog = false;
                startInfo.FileName = toolPath;
                startInfo.Arguments = arguments;
                startInfo.CreateNoWindow = true;
                startInfo.WorkingDirectory = toolDirectory;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process toolProcess = Process.Start(startInfo);
                s_launchTrace.c(0, ServerCatalogAccessor.DecodeString("IDS_ToolLaunchDone", 13));
                // Dispose only releases this process's Process object. The started tool keeps
                // running, and nothing waits for it to exit.
                toolProcess.Dispose();
            }
            catch (Exception e1)
            {
                s_launchTrace.a(0, e1.ToString() + ServerCatalogAccessor.DecodeString("Space", 13) + e1.StackTrace, 0);
                // The exception text and stack trace are recorded before the exception goes back
                // to the caller, so a failed launch is never silent.
                throw e1;
            }
            finally
            {
                s_launchTrace.a(0, 0);
            }
        }

        /// <summary>
        /// Launch the developer center
        /// </summary>
        public void ShowDevCenter()
        {
            s_devCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 17), s_traceLevel, 1, s_traceComponent, 20);
            try
            {
                // This is the only LaunchDB2Tool caller that passes a non-empty argument string;
                // the other Show methods start their tool with no arguments.
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BC", 17), ServerCatalogAccessor.DecodeString("Eg", 17));
            }
            finally
            {
                s_devCenterTrace.a(20, 0);
            }
        }

        /// <summary>
        /// Launch the control center
        /// </summary>
        public void ShowControlCenter()
        {
            s_controlCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 16), s_traceLevel, 1, s_traceComponent, 30);
            try
            {
                // The empty string becomes ProcessStartInfo.Arguments, so the tool starts with no
                // command-line arguments.
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("jCC", 16), "");
            }
            finally
            {
                s_controlCenterTrace.a(30, 0);
            }
        }

        /// <summary>
        /// Launch the replication center
        /// </summary>
        public void ShowReplicationCenter()
        {
            s_replicationCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 3), s_traceLevel, 1, s_traceComponent, 40);
            try
            {
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BD", 3), "");
            }
            finally
            {
                s_replicationCenterTrace.a(40, 0);
            }
        }

        /// <summary>
        /// Launch the command center
        /// </summary>
        public void ShowCommandCenter()
        {
            s_commandCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 19), s_traceLevel, 1, s_traceComponent, 50);
            try
            {
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BA", 19), "");
            }
            finally
            {
                s_commandCenterTrace.a(50, 0);
            }
        }

        /// <summary>
        /// Launch the task center
        /// </summary>
        public void ShowTaskCenter()
        {
            s_taskCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 1), s_traceLevel, 1, s_traceComponent, 50);
            try
            {
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BB", 1), "");
            }
            finally
            {
                s_taskCenterTrace.a(50, 0);
            }
        }

        /// <summary>
        /// Launch the health center
        /// </summary>
        public void ShowHealthCenter()
        {
            s_healthCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 3), s_traceLevel, 1, s_traceComponent, 50);
            try
            {
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BE", 3), "");
            }
            finally
            {
                s_healthCenterTrace.a(50, 0);
            }
        }

        /// <summary>
        /// Launch the journal center
        /// </summary>
        public void ShowJournalCenter()
        {
            s_journalCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 14), s_traceLevel, 1, s_traceComponent, 80);
            try
            {
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BF", 14), "");
            }
            finally
            {
                s_journalCenterTrace.a(80, 0);
            }
        }

        /// <summary>
        /// Launch the InfoCenter
        /// </summary>
        public void ShowInfoCenter()
        {
            s_infoCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 9), s_traceLevel, 1, s_traceComponent, 90);
            try
            {
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BH", 9), "");
            }
            finally
            {
                s_infoCenterTrace.a(90, 0);
            }
        }

        /// <summary>
        /// Launch the License registration Center
        /// </summary>
        public void ShowLicenseCenter()
        {
            s_infoCenterTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 15), s_traceLevel, 1, s_traceComponent, 90);
            try
            {
                this.LaunchDB2Tool(ServerCatalogAccessor.DecodeString("BG", 15), "");
            }
            finally
            {
                s_infoCenterTrace.a(90, 0);
            }
        }

        /// <summary>
        /// Launch the Optim Data Studio
        /// </summary>
        public void ShowODS()
        {
            // This string is used as an XPath query against the whole tool definition document
            // inside LaunchOptimTool.
            String toolNode = ServerCatalogAccessor.DecodeString("ClassName", 14);
            if (this.IsCommandCenterDefined())
            {
                LaunchOptimTool(toolNode, ServerCatalogAccessor.DecodeString("FileEmpty", 14));
            }
            else
            {
                LaunchOptimTool(toolNode, ServerCatalogAccessor.DecodeString("FileEmpty", 14));
            }
        }

        /// <summary>
        /// Launch the Optim Data Architect
        /// </summary>
        public void ShowODA()
        {
            String toolNode = ServerCatalogAccessor.DecodeString("ClassName", 8);
            if (this.IsCommandCenterDefined())
            {
                LaunchOptimTool(toolNode, ServerCatalogAccessor.DecodeString("FileEmpty", 8));
            }
            else
            {
                LaunchOptimTool(toolNode, ServerCatalogAccessor.DecodeString("FileEmpty", 8));
            }
        }

        /// <summary>
        /// Launch the Optim Development Architect
        /// </summary>
        public void ShowIDA()
        {
            // LaunchOptimTool returns silently when the definition file or the tool node is
            // missing, so nothing signals a failed launch to the caller here.
            LaunchOptimTool(ServerCatalogAccessor.DecodeString("ClassName", 16), ServerCatalogAccessor.DecodeString("FileEmpty", 16));
        }

        /// <summary>
        /// Launch the Optim Performance Manager Query Index Advisor
        /// </summary>
        public void ShowQueryTuner()
        {
            // Same path as ShowIDA: one node lookup in the definition file, then a direct process
            // start.
            LaunchOptimTool(ServerCatalogAccessor.DecodeString("ClassName", 14), ServerCatalogAccessor.DecodeString("FileEmpty", 14));
        }

        /// <summary>
        /// Helper to locate the tool in the tool definition file and then launch it
        /// </summary>
        /// <param name="optimtool"></param>
        /// <param name="optimtoolargs"></param>
        public void LaunchOptimTool(String optimtool, String optimtoolargs)
        {
            XmlNode toolNode;
            XmlDocument configDoc = new XmlDocument();
            // An empty string here means none of the environment variables checked by
            // GetOptimConfigFile led to an existing file.
            String configFile = CommandHelper.GetOptimConfigFile();

            // If no configuration file could be found, exit
            if (string.IsNullOrEmpty(configFile))
            {
                // Returns without an error, so a missing definition file looks the same to the
                // caller as a successful launch.
                return;
            }

            // The file is parsed on every launch, so edits take effect without a restart. A
            // malformed file raises XmlException to the caller.
            configDoc.Load(configFile);
            // The caller's string is run as an XPath expression, and only the first matching node
            // is used.
            toolNode = configDoc.SelectSingleNode(optimtool);
            if (toolNode == null)
            {
                return;
            }

            XmlAttributeCollection installAttributes;
            // If the expected child node is missing, reading Attributes on null throws
            // NullReferenceException. If the attribute is missing, the indexer returns null and
            // reading Value throws.
            installAttributes = toolNode.SelectSingleNode(ServerCatalogAccessor.DecodeString("DecNumSep1", 0)).Attributes;
            // FileName is the attribute value with a fixed suffix appended, while the working
            // directory (set below) is the bare attribute value. For an attribute value D and
            // suffix S, the process starts D+S with D as its working directory.
            String executable = installAttributes[ServerCatalogAccessor.DecodeString("DecNumSep2", 0)].Value.ToString() + ServerCatalogAccessor.DecodeString("BT", 0);
            ProcessStartInfo startInfo = new ProcessStartInfo();
            // Without shell execute, FileName must point directly at an executable, and
            // CreateNoWindow then takes effect.
            startInfo.UseShellExecute = false;
            startInfo.ErrorDialog = false;
            startInfo.FileName = executable;
            startInfo.Arguments = optimtoolargs;
            startInfo.CreateNoWindow = true;
            startInfo.WorkingDirectory = installAttributes[ServerCatalogAccessor.DecodeString("DecNumSep2", 0)].Value.ToString();
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // The Process object is released at once; the tool keeps running and nothing waits for
            // it.
            Process.Start(startInfo).Dispose();
        }

        /// <summary>
        /// Helper to locate the tool in the tool definition file, if the optim tool does not exist, 
        /// then the client will let user know that this tool is not defined
        /// </summary>
        /// <param name="optimtool"></param>
        /// <returns></returns>
        public static Boolean IsOptimToolExisting(String optimtool)
        {
            XmlDocument configDoc;
            String configFile;
            // Each of the four known names maps to an XPath node path. Any other name leaves the
            // path empty, so the first lookup is skipped.
            String toolNodePath = "";
            // String == is an ordinal, case-sensitive comparison, so the caller must match the
            // case of the decoded name exactly.
            if (optimtool == ServerCatalogAccessor.DecodeString("Node4", 0))
            {
                toolNodePath = ServerCatalogAccessor.DecodeString("HealthCenter_Node", 0);
            }
            else if (optimtool == ServerCatalogAccessor.DecodeString("OIA", 0))
            {
                toolNodePath = ServerCatalogAccessor.DecodeString("OIA_Node", 0);
            }
            else if (optimtool == ServerCatalogAccessor.DecodeString("Replic", 0))
            {
                toolNodePath = ServerCatalogAccessor.DecodeString("Repl_Node", 0);
            }
            else if (optimtool == ServerCatalogAccessor.DecodeString("Console", 0))
            {
                toolNodePath = ServerCatalogAccessor.DecodeString("Node5", 0);
            }

            configDoc = new XmlDocument();
            configFile = CommandHelper.GetOptimConfigFile();
            // Without a definition file no tool can exist, so the method reports false without
            // reading anything.
            if (string.IsNullOrEmpty(configFile))
            {
                return false;
            }

            configDoc.Load(configFile);

            // The query runs only when a path was mapped above; otherwise toolNode is null and the
            // fallback check below decides.
            XmlNode toolNode = string.IsNullOrEmpty(toolNodePath) ? null : configDoc.SelectSingleNode(toolNodePath);
            if (toolNode != null)
            {
                return true;
            }

            // Fallback for two more names that all check the same single node. It runs only after
            // the mapped lookup found nothing.
            if (optimtool == ServerCatalogAccessor.DecodeString("NodeDC", 0) || optimtool == ServerCatalogAccessor.DecodeString("Pattern", 0))
            {
                toolNode = configDoc.SelectSingleNode(ServerCatalogAccessor.DecodeString("DevCenter_Node", 0));
                if (toolNode == null)
                {
                    return false;
                }
                return true;
            }

            // Any name that neither mapping nor fallback accepts is reported as not existing.
            return false;
        }

        /// <summary> 
        /// Check whether the command center is defined in the tool definition file
        /// </summary>
        /// <returns></returns>
        public bool IsCommandCenterDefined()
        {
            XmlNode commandCenterNode;
            XmlDocument configDoc;
            String configFile;
            configDoc = new XmlDocument();
            // Finds the file the same way the launch helpers do, so this check and the launch
            // always read the same document.
            configFile = CommandHelper.GetOptimConfigFile();

            if (string.IsNullOrEmpty(configFile))
            {
                return false;
            }

            // The document is reloaded on each call; a malformed file raises XmlException to
            // callers such as ShowODS.
            configDoc.Load(configFile);

            // Only the node's presence is tested; its content is not read.
            commandCenterNode = configDoc.SelectSingleNode(ServerCatalogAccessor.DecodeString("CommandCenter_Node", 17));
            if (commandCenterNode == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Helper function to locate the tool definition file through the installation environment variables
        /// </summary>
        public static String GetOptimConfigFile()
        {
            // Four environment variables are tried in a fixed order, and the first one whose value
            // plus a file-name suffix names an existing file wins.
            String envVariable = ServerCatalogAccessor.DecodeString("ODSOE7Envvar", 16);
            String configFile = System.String.Empty;
            // GetEnvironmentVariable returns null for an unset variable, and null concatenated
            // with the suffix yields just the suffix. File.Exists then tests that relative name
            // against the current directory.
            if (System.IO.File.Exists(System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("OS_FileName", 16)))
            {
                configFile = System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("ODS_FileName", 16);
                return configFile;
            }

            envVariable = ServerCatalogAccessor.DecodeString("OE6Envvar", 16);
            if (System.IO.File.Exists(System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("OS_FileName", 16)))
            {
                configFile = System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("ODS_FileName", 16);
                return configFile;
            }

            envVariable = ServerCatalogAccessor.DecodeString("OE5Envvar", 16);
            if (System.IO.File.Exists(System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("OS_FileName", 16)))
            {
                configFile = System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("ODS_FileName", 16);
                return configFile;
            }

            envVariable = ServerCatalogAccessor.DecodeString("GridEnv5", 16);
            if (System.IO.File.Exists(System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("OS_FileName", 16)))
            {
                configFile = System.Environment.GetEnvironmentVariable(envVariable) + ServerCatalogAccessor.DecodeString("ODS_FileName", 16);
                return configFile;
            }
            // String.Empty, not null, when no candidate exists; every caller in this class tests
            // the result with IsNullOrEmpty.
            return configFile;
        }

        /// <summary>
        /// Show database connection selection dialog
        /// </summary>
        /// <param name="connlist">Preferred selected connection</param>
        /// <returns></returns>
        public void SelectConnection(String connlist, out String Result)
        {
            s_selectConnectionTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 1), s_traceLevel, 1, s_traceComponent, 100);
            // Result is preset to empty, so a cancelled dialog returns an empty name.
            Result = "";
            using (DB2ConnSelectionForm form = new DB2ConnSelectionForm())
            {
                // A null or empty preferred name leaves the form's own default selection in place.
                if (connlist != null)
                {
                    if (connlist.Length > 0)
                    {
                        form.ConnectionName = connlist;
                    }
                }

                DialogResult dr = form.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    // The name is read back only on OK; any other dialog result keeps the empty
                    // preset.
                    Result = form.ConnectionName;
                }
            }
            s_selectConnectionTrace.a(100, 0);
        }

        /// <summary>
        /// Run garbage collection
        /// </summary>
        public void CollectGarbage()
        {
            s_collectGarbageTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 0), s_traceLevel, 1, s_traceComponent, 110);
            // Forces a blocking collection of all generations; it does not wait for pending
            // finalizers.
            System.GC.Collect();
            s_collectGarbageTrace.a(110, 0);
        }

        /// <summary>
        /// Retrieve options file path/name
        /// </summary>
        /// <returns></returns>
        public void GetOptionsFileName(out String Result)
        {
            s_optionsFileNameTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 5), s_traceLevel, 1, s_traceComponent, 120);
            // Only the path is returned; this method neither checks that the file exists nor
            // creates it.
            Result = IBM.Data.Tools.db2vcxml.FileUtil.getDefaultUserSettingsFile();
            s_optionsFileNameTrace.a(120, 0);
        }

        /// <summary>
        /// Retrieve options XML objects
        /// </summary>
        /// <returns></returns>
        public void GetOptionsFileXML(out String Result)
        {
            s_getOptionsXmlTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 7), s_traceLevel, 1, s_traceComponent, 130);
            Result = IBM.Data.Tools.db2vcxml.al.a();
            s_getOptionsXmlTrace.a(130, 0);

        }

        /// <summary>
        /// Store the options XML and save the options file
        /// </summary>
        /// <returns></returns>
        public void SetOptionsFileXML(String inValue)
        {
            s_setOptionsXmlTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 17), s_traceLevel, 1, s_traceComponent, 140);
            // The two calls run in this order, with the caller's string handed over before the
            // parameterless call. No validation or exception handling happens here, so any failure
            // reaches the COM caller.
            IBM.Data.Tools.db2vcxml.al.a(inValue);
            IBM.Data.Tools.db2vcxml.al.b();
            s_setOptionsXmlTrace.a(140, 0);
        }

        /// <summary>
        /// This entry point is not used any more, since we can not know which Optim addin will be launched first 
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        public void IsAddinAvailable(out bool Result)
        {
            // The value is constant; no check is performed.
            Result = true;
        }

        /// <summary>
        /// Retrieve the XML encoding which is used by the options
        /// </summary>
        /// <returns></returns>
        public void GetXMLEncoding(out String Result)
        {
            s_xmlEncodingTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 19), s_traceLevel, 1, s_traceComponent, 160);
            Result = IBM.Data.Tools.db2vutlx.a.a();
            s_xmlEncodingTrace.a(160, 0);
        }

        /// <summary>
        /// Show a font dialog and return the chosen font, an empty name if the dialog was cancelled
        /// </summary>
        /// <param name="inFontName"></param>
        /// <param name="inEmSize"></param>
        public void MyChooseFont(string inFontName, float inEmSize, out String resFontName, out float resEmSize)
        {
            FontDialog d;
            s_chooseFontTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 2), s_traceLevel, 1, s_traceComponent, 170);
            // These defaults are what the caller gets back when the dialog is cancelled: an empty
            // name and size 0.
            resFontName = "";
            resEmSize = 0;
            d = new FontDialog();
            d.ShowColor = false;
            d.ShowApply = false;
            d.ShowEffects = false;
            d.ShowHelp = false;
            d.AllowScriptChange = false;
            // The size is read as points. An emSize of zero or less, infinity or NaN makes the
            // Font constructor throw ArgumentException before the dialog opens.
            Font inFont = new Font(inFontName, inEmSize, GraphicsUnit.Point);
            d.Font = inFont;
            // Any result other than Cancel counts as acceptance.
            if (d.ShowDialog() != DialogResult.Cancel)
            {
                resFontName = d.Font.Name;
                // The size is returned in points, the same unit as the input, so an unchanged 10
                // pt font comes back as 10.
                resEmSize = d.Font.SizeInPoints;
            }
            inFont.Dispose();
            d.Dispose();
            s_chooseFontTrace.a(170, 0);
        }

        /// <summary>
        /// Convert the identifier in the connection XML document
        /// </summary>
        /// <returns></returns>
        public void ConvertConnectionXML(String oldIdentifier, String newIdentifier, String connectionString, out String connString)
        {
            s_convertConnectionTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 13), s_traceLevel, 1, s_traceComponent, 180);
            // An ordinal Replace of every occurrence, not just identifier tokens: old "A" and new
            // "B" turn "xAyA" into "xByB". An empty oldIdentifier makes Replace throw
            // ArgumentException, and a null one throws ArgumentNullException.
            connString = connectionString.Replace(oldIdentifier, newIdentifier);
            s_convertConnectionTrace.a(180, 0);
        }

        /// <summary>
        /// Retrieve the model XML, for the given connection or for the whole model if no connection string is given
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public void GetModelXML(String connectionString, out String modelXML)
        {
            s_modelXmlTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 16), db2u.d.a.IFDEBUG, 1, s_traceComponent, 0);
            modelXML = System.String.Empty;
            // When this call yields null, modelXML stays String.Empty and no lookup is attempted.
            IBM.Data.Tools.db2vmdlx.d modelhelper = IBM.Data.Tools.db2vmdlx.d.a(null);
            if (modelhelper != null)
            {
                // An empty string selects the parameterless overload, while a null
                // connectionString throws NullReferenceException here.
                if (connectionString.Length == 0)
                {
                    modelXML = modelhelper.b();
                }
                else
                {
                    modelXML = modelhelper.b(connectionString);
                }
            }
            s_modelXmlTrace.a(0, 0);
        }

        /// <summary>
        /// Run parameter value input dialog
        /// </summary>
        /// <param name="paramXML"></param>
        /// <param name="msg"></param>
        /// <param name="retn"></param>
        public void RunParameterValueDialog(String dataset, String paramXML, out String msg, out int retn)
        {
            // Return codes set below: 0 on success, and also when neither parameter node exists; 1
            // on Cancel; 2 when there are no result nodes or none qualify; 3 for any other dialog
            // result.
            msg = String.Empty;
            retn = 0;
            XmlDocument xdoc = new XmlDocument();
            // Malformed paramXML raises XmlException to the caller before any return code is set.
            xdoc.LoadXml(paramXML);
            XmlNode node = xdoc.SelectSingleNode(ServerCatalogAccessor.DecodeString("ParameterNodeString", 18));
            if (node == null)
            {
                node = xdoc.SelectSingleNode(ServerCatalogAccessor.DecodeString("AltParameterNodeString", 18));
                if (node == null)
                {
                    // Returns with retn still 0 and msg empty, which the caller sees the same as a
                    // successful run that collected no values.
                    return;
                }
            }

            // These nodes are searched relative to whichever parameter node was found, primary or
            // alternate.
            XmlNodeList nodeList = node.SelectNodes(ServerCatalogAccessor.DecodeString("ResultNodeString", 18));
            if (nodeList == null || nodeList.Count == 0)
            {
                retn = 2;
                return;
            }

            // Calculate the sorted parameter marker index for each parameter definition
            SortedList sortedParams = new SortedList();
            // markerIndex counts every result node, qualifying or not, so the value passed for a
            // parameter is its zero-based position in document order. For modes [other, match,
            // other, match], the matching parameters get 1 and 3.
            int markerIndex = 0;
            ArrayList paramList = new ArrayList(nodeList.Count);
            foreach (XmlNode paramNode in nodeList)
            {
                IBM.Data.Tools.db2vcmui.nongui.f param = new IBM.Data.Tools.db2vcmui.nongui.f(paramNode);
                // Because markerIndex always equals paramList.Count here, Insert acts as an
                // append, and paramList keeps every node in document order.
                paramList.Insert(markerIndex, param);
                String paramMode = param.i();
                // The mode is compared, case-sensitively, with two strings loaded through
                // CNLS.loadString; only parameters matching either one go into the dialog.
                if (paramMode.Equals(IBM.Data.Tools.Utilities.Common.CNLS.loadString(ServerCatalogAccessor.DecodeString("Index", 18)))
                    || paramMode.Equals(IBM.Data.Tools.Utilities.Common.CNLS.loadString(ServerCatalogAccessor.DecodeString("IndexAlternate", 18))))
                {
                    // Calculate the parameter index
                    param.a(markerIndex);
                    // SortedList throws ArgumentException when two parameters yield the same key,
                    // and ArgumentNullException for a null key, so keys must be unique and
                    // non-null.
                    sortedParams.Add(param.f(), param);
                }
                markerIndex++;
            }

            // Code 2 also covers the case where result nodes exist but none has a qualifying mode.
            if (sortedParams.Count == 0)
            {
                retn = 2;
                return;
            }

            // The dialog gets only qualifying parameters, ordered by their SortedList keys rather
            // than by document order.
            ParamValueInputDialog inputDialog = new ParamValueInputDialog(sortedParams);

            DialogResult dialogResult = inputDialog.ShowDialog();
            // The result was captured before Dispose, so releasing the form here does not affect
            // the checks below.
            inputDialog.Dispose();
            if (dialogResult == DialogResult.Cancel)
            {
                retn = 1;
                return;
            }

            if (dialogResult != DialogResult.OK)
            {
                retn = 3;
                return;
            }

            // Read the inputs from the parameter list and build up the string
            for (int paramIndex = 0; paramIndex < paramList.Count; paramIndex++)
            {
                // This loop walks paramList, which holds every parameter in document order
                // including those not shown in the dialog. It joins the values with no separator,
                // so "a", "" and "b" give "ab".
                IBM.Data.Tools.db2vcmui.nongui.f param = (IBM.Data.Tools.db2vcmui.nongui.f)paramList[paramIndex];
                String paramValue = param.l();
                msg += paramValue;
            }
        }

        /// <summary>
        /// Pass-through to the parse Object identifier method
        /// </summary>
        /// <param name="objectIdentifier"></param>
        /// <returns></returns>
        public void FormatModelIdentifier(String objectIdentifier, out String outIdentifier)
        {
            s_formatIdentifierTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 6), s_traceLevel, 1, s_traceComponent, 210);
            outIdentifier = IBM.Data.Tools.db2vcmui.nongui.utilities.a.b(objectIdentifier);
            s_formatIdentifierTrace.a(210, 0);
        }

        /// <summary>
        /// Pass-through to the Parse User Identifier method
        /// </summary>
        /// <param name="objectIdentifier"></param>
        /// <returns></returns>
        public void ParseUserIdentifier(String objectIdentifier, out String userIdentifier)
        {
            s_parseIdentifierTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 2), s_traceLevel, 1, s_traceComponent, 220);
            userIdentifier = IBM.Data.Tools.db2vcmui.nongui.utilities.a.a(objectIdentifier);
            s_parseIdentifierTrace.a(220, 0);
        }

        /// <summary>
        /// Get the Quoted name for a generic Object
        /// </summary>
        /// <param name="inName"></param>
        /// <returns></returns>
        public void GetQuotedNameForObject(String inName, out String quotedName)
        {
            s_quotedNameTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 9), s_traceLevel, 1, s_traceComponent, 230);
            quotedName = IBM.Data.Tools.db2vcmui.nongui.utilities.a.h(inName);
            s_quotedNameTrace.a(230, 0);
        }

        /// <summary>
        /// Check to see if the desired managed provider is installed
        /// </summary>
        /// <param name="inProvider"></param>
        /// <returns></returns>
        public bool IsProviderInstalled(String inProvider)
        {
            s_providerTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 5), db2u.d.a.IFDEBUG, 1, s_traceComponent, 0);
            System.Data.Common.DbProviderFactory factory = null;
            try
            {
                // GetFactory throws ArgumentException for an unregistered name, and
                // ArgumentNullException, a subclass, for null; both are caught and produce false.
                // Other exception types are not caught.
                factory = System.Data.Common.DbProviderFactories.GetFactory(inProvider);
            }
            catch(ArgumentException e)
            {
                s_providerTrace.c(0, e.Message);
            }
            // True only when a factory object was actually obtained.
            bool Result = (null == factory ? false : true);
            s_providerTrace.a(0, ((!Result) ? 0 : 1));
            return Result;
        }

        /// <summary>
        /// Force to persist the cache object
        /// </summary>
        [Obsolete]
        public void ForceCacheSave()
        {
            // No cache is saved here; the method only makes the paired opening and closing calls.
            s_cacheSaveTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 0), db2u.d.a.IFDEBUG, 1, s_traceComponent, 0);
            s_cacheSaveTrace.a(0, 0);
        }

        /// <summary>
        /// Check to see if the connection is open
        /// </summary>
        /// <param name="inServiceProvider"></param>
        /// <returns></returns>
        public void ConnectionIsOpenAndSupportsThisScriptType(IBM.Data.Tools.db2vstrt.IServiceProvider inServiceProvider, String inConnectionName, String scriptExtension, out bool isConnectionOpen, out bool supportsScriptType)
        {
            DataConnection pDataConnection;
            isConnectionOpen = false;
            // Starts from closed and supporting, so any failure below leaves supportsScriptType
            // true.
            supportsScriptType = true;
            try
            {
                // If the passed object does not implement the OLE IServiceProvider, this cast
                // throws InvalidCastException, which the empty catch swallows. The outputs are
                // then false and true.
                Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)inServiceProvider;
                if (IBM.Data.Tools.db2vcnui.MVSDataHelpers.a(oleServiceProvider, inConnectionName, out pDataConnection))
                {
                    // The state is read only when the lookup returned true; otherwise
                    // isConnectionOpen keeps false.
                    isConnectionOpen = pDataConnection.State == DataConnectionState.Open;
                }

                // A closed connection is never asked about script support, so it is reported as
                // closed and supporting.
                if (isConnectionOpen)
                {
                    String connectionProvider;
                    String connectionString;
                    if (IBM.Data.Tools.db2vcnui.MVSDataHelpers.a(oleServiceProvider, inConnectionName,
                        out connectionProvider, out connectionString))
                    {
                        // Check to see if the provider of this connection supports the script type
                        IBM.Data.Tools.Provider.Common.VSProviderFactory provFactory = new IBM.Data.Tools.Provider.Common.VSProviderFactory();
                        IBM.Data.Tools.Provider.Common.VSConnection supportedConnection =
                            provFactory.CreateConnection(connectionString, connectionProvider);
                        // Support is decided by the VSConnection built from the connection's
                        // provider and connection string, not by the extension alone.
                        supportsScriptType = supportedConnection.SupportsScriptType(scriptExtension);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Helper function to retrieve DB2 UDB product path
        /// </summary>
        /// <returns></returns>
        public static String GetDB2Path()
        {
            db2u.b pathTrace = new db2u.b(ServerCatalogAccessor.DecodeString("ClassName", 2), db2u.d.a.IFDEBUG, 1, s_traceComponent);
            String installPath = null;

            try
            {
                // When the first query returns null, a DB2ConnPool is constructed and discarded,
                // and the static query runs again; only the second result is used.
                installPath = IBM.Data.DB2.DB2ConnPool.InternalOperation7();
                if (installPath == null)
                {
                    new IBM.Data.DB2.DB2ConnPool();
                    installPath = IBM.Data.DB2.DB2ConnPool.InternalOperation7();
                }
            }
            catch (MissingMethodException e)
            {
                pathTrace.a(0, e.ToString(), Marshal.GetHRForException(e));
            }
            pathTrace.a(0, 0);
            // May be null, so callers must expect that. LaunchDB2Tool, for example, then fails
            // inside Path.Combine.
            return installPath;
        }

        /// <summary>
        /// Read the whole content of a text file, returns null if the file can not be read
        /// </summary>
        /// <param name="filePath"></param>
        public static string ReadFileContents(string filePath)
        {
            s_readFileTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 6), db2u.d.a.IFDEBUG, 1, s_traceComponent, 0);
            String contents = null;
            // A null, empty or whitespace-only path returns null without touching the file system.
            if (filePath == null || filePath.Trim() == "")
            {
                s_readFileTrace.a(1, 0);
                return contents;
            }
            StringBuilder contentBuilder = new StringBuilder();
            // Each line is rewritten with Environment.NewLine, so line endings are normalized and
            // a trailing newline is always added. On Windows, "a\nb" becomes "a\r\nb\r\n", and an
            // empty file gives "" rather than null.
            System.IO.StringWriter contentWriter = new System.IO.StringWriter(contentBuilder);
            try
            {
                try
                {
                    // FileMode.Open throws when the file is missing; the catch below absorbs that
                    // failure and any other.
                    using (FileStream fileStream = new FileStream(filePath,
                                                        FileMode.Open, FileAccess.Read))
                    using (StreamReader reader = new StreamReader(fileStream))
                    {
                        String line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            contentWriter.WriteLine(line);
                        }
                    }

                    // contents is assigned only after the whole file was read, so a failure
                    // partway through returns null rather than partial text.
                    contents = contentBuilder.ToString();
                }
                catch (Exception e1)
                {
                    // Errors go only to the console and are not rethrown; the caller sees a null
                    // result.
                    Console.WriteLine(e1.Message);
                    Console.WriteLine(e1.StackTrace);
                }
            }
            finally
            {
                // Runs on every path after the argument guard, whether the read succeeds or fails.
                s_readFileTrace.a(0, 0);
            }
            return contents;
        }

        /// <summary>
        /// Common logging utility to write the specified file to the specified writer
        /// </summary>
        /// <param name="inDumpFilePath"></param>
        /// <param name="writer"></param>
        /// <returns></returns>
        public static bool CopyFileToWriter(string inDumpFilePath, System.IO.StringWriter writer)
        {
            s_copyFileTrace.a(ServerCatalogAccessor.DecodeString("ClassName", 14), db2u.d.a.IFDEBUG, 1, s_traceComponent, 0);
            bool result = true;
            // A null or blank path returns false before any file is opened.
            if (inDumpFilePath == null)
            {
                s_copyFileTrace.a(1, 0);
                return false;
            }
            if (inDumpFilePath.Trim() == "")
            {
                s_copyFileTrace.a(1, 0);
                return false;
            }

            try
            {
                try
                {
                    // Lines are copied straight into the caller's writer. If reading fails partway
                    // through, the lines already written stay there and the result is false.
                    using (FileStream fileStream = new FileStream(inDumpFilePath,
                                                        FileMode.Open, FileAccess.Read))
                    using (StreamReader reader = new StreamReader(fileStream))
                    {
                        String line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // A null writer throws here on the first line and is caught below, so
                            // the result is false. For an empty file the writer is never used and
                            // the result is true.
                            writer.WriteLine(line);
                        }
                    }
                }
                catch (Exception e1)
                {
                    Console.WriteLine(e1.Message);
                    Console.WriteLine(e1.StackTrace);
                    // Only this catch clears the flag, so false after the guards always means an
                    // exception happened while opening or reading the file.
                    result = false;
                }
            }
            finally
            {
                s_copyFileTrace.a(0, 0);
            }
            return result;
        }
    }
}
