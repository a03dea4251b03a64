// Example: creates the data files in a folder from the shipped scripts and calls a few jobs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using LibDal;

// The folder comes from the first command-line argument, or "shop" under the current directory
// when none is given.
string folder = args.Length > 0 ? args[0] : "shop";
Directory.CreateDirectory(folder);
// Each file name is built by plain concatenation with backslashes, the same form DbTest uses for
// the library's paths.
Create(folder + "\\Data\\Menu", "Menu.sql");
Create(folder + "\\Data\\DataPack", "DataPack.sql");
// Set before any job runs, so the calls below find the files just made.
Menu.DBFolder = Edit.DBFolder = MenuData.DBFolder = folder;

Menu.AddPrinterSetting("Kitchen", "LPT1", "", "1", "0", out string printerId);
Console.WriteLine("printer id: " + printerId); // the first printer gets id 1, which the dish uses
Menu.AddOption("01", "Big", 1, out _);
Menu.AddTaste("01", "Hot", 1, out _);
// The first of the three trailing numbers is the printer id (a dish given 2 uses printer 2 in the
// printer tests); the lists link option 01 and taste 01.
bool added = Menu.AddMenu("A1", "Noodles", "Noodles", "bowl", "12.5", "", "", "", "", null, true,
    new List<string> { "01" }, new List<string> { "01" }, 1, 1, 1, out string ret);
Console.WriteLine("dish A1 added: " + added + ret + ", options: " + Menu.GetMenuOptionByMenuId("A1") + ", tastes: " + Menu.GetMenuTasteByMenuId("A1"));
Menu.AddDesk("D1", "Desk 1", 0, 1, out _);
// Each line reads dish id|count|option text; "2" is the person count stored on the desk.
Menu.AddRecord("pc1", "D1", "0001", "2", new[] { "A1|2|Big" });
Console.WriteLine("desk D1 state after order: " + Menu.getDeskState("D1"));
DataSet open = Menu.GetRecord("D1");
// The payment closes the records whose ids it lists, here the one open row; 25 is 2 × 12.5.
Menu.AddPayRecord("D1", "0001", "25", new[] { open.Tables[0].Rows[0]["id"].ToString() });
Console.WriteLine("desk D1 state after payment: " + Menu.getDeskState("D1"));
foreach (DataRow row in Menu.GetPay(DateTime.Now, "").Tables[0].Rows)
    Console.WriteLine("payment " + row["id"] + ": " + row["pay"] + " paid, " + row["yf"] + " due, desk " + row["deskname"]);
Edit.AddNavigation("top", "index.html", "home", "Home", out int navId);
Console.WriteLine("navigation id: " + navId + ", entries: " + Edit.GetNavigations().Tables[0].Rows.Count);
Console.WriteLine("materials: " + MenuData.GetTableMaterial().Tables[0].Rows.Count);

static void Create(string path, string script)
{
    // An existing file is kept and its script not run again, so repeated runs keep earlier data.
    if (File.Exists(path)) return;
    SQLiteConnection.CreateFile(path);
    using SQLiteConnection connection = new SQLiteConnection(Menu.CreateSQLiteConnectionString(path, null));
    connection.Open();
    // The whole script runs as one command, read from the Data folder beside the built program.
    new SQLiteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", script)), connection).ExecuteNonQuery();
}
