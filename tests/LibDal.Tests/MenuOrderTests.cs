/*
 * Tests for orders and payments on a desk. The constructor adds printer 1, dish A1 at 12.5 per
 * bowl, desk D1 and user 0001 Ann; Order places two A1 with option "Big" for two persons and
 * returns the id of the desk's first open record. An order sets the desk's state to "1", and
 * paying every open record sets it to "9", which is also what an unknown desk reports. Payments
 * list by day and user id, and lead back to the records they paid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LibDal;
using Xunit;

namespace LibDal.Tests
{
    [Collection("LibDal")]
    public class MenuOrderTests : DbTest
    {
        public MenuOrderTests()
        {
            Menu.AddPrinterSetting("Kitchen", "LPT1", "", "1", "0", out _);
            Menu.AddMenu("A1", "Noodles", "Noodles", "bowl", "12.5", "", "", "", "", null, true, new List<string>(), new List<string>(), 1, 1, 1, out _);
            Menu.AddDesk("D1", "Desk 1", 0, 1, out _);
            Menu.AddUser("0001", "Ann", "pw", out _);
        }

        private static string Order()
        {
            // Each order line reads dish id|count|option text; "2" is the person count.
            Assert.True(Menu.AddRecord("pc1", "D1", "0001", "2", new[] { "A1|2|Big" }));
            return Menu.GetRecord("D1").Tables[0].Rows[0]["id"].ToString();
        }

        [Fact]
        public void OrderOpensTheDesk()
        {
            Assert.False(Menu.haveMenuRecord("D1"));
            Order();
            Assert.Equal("1", Menu.getDeskState("D1"));
            // The person count lands on the desk row, read back as a 64-bit integer.
            Assert.Equal(2L, Menu.GetDeskByName("Desk 1").Tables[0].Rows[0]["personnumber"]);
            Assert.True(Menu.haveMenuRecord("D1"));
            DataRow row = Menu.GetRecord("D1").Tables[0].Rows[0];
            // Record columns are read by position: device, desk name, user name, persons, dish
            // name, option and count (a decimal), skipping position 4.
            Assert.Equal(new object[] { "pc1", "Desk 1", "Ann", "2", "Noodles", "Big", 2m }, new[] { row[0], row[1], row[2], row[3], row[5], row[6], row[7] });
            Assert.Equal(12.5, Convert.ToDouble(row[9]));
            Assert.Equal("bowl", row[10]);
            // An unknown desk reports "9", the same as a desk with nothing open.
            Assert.Equal("9", Menu.getDeskState("D9"));
        }

        [Fact]
        public void PaymentClosesTheDeskAndIsListed()
        {
            string recordId = Order();
            // 25 is 2 × 12.5; the payment closes the record whose id it lists.
            Assert.True(Menu.AddPayRecord("D1", "0001", "25", new[] { recordId }));
            Assert.Equal("9", Menu.getDeskState("D1"));
            Assert.False(Menu.haveMenuRecord("D1"));
            Assert.Empty(Menu.GetRecord("D1").Tables[0].Rows);

            DataRow pay = Assert.Single(Menu.GetPay(DateTime.Now, "0001").Tables[0].Rows.Cast<DataRow>());
            Assert.Equal("Desk 1", pay["deskname"]);
            Assert.Equal("Ann", pay["username"]);
            Assert.Equal(25.0, Convert.ToDouble(pay["pay"]));
            // Both pay and yf hold the 25 passed in.
            Assert.Equal(25.0, Convert.ToDouble(pay["yf"]));
            Assert.Empty(Menu.GetPay(DateTime.Now, "0002").Tables[0].Rows);
            // GetPay filters by the date's day, so yesterday finds nothing.
            Assert.Empty(Menu.GetPay(DateTime.Now.AddDays(-1), "").Tables[0].Rows);
            // The payment's id leads back to the dish lines it paid.
            Assert.Equal(new[] { "Noodles" }, Column(Menu.GetRecordByPayid(pay["id"].ToString()), "menuname"));

            Assert.Single(Menu.GetRecord(DateTime.Now, "pc1").Tables[0].Rows);
            // The other literal passed as the device also returns the pc1 row, unlike pc2.
            Assert.Single(Menu.GetRecord(DateTime.Now, "全部").Tables[0].Rows);
            Assert.Empty(Menu.GetRecord(DateTime.Now, "pc2").Tables[0].Rows);
        }

        [Fact]
        public void DeskStaysOpenWhileAnotherOrderIsUnpaid()
        {
            string first = Order();
            Order();
            // Only the first record is paid, so the second keeps the desk at "1" and stays open.
            Assert.True(Menu.AddPayRecord("D1", "0001", "25", new[] { first }));
            Assert.Equal("1", Menu.getDeskState("D1"));
            Assert.Single(Menu.GetRecord("D1").Tables[0].Rows);
        }
    }
}
