// Stand-ins for the product's wizards and dialogs (db2vwiz.*, db2vcmui.gui): plain WinForms
// forms built on PlainForm, labelled boxes with OK (Enter) and Cancel (Escape).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using IBM.Data.Tools.db2vcmui.nongui;

namespace IBM.Data.Tools.db2vwiz
{
    /// <summary>The shared plain form: a labelled box a field, OK and Cancel.</summary>
    public class PlainForm : Form
    {
        private readonly List<Control> m_fields = new List<Control>();

        public PlainForm(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(420, 40);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, TabIndex = 100 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, TabIndex = 101 };
            ok.Location = new Point(250, 8);
            cancel.Location = new Point(335, 8);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>Adds a labelled text box, or a drop-down list when choices are given; returns its index.</summary>
        protected int AddField(string label, string value, IList<string> choices = null)
        {
            int top = 10 + m_fields.Count * 30;
            Control box;
            if (choices == null)
            {
                box = new TextBox { Text = value ?? "" };
            }
            else
            {
                ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                foreach (string choice in choices)
                {
                    combo.Items.Add(choice);
                }
                box = combo;
            }
            box.Name = label;
            box.TabIndex = m_fields.Count;
            box.Location = new Point(130, top);
            box.Width = 280;
            Controls.Add(new Label { Text = label, Location = new Point(10, top + 3), AutoSize = true });
            Controls.Add(box);
            m_fields.Add(box);
            ClientSize = new Size(420, top + 70);
            return m_fields.Count - 1;
        }

        protected string Field(int index)
        {
            return m_fields[index].Text;
        }

        protected void SetField(int index, string value)
        {
            ComboBox combo = m_fields[index] as ComboBox;
            if (combo != null)
            {
                combo.SelectedIndex = combo.FindStringExact(value);
            }
            else
            {
                m_fields[index].Text = value;
            }
        }
    }

    /// <summary>The create-object wizards: a schema and an object name.</summary>
    public class CreateObjectWizard : PlainForm
    {
        public CreateObjectWizard(string title, string connectionName, string objectLabel)
            : base(title + " - " + connectionName)
        {
            AddField("Schema", "");
            AddField(objectLabel, "");
        }

        public DialogResult runWizard() { return ShowDialog(); }

        public string getSchemaName() { return Field(0); }

        protected string ObjectName { get { return Field(1); } }
    }

    /// <summary>SQL procedure parameters ("IN A INTEGER, OUT B VARCHAR(10)") as mode, name and SQL type.</summary>
    public static class SqlParameters
    {
        public static List<string[]> Parse(string parameterList)
        {
            List<string[]> result = new List<string[]>();
            foreach (Match m in Regex.Matches(parameterList ?? "",
                @"(?:(IN|OUT|INOUT)\s+)?(\w+)\s+(\w+(?:\s*\([^)]*\))?)", RegexOptions.IgnoreCase))
            {
                result.Add(new[] { m.Groups[1].Success ? m.Groups[1].Value.ToUpperInvariant() : "IN", m.Groups[2].Value, m.Groups[3].Value });
            }
            return result;
        }

        /// <summary>The C# type of an SQL type.</summary>
        public static string CSharpType(string sqlType)
        {
            switch (Regex.Match(sqlType, @"^\w+").Value.ToUpperInvariant())
            {
                case "INTEGER": case "INT": return "int";
                case "SMALLINT": return "short";
                case "BIGINT": return "long";
                case "DOUBLE": case "FLOAT": return "double";
                case "REAL": return "float";
                case "DECIMAL": case "DEC": case "NUMERIC": return "decimal";
                case "DATE": case "TIME": case "TIMESTAMP": return "DateTime";
                default: return "string";
            }
        }
    }
}

namespace IBM.Data.Tools.db2vwiz.ctable.gui
{
    public class CreateTableWizard : CreateObjectWizard
    {
        public CreateTableWizard(string connectionName) : base("Create table", connectionName, "Table") { }

        public string getTableName() { return ObjectName; }
    }
}

namespace IBM.Data.Tools.db2vwiz.view.gui
{
    public class CreateViewWizard : CreateObjectWizard
    {
        public CreateViewWizard(string connectionName) : base("Create view", connectionName, "View") { }

        public string getViewName() { return ObjectName; }
    }
}

namespace IBM.Data.Tools.db2vwiz.trigger.gui
{
    public class CreateTriggerWizard : CreateObjectWizard
    {
        public CreateTriggerWizard(string connectionName) : base("Create trigger", connectionName, "Trigger") { }

        public string getTriggerName() { return ObjectName; }
    }
}

