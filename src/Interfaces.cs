/*
 * Declares the COM-visible, IUnknown-based interfaces that the helper classes implement and that
 * the host reaches by reflection. They cover catalog access with its change callback, string
 * loading, the object-creation, procedure and extension wizards, the command helper, and task
 * execution with its listener. Most results come back through out parameters, often next to a bool
 * return. The two listener interfaces run the other way: the caller implements them and hands them
 * in, as the host does with its single HostListener.
 */
using System;
using System.Runtime.InteropServices;

namespace IBM.Data.Tools.db2vc2cs
{
    /// <summary>
    /// The COM interfaces through which the IDE and its add-in call the helpers.
    /// </summary>
    [ComVisible(true)]
    [Guid("36d197ca-eac9-46e7-8e7f-b6a46766116d")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServerCatalogAccessor
    {
        /// <summary>
        /// The catalog comes back as a COM interface pointer. If its class is in the helper library
        /// and not yet cached, the host's Print caches it, so later ICatalog commands on that class
        /// reach this same object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        ICatalog getCatalogInstance();
    }

    /// <summary>
    /// Each interface here is IUnknown-based, so a compiled COM client binds by vtable slot in
    /// declaration order. Reordering, inserting or removing members changes which method such a
    /// client ends up calling.
    /// </summary>
    [ComVisible(true)]
    [Guid("989f08c2-136d-4329-aca2-59f174a23ba0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICatalog
    {
        /// <summary>
        /// The host passes its shared HostListener for ICatalogListener parameters, and that
        /// listener prints every catalogChanged call it receives.
        /// </summary>
        void addCatalogListener(ICatalogListener l);
        void removeCatalogListener(ICatalogListener l);
        string getCatalog();
        void setCatalog(string catalog);
    }

    [ComVisible(true)]
    [Guid("76ddd55b-0d22-4f19-bc22-e5dbdd26245e")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICatalogListener
    {
        void catalogChanged(string catalog);
    }

    [ComVisible(true)]
    [Guid("4ef062a3-17b4-4f8e-b257-8b0c8e73e8f0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ILoadStringHelper
    {
        /// <summary>
        /// The host prints both the bool result and the loadedString out value.
        /// </summary>
        bool DoLoadString(String stringId, out String loadedString);
    }

    [ComVisible(true)]
    [Guid("1a668df9-83aa-4e35-8ed9-98d4cd5d307c")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGeneralWizHelper
    {
        /// <summary>
        /// All four create wizards share one shape. A connection name goes in, and the schema, the
        /// object name and a return code come back through out parameters.
        /// </summary>
        void RunNewTableScriptWizard(string connectionName, out string schemaName, out string tableName, out int retval);
        void RunNewViewScriptWizard(string connectionName, out string schemaName, out string viewName, out int retval);
        void RunNewTriggerScriptWizard(string connectionName, out string schemaName, out string triggerName, out int retval);
        void RunNewIndexScriptWizard(string connectionName, out string schemaName, out string indexName, out int retval);
    }

    [ComVisible(true)]
    [Guid("acc99abd-7603-4667-93eb-6da711582ee5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISPWizHelper
    {
        /// <summary>
        /// RunWizard appears on ISPWizHelper, ISPClassWizHelper and IUDFWizHelper. For a class that
        /// implements more than one of them, the host calls the first interface method it finds
        /// with that name.
        /// </summary>
        void RunWizard(string defaultSchemaName, string projectLanguage, string db2SqlType, out int nResult);
        void RunWizard2(string language, out string cs, out string vb, out int nResult);
    }

    [ComVisible(true)]
    [Guid("25f98221-e4e5-4e36-b41c-1e684e5cf723")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISPClassWizHelper
    {
        void RunWizard(string defaultSchemaName, string projectLanguage, string db2SqlType, out int nResult);
        void RunCSProcClassWizard(string defaultSchemaName, out string csClass, out int nResult);
        /// <summary>
        /// The eight inputs describe the procedure and the external CLR method it names. The
        /// generated script and source text come back as outs. The Adv variant takes the same
        /// parameters.
        /// </summary>
        void RunProcedureScriptWizard(string schemaName, string procedureName, string assemblyName, string className,
            string methodName, string parameterList, string dataAccess, string options,
            out string scriptText, out string sourceText, out int nResult);
        void RunProcedureScriptWizardAdv(string schemaName, string procedureName, string assemblyName, string className,
            string methodName, string parameterList, string dataAccess, string options,
            out string scriptText, out string sourceText, out int nResult);
        /// <summary>
        /// This takes a whole existing script instead of its parts and returns the same three
        /// outputs.
        /// </summary>
        void ModifyProcedureScriptWizard(string existingScript, out string scriptText, out string sourceText, out int nResult);
        void ModifyProcedureScriptWizardAdv(string existingScript, out string scriptText, out string sourceText, out int nResult);
    }

    [ComVisible(true)]
    [Guid("33775489-5dca-4372-ab7a-75062a8b3f24")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUDFWizHelper
    {
        void RunWizard(string prjPath, string strSelectedTestproject, string firstProjectName, out int ret);
        void RunWizard2(string prjPath, out string strPathToDotNetProject, out string strSelectedTestproject, out int ret);
    }

    [ComVisible(true)]
    [Guid("5abf51c8-8ce2-4e92-926b-d587b76ad844")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICommandHelper2
    {
        void ShowDevCenter();
        void ShowControlCenter();
        void ShowReplicationCenter();
        void ShowCommandCenter();
        void ShowTaskCenter();
        void ShowHealthCenter();
        void ShowJournalCenter();
        void ShowInfoCenter();
        void ShowLicenseCenter();
        void ShowODS();
        void ShowODA();
        void ShowIDA();
        void ShowQueryTuner();
        void LaunchOptimTool(String optimtool, String optimtoolargs);
        bool IsCommandCenterDefined();
        void SelectConnection(String connlist, out String Result);
        void CollectGarbage();
        void GetOptionsFileName(out String Result);
        void GetOptionsFileXML(out String Result);
        void SetOptionsFileXML(String inValue);
        void IsAddinAvailable(out bool Result);
        void GetXMLEncoding(out String Result);
        /// <summary>
        /// The font name and em size go in and come back as outs. From the command line the host
        /// converts the size with the invariant culture, so "10.5" is read as 10.5.
        /// </summary>
        void MyChooseFont(string inFontName, float inEmSize, out String resFontName, out float resEmSize);
        void ConvertConnectionXML(String oldIdentifier, String newIdentifier, String connectionString, out String connString);
        void GetModelXML(String connectionString, out String modelXML);
        void RunParameterValueDialog(String dataset, String paramXML, out String msg, out int retn);
        void FormatModelIdentifier(String objectIdentifier, out String outIdentifier);
        void ParseUserIdentifier(String objectIdentifier, out String userIdentifier);
        void GetQuotedNameForObject(String inName, out String quotedName);
        bool IsProviderInstalled(String inProvider);
        void ForceCacheSave();
        /// <summary>
        /// The host satisfies this parameter with its IdeProxy, whose CanCastTo accepts this
        /// db2vstrt IServiceProvider type.
        /// </summary>
        void ConnectionIsOpenAndSupportsThisScriptType(IBM.Data.Tools.db2vstrt.IServiceProvider inServiceProvider,
            String inConnectionName, String scriptExtension, out bool isConnectionOpen, out bool supportsScriptType);
    }

    [ComVisible(true)]
    [Guid("209d348f-f4b5-49ae-820d-89cd421b4dd9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITaskHelper3
    {
        /// <summary>
        /// The host keeps one instance per class. A listener set here therefore stays on that
        /// instance for later ExecuteTaskAsync, HasTaskCompleted or GetCompletionCode commands.
        /// </summary>
        bool GetCompletionCode(out int completionCode);
        bool GetOutputMessages(out String messages);
        /// <summary>
        /// The listener is marshalled in only, as a COM interface pointer.
        /// </summary>
        bool setTaskExecutionListener([MarshalAs(UnmanagedType.Interface), In] ITaskExecutionListener listener);
        [return: MarshalAs(UnmanagedType.Interface)]
        ITaskExecutionListener getTaskExecutionListener();
        bool GetConnXML(string connectionName, out string connectionInfo);
        bool ExecuteTask(string connectionName, string script, string terminator, string A_3, string title, out int completionCode, out string messages);
        bool ExecuteTaskAsync(string connectionName, string script, string terminator, string A_3, string title, out string taskGuid);
        /// <summary>
        /// This returns four values through outs: the installed path, the messages, the completion
        /// code and the error text.
        /// </summary>
        bool InstallCLRAssembly(string connectionName, string assemblyFile, string subFolder, string A_3, out string installedPath, out string messages, out int completionCode, out string errorText);
        bool HasTaskCompleted();
    }

    [ComVisible(true)]
    [Guid("9d0b7374-fd4f-4346-a0ed-0bb4142fb57f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITaskExecutionListener
    {
        /// <summary>
        /// Both callbacks identify the task by its guid string, matching the taskGuid that
        /// ExecuteTaskAsync hands out.
        /// </summary>
        void taskMessageAdded(string sTaskGuid, string strSomeMessage);
        void taskCompleted(string sTaskGuid, Int32 sCompletionCode);
    }
}
