/*
 * Tests the catalog accessor, which should expose the model XML and pass changes to listeners, and
 * the string helper, which returns text only for ids it knows.
 */
using System.Collections.Generic;
using IBM.Data.Tools.db2vc2cs;
using Xunit;

public class CatalogTests : ICatalogListener
{
    readonly List<string> changes = new List<string>();

    public CatalogTests() { TestEnv.Init(); }

    void ICatalogListener.catalogChanged(string catalog) { changes.Add(catalog); }

    [Fact]
    public void CatalogIsTheModelAndChangesGoToListeners()
    {
        ICatalog catalog = ((IServerCatalogAccessor)new ServerCatalogAccessor()).getCatalogInstance();
        Assert.StartsWith("<model><connection name=\"DB\"", catalog.getCatalog());
        catalog.addCatalogListener(this);
        catalog.setCatalog("a&#x0D;&#x0A;1F;b&#x0D;&#x0A;41;c");
        catalog.removeCatalogListener(this);
        catalog.setCatalog("after");
        // A single entry shows that the setCatalog made after removal reached no listener. In that
        // entry the first escape run arrives as a newline and the second is unchanged.
        Assert.Equal(new[] { "a\nb&#x0D;&#x0A;41;c" }, changes);
    }

    [Fact]
    public void LoadStringKnowsOnlyItsIds()
    {
        ILoadStringHelper helper = new LoadStringHelper();
        string text;
        Assert.True(helper.DoLoadString("IDS_OK", out text));
        Assert.Equal("OK", text);
        Assert.False(helper.DoLoadString("NO_SUCH_ID", out text));
        Assert.Equal("", text);
    }
}
