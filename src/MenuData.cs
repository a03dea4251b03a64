/*
 * Reads a local SQLite file at Data\DataPack, under DBFolder or else the entry assembly's folder,
 * and returns its material, Health and HealthItem tables. GetDb builds one shared connection
 * lazily and keeps it in a static field. Every reader opens that connection if needed, fills a
 * DataSet and closes it again. GetMaterial caches its name-to-code map for the life of the
 * process, while the other readers query afresh on each call.
 */
using System.Collections;
using System.IO;
using System.Reflection;
using System.Data;
using System.Data.SQLite;

namespace LibDal
{
    public class MenuData
    {
        /// <summary>
        /// Stays null until GetDb finds the database file; each reader opens and closes this one
        /// instance.
        /// </summary>
        public static SQLiteConnection sqliteConnection = null;
        /// <summary>
        /// An empty value makes GetDb use the entry assembly's folder; it must be set before the
        /// first successful GetDb, because the connection is cached after that.
        /// </summary>
        public static string DBFolder = "";
        /// <summary>
        /// Built once; if the database file is missing on first use, it stays empty and is never
        /// reloaded, while a query that throws leaves it null to be loaded again.
        /// </summary>
        private static Hashtable Material;

        /// <summary>
        /// A null password leaves the Password key unset; the page size and UTF-16 encoding go into
        /// the connection string.
        /// </summary>
        public static string CreateSQLiteConnectionString(string sqlitePath, string password)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();

            builder.DataSource = sqlitePath;
            if (password != null)
                builder.Password = password;
            builder.PageSize = 4096;
            builder.UseUTF16Encoding = true;
            return builder.ConnectionString;
        }


        public static SQLiteConnection GetDb()
        {
            // When the file is absent, the field stays null, so the path is checked again on the
            // next call.
            if (sqliteConnection == null)
            {

                string dbPath = "";
                if (DBFolder == "")
                {
                    dbPath = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName + @"\Data\DataPack";
                }
                else
                {
                    dbPath = DBFolder + @"\Data\DataPack";
                }
                if (File.Exists(dbPath))
                {
                    sqliteConnection = new SQLiteConnection(CreateSQLiteConnectionString(dbPath, null));
                }
            }
            return sqliteConnection;
        }

        public static Hashtable GetMaterial()
        {
            if (Material == null)
            {
                Material = new Hashtable();
                string strSql = " select materialname,code from material ";
                // Returns the empty table already stored in Material, so later calls skip loading
                // too.
                if (GetDb() == null)
                {
                    return Material;
                }

                if (GetDb().State != System.Data.ConnectionState.Open)
                    GetDb().Open();

             
                using SQLiteCommand strCommand = new SQLiteCommand(strSql, GetDb());
                using SQLiteDataAdapter da = new SQLiteDataAdapter(strCommand);

                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                }
                catch
                {
                    // A failed load is tried again on the next call.
                    Material = null;
                    throw;
                }
                finally
                {
                    GetDb().Close();
                }

                if (ds != null)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        string materialname = row[0].ToString();
                        string code = row[1].ToString();
                        // For duplicate names, the first row's code wins; rows ("salt", "A") then
                        // ("salt", "B") give salt → A.
                        if (!Material.ContainsKey(materialname))
                            Material[materialname] = code;
                    }
                }
            }

            return Material;
        }

        public static DataSet GetTableMaterial()
        {
            string strSql = " select Code,MaterialName,Words from material ";
            // Callers get null rather than an empty DataSet when there is no database file.
            if (GetDb() == null)
            {
                return null;
            }

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();


            using SQLiteCommand strCommand = new SQLiteCommand(strSql, GetDb());
            using SQLiteDataAdapter da = new SQLiteDataAdapter(strCommand);

            DataSet ds = new DataSet();
            // Closing after the fill, or when it throws, leaves the shared connection closed, so
            // the next reader's state check opens it again.
            try
            {
                da.Fill(ds);
            }
            finally
            {
                GetDb().Close();
            }

            return ds;
        }

        public static DataSet GetTableHealth()
        {
            string strSql = " select id,type,tag,content,state,healthvalue from Health ";
            if (GetDb() == null)
            {
                return null;
            }

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();


            using SQLiteCommand strCommand = new SQLiteCommand(strSql, GetDb());
            using SQLiteDataAdapter da = new SQLiteDataAdapter(strCommand);

            DataSet ds = new DataSet();
            try
            {
                da.Fill(ds);
            }
            finally
            {
                GetDb().Close();
            }

            return ds;
        }

        public static DataSet GetTableHealthItem()
        {
            string strSql = " select id,healthid,stuffid,flagid from HealthItem ";
            if (GetDb() == null)
            {
                return null;
            }

            if (GetDb().State != System.Data.ConnectionState.Open)
                GetDb().Open();


            using SQLiteCommand strCommand = new SQLiteCommand(strSql, GetDb());
            using SQLiteDataAdapter da = new SQLiteDataAdapter(strCommand);

            DataSet ds = new DataSet();
            try
            {
                da.Fill(ds);
            }
            finally
            {
                GetDb().Close();
            }

            return ds;
        }
    }
}
