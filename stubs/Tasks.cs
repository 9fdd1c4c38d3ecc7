// Stand-ins for the product's task system: IBM.Data.Tools.Task.Common (scripts run as tasks),
// and the legacy IBM.Data.Tools.db2vtask / db2vdbtk (the CLR assembly install task).
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Threading;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.Task.Common
{
    public enum TaskCompletionCode { Success = 0, Failure = 1 }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message) { Message = message; }
        public string Message { get; private set; }
    }

    public class ResultsetEventArgs : EventArgs
    {
        public ResultsetEventArgs(int rows) { Rows = rows; }
        public int Rows { get; private set; }
    }

    public class TaskCompletedEventArgs : EventArgs
    {
        public TaskCompletedEventArgs(TaskCompletionCode code) { CompletionCode = code; }
        public TaskCompletionCode CompletionCode { get; private set; }
    }

    /// <summary>Receives a task's result sets, messages and completion.</summary>
    public abstract class TaskRequestorBase
    {
        public virtual bool a(object sender, ResultsetEventArgs e) { return true; }
        public virtual bool a(object sender, MessageEventArgs e) { return true; }
        public virtual bool a(object sender, TaskCompletedEventArgs e) { return true; }
    }

    /// <summary>Runs tasks on worker threads.</summary>
    public class TaskManager
    {
        internal void Run(ThreadStart work)
        {
            new Thread(work).Start();
        }
    }

    public class Task
    {
        private readonly string m_guid = System.Guid.NewGuid().ToString();

        public string GetGuid() { return m_guid; }
    }

    /// <summary>Runs a script on a connection, statement by statement.</summary>
    public class TaskExecuteScript : Task
    {
        private readonly string m_script;
        private readonly string m_terminator;
        private readonly TaskRequestorBase m_requestor;
        private readonly TaskManager m_manager;

        public TaskExecuteScript(VSConnection connection, string script, string terminator,
            TaskRequestorBase requestor, TaskManager manager)
        {
            VsConnInst = connection;
            m_script = script;
            m_terminator = string.IsNullOrEmpty(terminator) ? ";" : terminator;
            m_requestor = requestor;
            m_manager = manager;
        }

        public VSConnection VsConnInst { get; private set; }

        /// <summary>The title the IDE's task list shows; nothing shows it here.</summary>
        public void SetTaskTitle(string title) { }

        public void RunAsync()
        {
            m_manager.Run(Run);
        }

        private void Run()
        {
            TaskCompletionCode code = TaskCompletionCode.Success;
            DbConnection connection = VsConnInst.DbConnectionInst;
            try
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                foreach (string part in m_script.Split(new[] { m_terminator }, StringSplitOptions.None))
                {
                    string statement = part.Trim();
                    if (statement.Length > 0)
                    {
                        m_requestor.a(this, new MessageEventArgs(RunStatement(connection, statement)));
                    }
                }
            }
            catch (Exception e)
            {
                code = TaskCompletionCode.Failure;
                m_requestor.a(this, new MessageEventArgs(e.Message));
            }
            finally
            {
                connection.Close();
            }
            m_requestor.a(this, new TaskCompletedEventArgs(code));
        }

        private string RunStatement(DbConnection connection, string statement)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = statement;
                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        return statement + ": " + reader.RecordsAffected + " row(s) affected." + Environment.NewLine;
                    }
                    int rows = 0;
                    while (reader.Read())
                    {
                        rows++;
                    }
                    m_requestor.a(this, new ResultsetEventArgs(rows));
                    return statement + ": " + rows + " row(s) read." + Environment.NewLine;
                }
            }
        }
    }
}

namespace IBM.Data.Tools.db2vtask
{
    /// <summary>The legacy task manager.</summary>
    public class c
    {
        private static readonly c s_instance = new c();

        public static c a() { return s_instance; }
    }

    /// <summary>Legacy task listener: result sets (j), messages (b) and completion (f).</summary>
    public abstract class d
    {
        public virtual bool a(object sender, j e) { return true; }
        public virtual bool a(object sender, b e) { return true; }
        public virtual bool a(object sender, f e) { return true; }
    }

    public class j : EventArgs { }

    public class b : EventArgs
    {
        public string a;
    }

    public class f : EventArgs
    {
        public int a;
    }

    /// <summary>A legacy task: a() runs it, i() is its guid.</summary>
    public interface l
    {
        void a();
        string i();
    }
}

namespace IBM.Data.Tools.db2vdbtk
{
    /// <summary>Makes the install task of a CLR assembly.</summary>
    public class f
    {
        /// <summary>The task that installs the assembly file for the connection; null when the model has no such connection.</summary>
        public i a(string connectionName, string assemblyFile, string subFolder, string options,
            db2vtask.d listener, db2vtask.c manager)
        {
            if (IBM.Data.Tools.VSCache.Model.createMaster().Find(connectionName) == null)
            {
                return null;
            }
            return new i(assemblyFile, subFolder, listener);
        }
    }

    /// <summary>Copies an assembly file into &lt;DB2PATH&gt;/function[/subFolder].</summary>
    public class i : db2vtask.l
    {
        private readonly string m_file;
        private readonly string m_subFolder;
        private readonly db2vtask.d m_listener;
        private readonly string m_guid = Guid.NewGuid().ToString();

        public string d = "";   // installed path
        public string e = "";   // messages
        public int a;           // completion code
        public string f = "";   // error text

        internal i(string file, string subFolder, db2vtask.d listener)
        {
            m_file = file;
            m_subFolder = subFolder ?? "";
            m_listener = listener;
        }

        void db2vtask.l.a()
        {
            try
            {
                new IBM.Data.DB2.DB2ConnPool();
                string folder = Path.Combine(Path.Combine(IBM.Data.DB2.DB2ConnPool.InternalOperation7(), "function"), m_subFolder);
                Directory.CreateDirectory(folder);
                string target = Path.Combine(folder, Path.GetFileName(m_file));
                File.Copy(m_file, target, true);
                d = target;
                e = "Installed " + m_file + " as " + target + ".";
                a = 0;
            }
            catch (Exception ex)
            {
                f = ex.Message;
                e = ex.Message;
                a = 1;
            }
            m_listener.a(this, new db2vtask.b { a = e });
            m_listener.a(this, new db2vtask.f { a = a });
        }

        string db2vtask.l.i() { return m_guid; }
    }
}
