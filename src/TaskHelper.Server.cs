/*
 * Builds a TaskExecuteScript that runs a script on a named connection. It looks up the
 * connection's XML through ConnectionServerDataAccess and reads the connectionString and provider
 * attributes of the root element. VSProviderFactory turns those into a VSConnection, which is
 * handed to the task together with the script, terminator, requestor and task manager. Trace calls
 * mark entry and both exits.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Task.Common;
using trace = IBM.Data.Tools.db2vutlx.d;

namespace IBM.Data.Tools.db2vc2cs
{
    public partial class TaskHelper
    {
        /// <summary>
        /// Raised when no task could be made for the connection.
        /// </summary>
        [ComVisible(false)]
        public class TaskNotCreatedException : Exception
        {
        }

        [ComVisible(false)]
        public class TaskServerDataAccess
        {
            static trace m_trace = new trace();

            /// <summary>
            /// Makes the task that runs the script on the named connection; null when there is no such connection.
            /// </summary>
            public TaskExecuteScript createTaskExecuteScript(string script, string terminator, TaskRequestorBase requestor,
                TaskManager taskManager, string connectionName, string A_3)
            {
                Int32 mid = 3;
                string connectionInfo;
                m_trace.a(ServerCatalogAccessor.DecodeString("", mid), loglevel, 1, classname, 140);

                new ConnectionServerDataAccess().getConnection(connectionName, out connectionInfo);
                // An empty connectionInfo means the connection is unknown. The method then traces
                // its exit with 0, where the success path uses 1, and returns null.
                if (connectionInfo.Length == 0)
                {
                    m_trace.a(140, 0);
                    return null;
                }

                XmlDocument connectionXML = new XmlDocument();
                // LoadXml throws an XmlException on malformed text. On a well-formed root, a
                // missing attribute gives an empty string from GetAttribute.
                connectionXML.LoadXml(connectionInfo);
                XmlElement connection = connectionXML.DocumentElement;
                VSConnection vsConnection = new VSProviderFactory().CreateConnection(
                    connection.GetAttribute("connectionString"), connection.GetAttribute("provider"));

                m_trace.a(140, 1);
                return new TaskExecuteScript(vsConnection, script, terminator, requestor, taskManager);
            }
        }
    }
}
