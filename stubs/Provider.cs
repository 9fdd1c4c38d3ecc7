// Stand-ins for the product's provider layer (Provider.Common, db2vcnui, db2vcutl,
// Provider.Package.Common) and for the IDE's data services (Microsoft.VisualStudio.Data,
// db2vstrt.IServiceProvider). Connections come from the model file through ADO.NET's
// DbProviderFactories.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Xml;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.VSCache;
using Microsoft.VisualStudio.Data;
using OleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSProviderFactory
    {
        public VSConnection CreateConnection(string connectionString, string provider)
        {
            DbConnection connection = DbProviderFactories.GetFactory(provider).CreateConnection();
            connection.ConnectionString = connectionString;
            return new VSConnection(connection);
        }
    }

    public class VSConnection
    {
        internal VSConnection(DbConnection connection)
        {
            DbConnectionInst = connection;
        }

        public DbConnection DbConnectionInst { get; private set; }

        /// <summary>SQL scripts (.sql, .db2) run on every connection.</summary>
        public bool SupportsScriptType(string extension)
        {
            string ext = extension.TrimStart('.').ToLowerInvariant();
            return ext == "sql" || ext == "db2";
        }

        /// <summary>The default script of the type, headed by the connection's database.</summary>
        public string GenerateScript(string scriptType)
        {
            return "-- " + DbConnectionInst.DataSource + Environment.NewLine
                + IBM.Data.Tools.db2vcutl.ScriptTemplates.GetDefaultScript(scriptType);
        }
    }
}

namespace IBM.Data.Tools.db2vcutl
{
    public static class ScriptTemplates
    {
        private static readonly Dictionary<string, string> s_templates =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "table", "CREATE TABLE schema.name (id INTEGER NOT NULL PRIMARY KEY);" },
            { "view", "CREATE VIEW schema.name AS SELECT * FROM schema.table;" },
            { "trigger", "CREATE TRIGGER schema.name AFTER INSERT ON schema.table FOR EACH ROW BEGIN ATOMIC END;" },
            { "index", "CREATE INDEX schema.name ON schema.table (column);" },
            { "procedure", "CREATE PROCEDURE schema.name () LANGUAGE SQL BEGIN END;" },
        };

        public static string GetDefaultScript(string scriptType)
        {
            string template;
            s_templates.TryGetValue(scriptType ?? "", out template);
            return "-- New " + (string.IsNullOrEmpty(scriptType) ? "SQL" : scriptType) + " script" + Environment.NewLine
                + (template ?? "") + Environment.NewLine;
        }
    }
}

namespace IBM.Data.Tools.db2vcnui
{
    public static class ServiceHelper
    {
        /// <summary>Queries the provider for the service with T's GUID.</summary>
        public static T GetService<T>(OleServiceProvider sp) where T : class
        {
            Guid service = typeof(T).GUID;
            Guid iid = typeof(T).GUID;
            IntPtr unknown;
            if (sp == null || sp.QueryService(ref service, ref iid, out unknown) != 0 || unknown == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                return Marshal.GetObjectForIUnknown(unknown) as T;
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }
    }

    /// <summary>The IDE's data connections, read from the model file.</summary>
    public static class MVSDataHelpers
    {
        public static bool HasConnection(OleServiceProvider sp, string connectionName)
        {
            return Model.createMaster().Find(connectionName) != null;
        }

        public static bool HasDatabase(OleServiceProvider sp, string connectionName, out string schemaPrefix, out string databaseName)
        {
            XmlElement e = Model.createMaster().Find(connectionName);
            schemaPrefix = e == null ? null : e.GetAttribute("schema");
            databaseName = e == null ? null : e.GetAttribute("database");
            return !string.IsNullOrEmpty(databaseName);
        }

        /// <summary>The data connection of the name.</summary>
        public static bool a(OleServiceProvider sp, string connectionName, out DataConnection connection)
        {
            string provider, connectionString;
            connection = null;
            if (!a(sp, connectionName, out provider, out connectionString))
            {
                return false;
            }
            connection = new DataConnection(new VSProviderFactory().CreateConnection(connectionString, provider).DbConnectionInst);
            return true;
        }

        public static bool a(OleServiceProvider sp, string connectionName, out string provider, out string connectionString)
        {
            XmlElement e = Model.createMaster().Find(connectionName);
            provider = e == null ? null : e.GetAttribute("provider");
            connectionString = e == null ? null : e.GetAttribute("connectionString");
            return e != null;
        }

        /// <summary>Resolves the name to the connection's name as the model spells it.</summary>
        public static void GetDatabaseConnection(DataExplorerConnectionManager manager, DataProviderManager providers,
            DataConnectionFactory factory, ref string connectionName)
        {
            XmlElement e = Model.createMaster().Find(connectionName);
            if (e != null)
            {
                connectionName = e.GetAttribute("name");
            }
        }
    }
}

namespace Microsoft.VisualStudio.Data
{
    // Plain stand-ins for the IDE's data services.
    public enum DataConnectionState { Closed, Open }

    public class DataConnection
    {
        private readonly DbConnection m_connection;

        internal DataConnection(DbConnection connection)
        {
            m_connection = connection;
        }

        /// <summary>Open when the connection opens.</summary>
        public DataConnectionState State
        {
            // Reading State in this stub tries to open the connection and swallows any
            // DbException, unlike Visual Studio's DataConnection.State, which only reports the
            // current state and opens nothing.
            get
            {
                try
                {
                    if (m_connection.State != ConnectionState.Open)
                    {
                        m_connection.Open();
                    }
                }
                catch (DbException)
                {
                }
                return m_connection.State == ConnectionState.Open ? DataConnectionState.Open : DataConnectionState.Closed;
            }
        }
    }

    [Guid("4f6a4e63-3b4e-4a8b-9d3a-0d2c6f1e7a01")]
    public class DataExplorerConnectionManager { }

    [Guid("4f6a4e63-3b4e-4a8b-9d3a-0d2c6f1e7a02")]
    public class DataProviderManager { }

    [Guid("4f6a4e63-3b4e-4a8b-9d3a-0d2c6f1e7a03")]
    public class DataConnectionFactory { }
}

namespace IBM.Data.Tools.db2vstrt
{
    /// <summary>Plain stand-in for the add-in's service provider interface.</summary>
    public interface IServiceProvider { }
}

namespace IBM.Data.Tools.Provider.Package.Common
{
    /// <summary>Plain stand-in for the package's services: the task manager and the IDE's data services.</summary>
    public static class VSServiceProvider
    {
        private static readonly object[] s_services =
        {
            new DataExplorerConnectionManager(), new DataProviderManager(), new DataConnectionFactory()
        };

        public static IBM.Data.Tools.Task.Common.TaskManager TaskManagerInst =
            new IBM.Data.Tools.Task.Common.TaskManager();

        public static object GetService(Guid service)
        {
            foreach (object s in s_services)
            {
                if (s.GetType().GUID == service)
                {
                    return s;
                }
            }
            return null;
        }
    }
}
