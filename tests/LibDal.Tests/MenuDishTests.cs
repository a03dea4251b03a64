/*
 * Tests for Menu's dishes, options and tastes. The constructor seeds printer 1, options 01 "Big"
 * and 02 "Small" and taste 01 "Hot", so each test starts from these; AddDish fixes every other
 * dish field. Dish, option and taste ids are refused when they repeat, with "-1" in the out text.
 * Options and tastes behave alike: a flat listing sorted by id, a tree listing with shorter ids
 * first, a prefix search, and a combined search by id, name part and the number given when adding.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LibDal;
using Xunit;

namespace LibDal.Tests
{
    [Collection("LibDal")]
    public class MenuDishTests : DbTest
    {
        /// <summary>
        /// Three bytes, enough to check that a stored image comes back unchanged.
        /// </summary>
        private static readonly byte[] Image = { 1, 2, 3 };

        private static bool AddDish(string id, string name, byte[] image, List<string> options, List<string> tastes, out string ret)
        {
            // The first of the three trailing numbers is the printer id, so dishes made here use
            // the printer the constructor adds.
            return Menu.AddMenu(id, name, name, "bowl", "12.5", "", "", "", "", image, true, options, tastes, 1, 1, 1, out ret);
        }

        public MenuDishTests()
        {
            // The first printer gets id 1, which AddDish's printer number refers to.
            Menu.AddPrinterSetting("Kitchen", "LPT1", "", "1", "0", out _);
            Menu.AddOption("01", "Big", 1, out _);
            Menu.AddOption("02", "Small", 2, out _);
            Menu.AddTaste("01", "Hot", 1, out _);
        }

        [Fact]
        public void DishIsAddedReadUpdatedAndDeleted()
        {
            Assert.True(AddDish("A1", "Beef noodles", Image, new List<string> { "01", "02" }, new List<string> { "01" }, out string ret));
            // On success the out text is empty.
            Assert.Equal("", ret);
            DataRow row = Assert.Single(Menu.GetTableDataMenu().Tables[0].Rows.Cast<DataRow>());
            // The dish listing is joined to the printer table, so the row shows the printer's
            // name.
            Assert.Equal("Kitchen", row["printername"]);
            // The price text "12.5" comes back as the decimal 12.5.
            Assert.Equal(12.5m, row["MenuPrice"]);
            // Dish ids match without regard to case: "a1" finds A1.
            Assert.Equal("Beef noodles", Menu.GetMenuById("a1").Tables[0].Rows[0]["MenuName"]);
            // The name search matches a part of the name: "noodle" finds "Beef noodles".
            Assert.Single(Menu.GetMenuByMenuName("noodle").Tables[0].Rows);
            Assert.Empty(Menu.GetMenuByMenuName("rice").Tables[0].Rows);
            Assert.Equal(Image, Menu.GetMenuImageById("A1"));
            // Option names are joined with "、" and option ids with "|", both in id order.
            Assert.Equal("Big、Small", Menu.GetMenuOptionByMenuId("A1"));
            Assert.Equal("01|02", Menu.GetMenuOptionIdByMenuId("A1"));
            Assert.Equal("Hot", Menu.GetMenuTasteByMenuId("A1"));
            Assert.Equal("01", Menu.GetMenuTasteIdByMenuId("A1"));
            // GetTableMenuOption holds one row per dish–option link, two here.
            Assert.Equal(2, Menu.GetTableMenuOption().Tables[0].Rows.Count);
            Assert.Single(Menu.GetTableMenuTaste().Tables[0].Rows);

            // The update passes a null image, replaces the options with 02 only and gives an empty
            // taste list.
            Assert.True(Menu.UpdateMenu("A1", "Pork noodles", "Pork", "bowl", "9", "", "", "", "", null, false, new List<string> { "02" }, new List<string>(), 1, 2, 1));
            Assert.Equal("Pork noodles", Menu.GetMenuById("A1").Tables[0].Rows[0]["MenuName"]);
            // A null image in UpdateMenu keeps the stored image.
            Assert.Equal(Image, Menu.GetMenuImageById("A1"));
            Assert.Equal("Small", Menu.GetMenuOptionByMenuId("A1"));
            // With no tastes linked, the text is "".
            Assert.Equal("", Menu.GetMenuTasteByMenuId("A1"));

            Assert.True(Menu.DeleteMenu("A1"));
            Assert.Empty(Menu.GetTableDataMenu().Tables[0].Rows);
            // Deleting the dish also removes its option links.
            Assert.Empty(Menu.GetTableMenuOption().Tables[0].Rows);
        }

        [Fact]
        public void DeletedDishLeavesNoTastesBehind()
        {
            AddDish("A1", "Noodles", null, new List<string>(), new List<string> { "01" }, out _);
            Assert.True(Menu.DeleteMenu("A1"));
            // The taste links go with the dish, so adding the same dish again yields "Hot" once,
            // not "Hot、Hot".
            Assert.Empty(Menu.GetTableMenuTaste().Tables[0].Rows);
            AddDish("A1", "Noodles", null, new List<string>(), new List<string> { "01" }, out _);
            Assert.Equal("Hot", Menu.GetMenuTasteByMenuId("A1"));
            Assert.Equal("01", Menu.GetMenuTasteIdByMenuId("A1"));
        }

        [Fact]
        public void DishWithoutImageGivesNoImage()
        {
            AddDish("A1", "Noodles", null, new List<string>(), new List<string>(), out _);
            Assert.Null(Menu.GetMenuImageById("A1"));
        }

        [Fact]
        public void DuplicateIdsAreRefused()
        {
            AddDish("A1", "Noodles", null, new List<string>(), new List<string>(), out _);
            // The repeat is caught even in another case, with "-1" in ret.
            Assert.False(AddDish("a1", "Rice", null, new List<string>(), new List<string>(), out string ret));
            Assert.Equal("-1", ret);
            Assert.False(Menu.AddOption("01", "Huge", 3, out ret));
            Assert.Equal("-1", ret);
            Assert.False(Menu.AddTaste("01", "Mild", 3, out ret));
            Assert.Equal("-1", ret);
            // The earlier rows stay; the taste table also names its text column optionname.
            Assert.Equal("Big", Menu.GetOptionById("01").Tables[0].Rows[0]["optionname"]);
            Assert.Equal("Hot", Menu.GetTasteById("01").Tables[0].Rows[0]["optionname"]);
        }

        [Fact]
        public void OptionsAreAddedFoundUpdatedAndDeleted()
        {
            Menu.AddOption("0101", "Bigger", 1, out _);
            Assert.Equal(new[] { "01", "0101", "02" }, Column(Menu.GetTableDataOption()));
            // The flat listing sorts by id text (01, 0101, 02); the tree listing puts the
            // two-character ids first.
            Assert.Equal(new[] { "01", "02", "0101" }, Column(Menu.GetTableDataOptionTree()));
            // The id search is a prefix match: "01" finds 01 and 0101.
            Assert.Equal(new[] { "01", "0101" }, Column(Menu.GetOptionByIdLike("01")));
            // An empty argument adds no filter; "Big" also matches "Bigger".
            Assert.Equal(new[] { "01", "0101" }, Column(Menu.GetOptionMultipe("01", "Big", "")));
            // The third filter matches the number given at AddOption: 1 for Big and Bigger, 2 for
            // Small.
            Assert.Equal(new[] { "01", "0101" }, Column(Menu.GetOptionMultipe("", "", "1")));
            Assert.True(Menu.UpdateOption("02", "Tiny", 1));
            // After the update, 02 carries "Tiny" and 1, so "Ti" with "1" finds it alone.
            Assert.Equal(new[] { "02" }, Column(Menu.GetOptionMultipe("", "Ti", "1")));
            Assert.True(Menu.DeleteOption("02"));
            Assert.Empty(Menu.GetOptionById("02").Tables[0].Rows);
        }

        [Fact]
        public void TastesAreAddedFoundUpdatedAndDeleted()
        {
            Menu.AddTaste("0101", "Hotter", 1, out _);
            Menu.AddTaste("02", "Sour", 2, out _);
            // Tastes mirror options: flat order by id text, tree order with short ids first.
            Assert.Equal(new[] { "01", "0101", "02" }, Column(Menu.GetTableDataTaste()));
            Assert.Equal(new[] { "01", "02", "0101" }, Column(Menu.GetTableDataTasteTree()));
            Assert.Equal(new[] { "01", "0101" }, Column(Menu.GetTasteByIdLike("01")));
            Assert.Equal(new[] { "01", "0101" }, Column(Menu.GetTasteMultipe("01", "Hot", "")));
            Assert.Equal(new[] { "01", "0101" }, Column(Menu.GetTasteMultipe("", "", "1")));
            Assert.True(Menu.UpdateTaste("02", "Sweet", 1));
            Assert.Equal(new[] { "02" }, Column(Menu.GetTasteMultipe("", "Sw", "1")));
            Assert.True(Menu.DeleteTaste("02"));
            Assert.Empty(Menu.GetTasteById("02").Tables[0].Rows);
        }
    }
}
