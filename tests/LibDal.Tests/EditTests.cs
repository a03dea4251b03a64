/*
 * Tests for Edit, which keeps navigation entries and page-sort strings in a file named Edit in
 * DBFolder; DbTest gives each test a fresh folder. A navigation entry is keyed by page name and
 * nav name, and adding an existing pair rewrites that entry. A sort string is a list of
 * "name|number" entries joined by "#".
 */
using System.Collections.Generic;
using System.IO;
using LibDal;
using Xunit;

namespace LibDal.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, which matters because every test here
    /// sets the same static DBFolder and connection fields.
    /// </summary>
    [Collection("LibDal")]
    public class EditTests : DbTest
    {
        [Fact]
        public void NavigationIsCreatedAddedUpdatedAndDeleted()
        {
            Assert.True(Edit.AddNavigation("top", "index.html", "home", "Home", out int home));
            // DbTest makes only Data\Menu and Data\DataPack, so the first AddNavigation is what
            // creates the Edit file.
            Assert.True(File.Exists(Folder + "\\Edit"));
            // Same page and nav name as before: the existing entry is rewritten, so the id stays 1
            // and its ecbname becomes "left".
            Assert.True(Edit.AddNavigation("left", "index.html", "home", "Start", out int again));
            Assert.Equal(new[] { 1, 1 }, new[] { home, again });
            Assert.Equal(new[] { "left" }, Column(Edit.GetNavigationByNavname("index.html", "home"), "ecbname"));
            Edit.AddNavigation("top", "index.html", "about", "About", out int about);
            Edit.AddNavigation("top", "index.html", "news", "News", out _);
            Edit.AddNavigation("top", "shop.html", "home", "Shop", out _);
            // A new pair gets the next id, 2.
            Assert.Equal(2, about);
            Assert.True(Edit.UpdateNavigation("bottom", "index.html", "about", "About us"));
            Assert.Equal(new[] { "About us" }, Column(Edit.GetNavigationByNavname("index.html", "about"), "navtext"));
            // Entries list in insertion order, and the rewritten index.html/home entry keeps its
            // place.
            Assert.Equal(new[] { "Start", "About us", "News", "Shop" }, Column(Edit.GetNavigations(), "navtext"));

            // The list overload removes the page's entries whose names are not in the list:
            // index.html/news goes, home and about stay, and shop.html is untouched.
            Assert.True(Edit.DeleteNavigation("index.html", new List<string> { "home", "about" }));
            Assert.Equal(new[] { "home", "about", "home" }, Column(Edit.GetNavigations(), "navname"));
            Assert.True(Edit.DeleteNavigation("index.html", "about"));
            Assert.Equal(new[] { "Start", "Shop" }, Column(Edit.GetNavigations(), "navtext"));
            // An empty list therefore removes every entry left for index.html.
            Assert.True(Edit.DeleteNavigation("index.html", new List<string>()));
            Assert.Equal(new[] { "shop.html" }, Column(Edit.GetNavigations(), "pagename"));
            // The cast selects the list overload, which returns false for a null list.
            Assert.False(Edit.DeleteNavigation("index.html", (List<string>)null));
        }

        [Fact]
        public void PackageFolderSharesItsParentsFile()
        {
            // Writing with a folder that ends in a Package segment and reading with its parent
            // folder still finds the entry, so both resolve to the same Edit file.
            Edit.DBFolder = Folder + "shop/Package";
            Edit.AddNavigation("top", "index.html", "home", "Home", out _);
            Edit.DBFolder = Folder + "shop\\";
            Assert.Equal(new[] { "Home" }, Column(Edit.GetNavigations(), "navtext"));
        }

        [Fact]
        public void PageSortIsReadUpdatedAppendedAndDeleted()
        {
            // An unknown sort key reads as "".
            Assert.Equal("", Edit.GetSourceSort("pages"));
            Assert.True(Edit.UpdatePageContent("pages", "a.html|0#b.html|3"));
            Assert.Equal("a.html|0#b.html|3", Edit.GetSourceSort("pages"));
            // Name lookup ignores case and returns the entry's number, or -1 when the name is
            // absent.
            Assert.Equal(3, Edit.GetPageSortId("pages", "B.HTML"));
            Assert.Equal(-1, Edit.GetPageSortId("pages", "c.html"));
            Assert.True(Edit.UpdatePage("pages", "b.html", 5));
            // AddToLast appends the name with the largest number plus one: 5 + 1 = 6.
            Assert.True(Edit.AddToLast("pages", "c.html"));
            Assert.Equal("a.html|0#b.html|5#c.html|6", Edit.GetSourceSort("pages"));
            Assert.True(Edit.DeletePage("pages", "A.html"));
            Assert.Equal("b.html|5#c.html|6", Edit.GetSourceSort("pages"));
            // On an empty key, AddToLast starts numbering at 0.
            Assert.True(Edit.AddToLast("empty", "a.html"));
            Assert.Equal("a.html|0", Edit.GetSourceSort("empty"));
        }

        [Fact]
        public void MalformedSortEntriesStopTheSearchAndAreDroppedOnRewrite()
        {
            Edit.UpdatePageContent("pages", "a.html#b.html|3");
            // The first entry has no "|", and the search stops there, so b.html is not found even
            // though it follows.
            Assert.Equal(-1, Edit.GetPageSortId("pages", "b.html"));
            Assert.True(Edit.UpdatePage("pages", "c.html", 1));
            // The rewrite drops the malformed a.html entry and appends the missing c.html with the
            // given number.
            Assert.Equal("b.html|3#c.html|1", Edit.GetSourceSort("pages"));
            Edit.UpdatePageContent("pages", "a.html|x");
            // A non-numeric number makes AddToLast fail and leaves the stored string as it was.
            Assert.False(Edit.AddToLast("pages", "b.html"));
            Assert.Equal("a.html|x", Edit.GetSourceSort("pages"));
        }
    }
}
