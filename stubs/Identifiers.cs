// Stand-ins for the product's identifier utilities (db2vcmui.nongui.utilities.a)
// and its procedure parameter (db2vcmui.nongui.f).
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace IBM.Data.Tools.db2vcmui.nongui.utilities
{
    public class IdentifierParser
    {
        /// <summary>Parses a user's identifier: a quoted one is unquoted, any other is upper-cased.</summary>
        public static string a(string text)
        {
            string s = text.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
            {
                return s.Substring(1, s.Length - 2).Replace("\"\"", "\"");
            }
            return s.ToUpperInvariant();
        }
    }

    public class a : IdentifierParser
    {
        private static readonly Regex s_ordinary = new Regex(@"^[A-Z_][A-Z0-9_@#$]*$");

        /// <summary>The name as SQL writes it: ordinary upper-case names as they are, others quoted.</summary>
        public static string h(string name)
        {
            if (s_ordinary.IsMatch(name))
            {
                return name;
            }
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>Formats a dotted model identifier part by part.</summary>
        public static string b(string identifier)
        {
            string[] parts = identifier.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = h(parts[i]);
            }
            return string.Join(".", parts);
        }
    }
}

namespace IBM.Data.Tools.db2vcmui.nongui
{
    public class ParameterMarker
    {
        protected int m_marker;

        /// <summary>The sort key: the parameter marker index.</summary>
        public int f()
        {
            return m_marker;
        }
    }

    /// <summary>A procedure parameter read from its XML node (attributes name, mode, value).</summary>
    public class f : ParameterMarker
    {
        private readonly XmlElement m_node;

        public f(XmlNode node)
        {
            m_node = (XmlElement)node;
            Value = m_node.GetAttribute("value");
        }

        internal string Name { get { return m_node.GetAttribute("name"); } }

        internal string Value { get; set; }

        public string i()
        {
            return m_node.GetAttribute("mode");
        }

        public void a(int markerIndex)
        {
            m_marker = markerIndex;
        }

        public string l()
        {
            return Value;
        }
    }
}
