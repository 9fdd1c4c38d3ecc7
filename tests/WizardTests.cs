/*
 * Drives the dialog-based wizard helpers without user input by queuing a TestEnv.Answer just
 * before each call that opens a dialog. They check the names and generated code each wizard
 * returns when the dialog is confirmed, and the empty results and return codes when it is
 * cancelled. Other tests check the files two wizards write and the argument checks of
 * NewScriptWizard.Execute.
 */
using System;
using System.IO;
using EnvDTE;
using IBM.Data.Tools.db2vc2cs;
using Xunit;

public class WizardTests
{
    public WizardTests() { TestEnv.Init(); }

    [Fact]
    public void GeneralWizardsReturnTheTypedNames()
    {
        IGeneralWizHelper wiz = new GeneralWizHelper();
        string schema, name; int ret;
        // The two values fill the first two text or combo boxes in tab order, which these wizards
        // return as schema and name.
        TestEnv.Answer(true, "S1", "T1");
        wiz.RunNewTableScriptWizard("DB", out schema, out name, out ret);
        // Confirming a dialog yields return code 0 for all four script wizards.
        Assert.Equal(new[] { "S1", "T1", "0" }, new[] { schema, name, ret.ToString() });
        TestEnv.Answer(true, "S2", "V1");
        wiz.RunNewViewScriptWizard("DB", out schema, out name, out ret);
        Assert.Equal(new[] { "S2", "V1", "0" }, new[] { schema, name, ret.ToString() });
        TestEnv.Answer(true, "S3", "TR1");
        wiz.RunNewTriggerScriptWizard("DB", out schema, out name, out ret);
        Assert.Equal(new[] { "S3", "TR1", "0" }, new[] { schema, name, ret.ToString() });
        TestEnv.Answer(true, "S4", "IX1");
        wiz.RunNewIndexScriptWizard("DB", out schema, out name, out ret);
        Assert.Equal(new[] { "S4", "IX1", "0" }, new[] { schema, name, ret.ToString() });
    }

    [Fact]
    public void CancelledWizardsReturnNothing()
    {
        string schema, name, cs, vb, text, source, path; int ret;
        TestEnv.Answer(false, "S1", "T1");
        new GeneralWizHelper().RunNewTableScriptWizard("DB", out schema, out name, out ret);
        // Cancelling gives empty outputs and code 1.
        Assert.Equal(new[] { "", "", "1" }, new[] { schema, name, ret.ToString() });
        TestEnv.Answer(false, "P");
        ((ISPWizHelper)new SPWizHelper()).RunWizard2("C#", out cs, out vb, out ret);
        Assert.Equal(new[] { "", "", "1" }, new[] { cs, vb, ret.ToString() });
        TestEnv.Answer(false);
        ((ISPClassWizHelper)new SPClassWizHelper()).ModifyProcedureScriptWizard("", out text, out source, out ret);
        Assert.Equal(new[] { "", "", "1" }, new[] { text, source, ret.ToString() });
        TestEnv.Answer(false);
        ((IUDFWizHelper)new UDFWizHelper()).RunWizard2("p", out path, out name, out ret);
        // Unlike the others, the UDF wizard returns 0 when cancelled.
        Assert.Equal(new[] { "", "", "0" }, new[] { path, name, ret.ToString() });
        TestEnv.Answer(false);
        ((ICommandHelper2)new CommandHelper()).SelectConnection("DB", out name);
        Assert.Equal("", name);
    }

    [Fact]
    public void SPWizardSavesAndReturnsTheCallingCode()
    {
        ISPWizHelper wiz = new SPWizHelper();
        string cs, vb; int ret;
        // The null leaves the second box as it was; two parameters produce two "?" markers, and
        // the OUT one gets output direction.
        TestEnv.Answer(true, "GETX", null, "IN A INTEGER, OUT B VARCHAR(10)", "SET B = 'x';");
        // The same call returns both C# and VB calling code; the language argument is "CSharp"
        // here and "C#" in the cancel test.
        wiz.RunWizard2("CSharp", out cs, out vb, out ret);
        Assert.Equal(0, ret);
        Assert.Contains("CALL GETX(?, ?)", cs);
        Assert.Contains("B.Direction = ParameterDirection.Output;", cs);
        Assert.Contains("Dim A As DbParameter = command.CreateParameter()", vb);

        // RunWizard saves SAVEDProcedure.vb to the current directory, which belongs to the whole
        // process, so it is switched to Dir and restored in finally even if the call throws.
        string cwd = Environment.CurrentDirectory;
        Environment.CurrentDirectory = TestEnv.Dir;
        try
        {
            TestEnv.Answer(true, "SAVED");
            wiz.RunWizard("S", "VB", "SQL", out ret);
        }
        finally { Environment.CurrentDirectory = cwd; }
        Assert.Contains("Public Module SAVEDProcedure", File.ReadAllText(Path.Combine(TestEnv.Dir, "SAVEDProcedure.vb")));
    }

