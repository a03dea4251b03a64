/*
 * Tests for Menu's printers, desk types, desks, users, devices, bulk deletion and a few settings.
 * Most adders return the new id as text, counting from 1. Adding a repeat name or id returns true
 * with an empty id and adds no row, unlike options, which give "-1". Deletion is refused for id 1,
 * for ids that do not exist and for a printer that a dish uses. Passwords are stored salted, and
 * CheckUser returns the user's name or "".
 */
using System.Collections.Generic;
using LibDal;
using Xunit;

namespace LibDal.Tests
{
    [Collection("LibDal")]
    public class MenuSettingTests : DbTest
    {
        [Fact]
        public void PrintersAreAddedFoundUpdatedAndDeleted()
        {
            // The fourth and fifth arguments differ between the two printers; only Bar has "1" as
            // the fifth.
            Assert.True(Menu.AddPrinterSetting("Kitchen", "LPT1", "dev", "1", "0", out string kitchen));
            Assert.True(Menu.AddPrinterSetting("Bar", "LPT2", "", "2", "1", out string bar));
            Assert.Equal(new[] { "1", "2" }, new[] { kitchen, bar });
            Assert.Equal(new[] { "Kitchen", "Bar" }, Column(Menu.GetPrinterSetting(), "printername"));
            // GetPrinterPay lists only the printers whose fifth argument is "1", here Bar.
            Assert.Equal(new[] { "Bar" }, Column(Menu.GetPrinterPay(), "printername"));
            Assert.Equal(new[] { "2" }, Column(Menu.GetPrinterSettingByName("Bar")));
            Assert.Equal(new[] { "LPT2" }, Column(Menu.GetPrinterSettingById(2), "printeraddress"));
            // The pay-printer count is 1 (Bar); leaving out id 2 gives 0, leaving out id 1 keeps
            // 1.
            Assert.Equal(1, Menu.GetPrinterSettingPayPrinter());
            Assert.Equal(0, Menu.GetPrinterSettingPayPrinterExcludeId(2));
            Assert.Equal(1, Menu.GetPrinterSettingPayPrinterExcludeId(1));

            Assert.True(Menu.UpdatePrinterSetting(2, "Bar 2", "LPT3", "", "1", "0"));
            // Bar's update sets the fifth argument to "0", so no pay printer remains.
            Assert.Equal(0, Menu.GetPrinterSettingPayPrinter());
            Assert.Equal(new[] { "LPT3" }, Column(Menu.GetPrinterSettingByName("Bar 2"), "printeraddress"));
            Assert.True(Menu.DeletePrinterSetting(2));
            Assert.Equal(new[] { "1" }, Column(Menu.GetPrinterSetting()));
        }

        [Fact]
        public void ProtectedOrUsedPrintersStay()
        {
            Menu.AddPrinterSetting("Kitchen", "LPT1", "", "1", "0", out _);
            Menu.AddPrinterSetting("Bar", "LPT2", "", "1", "0", out _);
            // A repeat name returns true with an empty id and adds no row, as the count of two
            // below shows.
            Assert.True(Menu.AddPrinterSetting("Bar", "LPT9", "", "1", "0", out string again));
            Assert.Equal("", again);
            // The first trailing number 2 links this dish to printer 2.
            Menu.AddMenu("A1", "Beer", "Beer", "glass", "5", "", "", "", "", null, true, new List<string>(), new List<string>(), 2, 1, 1, out _);
            Assert.Single(Menu.GetMenuPrinterSettingById(2).Tables[0].Rows);
            // Printer 1 is protected and printer 2 is used by A1, so neither is deleted.
            Assert.False(Menu.DeletePrinterSetting(1));
            Assert.False(Menu.DeletePrinterSetting(2));
            Assert.Equal(2, Menu.GetPrinterSetting().Tables[0].Rows.Count);
        }

