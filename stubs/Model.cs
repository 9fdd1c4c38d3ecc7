// Stand-ins for the product's install look-up (IBM.Data.DB2.DB2ConnPool), string table
// (Utilities.Common.CNLS), connection cache (VSCache.Model, db2vmdlx.d) and options file (db2vcxml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Xml;
using IBM.Data.Tools.VSCache;

namespace IBM.Data.DB2
{
    public class DB2ConnPool
    {
        private static string s_installPath;

        /// <summary>Reads the install path from the environment variable DB2PATH.</summary>
        public DB2ConnPool()
        {
            s_installPath = Environment.GetEnvironmentVariable("DB2PATH");
        }

        /// <summary>The install path; null before a pool was made.</summary>
        public static string InternalOperation7()
        {
            return s_installPath;
        }
    }
}

namespace IBM.Data.Tools.Utilities.Common
{
    public static class CNLS
    {
        private static readonly ResourceManager s_strings =
            new ResourceManager("Strings", typeof(CNLS).Assembly);

        /// <summary>The localized string of the id; "" for an unknown id.</summary>
        public static string loadString(string id)
        {
            return (string.IsNullOrEmpty(id) ? null : s_strings.GetString(id)) ?? "";
        }
    }
}

namespace IBM.Data.Tools.VSCache
{
    /// <summary>The connection cache: the XML file named by DB2VC2CS_MODEL, one connection element each.</summary>
    public class Model
    {
        public XmlDocument DomInstance { get; private set; }

        public static Model createMaster()
        {
            Model model = new Model();
            string file = Environment.GetEnvironmentVariable("DB2VC2CS_MODEL");
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                model.DomInstance = new XmlDocument();
                model.DomInstance.Load(file);
            }
            return model;
        }

        internal IEnumerable<XmlElement> Connections()
        {
            if (DomInstance != null)
            {
                foreach (XmlElement e in DomInstance.GetElementsByTagName("connection"))
                {
                    yield return e;
                }
            }
        }

        /// <summary>The connection element of the name (any case); null when there is none.</summary>
        internal XmlElement Find(string name)
        {
            foreach (XmlElement e in Connections())
            {
                if (string.Equals(e.GetAttribute("name"), name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return e;
                }
            }
            return null;
        }

        public List<string> GetAllVSConnectionNames()
        {
            List<string> names = new List<string>();
            foreach (XmlElement e in Connections())
            {
                names.Add(e.GetAttribute("name"));
            }
            return names;
        }

        public string GetConnectionInfoString(string name)
        {
            XmlElement e = Find(name);
            return e == null ? "" : e.OuterXml;
        }
    }
}

namespace IBM.Data.Tools.db2vmdlx
{
    /// <summary>Model helper: the model XML, whole or of one connection.</summary>
    public class d
    {
        private readonly Model m_model;

        private d(Model model)
        {
            m_model = model;
        }

        /// <summary>A helper over the model; null when there is no model file.</summary>
        public static d a(object owner)
        {
            Model model = Model.createMaster();
            return model.DomInstance == null ? null : new d(model);
        }

        public string b()
        {
            return m_model.DomInstance.OuterXml;
        }

        public string b(string connectionName)
        {
            return m_model.GetConnectionInfoString(connectionName);
        }
    }
}

namespace IBM.Data.Tools.db2vcxml
{
    public static class FileUtil
    {
        public static string getDefaultUserSettingsFile()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "db2vc2cs", "options.xml");
        }
    }

    /// <summary>The options XML: a() reads it, a(xml) keeps it, b() saves it.</summary>
    public static class al
    {
        private static string s_xml;

        public static string a()
        {
            if (s_xml == null)
            {
                string file = FileUtil.getDefaultUserSettingsFile();
                s_xml = File.Exists(file) ? File.ReadAllText(file) : "";
            }
            return s_xml;
        }

        public static void a(string xml)
        {
            s_xml = xml;
        }

        public static void b()
        {
            string file = FileUtil.getDefaultUserSettingsFile();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, s_xml ?? "");
        }
    }
}
