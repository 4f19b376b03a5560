using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Windows;

namespace LorroNia
{
    /// <summary>
    /// Every file of the installation lives under one data folder,
    /// %LOCALAPPDATA%\POSSPRO: the database POSSPRO.db, the system-id file, the company logo
    /// (CompanyLogo.png) and receipt footer image (ReceiptFooter.png), and the folders Logs (with
    /// Payments and MissingPayments), ItemImages, Backups and DataSync. Folders are created when
    /// first asked for.
    ///
    /// The folder getters do not log their own failures, because the logger asks them for its
    /// folder; they throw to the caller instead.
    /// </summary>
    public static class FilesAndFolders
    {
        public const string DatabaseFileName = "POSSPRO.db";
        public const string DatabaseScriptResourceName = "POSSPRO_Models.base_v29.sql";
        public const string LogoFileName = "CompanyLogo.png";
        public const string ReceiptFooterFileName = "ReceiptFooter.png";
        // A logo shipped beside the program, copied in when the installation has none. Its name
        // differs from the logo a sync downloads into the working folder ("CompanyLogo.png").
        public const string DefaultLogoFileName = "DefaultCompanyLogo.png";
        public const string DefaultItemImageUri = "pack://application:,,,/DrameTra;component/Public/Images/2_White/Image.png";
        private const string BackupFilePrefix = "POSSPRO_Backup_";

