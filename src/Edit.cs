/*
 * Stores page navigation entries and per-folder page sort orders in a SQLite file named Edit
 * inside DBFolder. Every public method goes through GetDb. GetDb resolves the file path, creates
 * the file and its navigation and pagesource tables on first use, and returns one shared static
 * connection. Each method opens that connection, runs its commands and closes it again. A folder's
 * sort order is one text value of name|id entries joined by '#'. GetSourceSort reads it, creating
 * an empty row for a new folder, and UpdatePageContent writes it back whole, so DeletePage and
 * UpdatePage read, edit in memory and rewrite the full string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace LibDal
{
    /// <summary>
    /// Static-only data access; callers must set DBFolder before the first call, because GetDb
    /// reads it before anything else.
    /// </summary>
    public class Edit
    {
        /// <summary>
        /// One connection shared by all methods; GetDb replaces it when DBFolder points to a
        /// different file, and each method closes it again when it completes normally.
        /// </summary>
        public static SQLiteConnection sqliteConnection = null;
        /// <summary>
        /// Folder holding the database file; GetDb replaces a path ending in Package, with or
        /// without a trailing backslash, by its parent, so such a folder and its parent share one
        /// file.
        /// </summary>
        public static string DBFolder;

        //创建数据库连接 
        public static string CreateSQLiteConnectionString(string sqlitePath, string password)
        {
            SQLiteConnectionStringBuilder connstr = new SQLiteConnectionStringBuilder();
            //指定数据库文件路径
            connstr.DataSource = sqlitePath;
            //设置访问密码
            if (password != null)
            {
                connstr.Password = password;
            }
            connstr.PageSize = 4096;
            connstr.UseUTF16Encoding = true;
            return connstr.ConnectionString;
        }
        /// <summary>
        /// 获取数据库文件
        /// </summary>
        /// <returns></returns>
        public static string GetSqliteFile()
        {
            if (sqliteConnection == null) return "";
            string cstr = sqliteConnection.ConnectionString;
            // Splits the connection string into key=value parts and returns the value of the part
            // whose key starts with data source, ignoring case; for "data source=D:\work\Edit;page
            // size=4096" this gives D:\work\Edit, and without such a part the result is empty.
            string[] str = cstr.Split(new char[] { ';' });
            foreach (string s in str)
            {
                int p = s.IndexOf("=");
                if (p > -1)
                {
                    if (s.StartsWith("data source", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return s.Substring(p + 1);
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <returns></returns>
        public static SQLiteConnection GetDb()
        {
            // Example: D:\work\Package becomes D:\work, so the database is D:\work\Edit; the field
            // itself is overwritten, so later calls see the parent path. DBFolder must be
            // non-empty, since an empty value makes the Substring calls below throw.
            if (DBFolder.EndsWith("Package", StringComparison.InvariantCultureIgnoreCase) || DBFolder.EndsWith("Package\\", StringComparison.InvariantCultureIgnoreCase))
            {
                DBFolder = new DirectoryInfo(DBFolder).Parent.FullName;
            }
            // A new connection object is built only when none exists or the current data source
            // differs, ignoring case, from DBFolder\Edit; otherwise the existing object is
            // returned as it is.
            if (sqliteConnection == null || GetSqliteFile().ToUpper() != (DBFolder + (DBFolder.Substring(DBFolder.Length - 1, 1) == "\\" ? "" : "\\") + "Edit").ToUpper())
            {
                // A backslash is added only when DBFolder lacks one, so D:\work and D:\work\ both
                // give D:\work\Edit.
                string dbPath = DBFolder + (DBFolder.Substring(DBFolder.Length-1,1) == "\\" ?"":"\\") + "Edit";
                bool isNewFile = false;
                // isNewFile marks a file created just now, so the schema step runs only for a
                // brand-new file and an existing file gets no table creation.
                if (!File.Exists(dbPath))
                {
                    isNewFile = true;
                    SQLiteConnection.CreateFile(dbPath);
                }
                sqliteConnection = new SQLiteConnection(CreateSQLiteConnectionString(dbPath, null));

                if (isNewFile)
                {
                    // Both CREATE statements run as one command; the connection is opened only for
                    // it and closed afterwards, so callers receive it closed.
                    String sql = " Create  TABLE navigation(  [id] integer PRIMARY KEY AUTOINCREMENT  ,[ecbname] varchar(30)  ,[pagename] varchar(30)  ,[navname] varchar(30)  ,[navtext] varchar(30)  ,[state] varchar(1)); ";
                    sql += " Create Table pagesource( [id] integer PRIMARY KEY AUTOINCREMENT  ,[folder] varchar(30)  ,[sourcesort] text); ";
                    if (sqliteConnection.State != ConnectionState.Open)
                    {
                        sqliteConnection.Open();
                    }
                    SQLiteCommand command = new SQLiteCommand(sql, sqliteConnection);
                    command.ExecuteNonQuery();
                    if (sqliteConnection.State == ConnectionState.Open)
                    {
                        sqliteConnection.Close();
                    }
                }
            }
            return sqliteConnection;
        }
        /// <summary>
        /// Inserts or updates the entry keyed by pagename and navname and reports its id through
        /// newId, which stays -1 when the call fails early.
        /// </summary>
        public static bool AddNavigation(string ecbname,string pagename, string navname ,string navtext, out int newId)
        {
            newId = -1;
            if (GetDb() == null) return false;
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            try
            {
                // GetNavigationByNavname closes the shared connection, which is why it is reopened
                // before the main command runs.
                DataSet ds = GetNavigationByNavname(pagename, navname);
                string sql = "";
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // For an existing entry only ecbname and navtext change; the trailing select
                    // supplies the id read by ExecuteScalar, the first matching row if several
                    // share the key.
                    sql = " update navigation set ecbname = @ecbname,navtext = @navtext where pagename = @pagename and navname = @navname ;  select id from navigation where pagename = @pagename and navname = @navname ; ";
                }
                else
                {
                    // New entries get state '1', and last_insert_rowid returns the autoincrement
                    // id just assigned.
                    sql = " insert into navigation(ecbname,pagename,navname,navtext,state) values(@ecbname,@pagename,@navname,@navtext,'1') ; SELECT last_insert_rowid() ;";
                }
                if (GetDb().State != ConnectionState.Open)
                {
                    GetDb().Open();
                }
                SQLiteCommand command = new SQLiteCommand(sql, GetDb());
                command.Parameters.AddWithValue("@ecbname", ecbname);
                command.Parameters.AddWithValue("@pagename", pagename);
                command.Parameters.AddWithValue("@navname", navname);
                command.Parameters.AddWithValue("@navtext", navtext);
                newId = Convert.ToInt32(command.ExecuteScalar());
                 GetDb().Close();
                
                return true;
            }
            catch
            {
                // Any exception closes the connection and yields false; newId stays -1 when the
                // failure came before the id was read.
                GetDb().Close();
                return false;
            }
        }
        /// <summary>
        /// Changes ecbname and navtext of entries matching pagename and navname; a zero-row update
        /// is not an error, so it still returns true when nothing matches.
        /// </summary>
        public static bool UpdateNavigation(string ecbname, string pagename, string navname, string navtext)
        {
            if (GetDb() == null) return false;
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            try
            {
                string sql = " update navigation  set ecbname = @ecbname,navtext=@navtext where navname = @navname and pagename=@pagename; ";
                SQLiteCommand command = new SQLiteCommand(sql, GetDb());
                command.Parameters.AddWithValue("@ecbname", ecbname);
                command.Parameters.AddWithValue("@navtext", navtext);
                command.Parameters.AddWithValue("@navname", navname);
                command.Parameters.AddWithValue("@pagename", pagename);
                command.ExecuteNonQuery();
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
        /// Deletes every entry of the page whose navname is not in navNames and keeps the listed
        /// ones; an empty list removes all of the page's entries.
        /// </summary>
        public static bool DeleteNavigation(string pagename, List<string> navNames)
        {
            if (GetDb() == null) return false;
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            try
            {
                SQLiteCommand command = new SQLiteCommand(GetDb());
                string navStr = "";
                int index = 0;
                foreach (string s in navNames)
                {
                    // Each name gets its own parameter; for ["home","about"] the clause becomes
                    // not in (@nav0,@nav1), so names travel as parameters rather than SQL text. A
                    // null list throws inside the try, so the method returns false.
                    string paramName = "@nav" + index++;
                    navStr += (navStr == "" ? "" : ",") + paramName;
                    command.Parameters.AddWithValue(paramName, s);
                }
                string sql = "";
                if (navStr == "")
                {
                    sql = " delete from navigation where pagename = @pagename ";
                }
                else
                {
                    sql =" delete from navigation where pagename = @pagename and navname not in ("+navStr+") ";
                }
                command.CommandText = sql;
                command.Parameters.AddWithValue("@pagename", pagename);
                command.ExecuteNonQuery();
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
        /// Removes the page's entries with this navname and returns true even when none matched.
        /// </summary>
        public static bool DeleteNavigation(string pagename, string navname)
        {
            if (GetDb() == null) return false;
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            try
            {
                string sql = " delete from navigation where navname = @navname and pagename = @pagename ";
                SQLiteCommand command = new SQLiteCommand(sql, GetDb());
                command.Parameters.AddWithValue("@navname", navname);
                command.Parameters.AddWithValue("@pagename", pagename);
                command.ExecuteNonQuery();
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
        /// Returns a DataSet whose first table holds the matching rows, and null only when GetDb
        /// returns null.
        /// </summary>
        public static DataSet GetNavigationByNavname(string pagename, string navname)
        {
            string sql = " select ecbname,pagename,navname,navtext from navigation where pagename = @pagename and navname = @navname";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            SQLiteCommand command = new SQLiteCommand(sql, GetDb());
            command.Parameters.AddWithValue("@pagename", pagename);
            command.Parameters.AddWithValue("@navname", navname);
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
            DataSet result = new DataSet();
            adapter.Fill(result);
            GetDb().Close();
            return result;
        }
        public static DataSet GetNavigations()
        {
            // Ordering by the autoincrement id lists entries in the order they were first
            // inserted, and updates keep an entry's id and position.
            string sql = " select ecbname,pagename,navname,navtext from navigation order by id ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            SQLiteCommand command = new SQLiteCommand(sql, GetDb());
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
            DataSet result = new DataSet();
            adapter.Fill(result);
            GetDb().Close();
            return result;
        }
        /// <summary>
        /// Returns the folder's stored sort string; a folder without a row gets one with an empty
        /// sort and "" is returned, so even a read creates the row and later writes become updates.
        /// </summary>
        public static string GetSourceSort(string folder)
        {
            string sql = " select * from pagesource where folder = @folder ";
            if (GetDb() == null)
            {
                return null;
            }
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            SQLiteCommand command = new SQLiteCommand(sql, GetDb());
            command.Parameters.AddWithValue("@folder", folder);
            SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            // Only the first row is used if the folder appears more than once.
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                GetDb().Close();
                return ds.Tables[0].Rows[0]["sourcesort"].ToString();
            }
            else
            {
                sql = " insert into pagesource(folder,sourcesort) values(@folder,'');";
                if (GetDb().State != ConnectionState.Open)
                {
                    GetDb().Open();
                }
                command = new SQLiteCommand(sql, GetDb());
                command.Parameters.AddWithValue("@folder", folder);
                command.ExecuteNonQuery();
                GetDb().Close();
                return "";
            }
        }
        /// <summary>
        /// Looks up filename in the folder's sort string, ignoring case; with "a.html|0#B.HTML|3",
        /// b.html gives 3 and c.html gives -1.
        /// </summary>
        public static int GetPageSortId(string folder, string filename)
        {
            string str = GetSourceSort(folder);
            if (str != null && str != "")
            {
                foreach (string s1 in str.Split(new char[] { '#' }))
                {
                    string[] ss = s1.Split(new char[] { '|' });
                    if (ss.Length == 2)
                    {
                        if (filename.ToUpper() == ss[0].ToUpper())
                        {
                            return int.Parse(ss[1]);
                        }
                    }
                    else
                    {
                        // An entry that does not split into exactly two parts ends the search with
                        // -1, even when a later entry would match; a non-numeric id makes
                        // int.Parse throw to the caller.
                        return -1;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Rebuilds the sort string without every entry matching filename, ignoring case, drops
        /// malformed entries too, and stores the result; "a.html|0#b.html|3" minus a.html becomes
        /// "b.html|3".
        /// </summary>
        public static bool DeletePage(string folder, string filename)
        {
            string str = GetSourceSort(folder);
            string newStr = "";
            if (str != null && str != "")
            {
                foreach (string s1 in str.Split(new char[] { '#' }))
                {
                    string[] ss = s1.Split(new char[] { '|' });
                    if ( ss.Length == 2)
                    {
                        if (filename.ToUpper() != ss[0].ToUpper())
                        {
                            newStr += (newStr != "" ? "#" : "") + String.Join("|", ss);
                        }
                    }
                }
            }
            return UpdatePageContent(folder, newStr);
        }
        /// <summary>
        /// Replaces the folder's whole sort string, inserting the row if it is missing, and returns
        /// false on any exception.
        /// </summary>
        public static bool UpdatePageContent(string folder, string content)
        {
            if (GetDb() == null) return false;
            if (GetDb().State != ConnectionState.Open)
            {
                GetDb().Open();
            }
            try
            {
                string sql = " select * from pagesource where folder = @folder ";
                SQLiteCommand command = new SQLiteCommand(sql, GetDb());
                command.Parameters.AddWithValue("@folder", folder);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                // Checking first lets a folder that has a row be updated instead of gaining a
                // second row.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    sql = " update pagesource set sourcesort = @content where folder = @folder ;";
                }
                else
                {
                    sql = " insert into pagesource(folder,sourcesort) values(@folder,@content); ";
                }
                if (GetDb().State != ConnectionState.Open)
                {
                    GetDb().Open();
                }
                command = new SQLiteCommand(sql, GetDb());
                command.Parameters.AddWithValue("@folder", folder);
                command.Parameters.AddWithValue("@content", content);
                command.ExecuteNonQuery();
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
        /// Sets sortId for filename while keeping other entries in place, or appends the entry when
        /// absent; with "a.html|0#b.html|3", b.html and 5 give "a.html|0#b.html|5", while c.html
        /// and 5 give "a.html|0#b.html|3#c.html|5".
        /// </summary>
        public static bool UpdatePage(string folder, string filename, int sortId)
        {
            string str = GetSourceSort(folder);
            string newStr = "";
            bool found = false;
            if (str != null && str != "")
            {
                foreach (string s1 in str.Split(new char[] { '#' }))
                {
                    string[] ss = s1.Split(new char[] { '|' });
                    if ( ss.Length == 2)
                    {
                        // Every match, ignoring case, gets the new id, and the stored name keeps
                        // its original case; entries without exactly two parts are left out of the
                        // rewrite.
                        if (filename.ToUpper() == ss[0].ToUpper())
                        {
                            ss[1] = sortId.ToString();
                            found = true;
                        }
                        newStr += (newStr != "" ? "#" : "") + String.Join("|", ss);
                    }
                }
            }
            if (!found)
            {
                newStr += (newStr != "" ? "#" : "") + filename + "|" + sortId;
            }
            return UpdatePageContent(folder, newStr);
            
        }
        /// <summary>
        /// Gives fileName one more than the largest sort id already in the folder, through
        /// UpdatePage; with "a.html|0#b.html|3", c.html is appended as c.html|4, while an empty
        /// folder gives 0.
        /// </summary>
        public static bool AddToLast(string folder, string fileName)
        {
            try
            {
                int sortId = -1;
                string pagesorts = GetSourceSort(folder);
                if (pagesorts != null && pagesorts != "")
                {
                    foreach (string s1 in pagesorts.Split(new char[] { '#' }))
                    {
                        string[] ss = s1.Split(new char[] { '|' });
                        if (ss.Length == 2)
                        {
                            // A non-numeric id makes int.Parse throw, which the catch turns into
                            // false.
                            sortId = Math.Max(sortId, int.Parse(ss[1]));
                        }
                    }
                }
                return UpdatePage(folder, fileName, sortId + 1);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