        [Fact]
        public void DeskTypesAndDesksAreAddedFoundUpdatedAndDeleted()
        {
            Assert.True(Menu.AddDeskType("Hall", 1, out string hall));
            Menu.AddDeskType("Room", 2, out string room);
            Assert.Equal(new[] { "1", "2" }, new[] { hall, room });
            Assert.Equal(new[] { "Room" }, Column(Menu.GetDeskTypeById(2), "desktypename"));
            Assert.Equal(new[] { "1" }, Column(Menu.GetDeskTypeByName("Hall")));
            // The update sets VIP's number to 0, and the listing orders by that number, so VIP now
            // comes before Hall.
            Assert.True(Menu.UpdateDesktype(2, "VIP", 0));
            Assert.Equal(new[] { "VIP", "Hall" }, Column(Menu.GetDeskType(), "desktypename"));

            Assert.True(Menu.AddDesk("D1", "Desk 1", 1, 1, out string d1));
            Menu.AddDesk("D2", "Desk 2", 2, 2, out string d2);
            Assert.Equal(new[] { "1", "2" }, new[] { d1, d2 });
            // The query selects this expression without an alias, so the column is named by its
            // text.
            Assert.Equal(new[] { "Hall", "VIP" }, Column(Menu.GetDesk(), "ifnull(desktypename,'')"));
            Assert.Equal(new[] { "D1" }, Column(Menu.GetDesk(1, 0), "deskid"));
            // Sets desk 2's state to "1" and its person count to 4; desks start at state "9" with
            // 0 persons, as the two listings below show.
            Assert.True(Menu.UpdateDeskState(2, "1", 4));
            Assert.Equal(new[] { "D2" }, Column(Menu.GetDesk(0, 2), "deskid"));
            Assert.Equal(new[] { "D1" }, Column(Menu.GetDesk(0, 1), "deskid"));
            Assert.Empty(Menu.GetDesk(2, 1).Tables[0].Rows);
            Assert.Empty(Menu.GetDesk(0, 3).Tables[0].Rows);
            Assert.Equal(new[] { "0", "4" }, Column(Menu.GetDesk2(), "personnumber"));
            Assert.Equal(new[] { "9", "1" }, Column(Menu.GetDeskAll(), "state"));
            Assert.Equal(new[] { "Desk 1", "Desk 2" }, Column(Menu.GetdDesk(), "deskname"));

            Assert.True(Menu.UpdateDesk(2, "D3", "Desk 3", 1, 0));
            Assert.Equal(new[] { "D3" }, Column(Menu.GetDeskByName("Desk 3"), "deskid"));
            // After the update desk 2 has type 1, so it shows Hall.
            Assert.Equal(new[] { "Hall" }, Column(Menu.GetDeskById(2), "ifnull(desktypename,'')"));
            Assert.True(Menu.DeleteDesk(2));
            Assert.Empty(Menu.GetDeskById(2).Tables[0].Rows);
            // With desk 2 gone, desk type 2 can be deleted.
            Assert.True(Menu.DeleteDeskType(2));
            Assert.Equal(new[] { "Hall" }, Column(Menu.GetDeskType(), "desktypename"));
        }

        [Fact]
        public void DuplicateOrProtectedDesksAndTypesAreRefused()
        {
            Menu.AddDeskType("Hall", 1, out _);
            Menu.AddDesk("D1", "Desk 1", 1, 1, out _);
            Assert.True(Menu.AddDeskType("Hall", 2, out string type));
            Assert.True(Menu.AddDesk("D1", "Other", 1, 2, out string desk));
            // The repeat name and repeat desk id both come back true with an empty id.
            Assert.Equal(new[] { "", "" }, new[] { type, desk });
            // Id 1 is protected and id 5 does not exist, so all four deletes fail and both tables
            // keep one row.
            Assert.False(Menu.DeleteDeskType(1));
            Assert.False(Menu.DeleteDesk(1));
            Assert.False(Menu.DeleteDeskType(5));
            Assert.False(Menu.DeleteDesk(5));
            Assert.Single(Menu.GetDeskType().Tables[0].Rows);
            Assert.Single(Menu.GetdDesk().Tables[0].Rows);
        }