namespace IBM.Data.Tools.db2vwiz.cindx.gui
{
    public class CreateIndexWizard : CreateObjectWizard
    {
        public CreateIndexWizard(string connectionName) : base("Create index", connectionName, "Index") { }

        public string getIndexName() { return ObjectName; }
    }
}

namespace IBM.Data.Tools.db2vwiz.clrsp.gui
{
    /// <summary>The CLR procedure: its CREATE PROCEDURE script and the C# method that it names.</summary>
    public class ProcedureScriptDialog : PlainForm
    {
        private static readonly string[] s_labels =
            { "Schema", "Procedure", "Assembly", "Class", "Method", "Parameters", "Data access", "Options" };

        private static readonly Regex s_script = new Regex(
            @"^\s*CREATE PROCEDURE (?:(.*?)\.)?(\S+) \((.*)\)\s*(.*?)\s*LANGUAGE CLR PARAMETER STYLE GENERAL\s*(.*?)\s*EXTERNAL NAME '(.*?):(.*?)!(.*?)'",
            RegexOptions.Singleline);

        public ProcedureScriptDialog(string schema, string procedure, string assembly, string className,
            string method, string parameterList, string dataAccess, string options)
            : base("CLR procedure")
        {
            string[] values = { schema, procedure, assembly, className, method, parameterList, dataAccess, options };
            for (int n = 0; n < s_labels.Length; n++)
            {
                AddField(s_labels[n], values[n]);
            }
        }

        /// <summary>Fills the boxes back from a script that GetScriptText made.</summary>
        public ProcedureScriptDialog(string existingScript, bool modify)
            : this("", "", "", "", "", "", "", "")
        {
            Match m = s_script.Match(existingScript ?? "");
            int[] groups = { 1, 2, 6, 7, 8, 3, 4, 5 };
            for (int n = 0; m.Success && n < groups.Length; n++)
            {
                SetField(n, m.Groups[groups[n]].Value);
            }
        }

        public string GetScriptText()
        {
            string schema = Field(0).Length > 0 ? Field(0) + "." : "";
            return "CREATE PROCEDURE " + schema + Field(1) + " (" + Field(5) + ")\n"
                + Field(6) + "\nLANGUAGE CLR PARAMETER STYLE GENERAL\n"
                + Field(7) + "\nEXTERNAL NAME '" + Field(2) + ":" + Field(3) + "!" + Field(4) + "'";
        }

        public string GetSourceText()
        {
            List<string> args = new List<string>();
            foreach (string[] p in SqlParameters.Parse(Field(5)))
            {
                string mode = p[0] == "OUT" ? "out " : p[0] == "INOUT" ? "ref " : "";
                args.Add(mode + SqlParameters.CSharpType(p[2]) + " " + p[1]);
            }
            int dot = Field(3).LastIndexOf('.');
            string code = "public class " + Field(3).Substring(dot + 1) + "\n{\n    public static void " + Field(4)
                + "(" + string.Join(", ", args) + ")\n    {\n    }\n}\n";
            return "using System;\n\n" + (dot < 0 ? code
                : "namespace " + Field(3).Substring(0, dot) + "\n{\n" + Regex.Replace(code, "^(?=.)", "    ", RegexOptions.Multiline) + "}\n");
        }
    }
}

namespace IBM.Data.Tools.db2vwiz.sp.gui
{
    /// <summary>The SQL procedure wizard: name, schema, parameters and body; C# or VB code that calls it.</summary>
    public class SPWizDocument : PlainForm
    {
        private readonly string m_language;

        public SPWizDocument(string schema, string language, string sqlType, bool newProcedure)
            : base("Stored procedure")
        {
            m_language = language ?? "";
            AddField("Procedure", "");
            AddField("Schema", schema);
            AddField("Parameters", "");
            AddField("Body", "");
        }

        public DialogResult Start() { return ShowDialog(); }

        public void Exit() { Close(); }

        private string ProcedureName
        {
            get { return (Field(1).Length > 0 ? Field(1) + "." : "") + Field(0); }
        }

        private string CreateStatement
        {
            get { return "CREATE PROCEDURE " + ProcedureName + " (" + Field(2) + ") LANGUAGE SQL BEGIN " + Field(3) + " END"; }
        }

        private string CallStatement
        {
            get
            {
                List<string[]> ps = SqlParameters.Parse(Field(2));
                return "CALL " + ProcedureName + "(" + string.Join(", ", ps.ConvertAll(p => "?")) + ")";
            }
        }

        private static string Direction(string mode)
        {
            return mode == "OUT" ? "Output" : mode == "INOUT" ? "InputOutput" : "Input";
        }

