/*
 * Runs a delegate up to three times, logging each failure and sleeping the calling thread between
 * attempts. The current attempt number is published in a session flash variable named after the
 * operation, which the delegate can read back through GetCurrentRetryAttempt. It is reset to "0"
 * once the call succeeds or gives up.
 */
using LorroNia;
using System;
using System.Threading;

namespace ZALTEVIK.Utilities
{
    public static class RetryHelper
    {
        private const int MAX_RETRY_ATTEMPTS = 3;
        private static readonly int[] BackoffDelaysMs = { 2000, 5000, 10000 };

        /// <summary>
        /// Returns true on the first attempt that does not throw and false after three throws;
        /// exceptions from the action never escape, and only the last one is logged as an error.
        /// </summary>
        public static bool ExecuteWithRetry(Action action, string operationName)
        {
            int attempt = 0;
            Exception lastException = null;

            while (attempt < MAX_RETRY_ATTEMPTS)
            {
                try
                {
                    attempt++;
                    // The number is written before the action runs so the action can see it; the
                    // first attempt writes nothing, so it reads whatever an earlier run left,
                    // which every exit resets to "0".
                    if (attempt > 1)
                    {
                        Log.LogInfo($"Retry attempt {attempt}/{MAX_RETRY_ATTEMPTS} for {operationName}");
                        Session.SetFlashVariable($"{operationName}RetryAttempt", attempt.ToString());
                    }

                    action();
                    
                    Session.SetFlashVariable($"{operationName}RetryAttempt", "0");
                    if (attempt > 1)
                    {
                        Log.LogInfo($"{operationName} succeeded on attempt {attempt}");
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    Log.LogWarning($"{operationName} failed on attempt {attempt}: {ex.Message}");
                    
                    if (attempt < MAX_RETRY_ATTEMPTS)
                    {
                        // The delay is indexed by the failed attempt: after attempt 1 the thread
                        // sleeps 2000 ms, after attempt 2 it sleeps 5000 ms, and after attempt 3
                        // the loop ends without sleeping, so a full failure blocks about 7 s plus
                        // call time.
                        int delayMs = BackoffDelaysMs[attempt - 1];
                        Log.LogInfo($"Waiting {delayMs}ms before retry...");
                        Thread.Sleep(delayMs);
                    }
                }
            }

            Log.LogError(lastException ?? new Exception($"{operationName} failed after {MAX_RETRY_ATTEMPTS} attempts"));
            Session.SetFlashVariable($"{operationName}RetryAttempt", "0");
            return false;
        }

        /// <summary>
        /// Runs the same loop as the Action form; to the caller, a func that itself returns null or
        /// defaultValue cannot be told apart from exhaustion.
        /// </summary>
        public static T ExecuteWithRetry<T>(Func<T> func, string operationName, T defaultValue)
        {
            int attempt = 0;
            Exception lastException = null;

            while (attempt < MAX_RETRY_ATTEMPTS)
            {
                try
                {
                    attempt++;
                    if (attempt > 1)
                    {
                        Log.LogInfo($"Retry attempt {attempt}/{MAX_RETRY_ATTEMPTS} for {operationName}");
                        Session.SetFlashVariable($"{operationName}RetryAttempt", attempt.ToString());
                    }

                    var result = func();
                    
                    Session.SetFlashVariable($"{operationName}RetryAttempt", "0");
                    if (attempt > 1)
                    {
                        Log.LogInfo($"{operationName} succeeded on attempt {attempt}");
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    Log.LogWarning($"{operationName} failed on attempt {attempt}: {ex.Message}");
                    
                    if (attempt < MAX_RETRY_ATTEMPTS)
                    {
                        int delayMs = BackoffDelaysMs[attempt - 1];
                        Log.LogInfo($"Waiting {delayMs}ms before retry...");
                        Thread.Sleep(delayMs);
                    }
                }
            }

            Log.LogError(lastException ?? new Exception($"{operationName} failed after {MAX_RETRY_ATTEMPTS} attempts"));
            Session.SetFlashVariable($"{operationName}RetryAttempt", "0");
            return defaultValue;
        }

        /// <summary>
        /// Missing or non-numeric values read as 0; "2" gives 2.
        /// </summary>
        public static int GetCurrentRetryAttempt(string operationName)
        {
            string attemptStr = Session.GetFlashVariable($"{operationName}RetryAttempt");
            if (int.TryParse(attemptStr, out int attempt))
            {
                return attempt;
            }
            return 0;
        }
    }
}