        [Fact]
        public void UsersAreAddedCheckedUpdatedAndDeleted()
        {
            Assert.True(Menu.AddUser("0001", "Ann", "pw", out string ann));
            Menu.AddUser("0002", "Bob", "pw2", out string bob);
            Assert.Equal(new[] { "1", "2" }, new[] { ann, bob });
            // On a match CheckUser returns the user's name.
            Assert.Equal("Bob", Menu.CheckUser("0002", "pw2"));
            // Passwords are salted: the same password is stored twice differently, never as its MD5.
            Menu.AddUser("0004", "Cy", "pw2", out _);
            string[] stored = Column(Menu.GetUserAll(), "password");
            // stored[1] and stored[2] belong to Bob and Cy, who share a password, yet their stored
            // values differ.
            Assert.NotEqual(stored[1], stored[2]);
            Assert.DoesNotContain("6DBA9E5ADDD4B9C035F053BA02387077", stored);
            Assert.Equal("Cy", Menu.CheckUser("0004", "pw2"));
            // Cy is deleted so that only Ann and Bob remain for the checks below.
            Assert.True(Menu.DeleteUser(3));
            // No job writes a stored password directly, so the fixed hex value is put into Bob's
            // row with Sql.
            Sql(Menu.GetDb(), "update usertable set password = '6DBA9E5ADDD4B9C035F053BA02387077' where id = 2");
            Assert.Equal("Bob", Menu.CheckUser("0002", "pw2")); // an older file's MD5 still checks
            // The old password has to match before the new one is stored.
            Assert.True(Menu.UpdateUserPassword(2, "pw2", "new"));
            Assert.Equal("Bob", Menu.CheckUser("0002", "new"));
            // UpdateUser changes both the login id and the name of row 2.
            Assert.True(Menu.UpdateUser(2, "0003", "Bob B"));
            Assert.Equal(new[] { "Bob B" }, Column(Menu.GetUserByUserId("0003"), "username"));
            Assert.Equal(new[] { "0003" }, Column(Menu.GetUserById(2), "userid"));
            Assert.Equal(new[] { "Ann", "Bob B" }, Column(Menu.GetUser(), "username"));
            Assert.Equal(new[] { "0001", "0003" }, Column(Menu.GetUserAll(), "userid"));
            Assert.True(Menu.DeleteUser(2));
            Assert.Equal(new[] { "1" }, Column(Menu.GetUser()));
        }

        [Fact]
        public void WrongPasswordsDuplicateAndProtectedUsersAreRefused()
        {
            Menu.AddUser("0001", "Ann", "pw", out _);
            // The password check is case-sensitive, and an unknown user id also gives "".
            Assert.Equal("", Menu.CheckUser("0001", "PW"));
            Assert.Equal("", Menu.CheckUser("0009", "pw"));
            // A wrong old password returns false and leaves the password as it was.
            Assert.False(Menu.UpdateUserPassword(1, "bad", "new"));
            Assert.Equal("Ann", Menu.CheckUser("0001", "pw"));
            // A repeat user id returns true with an empty id and adds no row.
            Assert.True(Menu.AddUser("0001", "Eve", "x", out string again));
            Assert.Equal("", again);
            // User 1 is protected and user 7 does not exist.
            Assert.False(Menu.DeleteUser(1));
            Assert.False(Menu.DeleteUser(7));
            Assert.Single(Menu.GetUser().Tables[0].Rows);
        }

        [Fact]
        public void DevicesAndTheirRecordsAreStored()
        {
            Menu.AddDevice("pc2");
            Menu.AddDevice("pc1");
            // A repeat device name adds nothing; the listing is sorted by name.
            Menu.AddDevice("pc1");
            Assert.Equal(new[] { "pc1", "pc2" }, Column(Menu.GetDevice(), "machinename"));
            Menu.UpdateDevicePostCount("pc1");
            Menu.UpdateDevicePostCount("pc1");
            Menu.UpdateDeviceUpdateTime("pc1");
            Menu.AddDeviceInfo("pc1", 1, 2, 3, 4, "ok");
            Menu.AddUseRecord("pc1", "localhost", "1.0", "0", "tablet", "1024x768");
            // Each UpdateDevicePostCount adds one, so two calls give 2.
            Assert.Equal(2L, Sql(Menu.GetDb(), "select postCount from device where machinename = 'pc1'"));
            // The update time is stored as text.
            Assert.NotNull(Sql(Menu.GetDb(), "select updateTime from device where machinename = 'pc1'") as string);
            // AddDeviceInfo stores its four numbers and text in columns pc, tc, pc2 and tc2, then
            // info.
            Assert.Equal("1|2|3|4|ok", Sql(Menu.GetDb(), "select pc || '|' || tc || '|' || pc2 || '|' || tc2 || '|' || info from DeviceInfo where machinename = 'pc1'"));
            Assert.Equal("tablet", Sql(Menu.GetDb(), "select device from UseRecord where machinename = 'pc1'"));

            // getExistsAd is true only once an AdManager row names the device; no job writes that
            // table.
            Assert.False(Menu.getExistsAd("pc1"));
            Sql(Menu.GetDb(), "insert into AdManager(machinename) values('pc1')");
            Assert.True(Menu.getExistsAd("pc1"));
        }

