using Xunit;
using IBM.Data.Tools.db2vc2cs;
public class Smoke { [Fact] public void Q() { string q; new CommandHelper().GetQuotedNameForObject("a b", out q); Assert.Equal("\"a b\"", q); } }
