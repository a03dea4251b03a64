/*
 * Provides a static data-access layer over one SQLite file. It reads and writes menu items with
 * their option and taste links, desks and desk types, orders (MenuRecord headers with
 * MenuRecordDetail lines), payments, printers, users, devices and a few settings. The data methods
 * reach the database through GetDb, which lazily builds one shared connection cached in a static
 * field. Most methods open that connection if it is closed, run SQL directly or through a
 * SQLiteDataAdapter into a DataSet, and close it again. Because the connection is shared, a method
 * that first calls another reader (AddMenu, AddOption, AddTaste, UpdateUserPassword,
 * DeletePrinterSetting) finds it closed afterwards and must open it again. AddRecord sets a desk's
 * state to '1', AddPayRecord sets it back to '9', and passwords written by HashPassword are
 * checked by CheckPassword inside CheckUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;

namespace LibDal
{
    /// <summary>
    /// All members are static, so the connection and folder fields are process-wide and every
    /// caller shares the same SQLiteConnection object.
    /// </summary>
    public class Menu
    {
        /// <summary>
        /// The single connection that every data method uses. Only GetDb assigns it, and once it is
        /// set it stays for the rest of the process; methods only open and close it.
        /// </summary>
        public static SQLiteConnection sqliteConnection = null;
        /// <summary>
        /// Base folder for the database file. When it is empty, GetDb uses the entry assembly's
        /// folder instead. It is read only until the connection has been created, so changing it
        /// after the first successful GetDb call has no effect.
        /// </summary>
        public static string DBFolder = "";

        /// <summary>
        /// Builds the connection string that GetDb uses. A null password leaves the Password key
        /// out entirely, while any other value, even an empty string, is set on the builder.
        /// </summary>
        public static string CreateSQLiteConnectionString(string sqlitePath, string password)
        {
            SQLiteConnectionStringBuilder stringBuilder = new SQLiteConnectionStringBuilder();

            //数据库文件路径  
            stringBuilder.DataSource = sqlitePath;

            //连接密码  
            if (password != null)
            {
                stringBuilder.Password = password;
            }

            //大小  
            stringBuilder.PageSize = 4096;

            //编码方式  
            stringBuilder.UseUTF16Encoding = true;

            return stringBuilder.ConnectionString;
        }

        //尝试获取一个有效的数据库连接
        public static SQLiteConnection GetDb()
        {
            // The connection is built only once. Later calls return the cached object in whatever
            // open or closed state the last method left it.
            if (null == sqliteConnection)
            {
                string dbFile = "";
                // An empty DBFolder falls back to the folder of the executable that started the
                // process, so the file is looked for at that folder plus \Data\Menu.
                if (DBFolder == "")
                {
                    FileInfo fi = new FileInfo(Assembly.GetEntryAssembly().Location);
                    // The file is named Menu with no extension, sits under a Data subfolder, and
                    // the parts are joined with backslashes.
                    dbFile = fi.DirectoryName + "\\Data\\" + "Menu";
                }
                else
                {
                    dbFile = DBFolder + "\\Data\\" + "Menu";
                }
                // When the file is missing, nothing is cached and null is returned, so every later
                // call checks the disk again. Nearly every data method tests for this null before
                // using the connection.
                if (File.Exists(dbFile))
                {
                    // No password is passed here, so the connection string carries no Password
                    // key.
                    sqliteConnection = new SQLiteConnection(CreateSQLiteConnectionString(dbFile, null));
                }
            }

            // Callers get either the cached connection or null. Calling GetDb repeatedly is cheap
            // after the first success, because only the null check runs.
            return sqliteConnection;
        }

        /// <summary>
        /// Null values are bound as empty strings, so no parameter bound through this helper is
        /// ever SQL NULL. For example, GetMenuByMenuName(null) searches with '%' || '' || '%',
        /// which matches every non-null MenuName.
        /// </summary>
        private static void AddParam(SQLiteCommand cmd, string name, string value)
        {
            cmd.Parameters.AddWithValue(name, value ?? "");
        }

        /// <summary>
        /// Normalizes a numeric string before it is spliced into SQL text. Parsing as decimal with
        /// invariant culture accepts a sign, surrounding spaces, '.' and ',' group separators, and
        /// the result holds only digits, a sign and a point; for example ' 1,234.50 ' becomes
        /// '1234.50'. Non-numeric or null input throws, and the callers' catch blocks turn that
        /// into a rollback and false.
        /// </summary>
        private static string ToNumber(string value)
        {
            return decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns all menu items with their printer's name and id. The inner join on
        /// datamenu.printer = printersetting.id drops any menu whose printer id has no
        /// PrinterSetting row.
        /// </summary>
        public static DataSet GetTableDataMenu()
        {
            string sql = " select datamenu.id,MenuID,MenuName,MenuNameEn,MenuUnit,MenuPrice,MenuDescription,MenuStuffs,MenuAssistant,MenuTaste," +
                         " MenuImage,MenuVisible,printersetting.printername as printername,printersetting.id as printerid,defaultnumber,increase from DataMenu,printersetting where datamenu.printer = printersetting.id order by datamenu.id";
            // A missing database file yields null rather than an empty DataSet, so callers must
            // test for null before reading Tables[0].
            if (GetDb() == null)
            {
                return null;
            }
            // The shared connection may already be open if an earlier method left it that way, so
            // Open is called only when the state is not Open.
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            // Fill puts the single result set into the DataSet's first table, which callers and
            // other methods read as Tables[0].
            dAdapter.Fill(ds);
            // Closing after each query leaves the shared connection closed between calls, while
            // the connection object itself stays cached.
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Lists pagemain rows whose pagetype is the text '0', ordered by pageindex.
        /// </summary>
        public static DataSet GetPageMain()
        {
            string sql = " select * from pagemain where pagetype = '0' order by pageindex ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        public static DataSet GetMenuByMenuName(string name)
        {
            string sql = " select datamenu.id,MenuID,MenuName,MenuNameEn,MenuUnit,MenuPrice,MenuDescription,MenuStuffs,MenuAssistant,MenuTaste," +
                 " MenuImage,MenuVisible,printersetting.printername as printername,printersetting.id as printerid from DataMenu,printersetting where datamenu.printer = printersetting.id and MenuName like '%' || @name || '%' order by datamenu.id";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@name", name);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Exact lookup by MenuID. COLLATE NOCASE makes ASCII letters match regardless of case, so
        /// 'a01' finds 'A01'. AddMenu uses this for its duplicate check, and the same printer join
        /// applies, so a menu without a matching printer row is not found here.
        /// </summary>
        public static DataSet GetMenuById(string menuId)
        {
            string sql = " select datamenu.id,MenuID,MenuName,MenuNameEn,MenuUnit,MenuPrice,MenuDescription,MenuStuffs,MenuAssistant,MenuTaste," +
                         " MenuImage,MenuVisible,printersetting.printername as printername,printersetting.id as printerid,defaultnumber,increase from DataMenu,printersetting where datamenu.printer = printersetting.id and menuid = @menuId COLLATE NOCASE order by datamenu.id ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@menuId", menuId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Reads only the image blob for one MenuID. The match is case-sensitive, unlike
        /// GetMenuById, and the result is null when no row exists or the column is NULL.
        /// </summary>
        public static byte[] GetMenuImageById(string menuId)
        {
            string sql = " select MenuImage from DataMenu where menuid = @menuId ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@menuId", menuId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            // ds is always a new DataSet here, so the row count is what separates a missing MenuID
            // from a present one.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                // DBNull is checked first because casting DBNull.Value to byte[] would throw.
                if (ds.Tables[0].Rows[0][0] != DBNull.Value)
                    return (byte[])ds.Tables[0].Rows[0][0];
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the names of the options linked to a menu through MenuOption, joined in
        /// option-id order with '、'; no links give an empty string. The join through datamenu b
        /// means links whose menu row no longer exists are ignored.
        /// </summary>
        public static string GetMenuOptionByMenuId(string menuId)
        {
            string sql = " select c.optionname from menuoption a,datamenu b,dataoption c where a.menuid = b.menuid and a.optionid = c.id and a.menuid = @menuId  COLLATE NOCASE order by c.id ";
            if (GetDb() == null)
            {
                return "";
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@menuId", menuId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            string ret = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The separator goes in front of each name after the first, so names A, B and C
                // become 'A、B、C'.
                ret += (ret == "" ? "" : "、") + dr[0].ToString();
            }
            return ret;
        }

        /// <summary>
        /// Same link query as GetMenuOptionByMenuId, but it returns option ids joined by '|', for
        /// example '01|03'. There is no COLLATE NOCASE here, so the MenuID must match its case
        /// exactly.
        /// </summary>
        public static string GetMenuOptionIdByMenuId(string menuId)
        {
            string sql = " select c.id from menuoption a,datamenu b,dataoption c where a.menuid = b.menuid and a.optionid = c.id and a.menuid = @menuId order by c.id ";
            if (GetDb() == null)
            {
                return "";
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@menuId", menuId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            string ret = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Ids are joined the same way as names, so a single linked option gives just its
                // id with no '|'.
                ret += (ret == "" ? "" : "|") + dr[0].ToString();
            }
            return ret;
        }

        /// <summary>
        /// All options with id, name and orderid, sorted by id.
        /// </summary>
        public static DataSet GetTableDataOption()
        {
            string sql = " select id,optionname,orderid from DataOption order by id ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Same shape as GetTableDataOption, but read from DataTaste.
        /// </summary>
        public static DataSet GetTableDataTaste()
        {
            string sql = " select id,optionname,orderid from DataTaste order by id ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Clears whole groups of tables chosen by the flags and returns true once the combined
        /// batch has run. With every flag false it returns false without touching the database.
        /// </summary>
        public static bool DeleteData(bool dMenu, bool dPrinter, bool dOption, bool dRecord, bool dDesk,bool dUser)
        {
            if (GetDb() == null)
            {
                return false;
            }

            if (!dMenu && !dPrinter && !dOption && !dRecord && !dDesk && !dUser)
                return false;

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                // Each selected group appends its statements, and all of them run in one
                // ExecuteNonQuery call in the order menu, printer, option, record, desk, user.
                string sql = "";
                if (dMenu)
                {
                    sql += " delete from DataMenu where 1 = 1 ;";
                }
                if (dPrinter)
                {
                    // Printer settings are cleared except the row with id 1; DeletePrinterSetting
                    // also refuses to delete id 1.
                    sql += " delete from PrinterSetting where id <> 1 ;";
                }
                if (dOption)
                {
                    sql += " delete from DataOption where 1 = 1 ; " ;
                }
                if (dRecord)
                {
                    // Order and payment data go together: headers, detail lines, payments and the
                    // payment-to-order links are all emptied.
                    sql += " delete from MenuRecord ; delete from MenuRecordDetail ; ";
                    sql += " delete from pay ; delete from payRecord ; ";
                }
                if (dDesk)
                {
                    // Desk types and desks are emptied together, so GetDesk has no rows left to
                    // join.
                    sql += " delete from desktypetable ; delete from desktable ; ";
                }
                if (dUser)
                {
                    // Users are cleared except the one whose userid is '0001'.
                    sql += " delete from usertable where userid <> '0001' ; ";
                }

                if (GetDb() == null)
                {
                    return false;
                }

                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();

                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                // System.Data.SQLite runs the semicolon-separated statements of one command text
                // one after another, which is how a single call carries the whole batch.
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                // Any failure in the batch shows up to the caller only as false.
                return false;
            }
        }

        /// <summary>
        /// Sorts options by id length first, then by id, then by orderid, so shorter ids come
        /// first: ids '0101', '02' and '01' come back as '01', '02', '0101'.
        /// </summary>
        public static DataSet GetTableDataOptionTree()
        {
            string sql = "  select id,optionname,orderid from DataOption order by length(id),id,orderid ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Exact id lookup; AddOption uses it to reject an id that already exists.
        /// </summary>
        public static DataSet GetOptionById(string optionId)
        {
            string sql = " select id,optionname,orderid from DataOption where id = @optionId ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@optionId", optionId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Prefix match on id: the value is followed by '%', so '01' returns '01', '0101', '0102'
        /// and so on. Any '%' or '_' in the input also acts as a LIKE wildcard.
        /// </summary>
        public static DataSet GetOptionByIdLike(string optionId)
        {
            string sql = " select id,optionname,orderid from DataOption where id like @optionId || '%' ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@optionId", optionId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Filters options by id prefix and name prefix, and by orderid when orderid is not the
        /// empty string. A null orderid still adds the filter; AddParam binds it as '', which CAST
        /// turns into 0, so only rows with orderid 0 match.
        /// </summary>
        public static DataSet GetOptionMultipe(string optionId, string optionName, string orderid)
        {
            string sOrder = "";
            if (orderid != "")
                sOrder = " and orderid = CAST(@orderid AS NUMERIC)";

            string sql = " select id,optionname,orderid from DataOption where id like @optionId || '%' and optionname like @optionName || '%' " + sOrder;
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@optionId", optionId);
            AddParam(dCMD, "@optionName", optionName);
            // The parameter is added only when its clause was added, so the SQL text and the
            // parameter list stay in step.
            if (orderid != "")
                AddParam(dCMD, "@orderid", orderid);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Raw link rows between menus and options, in no particular order.
        /// </summary>
        public static DataSet GetTableMenuOption()
        {
            string sql = " select id,menuid,optionid from MenuOption ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Inserts a menu and its option and taste links as one batch of statements. It returns
        /// false with ret = '-1' when GetMenuById already finds the MenuID. Any other failure,
        /// including a null Options or Tastes list, returns false with ret left empty.
        /// </summary>
        public static bool AddMenu(string MenuID, string MenuName, string MenuNameEn, string MenuUnit, string MenuPrice, string MenuDescription, string MenuStuffs, string MenuAssistant,
            string MenuTaste, byte[] MenuImage, bool MenuVisible, List<string> Options, List<string> Tastes, int printer,decimal defaultNumber,decimal increase, out string ret)
        {
            ret = "";
            if (GetDb() == null)
            {
                return false;
            }

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {

                // GetMenuById closes the shared connection when it finishes, which is why the
                // state is checked and the connection reopened before the insert runs.
                DataSet ds = GetMenuById(MenuID);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    ret = "-1";
                    return false;
                }

                // Text fields are passed as parameters. MenuVisible is written as the literal text
                // 'True' or 'False', printer as a quoted number, and both decimals in invariant
                // culture so the point is always '.'; for example 1.5m becomes 1.5 in any locale.
                // A null image writes SQL null instead of a placeholder.
                string sql = " insert into datamenu(MenuID,MenuName,MenuNameEn,MenuUnit,MenuPrice,MenuDescription,MenuStuffs,MenuAssistant," +
                       " MenuTaste,MenuImage,MenuVisible,printer,defaultNumber,increase) values(@MenuID,@MenuName,@MenuNameEn,@MenuUnit,@MenuPrice," +
                       "@MenuDescription,@MenuStuffs,@MenuAssistant,@MenuTaste," + (MenuImage != null ? "@MenuImage" : "null") + ",'" +
                       (MenuVisible ? "True" : "False") + "','" + printer.ToString() + "'," + defaultNumber.ToString(CultureInfo.InvariantCulture) + "," + increase.ToString(CultureInfo.InvariantCulture) + ") ; ";
                // Each option gets its own numbered placeholder: two options produce @Option0 and
                // @Option1, bound below from Options[0] and Options[1]. Every link row reuses
                // @MenuID.
                for (int i = 0; i < Options.Count; i++)
                {
                    sql += " insert into MenuOption(menuId,optionId) values(@MenuID,@Option" + i.ToString() + "); ";
                }

                // Tastes use the same numbering scheme, @Taste0, @Taste1 and so on, and their rows
                // go into MenuTaste.
                for (int i = 0; i < Tastes.Count; i++)
                {
                    sql += " insert into MenuTaste(menuId,optionId) values(@MenuID,@Taste" + i.ToString() + "); ";
                }

                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@MenuID", MenuID);
                AddParam(dCMD, "@MenuName", MenuName);
                AddParam(dCMD, "@MenuNameEn", MenuNameEn);
                AddParam(dCMD, "@MenuUnit", MenuUnit);
                AddParam(dCMD, "@MenuPrice", MenuPrice);
                AddParam(dCMD, "@MenuDescription", MenuDescription);
                AddParam(dCMD, "@MenuStuffs", MenuStuffs);
                AddParam(dCMD, "@MenuAssistant", MenuAssistant);
                AddParam(dCMD, "@MenuTaste", MenuTaste);
                // These loops use the same bounds as the loops that built the SQL, so each
                // placeholder gets exactly one binding.
                for (int i = 0; i < Options.Count; i++)
                    AddParam(dCMD, "@Option" + i.ToString(), Options[i]);
                for (int i = 0; i < Tastes.Count; i++)
                    AddParam(dCMD, "@Taste" + i.ToString(), Tastes[i]);
                // The image is bound as DbType.Binary only when it is present, which matches the
                // choice between @MenuImage and the literal null made when the SQL was built.
                if (MenuImage != null)
                {
                    SQLiteParameter parameter = new SQLiteParameter("@MenuImage", System.Data.DbType.Binary);
                    parameter.Value = MenuImage;
                    dCMD.Parameters.Add(parameter);
                }
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Rewrites the menu found by MenuID and replaces its option and taste links with the given
        /// lists. MenuID appears in both SET and WHERE with the same value, so it identifies the
        /// row but is not changed here. Returns true once the batch runs, whether or not any row
        /// matched.
        /// </summary>
        public static bool UpdateMenu(string MenuID, string MenuName, string MenuNameEn, string MenuUnit, string MenuPrice, string MenuDescription, string MenuStuffs, string MenuAssistant,
            string MenuTaste, byte[] MenuImage, bool MenuVisible, List<string> Options, List<string> Tastes, int printer,decimal defaultNumber,decimal increase)
        {

            if (GetDb() == null)
            {
                return false;
            }

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "";
                // Only this branch sets MenuImage. With a null image the stored image is left as
                // it was, so this method cannot clear an image.
                if (MenuImage != null)
                {
                    sql += " update datamenu   set MenuID = @MenuID,MenuName=@MenuName,MenuNameEn=@MenuNameEn,MenuUnit=@MenuUnit,MenuPrice=" +
                        "@MenuPrice,MenuDescription=@MenuDescription,MenuStuffs=" +
                        "@MenuStuffs,MenuAssistant=@MenuAssistant,MenuTaste=@MenuTaste" +
                        ",MenuImage=@MenuImage,MenuVisible='" + (MenuVisible ? "True" : "False") +
                        "',printer=" + printer.ToString() +
                        ",defaultnumber=" + defaultNumber.ToString(CultureInfo.InvariantCulture) +
                        ",increase=" + increase.ToString(CultureInfo.InvariantCulture) +
                        " where menuid = @MenuID; ";
                }
                else
                {
                    sql += " update datamenu   set MenuID = @MenuID,MenuName=@MenuName,MenuNameEn=@MenuNameEn,MenuUnit=@MenuUnit,MenuPrice=" +
                            "@MenuPrice,MenuDescription=@MenuDescription,MenuStuffs=" +
                            "@MenuStuffs,MenuAssistant=@MenuAssistant,MenuTaste=@MenuTaste" +
                            ",MenuVisible='" + (MenuVisible ? "True" : "False") +
                            "',printer=" + printer.ToString() +
                            ",defaultnumber=" + defaultNumber.ToString(CultureInfo.InvariantCulture) +
                            ",increase=" + increase.ToString(CultureInfo.InvariantCulture) +
                            " where menuid = @MenuID; ";
                }
                // Links are replaced, not merged: all MenuOption rows for the menu are deleted,
                // then one row is inserted per entry in Options. An empty list therefore leaves
                // the menu with no options.
                sql += " delete from menuoption where menuid = @MenuID ;";
                for (int i = 0; i < Options.Count; i++)
                {
                    sql += " insert into MenuOption(menuId,optionId) values(@MenuID,@Option" + i.ToString() + "); ";
                }

                // Taste links are replaced the same way in MenuTaste.
                sql += " delete from menutaste where menuid = @MenuID ;";
                for (int i = 0; i < Tastes.Count; i++)
                {
                    sql += " insert into MenuTaste(menuId,optionId) values(@MenuID,@Taste" + i.ToString() + "); ";
                }

                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@MenuID", MenuID);
                AddParam(dCMD, "@MenuName", MenuName);
                AddParam(dCMD, "@MenuNameEn", MenuNameEn);
                AddParam(dCMD, "@MenuUnit", MenuUnit);
                AddParam(dCMD, "@MenuPrice", MenuPrice);
                AddParam(dCMD, "@MenuDescription", MenuDescription);
                AddParam(dCMD, "@MenuStuffs", MenuStuffs);
                AddParam(dCMD, "@MenuAssistant", MenuAssistant);
                AddParam(dCMD, "@MenuTaste", MenuTaste);
                for (int i = 0; i < Options.Count; i++)
                    AddParam(dCMD, "@Option" + i.ToString(), Options[i]);
                for (int i = 0; i < Tastes.Count; i++)
                    AddParam(dCMD, "@Taste" + i.ToString(), Tastes[i]);

                if (MenuImage != null)
                {
                    SQLiteParameter parameter = new SQLiteParameter("@MenuImage", System.Data.DbType.Binary);
                    parameter.Value = MenuImage;
                    dCMD.Parameters.Add(parameter);
                }
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Removes the menu row and its option and taste links by exact MenuID. True means the
        /// batch ran, even if no row matched.
        /// </summary>
        public static bool DeleteMenu(string MenuID)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " delete from datamenu where menuid = @MenuID; ";
                sql += " delete from menuoption where menuid = @MenuID ";
                sql += "; delete from menutaste where menuid = @MenuID ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@MenuID", MenuID);
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }


        /// <summary>
        /// Adds an option with an id chosen by the caller. false with ret = '-1' marks a duplicate
        /// id found by GetOptionById, and orderid is spliced into the SQL as an integer.
        /// </summary>
        public static bool AddOption(string id, string optionName, int orderid, out string ret)
        {
            ret = "";
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                // GetOptionById closes the shared connection, which is why the state is checked
                // again before the insert.
                DataSet ds = GetOptionById(id);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    ret = "-1";
                    return false;
                }

                string sql = " insert into dataoption(id,optionname,orderid) values(@id,@optionName," + orderid.ToString() + ")   ";
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@id", id);
                AddParam(dCMD, "@optionName", optionName);
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Updates the name and orderid of the option with the given id; the id itself is not
        /// changed.
        /// </summary>
        public static bool UpdateOption(string id, string optionName, int orderid)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " update dataoption  set optionname = @optionName,orderid= " + orderid.ToString() + " where id = @id; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@optionName", optionName);
                AddParam(dCMD, "@id", id);
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Deletes only the option row. MenuOption links that point to it remain, and the inner
        /// join in GetMenuOptionByMenuId leaves them out.
        /// </summary>
        public static bool DeleteOption(string id)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " delete from dataoption where id = @id ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@id", id);
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Saves one order: a MenuRecord header and its detail lines inside one transaction, after
        /// which the desk is set to state '1'. Each string in rows has the form
        /// 'menuid|number|options' and is split on '|'; rows without exactly three parts are
        /// skipped. Any failure, such as a non-numeric personnumber when detail lines exist, rolls
        /// everything back and returns false.
        /// </summary>
        public static bool AddRecord(string machineName, string deskid, string userid, string personnumber, string[] rows)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            // Declared outside the try block so the catch can roll back. It stays null when
            // BeginTransaction itself fails, and the ?. in the catch handles that case.
            SQLiteTransaction tran = null;
            try
            {
                // The header and its details are written together or not at all.
                tran = GetDb().BeginTransaction();
                // posttime is written as local time text in 'yyyy-MM-dd HH:mm:ss', which sorts as
                // text in time order and lets GetRecord select a day with string comparisons.
                // State '0' marks a new record, and the trailing select returns the new header's
                // id in the same call.
                string sql = " insert into MenuRecord(machinename,posttime,state,deskid,userid,personnumber) values(@machineName,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','0',@deskid,@userid,@personnumber) ; ;  select last_insert_rowid(); ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@machineName", machineName);
                AddParam(dCMD, "@deskid", deskid);
                AddParam(dCMD, "@userid", userid);
                AddParam(dCMD, "@personnumber", personnumber);
                // ExecuteScalar returns the id selected after the insert. It is parsed to int so
                // it can be written as a literal into each detail insert.
                int recordId = int.Parse(dCMD.ExecuteScalar().ToString());

                sql = "";
                bool havedetail = false;
                List<string> detailValues = new List<string>();
                foreach (string s in rows)
                {
                    // Splitting 'M01|2|less spicy' gives three parts that fill menuid, menunumber
                    // and options in that order. Any other part count, such as 'M01|2', drops the
                    // line.
                    string[] row = s.Split(new char[] { '|' });
                    if (row.Length == 3)
                    {
                        // Placeholder names are offset by the number of values already collected:
                        // the first valid row uses @p0 to @p2 and the second @p3 to @p5, because
                        // each row adds three values.
                        int p = detailValues.Count;
                        // INSERT ... SELECT copies the current menuprice from datamenu into the
                        // detail row, so later price changes do not alter saved orders. If the
                        // menuid has no datamenu row (the match is case-sensitive), the select
                        // yields nothing and no detail line is written.
                        sql += " insert into MenuRecordDetail(recordId,menuid,menunumber,options,price) select " + recordId.ToString() + ",@p" + p.ToString() + ",@p" + (p + 1).ToString() + ",@p" + (p + 2).ToString() + ",menuprice from datamenu where menuid = @p" + p.ToString() + " ; ";
                        detailValues.AddRange(row);
                        havedetail = true;
                    }
                }

                if (havedetail)
                {
                    // The desk moves to state '1' only when at least one detail line was built. A
                    // blank personnumber leaves the stored count alone; otherwise ToNumber
                    // normalizes it, so ' 4 ' becomes 4.
                    sql += " update desktable set state = '1' " + (personnumber.Trim() == "" ? "" : ",personnumber=" + ToNumber(personnumber) + " " ) + " where deskid = @deskid ";
                }

                dCMD = new SQLiteCommand(sql, GetDb());
                // Bindings follow detailValues index for index, so @pN always receives the Nth
                // collected part.
                for (int i = 0; i < detailValues.Count; i++)
                    AddParam(dCMD, "@p" + i.ToString(), detailValues[i]);
                if (havedetail)
                    AddParam(dCMD, "@deskid", deskid);
                dCMD.ExecuteNonQuery();
                // The commit runs only after both the header insert and the detail batch have
                // succeeded.
                tran.Commit();
                GetDb().Close();
                return true;
            }
            catch
            {
                tran?.Rollback();
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Records one payment for a desk in one transaction. It inserts a pay row, links each
        /// record id to it, and sets those records to state '1'. If the desk then has no record
        /// left in state '0', the desk's state becomes '9'.
        /// </summary>
        public static bool AddPayRecord(string deskid, string userid, string pay, string[] recordids)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            SQLiteTransaction tran = null;
            try
            {
                // The payment and its records are written together or not at all.
                tran = GetDb().BeginTransaction();
                // The amount goes through ToNumber, so a value such as 'abc' throws and everything
                // rolls back. paytime uses the same text format as posttime.
                string sql = " insert into pay(paytime,deskid,userid,pay) values('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@deskid,@userid," + ToNumber(pay) + ") ;  select last_insert_rowid(); ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@deskid", deskid);
                AddParam(dCMD, "@userid", userid);
                int recordId = int.Parse(dCMD.ExecuteScalar().ToString());

                sql = "";
                // Each record id is normalized by ToNumber before it is spliced in. For example,
                // '12' produces a payRecord row linking this payment to record 12 and an update
                // setting MenuRecord 12 to state '1'.
                foreach (string s in recordids)
                {
                    sql += " insert into payRecord(payId,recordid) values(" + recordId.ToString() + "," + ToNumber(s) + ") ; ";
                    sql += " update MenuRecord set state = '1' where id = " + ToNumber(s) + " ; ";
                }

                dCMD = new SQLiteCommand(sql, GetDb());
                dCMD.ExecuteNonQuery();

                // The count runs inside the same transaction on the same connection, so it already
                // sees the state changes just made.
                string sqlCount = " select count(*) from MenuRecord where deskid = @deskid and state = '0' ";
                SQLiteCommand dCMDCount = new SQLiteCommand(sqlCount, GetDb());
                AddParam(dCMDCount, "@deskid", deskid);
                SQLiteDataAdapter dAdapterCount = new SQLiteDataAdapter(dCMDCount);
                DataSet dsCount = new DataSet();
                dAdapterCount.Fill(dsCount);
                // For example, a desk with open records 5 and 6 that pays only '5' still counts 1,
                // so its state stays. Paying '5' and '6' counts 0, and the desk becomes '9'.
                if (dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables[0].Rows[0][0].ToString() == "0")
                {
                    sql = " update desktable set state = '9' where deskid = @deskid ; ";
                    dCMD = new SQLiteCommand(sql, GetDb());
                    AddParam(dCMD, "@deskid", deskid);
                    dCMD.ExecuteNonQuery();
                }

                tran.Commit();
                GetDb().Close();
                return true;
            }
            catch
            {
                tran?.Rollback();
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// True when the desk has at least one record still in state '0'. There is no explicit
        /// Open; the data adapter's Fill opens a closed connection for the query and leaves it
        /// closed afterwards.
        /// </summary>
        public static bool haveMenuRecord(string deskId)
        {
            string sqlCount = " select count(*) from MenuRecord where deskid = @deskId and state = '0' ";
            SQLiteCommand dCMDCount = new SQLiteCommand(sqlCount, GetDb());
            AddParam(dCMDCount, "@deskId", deskId);
            SQLiteDataAdapter dAdapterCount = new SQLiteDataAdapter(dCMDCount);
            DataSet dsCount = new DataSet();
            dAdapterCount.Fill(dsCount);
            bool ret = false;
            if (dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables[0].Rows[0][0].ToString() != "0")
            {
                ret = true;
            }
            GetDb().Close();
            return ret;
        }

        /// <summary>
        /// Returns the state text of the desk with the given deskid, or '9' when no such desk
        /// exists, which is the same value AddDesk gives a new desk.
        /// </summary>
        public static string getDeskState(string deskId)
        {
            string sql = " select state from desktable where deskid = @deskId ";
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@deskId", deskId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            // '9' is the default returned when the desk is not found.
            string ret = "9";
            if (ds.Tables[0].Rows.Count > 0)
            {
                ret = ds.Tables[0].Rows[0][0].ToString();
            }
            GetDb().Close();
            return ret;
        }

        /// <summary>
        /// Registers a machine name once. It inserts a device row with null updateTime and
        /// postCount 0 only when no row with that name exists, and it swallows all errors.
        /// </summary>
        public static void AddDevice(string machineName)
        {
            if (GetDb() == null)
            {
                return;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select count(*) from device where machinename = @machineName ";
                DataSet dsCount = new DataSet();
                SQLiteCommand dCMDCount = new SQLiteCommand(sql, GetDb());
                AddParam(dCMDCount, "@machineName", machineName);
                SQLiteDataAdapter dAdapterCount = new SQLiteDataAdapter(dCMDCount);
                dAdapterCount.Fill(dsCount);
                // The insert runs only when count(*) is exactly '0', so calling this again for a
                // known machine changes nothing.
                if (dsCount != null && dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables[0].Rows[0][0].ToString() == "0")
                {
                    sql = "insert into device(machinename,updateTime,postCount) values(@machineName,null,0) ;";
                    SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                    AddParam(dCMD, "@machineName", machineName);
                    if (GetDb().State != System.Data.ConnectionState.Open)
                        GetDb().Open();
                    dCMD.ExecuteNonQuery();
                }
            }
            catch
            {
                GetDb().Close();
            }
        }

        /// <summary>
        /// Appends a DeviceInfo row stamped with local time. The four counters are ints
        /// concatenated directly into the SQL, and errors are swallowed.
        /// </summary>
        public static void AddDeviceInfo(string machineName, int pc, int tc, int pc2, int tc2, string info)
        {
            if (GetDb() == null)
            {
                return;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "insert into DeviceInfo(machinename,updateTime,pc,tc,pc2,tc2,info) values(@machineName,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," + pc + "," + tc + "," + pc2 + "," + tc2 + ",@info) ;";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@machineName", machineName);
                AddParam(dCMD, "@info", info);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
            }
            catch
            {
                GetDb().Close();
            }
        }

        /// <summary>
        /// Appends one UseRecord row stamped with local time. Every text value is bound as a
        /// parameter, and errors are swallowed.
        /// </summary>
        public static void AddUseRecord(string machineName, string ip, string version, string isregister, string device, string resolution)
        {
            if (GetDb() == null)
            {
                return;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "insert into UseRecord(machinename,updateTime,ip,version,isregister,device,resolution) values(@machineName,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',@ip,@version,@isregister,@device,@resolution) ;";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@machineName", machineName);
                AddParam(dCMD, "@ip", ip);
                AddParam(dCMD, "@version", version);
                AddParam(dCMD, "@isregister", isregister);
                AddParam(dCMD, "@device", device);
                AddParam(dCMD, "@resolution", resolution);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
            }
            catch
            {
                GetDb().Close();
            }
        }

        /// <summary>
        /// Increments postCount inside SQL, so the addition happens in the database. A machine name
        /// with no device row changes nothing.
        /// </summary>
        public static void UpdateDevicePostCount(string machineName)
        {
            if (GetDb() == null)
            {
                return;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " update device set postCount = postCount + 1 where machinename = @machineName; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@machineName", machineName);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
            }
            catch
            {
                GetDb().Close();
            }
        }

        /// <summary>
        /// Stamps the device row's updateTime with the current local time in the same text format
        /// used by the other timestamps.
        /// </summary>
        public static void UpdateDeviceUpdateTime(string machineName)
        {
            if (GetDb() == null)
            {
                return;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " update device set updateTime = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where machinename = @machineName; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@machineName", machineName);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
            }
            catch
            {
                GetDb().Close();
            }
        }

        /// <summary>
        /// Returns machine names only, sorted by name.
        /// </summary>
        public static DataSet GetDevice()
        {
            string sql = " select machinename from device order by machinename ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Lists the order lines of one calendar day, newest first. The date part of dt bounds
        /// posttime as text, so day D gives posttime &gt;= 'D' and &lt; 'D+1'; this works because
        /// stored times begin with 'yyyy-MM-dd'. Left joins keep records whose desk or user is
        /// missing and put '' in their place. The inner joins drop records without detail lines or
        /// whose menu no longer exists.
        /// </summary>
        public static DataSet GetRecord(DateTime dt, string machineName)
        {
            string sMachine = "";
            // The literal 全部 or an empty name means no machine filter; any other value restricts
            // the result to that exact machinename.
            if (machineName != "全部" && machineName != "")
                sMachine = " and a.machinename = @machineName ";
            string sql = " select a.machinename,ifnull(d.deskname,'') deskname,ifnull(e.username,'') username,a.personnumber,posttime,c.menuname,b.options," +
                         " b.menunumber,a.id from   menurecorddetail b,datamenu c,menurecord a left join desktable d on a.deskid = d.deskid left join usertable e on a.userid=e.userid where a.id = b.recordid " +
                         " and b.menuid = c.menuid and a.posttime >= '" + dt.ToString("yyyy-MM-dd") + "' " +
                         " and a.posttime < '" + dt.AddDays(1).ToString("yyyy-MM-dd") + "' " + sMachine + " order by a.posttime desc,machinename asc,b.id  ";

            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            // The parameter is bound only when the machine clause was added to the SQL.
            if (sMachine != "")
                AddParam(dCMD, "@machineName", machineName);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        public static DataSet GetPay(DateTime dt, string userid)
        {
            string suserid = "";
            if (userid != "")
            {
                suserid = " and a.userid = @userid ";
            }
            string sql = " select max(a.paytime) as paytime,max(b.deskname) as deskname,max(c.username) as username,max(a.pay) as pay,max(a.id) as id,sum(e.menunumber*e.price) as yf  from payrecord c,menurecord d,menurecorddetail e,pay a left join desktable b on a.deskid = b.deskid " +
                " left join usertable c on a.userid = c.userid where a.paytime >= '" + dt.ToString("yyyy-MM-dd") + "'   " +
                " and a.paytime < '" + dt.AddDays(1).ToString("yyyy-MM-dd") + "' " + suserid + " " +
                "  and c.payid = a.id and c.recordid = d.id and d.id = e.recordid  " +
                "  group by a.id order by max(a.paytime) desc ";

            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            if (suserid != "")
                AddParam(dCMD, "@userid", userid);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Open order lines of one desk: only records still in state '0', meaning not yet marked
        /// '1' by AddPayRecord. Each line comes with its saved price (0 when NULL) and the menu's
        /// unit.
        /// </summary>
        public static DataSet GetRecord(string deskId)
        {
            string sql = " select a.machinename,ifnull(d.deskname,'') deskname,ifnull(e.username,'') username,a.personnumber,posttime,c.menuname,b.options," +
                         " b.menunumber,a.id,ifnull(b.price,0),ifnull(c.MenuUnit,'') from   menurecorddetail b,datamenu c,menurecord a left join desktable d on a.deskid = d.deskid left join usertable e on a.userid=e.userid where a.id = b.recordid " +
                         " and b.menuid = c.menuid and a.deskid = @deskId and a.state = '0' order by a.posttime desc,b.id  ";

            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@deskId", deskId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Order lines that belong to one payment, reached through payrecord. CAST lets the text
        /// payId match the numeric pay id, so '12' matches 12. Lines come in link order, then in
        /// detail order.
        /// </summary>
        public static DataSet GetRecordByPayid(string payId)
        {
            string sql = " select a.machinename,ifnull(d.deskname,'') deskname,ifnull(e.username,'') username, " +
            " a.personnumber,posttime,c.menuname,b.options,b.menunumber,a.id,ifnull(b.price,0),ifnull(c.MenuUnit,'') " +
            "  from menurecorddetail b,datamenu c,pay f,payrecord g,menurecord a left join desktable d " +
            "  on a.deskid = d.deskid left join usertable e on a.userid=e.userid where a.id = b.recordid  and b.menuid = c.menuid " +
            "  and f.id = g.payid and f.id = CAST(@payId AS NUMERIC) and g.recordid = a.id order by g.id,b.id   ";

            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@payId", payId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// All printers, ordered by id.
        /// </summary>
        public static DataSet GetPrinterSetting()
        {
            string sql = " select id,printername,printeraddress,printerdevice,printbar,state from PrinterSetting order by id ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Only printers whose state is the text '2'.
        /// </summary>
        public static DataSet GetPrinterPay()
        {
            string sql = " select id,printername,printeraddress,printerdevice,printbar,state from PrinterSetting where state = '2' order by id ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Menus assigned to a printer id. DeletePrinterSetting uses it to refuse deleting a
        /// printer that a menu still uses.
        /// </summary>
        public static DataSet GetMenuPrinterSettingById(int id)
        {
            string sql = " select * from DataMenu where printer = " + id.ToString() + " ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        public static DataSet GetPrinterSettingByName(string printername)
        {
            string sql = " select id,printername,printeraddress,printerdevice,printbar,state from PrinterSetting where printername = @printername ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@printername", printername);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Counts printers in state '2'. 0 is also returned when the database file is missing.
        /// </summary>
        public static int GetPrinterSettingPayPrinter()
        {
            string sql = " select count(*) from PrinterSetting where state = '2' ";
            if (GetDb() == null)
            {
                return 0;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            if (ds.Tables[0].Rows.Count > 0)
            {
                // count(*) always yields one row, so this parses that single value.
                return int.Parse(ds.Tables[0].Rows[0][0].ToString());
            }
            return 0;
        }

        /// <summary>
        /// Same count, but excluding one id. For example, with printers 1 and 3 in state '2',
        /// excluding 3 returns 1.
        /// </summary>
        public static int GetPrinterSettingPayPrinterExcludeId(int id)
        {
            string sql = " select count(*) from PrinterSetting where state = '2' and id <> " + id.ToString() + " ";
            if (GetDb() == null)
            {
                return 0;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            if (ds.Tables[0].Rows.Count > 0)
            {
                return int.Parse(ds.Tables[0].Rows[0][0].ToString());
            }
            return 0;
        }

        public static DataSet GetPrinterSettingById(int id)
        {
            string sql = " select id,printername,printeraddress,printerdevice,printbar,state from PrinterSetting where id = " + id.ToString() + " ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Adds a printer unless one with the same name already exists. It returns true in both
        /// cases; only newId tells them apart, holding the new row id after an insert and staying
        /// '' for a duplicate.
        /// </summary>
        public static bool AddPrinterSetting(string printername, string printeraddress, string printerdevice, string state, string printbar, out string newId)
        {
            newId = "";
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select count(*) from PrinterSetting where printername = @printername ";
                DataSet dsCount = new DataSet();
                SQLiteCommand dCMDCount = new SQLiteCommand(sql, GetDb());
                AddParam(dCMDCount, "@printername", printername);
                SQLiteDataAdapter dAdapterCount = new SQLiteDataAdapter(dCMDCount);
                dAdapterCount.Fill(dsCount);
                if (dsCount != null && dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables[0].Rows[0][0].ToString() == "0")
                {
                    sql = "insert into PrinterSetting(printername,printeraddress,printerdevice,printbar,state) values(@printername,@printeraddress,@printerdevice,@printbar,@state) ; select last_insert_rowid();";
                    SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                    AddParam(dCMD, "@printername", printername);
                    AddParam(dCMD, "@printeraddress", printeraddress);
                    AddParam(dCMD, "@printerdevice", printerdevice);
                    AddParam(dCMD, "@printbar", printbar);
                    AddParam(dCMD, "@state", state);
                    if (GetDb().State != System.Data.ConnectionState.Open)
                        GetDb().Open();
                    // ExecuteScalar returns the id from last_insert_rowid(), which runs right
                    // after the insert in the same command.
                    newId = dCMD.ExecuteScalar().ToString();
                }
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Overwrites every field of the printer with the given id. Unlike AddPrinterSetting, no
        /// name uniqueness check is done here.
        /// </summary>
        public static bool UpdatePrinterSetting(int id, string printername, string printeraddress, string printerdevice, string state, string printbar)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "update PrinterSetting set printername = @printername,printeraddress = @printeraddress,printerdevice = @printerdevice,printbar = @printbar,state = @state where id = " + id.ToString() + " ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@printername", printername);
                AddParam(dCMD, "@printeraddress", printeraddress);
                AddParam(dCMD, "@printerdevice", printerdevice);
                AddParam(dCMD, "@printbar", printbar);
                AddParam(dCMD, "@state", state);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Reads testvalue for the fixed testname 'test1'. null means there is no database, and
        /// '-1' means there is no such row.
        /// </summary>
        public static string GetTest1()
        {
            string sql = " select testvalue from test where testname = 'test1' ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0][0].ToString();
            }
            return "-1";
        }
        /// <summary>
        /// Writes testvalue for 'test1'. If no such row exists nothing is written, and errors are
        /// swallowed.
        /// </summary>
        public static void UpdateTest1(string value)
        {
            if (GetDb() == null)
            {
                return;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " update test set testvalue = @value where testname = 'test1'; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@value", value);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
            }
            catch
            {
                GetDb().Close();
            }
        }

        /// <summary>
        /// Deletes a printer only when its id is not 1 and no menu references it. Both checks
        /// return false before the connection is opened.
        /// </summary>
        public static bool DeletePrinterSetting(int id)
        {
            if (GetDb() == null)
            {
                return false;
            }

            if (id == 1)
                return false;

            // GetMenuPrinterSettingById opens and closes the shared connection itself, so it runs
            // before the Open below.
            DataSet ds = GetMenuPrinterSettingById(id);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
                return false;

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " delete from PrinterSetting where id = " + id.ToString() + " ; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Verifies a login: it returns the user's name when the userid exists and the password
        /// matches the stored hash, and '' otherwise. A user whose name is empty cannot be told
        /// apart from a failed check. A malformed stored hash that makes CheckPassword throw is
        /// caught and also gives ''.
        /// </summary>
        public static string CheckUser(string userid, string password)
        {
            if (GetDb() == null)
            {
                return "";
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select username,password from usertable where userid = @userid ; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@userid", userid);
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
                DataSet ds = new DataSet();
                dAdapter.Fill(ds);
                string username = "";
                // Only the first row found for the userid is checked.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && CheckPassword(password, ds.Tables[0].Rows[0]["password"].ToString()))
                    username = ds.Tables[0].Rows[0]["username"].ToString();

                GetDb().Close();
                return username;
            }
            catch
            {
                GetDb().Close();
                return "";
            }
        }

        /// <summary>
        /// All desks with their type name ('' when the desk's type row is missing), ordered by
        /// orderid. Returns null on any failure.
        /// </summary>
        public static DataSet GetDesk()
        {
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select a.id,deskid,deskname,ifnull(desktypename,''),state,personnumber,a.orderid from desktable a  left join desktypetable b on a.desktype = b.id " +
                    " order by a.orderid   ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
                DataSet ds = new DataSet();
                dAdapter.Fill(ds);
                GetDb().Close();
                return ds;
            }
            catch
            {
                GetDb().Close();
                return null;
            }
        }

        /// <summary>
        /// Filtered desk list; a value of 0 for either argument means that argument adds no filter.
        /// </summary>
        public static DataSet GetDesk(int desktype, int state)
        {
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string strDeskType = "";
                string strState = "";

                if (desktype != 0)
                {
                    // desktype is an int, so only digits and a sign are spliced into the filter.
                    strDeskType = " and a.desktype = " + desktype.ToString() + "  ";
                }

                if (state != 0)
                {
                    // The state argument maps to stored codes: 1 selects '9', 2 selects '1' and 3
                    // selects '2'. Any other non-zero value adds no state filter.
                    if (state == 1)
                    {
                        strState = " and a.state = '9' ";
                    }
                    else if (state == 2)
                    {
                        strState = " and a.state = '1' ";
                    }
                    else if (state == 3)
                    {
                        strState = " and a.state = '2' ";
                    }
                }

                // 'where 1=1' lets each optional clause start with 'and', whether or not the other
                // clause was added.
                string sql = " select a.id,deskid,deskname,ifnull(desktypename,''),state,personnumber,a.orderid from desktable a  left join desktypetable b on a.desktype = b.id " +
                    " where 1=1 " + strDeskType + strState + "  order by a.orderid   ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
                DataSet ds = new DataSet();
                dAdapter.Fill(ds);
                GetDb().Close();
                return ds;
            }
            catch
            {
                GetDb().Close();
                return null;
            }
        }

        /// <summary>
        /// Raw desk columns including the numeric desktype, without the join that supplies the type
        /// name.
        /// </summary>
        public static DataSet GetDesk2()
        {
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select a.deskid,a.desktype,a.deskname,a.state,a.personnumber from desktable a  order by a.orderid   ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
                DataSet ds = new DataSet();
                dAdapter.Fill(ds);
                GetDb().Close();
                return ds;
            }
            catch
            {
                GetDb().Close();
                return null;
            }
        }

        /// <summary>
        /// Same columns and order as GetDesk2.
        /// </summary>
        public static DataSet GetDeskAll()
        {
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select deskid,a.desktype,a.deskname,state,personnumber from desktable a  order by a.orderid   ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
                DataSet ds = new DataSet();
                dAdapter.Fill(ds);
                GetDb().Close();
                return ds;
            }
            catch
            {
                GetDb().Close();
                return null;
            }
        }

        /// <summary>
        /// All desk types, ordered by orderid, then id.
        /// </summary>
        public static DataSet GetDeskType()
        {
            string sql = " select * from desktypetable order by orderid,id  ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// One desk type by id. DeleteDeskType uses it to reject ids that do not exist.
        /// </summary>
        public static DataSet GetDeskTypeById(int id)
        {
            string sql = " select * from desktypetable where id  = " + id.ToString() + " ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Desk types whose name matches exactly.
        /// </summary>
        public static DataSet GetDeskTypeByName(string desktypename)
        {
            string sql = " select * from desktypetable where desktypename = @desktypename ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@desktypename", desktypename);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Adds a desk type unless the name is already taken. Like AddPrinterSetting, it returns
        /// true for a duplicate and leaves newId as ''.
        /// </summary>
        public static bool AddDeskType(string desktypename, int orderid, out string newId)
        {
            newId = "";
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select count(*) from desktypetable where desktypename = @desktypename ";
                DataSet dsCount = new DataSet();
                SQLiteCommand dCMDCount = new SQLiteCommand(sql, GetDb());
                AddParam(dCMDCount, "@desktypename", desktypename);
                SQLiteDataAdapter dAdapterCount = new SQLiteDataAdapter(dCMDCount);
                dAdapterCount.Fill(dsCount);
                if (dsCount != null && dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables[0].Rows[0][0].ToString() == "0")
                {
                    // orderid is spliced in as an integer; only the name is bound as a parameter.
                    sql = "insert into desktypetable(desktypename,orderid) values(@desktypename," + orderid.ToString() + ") ; select last_insert_rowid();";
                    SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                    AddParam(dCMD, "@desktypename", desktypename);
                    if (GetDb().State != System.Data.ConnectionState.Open)
                        GetDb().Open();
                    newId = dCMD.ExecuteScalar().ToString();
                }
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Renames and reorders the desk type with the given id.
        /// </summary>
        public static bool UpdateDesktype(int id, string desktypename, int orderid)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "update desktypetable set desktypename = @desktypename,orderid = " + orderid.ToString() + " where id = " + id.ToString() + " ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@desktypename", desktypename);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Refuses id 1 and ids with no desktypetable row. Desks that used a deleted type keep
        /// their desktype value and show '' as the type name in GetDesk.
        /// </summary>
        public static bool DeleteDeskType(int id)
        {
            if (GetDb() == null)
            {
                return false;
            }

            if (id == 1)
                return false;

            DataSet ds = GetDeskTypeById(id);
            if (ds != null && ds.Tables[0].Rows.Count == 0)
                return false;

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " delete from desktypetable where id = " + id.ToString() + " ; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// All desk rows, ordered by orderid, then id.
        /// </summary>
        public static DataSet GetdDesk()
        {
            string sql = " select * from desktable order by orderid,id  ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// One desk by its row id (not its deskid), with the type name.
        /// </summary>
        public static DataSet GetDeskById(int id)
        {
            string sql = " select a.id,deskid,deskname,ifnull(desktypename,''),state,personnumber,a.orderid from desktable a  left join desktypetable b on a.desktype = b.id where  a.id = " + id.ToString() + " " +
                " order by a.orderid   ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Desks whose display name matches exactly.
        /// </summary>
        public static DataSet GetDeskByName(string deskname)
        {
            string sql = " select a.id,deskid,deskname,ifnull(desktypename,''),state,personnumber,a.orderid from desktable a  left join desktypetable b on a.desktype = b.id where a.deskname = @deskname order by a.orderid   ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@deskname", deskname);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Adds a desk unless its deskid is already taken. A new desk starts in state '9' with
        /// personnumber '0', and newId follows the same convention as AddPrinterSetting.
        /// </summary>
        public static bool AddDesk(string deskid, string deskname, int desktype, int orderid, out string newId)
        {
            newId = "";
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select count(*) from desktable where deskid = @deskid ";
                DataSet dsCount = new DataSet();
                SQLiteCommand dCMDCount = new SQLiteCommand(sql, GetDb());
                AddParam(dCMDCount, "@deskid", deskid);
                SQLiteDataAdapter dAdapterCount = new SQLiteDataAdapter(dCMDCount);
                dAdapterCount.Fill(dsCount);
                if (dsCount != null && dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables[0].Rows[0][0].ToString() == "0")
                {
                    // desktype goes in as an int, while state '9' and personnumber '0' are fixed
                    // text for every new desk.
                    sql = "insert into desktable(deskid,deskname,desktype,orderid,state,personnumber) values(@deskid,@deskname," + desktype + "," + orderid.ToString() + ",'9','0') ; select last_insert_rowid();";
                    SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                    AddParam(dCMD, "@deskid", deskid);
                    AddParam(dCMD, "@deskname", deskname);
                    if (GetDb().State != System.Data.ConnectionState.Open)
                        GetDb().Open();
                    newId = dCMD.ExecuteScalar().ToString();
                }
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Changes the deskid, name, type and order of the row with the given id. The new deskid is
        /// not checked for uniqueness here.
        /// </summary>
        public static bool UpdateDesk(int id, string deskid, string deskname, int desktype, int orderid)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "update desktable set deskid = @deskid,deskname = @deskname, desktype = " + desktype.ToString() + " , orderid = " + orderid.ToString() + " where id = " + id.ToString() + " ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@deskid", deskid);
                AddParam(dCMD, "@deskname", deskname);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Sets a desk's state text and person count directly by row id, outside the state changes
        /// made by AddRecord and AddPayRecord.
        /// </summary>
        public static bool UpdateDeskState(int id, string state, int personnumber)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "update desktable set state = @state ,personnumber = " + personnumber.ToString() + "  where id = " + id.ToString() + " ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@state", state);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Refuses id 1 and ids with no row, then deletes the desk. Its MenuRecord rows remain, and
        /// the record queries' left joins show them with an empty desk name.
        /// </summary>
        public static bool DeleteDesk(int id)
        {
            if (GetDb() == null)
            {
                return false;
            }

            if (id == 1)
                return false;

            DataSet ds = GetDeskById(id);
            if (ds != null && ds.Tables[0].Rows.Count == 0)
                return false;

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " delete from desktable where id = " + id.ToString() + " ; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Full user rows ordered by id, including the stored password hashes.
        /// </summary>
        public static DataSet GetUser()
        {
            string sql = " select * from usertable order by id  ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Userid, name and stored password hash for every user, ordered by id.
        /// </summary>
        public static DataSet GetUserAll()
        {
            string sql = " select userid,username,password from usertable order by id  ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// One user by row id; UpdateUserPassword and DeleteUser use it.
        /// </summary>
        public static DataSet GetUserById(int id)
        {
            string sql = " select * from usertable where id  = " + id.ToString() + " ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Users whose userid matches exactly.
        /// </summary>
        public static DataSet GetUserByUserId(string userid)
        {
            string sql = " select * from usertable where userid = @userid ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@userid", userid);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Adds a user unless the userid is already taken, and returns true with newId '' for a
        /// duplicate. The password is stored as HashPassword's output, spliced in as text because
        /// it holds only hex digits and '$'.
        /// </summary>
        public static bool AddUser(string userid, string username, string password, out string newId)
        {
            newId = "";
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " select count(*) from usertable where userid = @userid ";
                DataSet dsCount = new DataSet();
                SQLiteCommand dCMDCount = new SQLiteCommand(sql, GetDb());
                AddParam(dCMDCount, "@userid", userid);
                SQLiteDataAdapter dAdapterCount = new SQLiteDataAdapter(dCMDCount);
                dAdapterCount.Fill(dsCount);
                if (dsCount != null && dsCount.Tables[0].Rows.Count > 0 && dsCount.Tables[0].Rows[0][0].ToString() == "0")
                {
                    sql = "insert into usertable(userid, username, password) values(@userid,@username,'" + HashPassword(password) + "') ; select last_insert_rowid();";
                    SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                    AddParam(dCMD, "@userid", userid);
                    AddParam(dCMD, "@username", username);
                    if (GetDb().State != System.Data.ConnectionState.Open)
                        GetDb().Open();
                    newId = dCMD.ExecuteScalar().ToString();
                }
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Changes a password only after the old one verifies. The row id is first turned into a
        /// userid, and CheckUser must then return a non-empty name. An unknown id leaves userid as
        /// '' when the check runs.
        /// </summary>
        public static bool UpdateUserPassword(int id, string oldpassword, string password)
        {
            DataSet ds = GetUserById(id);
            string userid = "";
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                userid = ds.Tables[0].Rows[0]["userid"].ToString();
            }
            // CheckUser closes the shared connection before returning, which is why it is opened
            // again below.
            if (CheckUser(userid, oldpassword) == "")
                return false;

            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                // Each new hash carries a fresh random salt, so storing the same password again
                // still changes the stored text.
                string sql = "update usertable set password = '" + HashPassword(password) + "'  where id = " + id.ToString() + " ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Changes the userid and name by row id; the password hash is left untouched.
        /// </summary>
        public static bool UpdateUser(int id, string userid, string username)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = "update usertable set userid = @userid, username = @username where id = " + id.ToString() + " ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@userid", userid);
                AddParam(dCMD, "@username", username);
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                dCMD.ExecuteNonQuery();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Refuses row id 1 and ids with no row before deleting.
        /// </summary>
        public static bool DeleteUser(int id)
        {
            if (GetDb() == null)
            {
                return false;
            }

            if (id == 1)
                return false;

            DataSet ds = GetUserById(id);
            if (ds != null && ds.Tables[0].Rows.Count == 0)
                return false;

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " delete from usertable where id = " + id.ToString() + " ; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// DataTaste counterpart of GetOptionById; AddTaste uses it for its duplicate check.
        /// </summary>
        public static DataSet GetTasteById(string optionId)
        {
            string sql = " select id,optionname,orderid from DataTaste where id = @optionId ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@optionId", optionId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Mirrors AddOption on DataTaste: it returns false with ret '-1' for an existing id, and
        /// it reopens the connection after GetTasteById closes it.
        /// </summary>
        public static bool AddTaste(string id, string optionName, int orderid, out string ret)
        {
            ret = "";
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                DataSet ds = GetTasteById(id);
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    ret = "-1";
                    return false;
                }

                string sql = " insert into datataste(id,optionname,orderid) values(@id,@optionName," + orderid.ToString() + ")   ";
                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@id", id);
                AddParam(dCMD, "@optionName", optionName);
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Updates the name and orderid of the taste with the given id; the id itself is not
        /// changed.
        /// </summary>
        public static bool UpdateTaste(string id, string optionName, int orderid)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " update datataste  set optionname = @optionName,orderid= " + orderid.ToString() + " where id = @id; ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@optionName", optionName);
                AddParam(dCMD, "@id", id);
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// Deletes only the DataTaste row; MenuTaste links that point to it remain and are left out
        /// by the inner join in GetMenuTasteByMenuId.
        /// </summary>
        public static bool DeleteTaste(string id)
        {
            if (GetDb() == null)
            {
                return false;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            try
            {
                string sql = " delete from datataste where id = @id ";
                SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
                AddParam(dCMD, "@id", id);
                dCMD.ExecuteNonQuery();
                GetDb().Close();
                return true;
            }
            catch
            {
                GetDb().Close();
                return false;
            }
        }

        /// <summary>
        /// DataTaste counterpart of GetOptionMultipe. It uses the same prefix filters and the same
        /// orderid handling, including a null orderid that binds '' and matches orderid 0.
        /// </summary>
        public static DataSet GetTasteMultipe(string optionId, string optionName, string orderid)
        {
            string sOrder = "";
            if (orderid != "")
                sOrder = " and orderid = CAST(@orderid AS NUMERIC)";

            string sql = " select id,optionname,orderid from DataTaste where id like @optionId || '%' and optionname like @optionName || '%' " + sOrder;
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@optionId", optionId);
            AddParam(dCMD, "@optionName", optionName);
            if (orderid != "")
                AddParam(dCMD, "@orderid", orderid);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Raw link rows between menus and tastes, in no particular order.
        /// </summary>
        public static DataSet GetTableMenuTaste()
        {
            string sql = " select id,menuid,optionid from MenuTaste ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Prefix match on the taste id; '%' and '_' in the input act as wildcards.
        /// </summary>
        public static DataSet GetTasteByIdLike(string optionId)
        {
            string sql = " select id,optionname,orderid from DataTaste where id like @optionId || '%' ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@optionId", optionId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Sorts tastes the same way as GetTableDataOptionTree: by id length, then id, then
        /// orderid.
        /// </summary>
        public static DataSet GetTableDataTasteTree()
        {
            string sql = "  select id,optionname,orderid from DataTaste order by length(id),id,orderid ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            GetDb().Close();
            return ds;
        }

        /// <summary>
        /// Names of a menu's linked tastes, joined with '、' in taste-id order, with
        /// case-insensitive MenuID matching.
        /// </summary>
        public static string GetMenuTasteByMenuId(string menuId)
        {
            string sql = " select c.optionname from menutaste a,datamenu b,datataste c where a.menuid = b.menuid and a.optionid = c.id and a.menuid = @menuId COLLATE NOCASE order by c.id  ";
            if (GetDb() == null)
            {
                return "";
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@menuId", menuId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            string ret = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ret += (ret == "" ? "" : "、") + dr[0].ToString();
            }
            return ret;
        }

        /// <summary>
        /// Ids of a menu's linked tastes joined by '|'; the MenuID must match its case exactly.
        /// </summary>
        public static string GetMenuTasteIdByMenuId(string menuId)
        {
            string sql = " select c.id from menutaste a,datamenu b,datataste c where a.menuid = b.menuid and a.optionid = c.id and a.menuid = @menuId order by c.id ";
            if (GetDb() == null)
            {
                return "";
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@menuId", menuId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            string ret = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ret += (ret == "" ? "" : "|") + dr[0].ToString();
            }
            return ret;
        }

        /// <summary>
        /// Returns the setvalue for key 'RegisterName', taking only the first row. Returns '' when
        /// there is no row or no database.
        /// </summary>
        public static string GetRn()
        {
            string sql = " select setvalue from setting where setkey = 'RegisterName'   ";
            if (GetDb() == null)
            {
                return "";
            }
            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();

            string ret = "";
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                ret = dr[0].ToString();
                break;
            }
            return ret;
        }

        /// <summary>
        /// True when AdManager has at least one row for the machine name. Like haveMenuRecord, it
        /// relies on Fill to open the closed connection.
        /// </summary>
        public static bool getExistsAd(string machineId)
        {
            string sql = " select count(*) from AdManager where machinename = @machineId ";
            SQLiteCommand dCMD = new SQLiteCommand(sql, GetDb());
            AddParam(dCMD, "@machineId", machineId);
            SQLiteDataAdapter dAdapter = new SQLiteDataAdapter(dCMD);
            DataSet ds = new DataSet();
            dAdapter.Fill(ds);

            bool ret = false;
            if (ds.Tables[0].Rows.Count > 0)
            {
                ret = int.Parse(ds.Tables[0].Rows[0][0].ToString()) > 0;
            }
            GetDb().Close();
            return ret;
        }

        /// <summary>
        /// A salted PBKDF2 (SHA-256) hash, stored as hex salt and hash joined by '$'.
        /// </summary>
        private static string HashPassword(string plainText)
        {
            // A new 16-byte salt is made on each call. Convert.ToHexString gives uppercase hex, so
            // the stored text is 32 salt characters, '$' and 64 hash characters, 97 characters in
            // all.
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToHexString(salt) + "$" + Convert.ToHexString(DeriveHash(plainText, salt));
        }

        /// <summary>
        /// Checks a password against a HashPassword value, or against an unsalted MD5 hash that
        /// an older file still holds.
        /// </summary>
        private static bool CheckPassword(string plainText, string stored)
        {
            // A value from HashPassword splits into exactly two parts. An MD5 hex string contains
            // no '$', so it yields one part and takes the MD5 branch.
            string[] parts = stored.Split('$');
            if (parts.Length != 2)
                return stored.ToUpper() == GetMd5(plainText).ToUpper();
            // FixedTimeEquals compares every byte without stopping at the first difference, and
            // returns false when the lengths differ. Invalid hex in either part makes
            // FromHexString throw, and CheckUser catches that.
            return CryptographicOperations.FixedTimeEquals(DeriveHash(plainText, Convert.FromHexString(parts[0])), Convert.FromHexString(parts[1]));
        }

        private static byte[] DeriveHash(string plainText, byte[] salt)
        {
            // Runs 100000 iterations of PBKDF2 with SHA-256 over the UTF-8 bytes and produces 32
            // bytes. Changing any of these settings makes every stored hash fail verification.
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(plainText), salt, 100000, HashAlgorithmName.SHA256, 32);
        }

        /// <summary>
        /// Returns the MD5 of the text as 32 uppercase hex characters. CheckPassword compares it
        /// with the stored value ignoring case.
        /// </summary>
        private static string GetMd5(string plainText)
        {
            //初始化待加密字符串的byte[]数组  
            byte[] bytes = Encoding.Default.GetBytes(plainText);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(bytes);
            // BitConverter writes the bytes as 'AB-CD-...'; removing the dashes leaves plain hex.
            return BitConverter.ToString(hash).Replace("-", "");
        }
    }
}