        [Fact]
        public void DeleteDataClearsWhatItsFlagsNameAndKeepsTheFirstPrinterAndUser()
        {
            Menu.AddPrinterSetting("Kitchen", "LPT1", "", "1", "0", out _);
            Menu.AddPrinterSetting("Bar", "LPT2", "", "1", "0", out _);
            Menu.AddUser("0001", "Ann", "pw", out _);
            Menu.AddUser("0002", "Bob", "pw", out _);
            Menu.AddOption("01", "Big", 1, out _);
            Menu.AddMenu("A1", "Noodles", "Noodles", "bowl", "5", "", "", "", "", null, true, new List<string>(), new List<string>(), 1, 1, 1, out _);
            Menu.AddDeskType("Hall", 1, out _);
            Menu.AddDesk("D1", "Desk 1", 1, 1, out _);
            Menu.AddRecord("pc1", "D1", "0001", "1", new[] { "A1|1|" });

            // With every flag false, DeleteData returns false and deletes nothing.
            Assert.False(Menu.DeleteData(false, false, false, false, false, false));
            Assert.Single(Menu.GetTableDataMenu().Tables[0].Rows);
            // The second and sixth flags leave only the first printer and the first user; the dish
            // stays.
            Assert.True(Menu.DeleteData(false, true, false, false, false, true));
            Assert.Equal(new[] { "Kitchen" }, Column(Menu.GetPrinterSetting(), "printername"));
            Assert.Equal(new[] { "0001" }, Column(Menu.GetUserAll(), "userid"));
            Assert.Single(Menu.GetTableDataMenu().Tables[0].Rows);
            // The other four flags clear dishes, options, record details, desk types and desks;
            // user 0001 remains.
            Assert.True(Menu.DeleteData(true, false, true, true, true, false));
            Assert.Empty(Menu.GetTableDataMenu().Tables[0].Rows);
            Assert.Empty(Menu.GetTableDataOption().Tables[0].Rows);
            Assert.Equal(0L, Sql(Menu.GetDb(), "select count(*) from MenuRecordDetail"));
            Assert.Empty(Menu.GetDeskType().Tables[0].Rows);
            Assert.Empty(Menu.GetdDesk().Tables[0].Rows);
            Assert.Single(Menu.GetUser().Tables[0].Rows);
        }

        [Fact]
        public void PagesTestValueAndRegisterNameAreRead()
        {
            // GetPageMain returns only the pagetype '0' rows, ordered by pageindex: 1, then 2.
            Sql(Menu.GetDb(), "insert into pagemain(pagetype,pageindex) values('0',2),('1',0),('0',1)");
            Assert.Equal(new[] { "1", "2" }, Column(Menu.GetPageMain(), "pageindex"));
            // The script seeds Test1 as "0", and UpdateTest1 stores the new text.
            Assert.Equal("0", Menu.GetTest1());
            Menu.UpdateTest1("5");
            Assert.Equal("5", Menu.GetTest1());
            // The register name reads as "" until a setting row with the key RegisterName exists.
            Assert.Equal("", Menu.GetRn());
            Sql(Menu.GetDb(), "insert into setting(setkey,setvalue) values('RegisterName','Noodle House')");
            Assert.Equal("Noodle House", Menu.GetRn());
        }
    }
}