    [Fact]
    public void ProcedureScriptWizardBuildsAndReadsBackTheScript()
    {
        ISPClassWizHelper wiz = new SPClassWizHelper();
        string script, source, script2, source2; int ret;
        TestEnv.Answer(true);
        // The script joins schema and name into "S.P" and maps the parameters into C#, e.g. OUT B
        // DECIMAL(5,2) becomes "out decimal B".
        wiz.RunProcedureScriptWizard("S", "P", "Asm", "Ns.Cls", "Run", "IN A INTEGER, OUT B DECIMAL(5,2)", "READS SQL DATA", "", out script, out source, out ret);
        Assert.Equal(0, ret);
        Assert.StartsWith("CREATE PROCEDURE S.P (IN A INTEGER, OUT B DECIMAL(5,2))", script);
        Assert.Contains("EXTERNAL NAME 'Asm:Ns.Cls!Run'", script);
        Assert.Contains("public static void Run(int A, out decimal B)", source);

        // Keeping the first box and typing "Q" into the second changes only the procedure name, so
        // the rebuilt script differs just there and the source is unchanged.
        TestEnv.Answer(true, null, "Q");
        wiz.ModifyProcedureScriptWizard(script, out script2, out source2, out ret);
        Assert.Equal(script.Replace("S.P ", "S.Q "), script2);
        Assert.Equal(source, source2);
    }

    [Fact]
    public void UDFWizardReturnsTheProjects()
    {
        IUDFWizHelper wiz = new UDFWizHelper();
        string project, test; int ret;
        TestEnv.Answer(true);
        // Confirming this dialog yields return code 1.
        wiz.RunWizard("/prj", "Tests", "First", out ret);
        Assert.Equal(1, ret);
        TestEnv.Answer(true, "Lib", "LibTests");
        wiz.RunWizard2("/prj", out project, out test, out ret);
        Assert.Equal(new[] { "Lib", "LibTests", "1" }, new[] { project, test, ret.ToString() });
    }

    [Fact]
    public void NewScriptWizardWritesTheDefaultScript()
    {
        IDTWizard wiz = new NewScriptWizard();
        // Index 3 gives the folder and index 4 the file name; the test expects the script at
        // Dir/new.sql.
        object[] context = { "", "p", null, TestEnv.Dir, "new.sql", "", "" };
        object[] custom = { "x=y" };
        wizardResult result = wizardResult.wizardResultFailure;
        wiz.Execute(TestEnv.Ide, IntPtr.Zero, ref context, ref custom, ref result);
        Assert.Equal(wizardResult.wizardResultSuccess, result);
        Assert.StartsWith("-- New SQL script", File.ReadAllText(Path.Combine(TestEnv.Dir, "new.sql")));
    }

    [Fact]
    public void NewScriptWizardChecksItsParameters()
    {
        IDTWizard wiz = new NewScriptWizard();
        // A null context, a three-element context and a null custom-parameter array each throw
        // ArgumentException.
        object[] shortContext = { "", "", "" }, none = null, custom = { };
        wizardResult result = wizardResult.wizardResultFailure;
        Assert.Throws<ArgumentException>(() => wiz.Execute(TestEnv.Ide, IntPtr.Zero, ref none, ref custom, ref result));
        Assert.Throws<ArgumentException>(() => wiz.Execute(TestEnv.Ide, IntPtr.Zero, ref shortContext, ref custom, ref result));
        object[] context = { "", "p", null, TestEnv.Dir, "n.sql", "", "" };
        Assert.Throws<ArgumentException>(() => wiz.Execute(TestEnv.Ide, IntPtr.Zero, ref context, ref none, ref result));
        // None of the rejected calls set result, so it keeps its initial failure value.
        Assert.Equal(wizardResult.wizardResultFailure, result);
    }
}
