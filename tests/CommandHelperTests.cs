/*
 * Exercises the command helper, through its interface and its static members, against the
 * environment that TestEnv.Init prepares. The tests cover connection selection and lookup, the
 * options file round trip, identifier quoting and parsing, file reading and copying, and tool
 * lookups. TestEnv.Answer sets how a prompt is answered. Several expected values depend on the
 * model, the install folder and the providers that this environment supplies.
 */
using System;
using System.IO;
using IBM.Data.Tools.db2vc2cs;
using Xunit;

public class CommandHelperTests
{
    readonly ICommandHelper2 helper = new CommandHelper();

    public CommandHelperTests() { TestEnv.Init(); }

    [Fact]
    public void SelectConnectionReturnsTheChosenConnection()
    {
        string name;
        // With Answer(true) the prompt accepts, and the lower-case "db" should come back spelled
        // as the model stores it.
        TestEnv.Answer(true);
        helper.SelectConnection("db", out name);
        Assert.Equal("DB", name);
    }

    [Fact]
    public void OptionsAreSavedToTheUserSettingsFile()
    {
        string file, xml, encoding;
        helper.GetOptionsFileName(out file);
        Assert.StartsWith(TestEnv.Dir, file);
        // The File.ReadAllText assertion below expects this call to write the file at once, not
        // only to keep the text.
        helper.SetOptionsFileXML("<options a='1'/>");
        helper.GetOptionsFileXML(out xml);
        Assert.Equal("<options a='1'/>", xml);
        Assert.Equal(xml, File.ReadAllText(file));
        helper.GetXMLEncoding(out encoding);
        Assert.Equal("utf-8", encoding);
        helper.CollectGarbage();
    }

    [Fact]
    public void ChooseFontReturnsTheFontOrNothingOnCancel()
    {
        string name; float size;
        TestEnv.Answer(true);
        helper.MyChooseFont("DejaVu Sans", 12, out name, out size);
        Assert.Equal("DejaVu Sans", name);
        Assert.Equal(12f, size);
        // With Answer(false) the dialog counts as cancelled, and the outputs are expected to be an
        // empty name and a size of 0.
        TestEnv.Answer(false);
        helper.MyChooseFont("DejaVu Sans", 12, out name, out size);
        Assert.Equal("", name);
        Assert.Equal(0f, size);
    }

    [Fact]
    public void ConvertConnectionXMLReplacesTheIdentifier()
    {
        string xml;
        // OLD2 becoming NEW2 shows that the identifier is replaced as plain text, even inside
        // longer values.
        helper.ConvertConnectionXML("OLD", "NEW", "<connection name='OLD' alias='OLD2'/>", out xml);
        Assert.Equal("<connection name='NEW' alias='NEW2'/>", xml);
    }

    [Fact]
    public void GetModelXMLReturnsTheModelOrOneConnection()
    {
        string all, one;
        helper.GetModelXML("", out all);
        helper.GetModelXML("db", out one);
        Assert.StartsWith("<model><connection name=\"DB\"", all);
        Assert.StartsWith("<connection name=\"DB\"", one);
    }

    /// <summary>
    /// Row two is not an ordinary name, so quoting wraps it and doubles its quotes; it has no outer
    /// quotes, so parsing upper-cases it. Row three gets its quotes doubled when quoted and loses
    /// its outer quotes when parsed.
    /// </summary>
    [Theory]
    [InlineData("ORDERS", "ORDERS", "ORDERS")]
    [InlineData("my \"t\"", "\"my \"\"t\"\"\"", "MY \"T\"")]
    [InlineData("\"Mixed\"", "\"\"\"Mixed\"\"\"", "Mixed")]
    public void IdentifiersAreQuotedAndParsed(string name, string quoted, string parsed)
    {
        string q, p, f;
        helper.GetQuotedNameForObject(name, out q);
        helper.ParseUserIdentifier(name, out p);
        Assert.Equal(quoted, q);
        Assert.Equal(parsed, p);
        // The dotted name is formatted part by part, so the plain S stays as it is.
        helper.FormatModelIdentifier("S." + name, out f);
        Assert.Equal("S." + quoted, f);
    }

    [Fact]
    public void IsProviderInstalledFindsOnlyRegisteredProviders()
    {
        Assert.True(helper.IsProviderInstalled("Mono.Data.Sqlite"));
        Assert.False(helper.IsProviderInstalled("No.Such.Provider"));
    }

    [Fact]
    public void ConnectionIsOpenAndSupportsThisScriptType()
    {
        bool open, supports;
        var sp = (IBM.Data.Tools.db2vstrt.IServiceProvider)TestEnv.Ide;
        // Expected: DB with .sql is open and supported, DB with .txt is open but unsupported, and
        // an unknown connection is not open yet is still reported as supported.
        helper.ConnectionIsOpenAndSupportsThisScriptType(sp, "DB", ".sql", out open, out supports);
        Assert.True(open && supports);
        helper.ConnectionIsOpenAndSupportsThisScriptType(sp, "DB", ".txt", out open, out supports);
        Assert.True(open && !supports);
        helper.ConnectionIsOpenAndSupportsThisScriptType(sp, "NONE", ".txt", out open, out supports);
        Assert.True(!open && supports);
    }

    [Fact]
    public void GetDB2PathIsTheInstallFolder()
    {
        Assert.Equal(Path.Combine(TestEnv.Dir, "db2"), CommandHelper.GetDB2Path());
    }

    [Fact]
    public void FilesAreReadAndCopied()
    {
        string file = Path.Combine(TestEnv.Dir, "lines.txt");
        File.WriteAllText(file, "one\ntwo");
        StringWriter writer = new StringWriter();
        // Each line comes back followed by Environment.NewLine, the last line included.
        Assert.Equal("one" + Environment.NewLine + "two" + Environment.NewLine, CommandHelper.ReadFileContents(file));
        Assert.True(CommandHelper.CopyFileToWriter(file, writer));
        Assert.Equal(CommandHelper.ReadFileContents(file), writer.ToString());
    }

    [Fact]
    public void MissingOrEmptyPathsGiveNothing()
    {
        StringWriter writer = new StringWriter();
        // A blank or missing path gives null, and failed copies write nothing to the writer.
        Assert.Null(CommandHelper.ReadFileContents(" "));
        Assert.Null(CommandHelper.ReadFileContents(Path.Combine(TestEnv.Dir, "missing")));
        Assert.False(CommandHelper.CopyFileToWriter(null, writer));
        Assert.False(CommandHelper.CopyFileToWriter("", writer));
        Assert.False(CommandHelper.CopyFileToWriter(Path.Combine(TestEnv.Dir, "missing"), writer));
        Assert.Equal("", writer.ToString());
    }

    [Fact]
    public void ToolLookupsFindNoDefinitionFile()
    {
        Assert.Equal("", CommandHelper.GetOptimConfigFile());
        Assert.False(helper.IsCommandCenterDefined());
        Assert.False(CommandHelper.IsOptimToolExisting("x"));
        // There is no assertion here: launching only has to return without throwing.
        helper.LaunchOptimTool("tool", "");
    }
}
