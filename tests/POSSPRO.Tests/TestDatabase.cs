using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using LorroNia;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace POSSPRO.Tests
{
    /// <summary>
    /// Points the program's data folder at a temporary folder and gives each test a database made
    /// afresh from the shipped schema, the way the program makes it at its first start. The
    /// program's classes are static, so the tests run one after another.
    /// </summary>
    public static class TestDatabase
    {
        static TestDatabase()
        {
            // The program keeps its data under LocalApplicationData, which is XDG_DATA_HOME here.
            string folder = Path.Combine(Path.GetTempPath(), "posspro-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public static void Fresh()
        {
            DBConnect.SetAutoCloseConnection(true);
            DBConnect.CloseDBConnection();
            File.Delete(FilesAndFolders.GetDatabaseFilePath());
            FilesAndFolders.CopyDatabaseFileIfNotExists();
        }

        public static List<string> Query(string sql)
        {
            List<string> values = new List<string>();
            try
            {
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    while (reader.Read())
                    {
                        values.Add(Convert.ToString(reader.GetValue(0)));
                    }
                }
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
            return values;
        }

        public static List<string> Columns(string table)
        {
            return Query("SELECT name FROM pragma_table_info('" + table + "')");
        }

        public static string Preference(string description)
        {
            List<string> values = Query("SELECT preferenceValue FROM pos_system_preferences WHERE preferenceDescription = '" + description + "'");
            return values.Count == 0 ? null : values[0];
        }
    }
}
