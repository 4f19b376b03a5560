/*
 * Runs the shared DBConnect connection against a database copied afresh before each test. The
 * tests read rows inside an open reader and then write, empty a parent table that other rows still
 * reference, and bind a boolean and a double to see how they are stored. They also write a
 * generated DataTable to XML and read it back. Whenever a test uses a reader or the raw command
 * directly, it closes the connection itself once that work is done and before the next statement
 * runs.
 */
using System.Data.SQLite;
using System.IO;
using LorroNia;
using Xunit;

namespace POSSPRO.Tests
{
    /// <summary>
    /// The shared connection as the data classes use it: reads inside reads, the syncs emptying
    /// tables, yes/no values and the tables handed to the windows.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from an unmodified copy
        /// of the shipped database.
        /// </summary>
        public DatabaseTests()
        {
            TestDatabase.Fresh();
        }

        [Fact]
        public void AWriteFollowsAReadMadeInsideAnotherRead()
        {
            // As Settings.LoadFirstRecord reads a warehouse name inside its own reader.
            using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT id FROM pos_system_preferences LIMIT 2"))
            {
                while (reader.Read())
                {
                    // TestDatabase.Query opens its own reader and closes the connection in its
                    // finally block while the outer reader is still being read. Each outer id must
                    // still yield exactly one value.
                    Assert.Single(TestDatabase.Query("SELECT preferenceValue FROM pos_system_preferences WHERE id = " + reader.GetInt64(0)));
                }
            }
            // The connection is closed only after the outer loop ends, and the update below must
            // then still report its row.
            DBConnect.CloseDBConnection();

            // The result's "number_of_affected_rows" entry must be exactly 1, so exactly one
            // preference row carries this description.
            Assert.Equal(1, DBConnect.ExecuteQuery("UPDATE pos_system_preferences SET preferenceValue = 'x' WHERE preferenceDescription = 'BarcodeScannerID'")["number_of_affected_rows"]);
        }

        [Fact]
        public void TheSyncEmptiesAParentTableWhoseRowsAreStillReferenced()
        {
            // The migration has to report no errors before rows go into the tables it defines.
            Assert.False(LorroNia.Migration.Migration.RunDBMigrationHasErrors());
            DBConnect.ExecuteQuery("INSERT INTO companies (id, name) VALUES (1, 'C'); INSERT INTO groups (id, company_id, name) VALUES (1, 1, 'G'); " +
                "INSERT INTO sub_groups (id, company_id, group_id, name) VALUES (1, 1, 1, 'S'); INSERT INTO brands (id, company_id, name) VALUES (1, 1, 'B'); " +
                "INSERT INTO items (company_id, sub_group_id, group_id, brand_id, currency_id, size_id, code, name, unit, packing, factory_price) VALUES (1, 1, 1, 1, 1, 1, 'I1', 'Item', 'pc', 1, 1);");

            // Brand 1 is still referenced by the item inserted above, yet the table must come out
            // with a count of "0".
            DBConnect.TruncateTable("brands");

            Assert.Equal(new[] { "0" }, TestDatabase.Query("SELECT COUNT(*) FROM brands"));
        }

        [Fact]
        public void ABooleanParameterIsFoundByTheTextTheSqlComparesWith()
        {
            // As SalesHeaders binds the properties of a header.
            DBConnect.CreateEmptySqlCmd();
            // The later query matches voided against NULL, '' or 'False', so the text stored for
            // the bound false must be one of those.
            DBConnect.sql_cmd.CommandText = "INSERT INTO stock_mvtheaders (company_id, user_id, type, mvtNumber, movementDate, voided, discAmount) VALUES (1, 1, 'I', 5, '2026-12-14', @voided, @discAmount)";
            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@voided", false));
            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@discAmount", 2.5));
            DBConnect.sql_cmd.ExecuteNonQuery();
            DBConnect.CloseDBConnection();

            // typeof must be "real", so the bound 2.5 is kept as a floating value rather than as
            // text.
            Assert.Equal(new[] { "real" }, TestDatabase.Query("SELECT typeof(discAmount) FROM stock_mvtheaders WHERE mvtNumber = 5 AND (voided IS NULL OR voided = '' OR voided = 'False')"));
        }

        [Fact]
        public void AGeneratedTableCanBeWrittenToAFile()
        {
            // As the pinned items are exported.
            string path = Path.GetTempFileName();
            // WriteSchema puts the column definitions into the file, which lets ReadXml rebuild
            // both columns on an empty DataTable.
            DBConnect.GenerateDataTable("SELECT id, preferenceValue FROM pos_system_preferences").WriteXml(path, System.Data.XmlWriteMode.WriteSchema);

            var read = new System.Data.DataTable();
            read.ReadXml(path);
            Assert.Equal(2, read.Columns.Count);
        }
    }
}
