/*
 * Checks how LorroNia.Migration.Migration upgrades the database the program ships with. Each test
 * starts from a file rebuilt by TestDatabase.Fresh and calls RunDBMigrationHasErrors. It then
 * inspects the schema, the DatabaseVersion preference and the runner's static dbVersion and
 * buildVersion. One test follows a full run from version 29 to 83, one runs twice and compares the
 * results, and one plants a clashing table so that a middle step fails.
 */
using System.IO;
using System.Linq;
using LorroNia;
using Xunit;

namespace POSSPRO.Tests
{
    /// <summary>
    /// The database the program starts from and its migration to the build's version.
    /// </summary>
    public class MigrationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a newly copied database
        /// and no test sees tables or preferences left by another.
        /// </summary>
        public MigrationTests()
        {
            TestDatabase.Fresh();
        }

        [Fact]
        public void FreshDatabaseMigratesToTheLastVersion()
        {
            // The shipped file reports version 29 before any migration runs, so steps 30 through
            // 83 all run in this test.
            Assert.Equal("29", TestDatabase.Preference("DatabaseVersion"));

            Assert.False(LorroNia.Migration.Migration.RunDBMigrationHasErrors());

            Assert.Equal(83, LorroNia.Migration.Migration.buildVersion);
            Assert.Equal(83, LorroNia.Migration.Migration.dbVersion);
            Assert.Equal("83", TestDatabase.Preference("DatabaseVersion"));
            // A column or row from each era of the migrations, where the data classes read them.
            Assert.Contains("displayNumber", TestDatabase.Columns("pos_pinned_items"));
            Assert.Contains("enableFuelSales", TestDatabase.Columns("stock_parameters"));
            Assert.Contains("posted", TestDatabase.Columns("order_mvtheaders"));
            // An order's lines belong to its order header.
            Assert.Equal(new[] { "order_mvtheaders", "order_mvtheaders" }, new[] { "order_mvtdetails", "order_mvtdetails_nonscannable" }
                .Select(table => TestDatabase.Query("SELECT \"table\" FROM pragma_foreign_key_list('" + table + "') WHERE \"from\" = 'header_id'").Single()));
            Assert.Contains("listOrder", TestDatabase.Columns("pos_system_preferences"));
            Assert.Equal("no", TestDatabase.Preference("InitialSynchronizationSuccessful"));
            Assert.Equal("no", TestDatabase.Preference("PrintLoginSlip"));
            Assert.NotEmpty(TestDatabase.Columns("scm_reward_points_transactions"));
            Assert.Equal("ok", TestDatabase.Query("PRAGMA integrity_check").Single());
        }

        [Fact]
        public void SecondRunChangesNothing()
        {
            Assert.False(LorroNia.Migration.Migration.RunDBMigrationHasErrors());
            // These snapshots are taken after the first run; the second run must leave both
            // unchanged, so steps already recorded are not applied again.
            string schema = string.Join("\n", TestDatabase.Query("SELECT sql FROM sqlite_master ORDER BY name"));
            string preferences = string.Join("\n", TestDatabase.Query("SELECT preferenceDescription || '=' || preferenceValue FROM pos_system_preferences ORDER BY id"));

            Assert.False(LorroNia.Migration.Migration.RunDBMigrationHasErrors());

            Assert.Equal(schema, string.Join("\n", TestDatabase.Query("SELECT sql FROM sqlite_master ORDER BY name")));
            Assert.Equal(preferences, string.Join("\n", TestDatabase.Query("SELECT preferenceDescription || '=' || preferenceValue FROM pos_system_preferences ORDER BY id")));
        }

        [Fact]
        public void FailingStepStopsTheRunAndKeepsTheLastGoodVersion()
        {
            // v_80 creates this table, so its step fails when the table is already there.
            DBConnect.ExecuteQuery("CREATE TABLE scm_reward_points_transactions (id INTEGER PRIMARY KEY)");

            // The planted table makes step v_80 fail, so the run reports errors and the stored
            // version stays at 79, the last step that succeeded.
            Assert.True(LorroNia.Migration.Migration.RunDBMigrationHasErrors());

            Assert.Equal(79, LorroNia.Migration.Migration.dbVersion);
            Assert.Equal(83, LorroNia.Migration.Migration.buildVersion);
            Assert.Equal("79", TestDatabase.Preference("DatabaseVersion"));
            // v_81 and later did not run.
            Assert.Null(TestDatabase.Preference("SyncIdleTimeout"));
            // Every .log file in the logs folder is read and joined, so the test passes whatever
            // the log file is named.
            string log = string.Concat(Directory.GetFiles(FilesAndFolders.GetLogsFolderPath(), "*.log").Select(File.ReadAllText));
            Assert.Contains("v_80.scm_reward_points_transactions_create", log);
        }
    }
}