        public string GetCSText()
        {
            StringBuilder s = new StringBuilder();
            s.Append("using System.Data;\nusing System.Data.Common;\n\npublic static class ").Append(Field(0)).Append("Procedure\n{\n");
            s.Append("    public const string CreateStatement = @\"").Append(CreateStatement.Replace("\"", "\"\"")).Append("\";\n\n");
            s.Append("    public static DbCommand CreateCommand(DbConnection connection)\n    {\n");
            s.Append("        DbCommand command = connection.CreateCommand();\n");
            s.Append("        command.CommandText = @\"").Append(CallStatement.Replace("\"", "\"\"")).Append("\";\n");
            foreach (string[] p in SqlParameters.Parse(Field(2)))
            {
                s.Append("        DbParameter ").Append(p[1]).Append(" = command.CreateParameter();\n");
                s.Append("        ").Append(p[1]).Append(".ParameterName = \"").Append(p[1]).Append("\";\n");
                s.Append("        ").Append(p[1]).Append(".Direction = ParameterDirection.").Append(Direction(p[0])).Append(";\n");
                s.Append("        command.Parameters.Add(").Append(p[1]).Append(");\n");
            }
            s.Append("        return command;\n    }\n}\n");
            return s.ToString();
        }

        public string GetVBText()
        {
            StringBuilder s = new StringBuilder();
            s.Append("Imports System.Data\nImports System.Data.Common\n\nPublic Module ").Append(Field(0)).Append("Procedure\n");
            s.Append("    Public Const CreateStatement As String = \"").Append(CreateStatement.Replace("\"", "\"\"")).Append("\"\n\n");
            s.Append("    Public Function CreateCommand(connection As DbConnection) As DbCommand\n");
            s.Append("        Dim command As DbCommand = connection.CreateCommand()\n");
            s.Append("        command.CommandText = \"").Append(CallStatement.Replace("\"", "\"\"")).Append("\"\n");
            foreach (string[] p in SqlParameters.Parse(Field(2)))
            {
                s.Append("        Dim ").Append(p[1]).Append(" As DbParameter = command.CreateParameter()\n");
                s.Append("        ").Append(p[1]).Append(".ParameterName = \"").Append(p[1]).Append("\"\n");
                s.Append("        ").Append(p[1]).Append(".Direction = ParameterDirection.").Append(Direction(p[0])).Append("\n");
                s.Append("        command.Parameters.Add(").Append(p[1]).Append(")\n");
            }
            s.Append("        Return command\n    End Function\nEnd Module\n");
            return s.ToString();
        }

        /// <summary>Writes the code for the language (VB or C#) into the current folder.</summary>
        public void Save()
        {
            bool vb = m_language.IndexOf("VB", StringComparison.OrdinalIgnoreCase) >= 0
                || m_language.IndexOf("Basic", StringComparison.OrdinalIgnoreCase) >= 0;
            File.WriteAllText(Field(0) + "Procedure" + (vb ? ".vb" : ".cs"), vb ? GetVBText() : GetCSText());
        }
    }
}

namespace IBM.Data.Tools.db2vwiz.udf.gui
{
    /// <summary>The extension wizard: the project and its test project.</summary>
    public class IUDFWizardGUI : PlainForm
    {
        public IUDFWizardGUI(string projectPath, string selectedTestProject, string firstProjectName)
            : base("Extension - " + projectPath)
        {
            AddField("Project", firstProjectName);
            AddField("Test project", selectedTestProject);
        }

        public IUDFWizardGUI(string projectPath) : this(projectPath, "", "") { }

        public DialogResult DisplayWizard() { return ShowDialog(); }

        public string GetProjectName() { return Field(0); }

        public string GetTestProjectName() { return Field(1); }
    }
}

namespace IBM.Data.Tools.db2vcmui.gui
{
    /// <summary>Lists the connection names of the model file.</summary>
    public class DB2ConnSelectionForm : IBM.Data.Tools.db2vwiz.PlainForm
    {
        public DB2ConnSelectionForm() : base("Select connection")
        {
            AddField("Connection", null, IBM.Data.Tools.VSCache.Model.createMaster().GetAllVSConnectionNames());
        }

        public string ConnectionName
        {
            get { return Field(0); }
            set { SetField(0, value); }
        }
    }

    /// <summary>A box per parameter in sort order; OK stores the values.</summary>
    public class ParamValueInputDialog : IBM.Data.Tools.db2vwiz.PlainForm
    {
        private readonly List<f> m_params = new List<f>();

        public ParamValueInputDialog(SortedList parameters) : base("Parameter values")
        {
            foreach (f param in parameters.Values)
            {
                m_params.Add(param);
                AddField(param.Name, param.Value);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                for (int n = 0; n < m_params.Count; n++)
                {
                    m_params[n].Value = Field(n);
                }
            }
            base.OnFormClosing(e);
        }
    }
}
