using System;
using System.Threading;

namespace LorroNia
{
    /// <summary>
    /// Keeps a single copy of the program running in the Windows session. The first instance
    /// creates a named system mutex and holds a handle to it until the process ends; a later
    /// instance finds the mutex already there.
    /// </summary>
    public static class MutexInstances
    {
        private const string MutexName = "POSSPRO_SingleInstance";

        // Held for the life of the process: the named mutex exists as long as a handle is open.
        private static Mutex instanceMutex;
        private static readonly object mutexLock = new object();

        /// <summary>
        /// True when another running instance already holds the mutex. The check retries for a few
        /// seconds, so a copy started by an update restart is not turned away while the old
        /// process is still closing. Calling it again in the same process returns false.
        /// </summary>
        public static bool IsSystemOpenInAnotherInstance()
        {
            try
            {
                lock (mutexLock)
                {
                    if (instanceMutex != null)
                    {
                        return false;
                    }
                    for (int attempt = 0; attempt < 10; attempt++)
                    {
                        Mutex mutex = new Mutex(false, MutexName, out bool createdNew);
                        if (createdNew)
                        {
                            instanceMutex = mutex;
                            return false;
                        }
                        mutex.Dispose();
                        Thread.Sleep(500);
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                throw;
            }
        }
    }
}
