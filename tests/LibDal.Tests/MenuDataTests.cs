/*
 * Tests for MenuData's readers of the DataPack file's material, Health and HealthItem tables, and
 * for Menu and MenuData when their data files are missing. No job writes these tables, so rows are
 * inserted with DbTest.Sql on the MenuData connection.
 */
using System.IO;
using LibDal;
using Xunit;

namespace LibDal.Tests
{
    [Collection("LibDal")]
    public class MenuDataTests : DbTest
    {
        [Fact]
        public void MaterialsAndHealthTablesAreRead()
        {
            Sql(MenuData.GetDb(), "insert into material(Code,MaterialName,Words) values('A','salt','s'),('B','salt','s2'),('C','sugar','t');" +
                " insert into Health(type,tag,content,state,healthvalue) values('1','low salt','less salt','1','5');" +
                " insert into HealthItem(healthid,stuffid,flagid) values(1,'A','1')");
            var material = MenuData.GetMaterial();
            // GetMaterial maps material name to code; the two "salt" rows give one key, and it
            // keeps A, the first code.
            Assert.Equal(2, material.Count);
            Assert.Equal("A", material["salt"]);
            Assert.Equal("C", material["sugar"]);
            Assert.Equal(new[] { "A", "B", "C" }, Column(MenuData.GetTableMaterial(), "Code"));
            Assert.Equal(new[] { "low salt" }, Column(MenuData.GetTableHealth(), "tag"));
            Assert.Equal(new[] { "A" }, Column(MenuData.GetTableHealthItem(), "stuffid"));
        }

        [Fact]
        public void MissingDataFilesMakeTheReadersReturnNull()
        {
            string empty = Folder + "empty/";
            Directory.CreateDirectory(empty);
            // Both connection fields are cleared along with DBFolder, as DbTest does, so the next
            // calls work from the empty folder.
            Menu.sqliteConnection = MenuData.sqliteConnection = null;
            Menu.DBFolder = MenuData.DBFolder = empty;
            Assert.Null(Menu.GetTableDataMenu());
            Assert.Null(Menu.GetUser());
            // Writers fail too: AddOption returns false instead of throwing.
            Assert.False(Menu.AddOption("01", "Big", 1, out _));
            Assert.Null(MenuData.GetTableMaterial());
            Assert.Null(MenuData.GetTableHealth());
            Assert.Null(MenuData.GetTableHealthItem());
        }
    }
}
