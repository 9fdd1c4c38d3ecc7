/*
 * Tests TaskHelper through the ITaskHelper3 interface against the SQLite connection DB that
 * TestEnv sets up. The test class is also the ITaskExecutionListener, so the asynchronous test can
 * register it and read back the callbacks it received. The callbacks append to a shared list under
 * a lock and set an event on completion, which lets the test wait for the background run. Each
 * test builds a fresh TaskHelper, and the constructor touches TestEnv so its environment exists
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IBM.Data.Tools.db2vc2cs;
using Xunit;

public class TaskHelperTests : ITaskExecutionListener
{
    /// <summary>
    /// Callbacks can arrive on another thread, so both handlers lock this list before appending.
    /// </summary>
    readonly List<string> calls = new List<string>();
    /// <summary>
    /// Set only by taskCompleted, so the asynchronous test knows when every message has arrived.
    /// </summary>
    readonly ManualResetEvent completed = new ManualResetEvent(false);

    /// <summary>
    /// Init is empty; calling it forces TestEnv's static constructor to run, so the model file and
    /// environment variables exist before TaskHelper looks for them.
    /// </summary>
    public TaskHelperTests() { TestEnv.Init(); }

    void ITaskExecutionListener.taskMessageAdded(string guid, string message) { lock (calls) calls.Add(guid + " " + message); }

    void ITaskExecutionListener.taskCompleted(string guid, int code) { lock (calls) calls.Add(guid + " done " + code); completed.Set(); }

    [Fact]
    public void GetConnXMLReturnsTheConnectionOrNothing()
    {
        ITaskHelper3 helper = new TaskHelper();
        string xml;
        // The lookup is expected to ignore case, since "db" finds the connection declared as "DB".
        Assert.True(helper.GetConnXML("db", out xml));
        Assert.StartsWith("<connection name=\"DB\"", xml);
        // The return value is not checked here; the test only requires that an unknown name leaves
        // the XML empty.
        helper.GetConnXML("none", out xml);
        Assert.Equal("", xml);
    }

    [Fact]
    public void ExecuteTaskRunsEachStatement()
    {
        ITaskHelper3 helper = new TaskHelper();
        int code; string messages;
        // With an empty separator, the four statements split on semicolons, and each adds one
        // "row(s)" message; the split gives five parts, so the count is 5 - 1 = 4.
        helper.ExecuteTask("DB", "drop table if exists t; create table t(a int); insert into t values (1); insert into t values (2)", "", "", "title", out code, out messages);
        Assert.Equal(0, code);
        Assert.Equal(4, messages.Split(new[] { "row(s)" }, StringSplitOptions.None).Length - 1);
        Assert.Equal(new[] { "1", "2" }, TestEnv.Query("select a from t order by a"));
        // Here "|" is passed as the separator, and the select reports the two rows it read before
        // the delete runs.
        helper.ExecuteTask("DB", "select a from t|delete from t where a = 1", "|", "", "title", out code, out messages);
        Assert.Contains("2 row(s) read", messages);
        Assert.Equal(new[] { "2" }, TestEnv.Query("select a from t"));
    }

    [Fact]
    public void ExecuteTaskEndsAtAnError()
    {
        ITaskHelper3 helper = new TaskHelper();
        int code; string messages;
        // The misspelled second statement stops the run, so the insert after it never executes and
        // the table stays empty.
        helper.ExecuteTask("DB", "create table if not exists e(a int); selec * from e; insert into e values (1)", "", "", "title", out code, out messages);
        Assert.Equal(1, code);
        Assert.Contains("syntax error", messages);
        Assert.Empty(TestEnv.Query("select a from e"));
        // An unknown connection throws instead of returning an error code.
        Assert.Throws<TaskHelper.TaskNotCreatedException>(() => helper.ExecuteTask("NONE", "select 1", "", "", "title", out code, out messages));
    }

    [Fact]
    public void ExecuteTaskAsyncReportsToTheListener()
    {
        ITaskHelper3 helper = new TaskHelper();
        string guid;
        helper.setTaskExecutionListener(this);
        Assert.Same(this, helper.getTaskExecutionListener());
        helper.ExecuteTaskAsync("db", "create table if not exists a(x int); insert into a values (7)", "", "", "title", out guid);
        Assert.True(completed.WaitOne(10000));
        // Each message is "statement: n row(s) affected." plus a newline, prefixed by the guid,
        // and the completion callback comes last with code 0.
        Assert.Equal(new[] { guid + " create table if not exists a(x int): 0 row(s) affected." + Environment.NewLine,
            guid + " insert into a values (7): 1 row(s) affected." + Environment.NewLine, guid + " done 0" }, calls);
    }

    [Fact]
    public void ResultsBeforeAnyInstallAreEmpty()
    {
        ITaskHelper3 helper = new TaskHelper();
        int code; string messages;
        // Before any install, the completion code is already 0 and the output is empty.
        Assert.True(helper.GetCompletionCode(out code));
        Assert.Equal(0, code);
        Assert.True(helper.GetOutputMessages(out messages));
        Assert.Equal("", messages);
    }

    [Fact]
    public void InstallCLRAssemblyCopiesTheFile()
    {
        ITaskHelper3 helper = new TaskHelper();
        // The file holds plain text, not a real assembly, so only copying is tested.
        string file = Path.Combine(TestEnv.Dir, "proc.dll"), path, messages, error, outputs; int code;
        File.WriteAllText(file, "assembly");
        helper.InstallCLRAssembly("DB", file, "sub", "", out path, out messages, out code, out error);
        Assert.Equal(Path.Combine(TestEnv.Dir, "db2", "function", "sub", "proc.dll"), path);
        Assert.Equal("assembly", File.ReadAllText(path));
        Assert.True(helper.HasTaskCompleted());
        Assert.True(helper.GetCompletionCode(out code));
        Assert.Equal(0, code);
        helper.GetOutputMessages(out outputs);
        Assert.Equal(messages, outputs);

        // A missing source file gives code 1 and an error naming the file, not an exception, and
        // the stored completion code follows the latest install.
        helper.InstallCLRAssembly("DB", Path.Combine(TestEnv.Dir, "missing.dll"), "", "", out path, out messages, out code, out error);
        Assert.Equal(1, code);
        Assert.Contains("missing.dll", error);
        helper.GetCompletionCode(out code);
        Assert.Equal(1, code);
        Assert.Throws<TaskHelper.TaskNotCreatedException>(() => helper.InstallCLRAssembly("NONE", file, "", "", out path, out messages, out code, out error));
    }
}
