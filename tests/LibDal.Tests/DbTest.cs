using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.IO;
using LibDal;

namespace LibDal.Tests
{
    /// <summary>
    /// Gives each test a fresh folder with Data\Menu and Data\DataPack made from the shipped scripts
    /// (at the path strings the library computes) and points the three classes at it.
    /// </summary>
    public abstract class DbTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "libdal-" + Guid.NewGuid().ToString("N")) + "/";

        protected DbTest()
        {
            Directory.CreateDirectory(Folder);
            Create(Folder + "\\Data\\Menu", "Menu.sql");
            Create(Folder + "\\Data\\DataPack", "DataPack.sql");
            Menu.sqliteConnection = MenuData.sqliteConnection = Edit.sqliteConnection = null;
            Menu.DBFolder = MenuData.DBFolder = Edit.DBFolder = Folder;
        }

        private static void Create(string path, string script)
        {
            SQLiteConnection.CreateFile(path);
            using SQLiteConnection connection = new SQLiteConnection(Menu.CreateSQLiteConnectionString(path, null));
            connection.Open();
            new SQLiteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", script)), connection).ExecuteNonQuery();
        }

        /// <summary>Runs SQL on a library connection for what no job reads or writes, and closes it again.</summary>
        protected static object Sql(SQLiteConnection connection, string sql)
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            object value = new SQLiteCommand(sql, connection).ExecuteScalar();
            connection.Close();
            return value;
        }

        /// <summary>One column of each row of the first table, as text.</summary>
        protected static string[] Column(DataSet ds, string column = "id")
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        public void Dispose()
        {
            Menu.sqliteConnection?.Close();
            MenuData.sqliteConnection?.Close();
            Edit.sqliteConnection?.Close();
            Directory.Delete(Folder, true);
        }
    }
}
