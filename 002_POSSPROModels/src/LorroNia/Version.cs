using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Deployment.Application;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace LorroNia
{
    /// <summary>
    /// Build and database version numbers, and updates of the program through ClickOnce. When the
    /// program was not installed through ClickOnce (ApplicationDeployment.IsNetworkDeployed is
    /// false), the update checks answer that no update is available and RunUpdate does nothing.
    /// </summary>
    public static class Version
    {
        private static ApplicationDeployment runningUpdate;

        public static string GetVersionNumber()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            System.Version version = assembly.GetName().Version;
            return version == null ? string.Empty : version.ToString();
        }

        /// <summary>
        /// The DatabaseVersion preference. It is read with a plain query on the two columns every
        /// database version has, so it also works before the migration; 0 when it cannot be read.
        /// </summary>
        public static long GetDBVersion()
        {
            try
            {
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT preferenceValue FROM pos_system_preferences WHERE preferenceDescription = 'DatabaseVersion';"))
                {
                    if (reader.Read() && !reader.IsDBNull(0) && long.TryParse(Convert.ToString(reader.GetValue(0)), out long version))
                    {
                        return version;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// True only while a debugger is attached, so a normal run never takes the development
        /// shortcuts (such as the automatic login).
        /// </summary>
        public static bool IsDevelopmentMode()
        {
            return Debugger.IsAttached;
        }

        /// <summary>
        /// When the assembly was built: the link time in its PE header, or, when the header holds
        /// no real time (deterministic builds write a hash there), the time of its file.
        /// </summary>
        public static DateTime GetLinkerTime(Assembly assembly)
        {
            try
            {
                string path = assembly.Location;
                byte[] header = new byte[2048];
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    stream.Read(header, 0, header.Length);
                }
                int peHeaderOffset = BitConverter.ToInt32(header, 60);
                if (peHeaderOffset > 0 && peHeaderOffset + 12 <= header.Length)
                {
                    int secondsSince1970 = BitConverter.ToInt32(header, peHeaderOffset + 8);
                    DateTime linkTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secondsSince1970).ToLocalTime();
                    if (linkTime.Year >= 2000 && linkTime <= DateTime.Now.AddDays(1))
                    {
                        return linkTime;
                    }
                }
                return File.GetLastWriteTime(path);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return DateTime.MinValue;
            }
        }

        private static string CurrentVersion()
        {
            return ApplicationDeployment.IsNetworkDeployed ? ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() : GetVersionNumber();
        }

        /// <summary>
        /// Keys RequiredUpdate ("true"/"false"), Message, CurrentVersion and RequiredVersion; an
        /// update is required when the published minimum version is above the installed one.
        /// </summary>
        public static Task<Dictionary<string, string>> CheckRequiredUpdate()
        {
            return Task.Run(() =>
            {
                Dictionary<string, string> result = new Dictionary<string, string>
                {
                    { "RequiredUpdate", "false" },
                    { "Message", "No Required Update" },
                    { "CurrentVersion", CurrentVersion() },
                    { "RequiredVersion", "" }
                };
                try
                {
                    if (!ApplicationDeployment.IsNetworkDeployed)
                    {
                        return result;
                    }
                    UpdateCheckInfo info = ApplicationDeployment.CurrentDeployment.CheckForDetailedUpdate(false);
                    if (info.UpdateAvailable && info.IsUpdateRequired)
                    {
                        result["RequiredUpdate"] = "true";
                        result["Message"] = "A required update of the application is available.";
                        result["RequiredVersion"] = (info.MinimumRequiredVersion ?? info.AvailableVersion).ToString();
                    }
                }
                catch (Exception ex)
                {
                    // No connection to the update location counts as no required update.
                    Log.LogError(ex);
                }
                return result;
            });
        }

        /// <summary>
        /// Keys UpdateAvailable ("true"/"false"), Message, CurrentVersion and AvailableVersion.
        /// </summary>
        public static Task<Dictionary<string, string>> IsUpdateAvailable()
        {
            return Task.Run(() =>
            {
                Dictionary<string, string> result = new Dictionary<string, string>
                {
                    { "UpdateAvailable", "false" },
                    { "Message", "You are using the latest version" },
                    { "CurrentVersion", CurrentVersion() },
                    { "AvailableVersion", "" }
                };
                try
                {
                    if (!ApplicationDeployment.IsNetworkDeployed)
                    {
                        result["Message"] = "Automatic updates are not available for this installation";
                        return result;
                    }
                    UpdateCheckInfo info = ApplicationDeployment.CurrentDeployment.CheckForDetailedUpdate(false);
                    if (info.UpdateAvailable)
                    {
                        result["UpdateAvailable"] = "true";
                        result["AvailableVersion"] = info.AvailableVersion.ToString();
                        result["Message"] = "Version " + info.AvailableVersion + " is available (installed: " + result["CurrentVersion"] + ").";
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex);
                    result["Message"] = "The update server could not be reached";
                }
                return result;
            });
        }

        /// <summary>
        /// Downloads and installs the available update, reporting progress (0-100) and status
        /// text, and restarts the program when it is installed. False when there is nothing to
        /// install, the update fails or it is cancelled. Call it from the UI thread: the progress
        /// events come back on the calling thread.
        /// </summary>
        public static async Task<bool> RunUpdate(IProgress<int> progress, IProgress<string> status, CancellationToken cancellationToken)
        {
            try
            {
                if (!ApplicationDeployment.IsNetworkDeployed)
                {
                    status?.Report("Automatic updates are not available for this installation");
                    return false;
                }

                ApplicationDeployment deployment = ApplicationDeployment.CurrentDeployment;
                status?.Report("Checking for updates ...");
                UpdateCheckInfo info = await Task.Run(() => deployment.CheckForDetailedUpdate(false));
                if (!info.UpdateAvailable)
                {
                    status?.Report("You are using the latest version");
                    return false;
                }
                cancellationToken.ThrowIfCancellationRequested();

                TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
                DeploymentProgressChangedEventHandler progressHandler = (sender, e) => progress?.Report(e.ProgressPercentage);
                System.ComponentModel.AsyncCompletedEventHandler completedHandler = (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        Log.LogError(e.Error);
                    }
                    completion.TrySetResult(!e.Cancelled && e.Error == null);
                };

                deployment.UpdateProgressChanged += progressHandler;
                deployment.UpdateCompleted += completedHandler;
                try
                {
                    using (cancellationToken.Register(CancelUpdate))
                    {
                        status?.Report("Downloading version " + info.AvailableVersion + " ...");
                        runningUpdate = deployment;
                        deployment.UpdateAsync();
                        bool success = await completion.Task;
                        if (!success)
                        {
                            status?.Report(cancellationToken.IsCancellationRequested ? "Update cancelled" : "Update failed");
                            return false;
                        }
                    }
                }
                finally
                {
                    runningUpdate = null;
                    deployment.UpdateProgressChanged -= progressHandler;
                    deployment.UpdateCompleted -= completedHandler;
                }

                status?.Report("Update installed. Restarting ...");
                Log.LogInfo("Updated to version " + info.AvailableVersion + "; restarting.");
                // Starts the updated version through its ClickOnce shortcut; this process then
                // ends. The new instance waits for this one's single-instance mutex.
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current?.Dispatcher.Invoke(() => System.Windows.Application.Current.Shutdown());
                return true;
            }
            catch (OperationCanceledException)
            {
                status?.Report("Update cancelled");
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                status?.Report("Update failed");
                return false;
            }
        }

        /// <summary>
        /// Stops a download started by RunUpdate. ClickOnce keeps no separate update file, so
        /// when no download is running there is nothing to remove.
        /// </summary>
        public static void CancelUpdate()
        {
            try
            {
                ApplicationDeployment deployment = runningUpdate;
                if (deployment != null)
                {
                    deployment.UpdateAsyncCancel();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }
    }
}