        private static string EnsureFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetRootFolderPath()
        {
            return EnsureFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "POSSPRO"));
        }

        public static string GetDatabaseFilePath()
        {
            return Path.Combine(GetRootFolderPath(), DatabaseFileName);
        }

        public static string GetLogsFolderPath()
        {
            return EnsureFolder(Path.Combine(GetRootFolderPath(), "Logs"));
        }

        public static string GetItemImagesFolderPath()
        {
            return EnsureFolder(Path.Combine(GetRootFolderPath(), "ItemImages"));
        }

        public static string GetBackupsFolderPath()
        {
            return EnsureFolder(Path.Combine(GetRootFolderPath(), "Backups"));
        }

        public static string GetDataSyncFolderPath()
        {
            return EnsureFolder(Path.Combine(GetRootFolderPath(), "DataSync"));
        }

        public static string GetLogoImageFilePath()
        {
            return Path.Combine(GetRootFolderPath(), LogoFileName);
        }

        public static string GetReceiptFooterImageFilePath()
        {
            return Path.Combine(GetRootFolderPath(), ReceiptFooterFileName);
        }

        /// <summary>
        /// Full path of a sale's payment log file in Logs\Payments.
        /// </summary>
        public static string GetPaymentLogFilePath(string fileName)
        {
            return Path.Combine(EnsureFolder(Path.Combine(GetLogsFolderPath(), "Payments")), Path.GetFileName(fileName));
        }

        /// <summary>
        /// Full path of a missing-payment log file in Logs\MissingPayments.
        /// </summary>
        public static string GetMissingPaymentLogFilePath(string fileName)
        {
            return Path.Combine(EnsureFolder(Path.Combine(GetLogsFolderPath(), "MissingPayments")), Path.GetFileName(fileName));
        }

        /// <summary>
        /// The item's picture in ItemImages when it exists there, otherwise the placeholder image
        /// packed in the program (a pack URI). Either can be given to new Uri(...).
        /// </summary>
        public static string GetDefaultImageOrImage(string image_name)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(image_name))
                {
                    string path = Path.Combine(GetItemImagesFolderPath(), Path.GetFileName(image_name.Trim()));
                    if (File.Exists(path))
                    {
                        return path;
                    }
                }
                return DefaultItemImageUri;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return DefaultItemImageUri;
            }
        }

        /// <summary>
        /// Makes the database when the installation has none, by running the version-29 script
        /// embedded in this assembly on a new file; the migrations then bring it up to date. The
        /// script runs in one transaction on a temporary file that is renamed only when complete,
        /// so a failure leaves no half-made database behind. Errors are logged and thrown.
        /// </summary>
        public static void CopyDatabaseFileIfNotExists()
        {
            string databasePath = GetDatabaseFilePath();
            string temporaryPath = databasePath + ".new";
            try
            {
                if (File.Exists(databasePath))
                {
                    return;
                }

                string script;
                using (Stream stream = typeof(FilesAndFolders).Assembly.GetManifestResourceStream(DatabaseScriptResourceName))
                {
                    if (stream == null)
                    {
                        throw new FileNotFoundException("The database script " + DatabaseScriptResourceName + " is not embedded in " + typeof(FilesAndFolders).Assembly.GetName().Name + ".");
                    }
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        script = reader.ReadToEnd();
                    }
                }

                if (File.Exists(temporaryPath))
                {
                    File.Delete(temporaryPath);
                }
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + temporaryPath + ";Version=3;Pooling=False;"))
                {
                    connection.Open();
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.Transaction = transaction;
                        command.CommandText = script;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                File.Move(temporaryPath, databasePath);
                Log.LogInfo("Database created from " + DatabaseScriptResourceName + ": " + databasePath);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                try
                {
                    if (File.Exists(temporaryPath))
                    {
                        File.Delete(temporaryPath);
                    }
                }
                catch { /* the original error is the one reported */ }
                throw;
            }
        }

        /// <summary>
        /// Copies DefaultCompanyLogo.png from the program folder when the installation has no logo;
        /// without that file nothing happens. Errors are logged, not thrown.
        /// </summary>
        public static void CopyCompanyLogoIfNotExists()
        {
            try
            {
                string logoPath = GetLogoImageFilePath();
                if (File.Exists(logoPath))
                {
                    return;
                }
                string defaultLogoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultLogoFileName);
                if (File.Exists(defaultLogoPath))
                {
                    File.Copy(defaultLogoPath, logoPath, false);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Puts a logo downloaded into the working folder (by its file name) in place of the
        /// company logo.
        /// </summary>
        public static void MoveCompanyLogoFile(string fileName)
        {
            try
            {
                string source = Path.GetFullPath(fileName);
                string destination = GetLogoImageFilePath();
                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }
                File.Move(source, destination);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Moves an item-images archive downloaded into the working folder into DataSync.
        /// </summary>
        public static void MoveItemsImagesZipFile(string zipName)
        {
            try
            {
                string source = Path.GetFullPath(zipName);
                string destination = Path.Combine(GetDataSyncFolderPath(), Path.GetFileName(zipName));
                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }
                File.Move(source, destination);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Extracts the item-images archive in DataSync into ItemImages, replacing pictures of the
        /// same name, and deletes the archive. Entries that would land outside ItemImages are
        /// skipped; a picture that cannot be replaced (open on screen) is logged and skipped.
        /// </summary>
        public static void ExtractItemsImagesFromZip(string zipName)
        {
            try
            {
                string zipPath = Path.Combine(GetDataSyncFolderPath(), Path.GetFileName(zipName));
                string imagesFolder = Path.GetFullPath(GetItemImagesFolderPath()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                using (ZipArchive archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            continue; // a folder entry
                        }
                        string destination = Path.GetFullPath(Path.Combine(imagesFolder, entry.FullName));
                        if (!destination.StartsWith(imagesFolder, StringComparison.OrdinalIgnoreCase))
                        {
                            Log.LogWarning("Item images archive entry skipped (outside the images folder): " + entry.FullName);
                            continue;
                        }
                        try
                        {
                            EnsureFolder(Path.GetDirectoryName(destination));
                            entry.ExtractToFile(destination, true);
                        }
                        catch (IOException ex)
                        {
                            Log.LogError(ex);
                        }
                    }
                }
                DeleteFileIfExists(zipPath);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Writes one table's rows (JSON text) to DataSync\fileName for the upload and returns the
        /// file's path. No rows (empty text, "[]" or "null") gives no file and an empty path, which
        /// the upload reports to the server as "nothing for this table".
        /// </summary>
        public static string CreateDataSyncFileFromString(string content, string fileName)
        {
            try
            {
                string trimmed = (content ?? string.Empty).Trim();
                if (trimmed.Length == 0 || trimmed == "[]" || trimmed == "null" || trimmed == "{}")
                {
                    return string.Empty;
                }
                string path = Path.Combine(GetDataSyncFolderPath(), Path.GetFileName(fileName));
                // No byte-order mark: the server reads the file as plain JSON.
                File.WriteAllText(path, content, new UTF8Encoding(false));
                return path;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Zips the given files into DataSync\zipName, each stored as its key plus extension
        /// (e.g. "shifts" -> "shifts.txt"), and returns the archive's path. Entries with an empty
        /// path are left out; when none is left there is no archive and the path is empty.
        /// </summary>
        public static string CreateDataSyncZipFile(Dictionary<string, string> files, string zipName, string extension)
        {
            try
            {
                List<KeyValuePair<string, string>> toZip = new List<KeyValuePair<string, string>>();
                if (files != null)
                {
                    foreach (KeyValuePair<string, string> file in files)
                    {
                        if (!string.IsNullOrEmpty(file.Value) && File.Exists(file.Value))
                        {
                            toZip.Add(file);
                        }
                    }
                }
                if (toZip.Count == 0)
                {
                    return string.Empty;
                }

                string zipPath = Path.Combine(GetDataSyncFolderPath(), Path.GetFileName(zipName));
                DeleteFileIfExists(zipPath);
                using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    foreach (KeyValuePair<string, string> file in toZip)
                    {
                        archive.CreateEntryFromFile(file.Value, file.Key + (extension ?? string.Empty), CompressionLevel.Optimal);
                    }
                }
                return zipPath;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the file when there is one; an empty path does nothing. A failure is logged.
        /// </summary>
        public static void DeleteFileIfExists(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// True when the file exists and another handle keeps it from being opened exclusively.
        /// </summary>
        public static bool IsFileinUse(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return false;
                }
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        /// <summary>
        /// Lets the user pick a file (starting on the desktop); the chosen path, or empty text when
        /// the dialog is cancelled. Call it on the UI thread.
        /// </summary>
        public static string SelectFile(string defaultExtension, string filter, string title)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
                {
                    DefaultExt = defaultExtension,
                    Filter = filter,
                    Title = title,
                    CheckFileExists = true,
                    Multiselect = false,
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                };
                return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes a copy of the database into destinationFolder, taken with SQLite's online backup
        /// so it is consistent even while the program uses the database.
        /// compress: the copy is a zip archive holding POSSPRO.db, else a plain .db file.
        /// oncePerDay: the file is named by date only and nothing is written when today's copy
        /// exists; otherwise it is named by date and time.
        /// notifyUser: a notification tells where the copy was written.
        /// Returns the path of the copy (or of today's existing copy). Errors are logged and thrown.
        /// </summary>
        public static string CreateBackup(string destinationFolder, bool compress, bool oncePerDay, bool notifyUser)
        {
            string snapshotPath = null;
            try
            {
                EnsureFolder(destinationFolder);
                string stamp = DateTime.Now.ToString(oncePerDay ? "yyyy-MM-dd" : "yyyy-MM-dd_HH-mm-ss");
                string backupPath = Path.Combine(destinationFolder, BackupFilePrefix + stamp + (compress ? ".zip" : ".db"));
                if (oncePerDay && File.Exists(backupPath))
                {
                    return backupPath;
                }

                string databasePath = GetDatabaseFilePath();
                if (!File.Exists(databasePath))
                {
                    throw new FileNotFoundException("There is no database to back up.", databasePath);
                }

                snapshotPath = Path.Combine(GetBackupsFolderPath(), "snapshot_" + Guid.NewGuid().ToString("N") + ".db");
                using (SQLiteConnection source = new SQLiteConnection("Data Source=" + databasePath + ";Version=3;FailIfMissing=True;Pooling=False;"))
                using (SQLiteConnection destination = new SQLiteConnection("Data Source=" + snapshotPath + ";Version=3;Pooling=False;"))
                {
                    source.Open();
                    destination.Open();
                    // While another connection is writing, the copy waits and retries every 100 ms.
                    source.BackupDatabase(destination, "main", "main", -1, null, 100);
                }

                string partialPath = backupPath + ".part";
                DeleteFileIfExists(partialPath);
                if (compress)
                {
                    using (ZipArchive archive = ZipFile.Open(partialPath, ZipArchiveMode.Create))
                    {
                        archive.CreateEntryFromFile(snapshotPath, DatabaseFileName, CompressionLevel.Optimal);
                    }
                }
                else
                {
                    File.Copy(snapshotPath, partialPath);
                }
                DeleteFileIfExists(backupPath);
                File.Move(partialPath, backupPath);

                Log.LogInfo("Database backup written: " + backupPath);
                if (notifyUser)
                {
                    POSSPRO_Notifications.Message.Notify("Backup Created at " + Environment.NewLine + backupPath, "Success", POSSPRO_Notifications.ToastNotificationType.Success);
                }
                return backupPath;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
            finally
            {
                DeleteFileIfExists(snapshotPath);
            }
        }

        /// <summary>
        /// Writes today's backup into Backups at the first start of the day. A failure is logged
        /// and does not stop the start-up.
        /// </summary>
        public static void DailyBackupDBOnFirstLogin()
        {
            try
            {
                if (File.Exists(GetDatabaseFilePath()))
                {
                    CreateBackup(GetBackupsFolderPath(), true, true, false);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Replaces the database with a backup the user picks (a .zip written by CreateBackup or a
        /// .db file). The file is checked to be a database of this program first, and the current
        /// database is kept in Backups as POSSPRO_BeforeRestore_(date and time).db. Cancelling the
        /// dialog changes nothing. The caller closes the connection first and logs out after.
        /// Errors are logged and thrown.
        /// </summary>
        public static void RestoreBackup()
        {
            string candidatePath = null;
            try
            {
                string selected = SelectFile(".zip", "POSSPRO Backup (*.zip;*.db)|*.zip;*.db", "Select Backup File");
                if (string.IsNullOrEmpty(selected))
                {
                    return;
                }

                candidatePath = Path.Combine(GetBackupsFolderPath(), "restore_" + Guid.NewGuid().ToString("N") + ".db");
                if (string.Equals(Path.GetExtension(selected), ".zip", StringComparison.OrdinalIgnoreCase))
                {
                    using (ZipArchive archive = ZipFile.OpenRead(selected))
                    {
                        ZipArchiveEntry entry = archive.GetEntry(DatabaseFileName);
                        if (entry == null)
                        {
                            throw new InvalidDataException("The archive holds no " + DatabaseFileName + ".");
                        }
                        entry.ExtractToFile(candidatePath, true);
                    }
                }
                else
                {
                    File.Copy(selected, candidatePath, true);
                }

                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + candidatePath + ";Version=3;FailIfMissing=True;Pooling=False;"))
                {
                    connection.Open();
                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'pos_system_preferences';";
                        if (Convert.ToInt64(command.ExecuteScalar()) == 0)
                        {
                            throw new InvalidDataException("The selected file is not a POSSPRO database.");
                        }
                    }
                }

                SQLiteConnection.ClearAllPools();
                string databasePath = GetDatabaseFilePath();
                if (File.Exists(databasePath))
                {
                    File.Copy(databasePath, Path.Combine(GetBackupsFolderPath(), "POSSPRO_BeforeRestore_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".db"), true);
                }
                // A journal left beside the old file would be applied to the restored one.
                DeleteFileIfExists(databasePath + "-journal");
                DeleteFileIfExists(databasePath + "-wal");
                DeleteFileIfExists(databasePath + "-shm");
                File.Copy(candidatePath, databasePath, true);
                Log.LogInfo("Database restored from " + selected);
                POSSPRO_Notifications.Message.Notify("Database Restored from " + Environment.NewLine + selected, "Success", POSSPRO_Notifications.ToastNotificationType.Success);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
            finally
            {
                DeleteFileIfExists(candidatePath);
            }
        }
    }
}
