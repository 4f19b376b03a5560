using System;
using System.Collections.Generic;

namespace LorroNia.Migration
{
    /// <summary>
    /// Brings the local database up to the build: each step v_NN from the stored version + 1 up
    /// to the highest step of the build runs once, in order, and the version stored in the
    /// DatabaseVersion preference is raised after each step that succeeds. A failed step stops
    /// the run and leaves the version at the last good step, so it is retried at the next start.
    /// </summary>
    public static class Migration
    {
        public static long dbVersion;
        public static long buildVersion;

        public static bool RunDBMigrationHasErrors()
        {
            try
            {
                // One connection for the whole run: a PRAGMA step must still hold for the steps
                // after it.
                DBConnect.SetAutoCloseConnection(false);
                dbVersion = Version.GetDBVersion();
                buildVersion = GetBuildVersion();
                for (long version = dbVersion + 1; version <= buildVersion; version++)
                {
                    MigrationWorker step = (MigrationWorker)Activator.CreateInstance(Type.GetType("LorroNia.Migration.v_" + version, true));
                    step.Run();
                    DBConnect.ExecuteQuery("UPDATE pos_system_preferences SET preferenceValue = @version WHERE preferenceDescription = 'DatabaseVersion';",
                        new Dictionary<string, string> { { "@version", version.ToString() } });
                    dbVersion = version;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return true;
            }
            finally
            {
                DBConnect.SetAutoCloseConnection(true);
            }
        }

        /// <summary>
        /// The highest step number of this build: the steps run without gaps from v_30.
        /// </summary>
        private static long GetBuildVersion()
        {
            long version = 29;
            while (Type.GetType("LorroNia.Migration.v_" + (version + 1)) != null)
            {
                version++;
            }
            return version;
        }
    }
}
