/*
 * Exposes a COM-visible helper that lets unmanaged callers look up connection information by name,
 * run a script on a connection either blocking or in the background, and run an install task built
 * from an assembly file and sub-folder. Each entry method builds a fresh listener object,
 * registers it with a newly created task and starts the task. The task system then calls the
 * listener's overridden a methods, which gather messages under a lock, record the completion code
 * and forward both to any ITaskExecutionListener attached. ExecuteTask blocks on a manual-reset
 * event that ExecCompletionListener sets on completion, while ExecuteTaskAsync forwards events to
 * the listener given earlier through setTaskExecutionListener. The instance fields hold only the
 * most recent task and listener, so the parameterless GetCompletionCode, GetOutputMessages and
 * HasTaskCompleted report on the last InstallCLRAssembly call and nothing else.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using IBM.Data.Tools.db2vtask;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Threading;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Task.Common;

using IBM.Data.Tools.db2vutlx;
using IBM.Data.Tools.VSCache;
using IBM.Data.Tools.db2vdbtk;
using System.Data;
using trace = IBM.Data.Tools.db2vutlx.d;
namespace IBM.Data.Tools.db2vc2cs
{
    ///<summary>
    ///<para>
    /// Exposes methods to fetch connection objects given a connectino name. 
    ///
    /// Exposes methods to execute alternatively a Db2 Utility.
    ///</para>
    ///</summary>
    /// 
    [Guid("c64bef36-42ff-401a-af0a-d22df0bdb265")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("IBM.db2vc2cs.TaskHelper.3")]
    public partial class TaskHelper : ITaskHelper3
    {

        /// <summary>
        /// Passed as the classname argument of the m_trace calls in the outer class and in every
        /// nested class except _VSMasterConnectionExtention, which declares its own; it is computed
        /// once, when the type is first used.
        /// </summary>
        static string classname = ServerCatalogAccessor.DecodeString("", 16);


        /// <summary>
        /// Listener supplied by the COM caller through setTaskExecutionListener. Only
        /// ExecuteTaskAsync forwards task events to it, and the reference is copied when that call
        /// starts, so setting a new listener later does not affect a task that is already running.
        /// </summary>
        ITaskExecutionListener taskExt;

        static trace m_trace = new trace();

        /// <summary>
        /// Holds the integer 1 cast to trace.a; every entry call to m_trace.a in the file passes
        /// this same value.
        /// </summary>
        static trace.a loglevel = (trace.a)1;




        /// <summary>
        /// Guid of the task most recently started by ExecuteTaskAsync; the constructor sets it to
        /// empty and each later asynchronous call overwrites it.
        /// </summary>
        string Guid;

        /// <summary>
        /// Filled by the most recent InstallCLRAssembly or script call and replaced by the next
        /// one, so one TaskHelper instance follows a single task at a time; legacyListener stays
        /// null until InstallCLRAssembly runs.
        /// </summary>
        db2vtask.c taskManager;
        db2vdbtk.f taskFactory;
        taskExec legacyListener;
        taskHelperExec scriptListener;
        TaskExecuteScript scriptTask;
        db2vdbtk.i installTask;
        



        ///<summary>
        ///<para>
        /// Constructor.
        ///</para>
        ///</summary>

        public TaskHelper()
        {
            Int32 mid = 1;
            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 10);

            Guid = "";
            m_trace.a(10, 0);

        }

/// <summary>

/// <para>

/// Gets the completion code for the task.

/// </para>

/// </summary>

/// <param name="completionCode">Completion code out parameter</param>

/// <returns>

/// <para>

/// Always returns true.

/// </para>

/// </returns>

        // get completion code
        public bool GetCompletionCode(out int completionCode)
        {
            

            Int32 mid = 1;
            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 20);

            // Reads the code from the listener of the last InstallCLRAssembly call. Before any
            // such call it reports 0, and script tasks started by ExecuteTask or ExecuteTaskAsync
            // are not reflected here.
            completionCode = legacyListener != null ? legacyListener.GetCompletionCode() : 0;

            m_trace.a(20, 0);
            return true; 
        }

/// <summary>

/// <para>

/// Gets the output messages for the task.

/// </para>

/// </summary>

/// <param name="messages">Message strings out parameter</param>

/// <returns>

/// <para>

/// Always returns true.

/// </para>

/// </returns>

        // get output messages

        public bool GetOutputMessages(out String messages)
        {
            Int32 mid = 7;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 30);

            // Same source as GetCompletionCode: the messages gathered by the install listener, or
            // an empty string when no install has run. The listener joins successive messages into
            // one string rather than keeping a list.
            messages = legacyListener != null ? legacyListener.GetOutputMessages() : "";

            m_trace.a(30, 0);
            return true;
        }

/// <summary>

/// <para>

/// Sets the ITaskExecutionListener instance reference. 

/// </para>

/// </summary>

/// <param name="listener">The ITaskExecutionListener interface pointer.</param>

/// <returns>

/// <para>

/// Always returns true.

/// </para>

/// </returns>

        public bool setTaskExecutionListener([MarshalAs(UnmanagedType.Interface), In]ITaskExecutionListener listener)
        {
            Int32 mid = 1;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 40);

            // Only stored here; the reference is copied into a new script listener at the start of
            // each ExecuteTaskAsync call.
            taskExt = listener;

            m_trace.a(40, 0);

            return true;

        }

/// <summary>

/// <para>

/// Gets the ITaskExecutionListener interface pointer from the TaskHelper.

/// </para>

/// </summary>

/// <returns>

/// <para>

/// The ITaskExecutionListener pointer is returned.

/// </para>

/// </returns>

        [return: MarshalAs(UnmanagedType.Interface)]
        public ITaskExecutionListener getTaskExecutionListener()
        {
            

            Int32 mid = 15;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 50);

            m_trace.a(50, 0);
            // Returns whatever was last set, or null if setTaskExecutionListener was never called.
            return taskExt;

        }

/// <summary>

/// <para>

/// Gets the connection information for the specified connection name from the connection cache.

/// </para>

/// </summary>

/// <param name="connectionName">The name of the connection for which the connection information is required.</param>

/// <param name="connectionInfo">Out parameter containing connection information as a string.</param>

/// <returns>

/// <para>

/// Returns True.

/// </para>

/// </returns>

        public bool GetConnXML(string connectionName, out string connectionInfo)
        {
            ConnectionServerDataAccess dataAccess;
            Int32 mid = 18;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 70);

            // Stays empty unless getConnection finds a matching name. An unknown connection still
            // returns true with an empty string, so callers must test the string rather than the
            // result.
            connectionInfo = "";
            // A new accessor is built for each call; it has no instance fields, so nothing is
            // shared between lookups.
            dataAccess = new ConnectionServerDataAccess();
            dataAccess.getConnection(connectionName, out connectionInfo);

            m_trace.a(70, 0);
            return true;
        }

        /// <summary>
        /// Runs a script on the given connection and waits until it has completed.
        /// </summary>
        public bool ExecuteTask(string connectionName, string script, string terminator, string A_3, string title, out int completionCode, out string messages)
        {
            TaskServerDataAccess dataAccess;
            EventWaitHandle waitHandle;
            ExecCompletionListener completionListener;
            Int32 mid = 11;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 0);
            m_trace.c(0, script);

            try
            {
                completionCode = 0;
                messages = "";

                dataAccess = new TaskServerDataAccess();
                // Manual reset keeps the event signalled once it is set, so WaitOne below still
                // returns when the task completes before this thread starts waiting.
                waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

                scriptListener = new taskHelperExec();
                // Events flow from the task to scriptListener to completionListener: the script
                // listener's completion handler calls taskCompleted on completionListener, which
                // sets waitHandle. Because this private listener takes the place of taskExt, a
                // caller's listener gets no callbacks from ExecuteTask.
                completionListener = new ExecCompletionListener(waitHandle);
                scriptListener.setTaskExecutionListener(completionListener);

                m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));
                // The connection name is passed as given; ExecuteTaskAsync and InstallCLRAssembly
                // first pass theirs through getDatabaseConnection.
                scriptTask = dataAccess.createTaskExecuteScript(script, terminator, scriptListener, VSServiceProvider.TaskManagerInst, connectionName, A_3);

                // A null result means the data access layer built no task; it becomes a
                // TaskNotCreatedException, which the catch below hands back to the caller.
                if (scriptTask == null)
                {
                    throw new TaskNotCreatedException();
                }

                scriptTask.SetTaskTitle(title);
                m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));
                // RunAsync returns before the script finishes; the wait below is what makes this
                // method synchronous.
                scriptTask.RunAsync();
                m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));

                // No timeout is given, so the call returns only after a completion event reaches
                // the listener chain; message events alone do not release it.
                waitHandle.WaitOne(); // signalled by the completion listener
                m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));

                // Read after the wait, when the completion handler has already stored the code and
                // the done flag under the listener's lock; the enum value is cast to int for the
                // COM out parameter.
                completionCode = (int)scriptListener.GetCompletionCode();
                messages = scriptListener.GetOutputMessages();
                waitHandle.Close();
            }
            catch (Exception e)
            {
                // Any failure, including TaskNotCreatedException, is passed with its text to
                // m_trace.a and then thrown on to the COM caller; the out parameters stay at the
                // values already assigned.
                m_trace.a(0, e.ToString(), 0);
                throw e;
            }
            finally
            {
                m_trace.a(70, 0);
            }

            return true;
        }

        /// <summary>
        /// Starts a script on the given connection and returns the guid of the started task.
        /// </summary>
        public bool ExecuteTaskAsync(string connectionName, string script, string terminator, string A_3, string title, out string taskGuid)
        {
            TaskServerDataAccess dataAccess;
            Int32 mid = 6;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 80);

            taskGuid = "";
            try
            {
                dataAccess = new TaskServerDataAccess();
                // A fresh listener is built for each call. The caller's listener in taskExt is
                // attached to it, so message and completion events are forwarded there after this
                // method has returned.
                scriptListener = new taskHelperExec();
                scriptListener.setTaskExecutionListener(taskExt);

                // May rewrite connectionName through the ref parameter; the possibly changed name
                // is the one the task is created with.
                _VSMasterConnectionExtention.getDatabaseConnection(ref connectionName);

                scriptTask = dataAccess.createTaskExecuteScript(script, terminator, scriptListener, VSServiceProvider.TaskManagerInst, connectionName, A_3);

                if (scriptTask == null)
                {
                    throw new TaskNotCreatedException();
                }

                // The task's database connection is opened here only when it is Closed, so the
                // script does not start on a closed connection; every other state is left as it
                // is.
                if (scriptTask.VsConnInst.DbConnectionInst.State == ConnectionState.Closed)
                {
                    scriptTask.VsConnInst.DbConnectionInst.Open();
                }

                scriptTask.SetTaskTitle(title);
                // The guid is read before RunAsync, so it is returned to the caller and stored
                // both in Guid and on the listener before any event from the running task can
                // arrive.
                taskGuid = scriptTask.GetGuid();
                Guid = taskGuid;
                scriptListener.SetGuid(Guid);
                // Starts the script and returns at once. Completion is reported only through
                // taskExt's taskCompleted; HasTaskCompleted on this class does not follow script
                // tasks.
                scriptTask.RunAsync();
            }
            catch (Exception e)
            {
                m_trace.a(0, e.ToString(), 0);
                throw e;
            }

            m_trace.a(80, 0);
            return true;
        }

        /// <summary>
        /// Installs a CLR assembly on the database server of the given connection.
        /// </summary>
        public bool InstallCLRAssembly(string connectionName, string assemblyFile, string subFolder, string A_3, out string installedPath, out string messages, out int completionCode, out string errorText)
        {
            Int32 mid = 9;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 110);

            try
            {
                installedPath = "";
                messages = "";
                completionCode = 0;
                errorText = "";

                // Each call replaces the task manager, the factory and the listener, so results
                // from an earlier install are dropped. legacyListener is what the parameterless
                // GetCompletionCode, GetOutputMessages and HasTaskCompleted read afterwards.
                taskManager = db2vtask.c.a();
                taskFactory = new db2vdbtk.f();
                legacyListener = new taskExec();

                _VSMasterConnectionExtention.getDatabaseConnection(ref connectionName);

                // The resolved connection name, the file, the sub-folder, A_3, the listener and
                // the task manager go to the factory's a method; a null result ends the call with
                // TaskNotCreatedException.
                installTask = taskFactory.a(connectionName, assemblyFile, subFolder, A_3, legacyListener, taskManager);

                if (installTask == null)
                {
                    throw new TaskNotCreatedException();
                }

                ((db2vtask.l)installTask).a();
                // The out values are copied from fields of installTask right after its a call
                // returns, so they hold whatever the task has recorded by then.
                installedPath = installTask.d;
                messages = installTask.e;
                completionCode = installTask.a;
                errorText = installTask.f;
            }
            catch (Exception e)
            {
                m_trace.a(0, e.ToString(), 0);
                throw e;
            }

            m_trace.a(110, 0);
            return true;
        }

        /// <summary>
        /// Returns whether the installation task has completed.
        /// </summary>
        public bool HasTaskCompleted()
        {
            Int32 mid = 6;

            m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 120);

            // When no install has run yet there is nothing to wait on, so true is returned.
            if (legacyListener != null)
            {
                m_trace.a(120, 0);
                return legacyListener.HasTaskCompleted();
            }

            m_trace.a(120, 0);
            return true;
        }

        /// <summary>
        /// Hidden from COM; GetConnXML uses it to turn a connection name into the connection
        /// information string.
        /// </summary>
        [ComVisible(false)]
        public class ConnectionServerDataAccess
        {
            static trace m_trace = new trace();

/// <summary>

/// <para>

/// Constructor.

/// </para>

/// </summary>

            public ConnectionServerDataAccess()
            {
                Int32 mid = 0;


                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 130);
                m_trace.a(130, 0);
            }


/// <summary>

/// <para>

/// Gets the connection information for the specified connection name from the connection cache.

/// </para>

/// </summary>

/// <param name="connectionName">The name of the connection for which the connection information is required.</param>

/// <param name="connectionInfo">Out parameter containing connection information as a string.</param>

	        public void getConnection(String connectionName, out string connectionInfo)
            {
                Model cmgr;
                System.Collections.Generic.List<string> connList;

                Int32 mid = 12;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 150);

                connectionInfo = "";


                // A master model is created on each lookup; no instance is kept between calls.
                cmgr = Model.createMaster();

                connList = cmgr.GetAllVSConnectionNames();

                // Matches names while ignoring case under the current culture, and keeps the
                // spelling stored in the list for the later lookup; for example, a request for
                // mydb finds a listed MyDB and queries MyDB. A null connectionName throws inside
                // the delegate as soon as the list has an entry.
                String connName = connList.Find(
                    delegate(String testString)
                    {
                        return connectionName.Equals(testString, StringComparison.CurrentCultureIgnoreCase);
                    }
                );

                // List.Find returns null when no name matches, which leaves connectionInfo empty;
                // when several names differ only in case, the first in list order wins.
                if (connName != null)
                {
                    connectionInfo = cmgr.GetConnectionInfoString(connName);
                }
                m_trace.a(150, 0);

            }
	    }


        #region ITaskHelper Members

        /// <summary>
        /// Hidden from COM; it is passed to the factory by InstallCLRAssembly, receives the events
        /// of that task, keeps messages and the completion code under a lock on itself, and
        /// forwards them to an optional ITaskExecutionListener.
        /// </summary>
        [ComVisible(false)]
        [Obsolete("This uses the old task system and must be replaced.")]
	    public class taskExec : db2vtask.d
	    {
            /// <summary>
            /// State written by the event overrides and read by the getters under lock (this), so
            /// callers on other threads read values that each override set together.
            /// </summary>
            bool taskDone = false;
            int TaskCompletionCode;


            /// <summary>
            /// The constructor sets it to empty, so the Length test in the message handler is never
            /// reached with null.
            /// </summary>
            String taskMessage = null;

            ITaskExecutionListener taskListener;

            string Guid;

            static trace m_trace = new trace();


            public taskExec()
            {
                Int32 mid = 15;


                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 170);

                taskDone = false;
                TaskCompletionCode = 0;
                taskMessage = "";
                Guid = "";


                m_trace.a(170, 0);

            }

            /// <summary>
            /// This method saves away the ITaskExecutionListener pointer within the object.
            /// </summary>
            /// <param name="listener"></param>
	        public void setTaskExecutionListener(ITaskExecutionListener listener)
            {
                Int32 mid = 14;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 180);
                
                // Locked because the event overrides can read this field while a caller is setting
                // it.
                lock (this)
                {
                    taskListener = listener;
                }

                m_trace.a(180, 0);
                return;
            }

            /// <summary>
            /// This method saves away the guid pointer within the object.
            /// </summary>
            /// <param name="guid"></param>
            public void SetGuid(string guid)
            {
                Int32 mid = 17;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 200);

                lock (this)
                {
                    Guid = guid;
                }

                m_trace.a(200, 0);
                return;
            }

            /// <summary>
            /// This method returns if the task has completed execution.
            /// </summary>
            /// <returns></returns>
            public bool HasTaskCompleted()
            {
                bool bDone = false;
                Int32 mid = 10;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 210);
                
                lock (this)
                {
                    bDone = taskDone;
                }

                m_trace.a(210, bDone ? 1 : 0);
                return bDone;
            }

            /// <summary>
            /// This method returns the task completion code.
            /// </summary>
            /// <returns></returns>
            public int GetCompletionCode()
            {
                int completionCode;
                Int32 mid = 6;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 220);

                completionCode = 0;
                lock (this)
                {
                    completionCode = TaskCompletionCode;
                }

                m_trace.a(220, completionCode);
                return completionCode;
            }

            /// <summary>
            /// This method returns the task output messages.
            /// </summary>
            /// <returns></returns>
            public string GetOutputMessages()
            {
                string taskMessageCopy;
                Int32 mid = 13;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 230);

                taskMessageCopy = null;
                lock (this)
                {
                    taskMessageCopy = taskMessage;
                }

                m_trace.a(230, taskMessage == null ? 0 : 1);
                return taskMessageCopy;
            }

            /// <summary>
            /// virtual overrides of the IBM.Data.Tools.db2vtask results listeners
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="args"></param>
            /// <returns></returns>

            public override bool a(object sender, db2vtask.j args)
            {
                // The event is accepted and true is returned without reading args; nothing is
                // stored or forwarded.
                Int32 mid = 17;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 240);

                m_trace.a(240, 1);

                return true;
            }

            public override bool a(object sender, db2vtask.b args)
            {
                ITaskExecutionListener taskExecCopy =null;
                Int32 mid = 17;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 250);
                

                // Null args, a null a and empty strings are skipped, so only non-empty text is
                // appended or forwarded; skipped events only reach the trace call in the else
                // branch.
                if (args != null && args.a != null && args.a.Length > 0)
                {
                    m_trace.c(215, args.a);
                    taskExecCopy = null;

                    // gather messages

                    lock (this)
                    {
                        // The first message is stored as it is, and each later one is joined on
                        // with the string DecodeString returns for mid; for example, messages A
                        // then B give A, that string, then B.
                        if (taskMessage.Length == 0)
                        {
                            taskMessage = args.a;
                        }
                        else
                        {
                            taskMessage += ServerCatalogAccessor.DecodeString("", mid);
                            taskMessage += args.a;
                        }
                        // The listener reference is copied inside the lock and called after the
                        // lock is released, so the callback does not run while this object is
                        // locked.
                        taskExecCopy = taskListener;

                    }

                    if (taskExecCopy != null)
                    {
                        // The sender is cast to db2vtask.l, so a sender of another type makes the
                        // cast throw; the string from its i() is passed as the first argument of
                        // taskMessageAdded.
                        db2vtask.l doneTask = (db2vtask.l)sender;

                        String Guid = doneTask.i();

                        taskExecCopy.taskMessageAdded(Guid, args.a);

                    }
                }
                else
                {
                    m_trace.c(252, ServerCatalogAccessor.DecodeString("", mid));
                }
                m_trace.a(253, 0);
                return true;
            }

            /// <summary>
            /// Records the completion code from args.a and marks the task done before notifying the
            /// listener, so a listener that calls back into HasTaskCompleted or GetCompletionCode
            /// already sees the final values.
            /// </summary>
            public override bool a(object sender, db2vtask.f args)
            {
                bool result = false;
                ITaskExecutionListener taskExecCopy;
                Int32 mid = 11;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 260);

                try
                {
                    taskExecCopy = null;
                    lock (this)
                    {
                        TaskCompletionCode = args.a;
                        taskDone = true;
                        taskExecCopy = taskListener;
                    }

                    if (taskExecCopy != null)
                    {
                        db2vtask.l doneTask = (db2vtask.l)sender;
                        String Guid = doneTask.i();
                        taskExecCopy.taskCompleted(Guid, args.a);
                    }
                    m_trace.a(260, 0);
                    result = true;
                }
                catch (Exception e)
                {
                    m_trace.a(0, e.ToString(), 0);
                    // Exceptions, including any thrown by the listener callback, go to m_trace.a
                    // and are then thrown on to the task system that raised the event.
                    throw e;
                }
                finally
                {
                    m_trace.a(260, 0);
                }



                return result;
            }
	    }
        #endregion

        #region ITaskHelper3 Members
        /// <summary>
        /// Hidden from COM; both script methods register it with their task. It handles the
        /// TaskRequestorBase events the way taskExec handles the install events, and although its
        /// fields are public, the handlers and getters access them under lock (this).
        /// </summary>
        [ComVisible(false)]
        public class taskHelperExec : TaskRequestorBase
        {
            static trace m_trace = new trace();

            public bool taskDone = false;

            /// <summary>
            /// Holds default(TaskCompletionCode) until the completion handler runs, and
            /// GetCompletionCode reports that value until then.
            /// </summary>
            public TaskCompletionCode completionCode;

            /// <summary>
            /// Starts empty so that the first message replaces it instead of being joined on after
            /// a separator.
            /// </summary>
            public string taskMessage = "";

            public string Guid = "";


            /// <summary>
            /// ExecuteTask sets this to an ExecCompletionListener and ExecuteTaskAsync to the COM
            /// caller's listener, which may be null; when it is null, events are only recorded in
            /// this object.
            /// </summary>
            public ITaskExecutionListener taskExec;
            public taskHelperExec()
            {
                Int32 mid = 9;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 170);


                m_trace.a(170, 0);

            }

            /// <summary>
            /// This method saves away the ITaskExecutionListener pointer within the object.
            /// </summary>
            /// <param name="listener"></param>
            public void setTaskExecutionListener(ITaskExecutionListener listener)
            {
                Int32 mid = 14;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 180);

                lock (this)
                {
                    taskExec = listener;
                }

                m_trace.a(180, 0);
                return;
            }

            /// <summary>
            /// This method saves away the guid pointer within the object.
            /// </summary>
            /// <param name="guid"></param>
            public void SetGuid(string guid)
            {
                Int32 mid = 11;


                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 200);

                lock (this)
                {
                    Guid = guid;
                }
                m_trace.a(200, 0);
                return;
            }

            /// <summary>
            /// This method returns if the task has completed execution.
            /// </summary>
            /// <returns></returns>
            public bool HasTaskCompleted()
            {
                bool bDone = false;

                Int32 mid = 18;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 210);

                lock (this)
                {
                    bDone = taskDone;
                }

                m_trace.a(210, bDone ? 1 : 0);
                return bDone;
            }

            /// <summary>
            /// This method returns the task completion code.
            /// </summary>
            /// <returns></returns>
            public TaskCompletionCode GetCompletionCode()
            {
                TaskCompletionCode completionCodeCopy;
                Int32 mid = 18;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 220);

                completionCodeCopy = default(TaskCompletionCode);
                lock (this)
                {
                    completionCodeCopy = completionCode;
                }

                m_trace.a(220, (int)completionCodeCopy);
                return completionCodeCopy;
            }

            /// <summary>
            /// This method returns the task output messages.
            /// </summary>
            /// <returns></returns>
            public string GetOutputMessages()
            {
                string taskMessageCopy;
                Int32 mid = 5;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 230);

                taskMessageCopy = null;
                lock (this)
                {
                    taskMessageCopy = taskMessage;
                }

                m_trace.a(230, taskMessageCopy == null ? 0 : 1);
                return taskMessageCopy;
            }

            /// <summary>
            /// overrides of the TaskRequestorBase results listeners
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="args"></param>
            /// <returns></returns>
            public override bool a(object sender, ResultsetEventArgs args)
            {
                Int32 mid = 8;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 240);
                // Result-set events are accepted and ignored; returning true is all this handler
                // does.
                m_trace.a(240, 0);

                return true;
            }

            //
            // Event handler for Message events.
            //
            public override bool a(object sender, MessageEventArgs e)
            {
                ITaskExecutionListener taskExecCopy = null;
                Int32 mid = 16;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 0);

                // Only non-empty messages are kept; null args or a null or empty Message fall
                // through to the else branch, which only makes a trace call.
                if (e != null && e.Message != null && e.Message.Length > 0)
                {
                    m_trace.c(0, e.Message);
                    taskExecCopy = null;

                    // gather messages

                    lock (this)
                    {
                        // Same joining rule as in taskExec: the first message is kept as it is,
                        // and each later one is preceded by the string DecodeString returns for
                        // mid.
                        if (taskMessage.Length == 0)
                        {
                            taskMessage = e.Message;
                        }
                        else
                        {
                            taskMessage += ServerCatalogAccessor.DecodeString("", mid);
                            taskMessage += e.Message;
                        }
                        taskExecCopy = taskExec;

                    }

                    if (taskExecCopy != null)
                    {
                        // The sender must be a Task from the common task library, or the cast
                        // throws; its GetGuid supplies the guid passed to the listener.
                        IBM.Data.Tools.Task.Common.Task doneTask = (IBM.Data.Tools.Task.Common.Task)sender;
                        String Guid = doneTask.GetGuid();
                        taskExecCopy.taskMessageAdded(Guid, e.Message);
                    }

                }
                else
                {
                    m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));
                }

                m_trace.a(0, 0);
                return true;

            } // OnMessage(...)


            //
            // Event handler for Completion events. This is where you put your code to indicate to the UI that the task has finished.
            //
            public override bool a(object sender, TaskCompletedEventArgs args)
            {

                bool result = false;
                ITaskExecutionListener taskExecCopy;
                Int32 mid = 8;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 260);

                try
                {
                    taskExecCopy = null;
                    // The code and the done flag are stored before the listener is called. In
                    // ExecuteTask that listener sets the wait handle, so both values are in place
                    // by the time the waiting thread resumes.
                    lock (this)
                    {
                        completionCode = args.CompletionCode;
                        taskDone = true;

                        taskExecCopy = taskExec;
                    }

                    if (taskExecCopy != null)
                    {
                        IBM.Data.Tools.Task.Common.Task doneTask = (IBM.Data.Tools.Task.Common.Task)sender;
                        string Guid = doneTask.GetGuid();

                        // The listener receives the enum's underlying integer value, because the
                        // COM listener interface takes an Int32.
                        taskExecCopy.taskCompleted(Guid, (int)args.CompletionCode);
                    }

                    m_trace.a(260, 1);
                    result = true;
                }
                catch (Exception e)
                {
                    m_trace.a(0, e.ToString(), 0);
                    throw e;
                }
                finally
                {
                    m_trace.a(260, 0);
                }


                return result;
            } // OnCompletion(...)
        }
        /// <summary>
        /// Hidden from COM; it turns the asynchronous task into the blocking ExecuteTask by setting
        /// the event it was built with when taskCompleted arrives.
        /// </summary>
        [ComVisible(false)]
        public class ExecCompletionListener : ITaskExecutionListener
        {
            EventWaitHandle m_waitHandle;
            int m_return;
            static trace m_trace = new trace();

            public ExecCompletionListener(EventWaitHandle waitHandle)
            {
                Int32 mid = 10;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 0);
                // ExecuteTask creates and closes this event; this class only sets it.
                m_waitHandle = waitHandle; // explicit IWaitHandle given to us by caller

                m_trace.a(0, 0);
            }

            /// <summary>
            /// Messages are only passed to the trace calls here; taskHelperExec collects them, and
            /// ExecuteTask reads its taskMessage after the wait.
            /// </summary>
            public void taskMessageAdded(string sTaskGuid, string strSomeMessage)
            {
                Int32 mid = 10;


                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 0);
                if (strSomeMessage != null && strSomeMessage.Length > 0)
                {
                    m_trace.c(0, strSomeMessage);
                }
                else
                {
                    m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));
                }

                m_trace.a(0, 0);

            }

            public void taskCompleted(string sTaskGuid, Int32 sCompletionCode)
            {
                Int32 mid = 4;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 0);
                // When the handle is null the code is not stored and nothing is signalled; only a
                // trace call runs.
                if (m_waitHandle != null)
                {
                    m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));
                    // The code is stored under the lock before Set, so a thread released by the
                    // event that then calls GetReturnCode sees this code.
                    lock (this)
                    {
                        m_return = sCompletionCode;
                        m_waitHandle.Set();  // signal our waiting caller that we are done
                    }
                }
                else
                {
                    m_trace.c(0, ServerCatalogAccessor.DecodeString("", mid));
                }
                m_trace.a(0, 0);
            }

            /// <summary>
            /// Returns 0 until taskCompleted stores a code, and the most recently stored code after
            /// that.
            /// </summary>
            public Int32 GetReturnCode()
            {
                int m_rc;
                Int32 mid = 0;

                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 0);

                m_rc = 0;
                lock (this)
                {
                    m_rc = m_return;
                }

                m_trace.a(0, m_rc);
                return m_rc;
            }
        }

        /// <summary>
        /// Hidden from COM; it resolves a connection name through the Visual Studio data services
        /// before a task is created with that name.
        /// </summary>
        [ComVisible(false)]
        private class _VSMasterConnectionExtention
        {
            static trace m_trace = new trace();
            /// <summary>
            /// Shadows the outer classname, so the m_trace calls in this class pass their own
            /// value.
            /// </summary>
            static String classname = ServerCatalogAccessor.DecodeString("", 15);

            /// <summary>
            /// Resolves the given connection name through the Visual Studio data connection services.
            /// </summary>
            /// <param name="a_connectionName"></param>
            public static void getDatabaseConnection(ref string a_connectionName)
            {

                 Microsoft.VisualStudio.Data.DataExplorerConnectionManager cmgr;
                 Microsoft.VisualStudio.Data.DataProviderManager dataProviderManager;
                 Microsoft.VisualStudio.Data.DataConnectionFactory connectionFactory;

                 int mid = 1;

                 m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 0);


                 // Each service is looked up through VSServiceProvider by the GUID of its type and
                 // cast to that type; an object of another type makes the cast throw, while a null
                 // result is passed on as null.
                 cmgr = (Microsoft.VisualStudio.Data.DataExplorerConnectionManager)VSServiceProvider.GetService(typeof(Microsoft.VisualStudio.Data.DataExplorerConnectionManager).GUID);

                 dataProviderManager = (Microsoft.VisualStudio.Data.DataProviderManager)VSServiceProvider.GetService(typeof(Microsoft.VisualStudio.Data.DataProviderManager).GUID);

                 connectionFactory = (Microsoft.VisualStudio.Data.DataConnectionFactory)VSServiceProvider.GetService(typeof(Microsoft.VisualStudio.Data.DataConnectionFactory).GUID);

                 // May replace a_connectionName through the ref parameter; callers go on with
                 // whatever name this leaves in their variable.
                 IBM.Data.Tools.db2vcnui.MVSDataHelpers.GetDatabaseConnection(cmgr, dataProviderManager, connectionFactory, ref a_connectionName);
                m_trace.a(0, 0);
            }
        }
        #endregion
	}
}
