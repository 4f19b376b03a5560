/*
 * Covers three steps Login runs at start-up. It reads the server URLs from the preferences into
 * Session, both before and after the migration. It makes and checks the system-id file, including
 * after the file's stored id is altered. It takes a zipped database backup once per day. The
 * constructor gives each test a fresh database copy, and the id-file and backup tests also delete
 * their own files first so they start from nothing.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using LorroNia;
using Xunit;

namespace POSSPRO.Tests
{
    /// <summary>
    /// What Login does at start-up before the migration: the session's server values read from
    /// the un-migrated database, and the installation's system-id check.
    /// </summary>
    public class StartTests
    {
        public StartTests()
        {
            TestDatabase.Fresh();
        }

        [Fact]
        public void ServerValuesAreReadBeforeAndAfterTheMigration()
        {
            // Before v_36 the Fattmerchant preferences carry their old spelling.
            DBConnect.ExecuteQuery("UPDATE pos_system_preferences SET preferenceValue = 'http://127.0.0.1:5080/' WHERE preferenceDescription = 'ApiBaseUrl'");
            // In the un-migrated table this preference still has its old description, and
            // FillSessionServerInfoData must find it under that name.
            DBConnect.ExecuteQuery("UPDATE pos_system_preferences SET preferenceValue = 'http://127.0.0.1:5080/fattmerchant/' WHERE preferenceDescription = 'FattMerchantApiBaseUrl'");

            Session.FillSessionServerInfoData();
            // ApiUrl is the stored base URL with "api/" appended.
            Assert.Equal("http://127.0.0.1:5080/api/", Session.ApiUrl);
            Assert.Equal("http://127.0.0.1:5080/fattmerchant/", Session.FattmerchantApiBaseUrl);

            Assert.False(LorroNia.Migration.Migration.RunDBMigrationHasErrors());
            // The URL is cleared so the second fill has to read it again, now from the migrated
            // table, rather than keep the earlier value.
            Session.FattmerchantApiBaseUrl = "";
            Session.FillSessionServerInfoData();
            Assert.Equal("http://127.0.0.1:5080/fattmerchant/", Session.FattmerchantApiBaseUrl);
        }

        [Fact]
        public void SystemIdFileIsValidOnlyOnceMadeForThisMachineAndIntact()
        {
            // With no file present, the first call below takes the path that generates the file.
            File.Delete(Activation.GetSysIdFilePath());

            // The first start makes the file, and the installation still has to be activated.
            Assert.NotEqual("Valid", Activation.GenerateOrValidateSysIdFile());
            // The second call reads back the file just written and must answer "Valid", after
            // which Session holds the installation values.
            Assert.Equal("Valid", Activation.GenerateOrValidateSysIdFile());
            Assert.False(string.IsNullOrEmpty(Session.InstallationE1));
            string installationId = Session.InstallationId;

            // Prefixing "0" to the stored id leaves a file that no longer matches what was
            // generated for it.
            File.WriteAllText(Activation.GetSysIdFilePath(), File.ReadAllText(Activation.GetSysIdFilePath()).Replace(installationId, "0" + installationId));
            Assert.NotEqual("Valid", Activation.GenerateOrValidateSysIdFile());

            // The damaged file was replaced by a new one with a new installation id.
            Assert.Equal("Valid", Activation.GenerateOrValidateSysIdFile());
            // Once the altered file is rejected, a new file is written with a different
            // installation id.
            Assert.NotEqual(installationId, Session.InstallationId);
        }
    
        [Fact]
        public void FirstStartOfTheDayKeepsOneBackupOfTheDatabase()
        {
            // The backups folder is emptied so the Single() below counts only what this test
            // creates.
            foreach (string old in Directory.GetFiles(FilesAndFolders.GetBackupsFolderPath()))
            {
                File.Delete(old);
            }

            FilesAndFolders.DailyBackupDBOnFirstLogin();
            DBConnect.ExecuteQuery("UPDATE pos_system_preferences SET preferenceValue = 'changed later' WHERE preferenceDescription = 'BarcodeScannerID'");
            // A second call on the same day must neither add a backup nor replace the first one,
            // so the update just made must not appear in it.
            FilesAndFolders.DailyBackupDBOnFirstLogin();

            // Single() throws if there is no backup or more than one.
            string backup = Directory.GetFiles(FilesAndFolders.GetBackupsFolderPath()).Single();
            string copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (ZipArchive archive = ZipFile.OpenRead(backup))
            {
                archive.GetEntry("POSSPRO.db").ExtractToFile(copy);
            }
            // With pooling off, disposing the connection really releases the extracted file.
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + copy + ";Pooling=False;"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT preferenceValue FROM pos_system_preferences WHERE preferenceDescription = 'BarcodeScannerID'";
                // The empty value is the one held before the update, which shows the backup kept
                // the database as it was at the first call.
                Assert.Equal("", command.ExecuteScalar());
            }
        }
    }
}
