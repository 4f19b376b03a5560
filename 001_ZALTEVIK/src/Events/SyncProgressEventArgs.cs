/*
 * Carries one progress report of a sync step to listeners, together with the delegate type that
 * receives it; UsersAPI raises these with a null sender and PercentComplete values from 0 to 100.
 */
using System;

namespace ZALTEVIK.Events
{
    public class SyncProgressEventArgs : EventArgs
    {
        public string OperationName { get; set; }
        public string Status { get; set; }
        public int PercentComplete { get; set; }
        public string ErrorMessage { get; set; }
        public string CurrentTable { get; set; }
        public long ItemsProcessed { get; set; }
        public long TotalItems { get; set; }
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Every constructor gives each string property a value rather than leaving it null, so
        /// handlers can read them without null checks unless a caller passes null in.
        /// </summary>
        public SyncProgressEventArgs()
        {
            OperationName = string.Empty;
            Status = string.Empty;
            PercentComplete = 0;
            ErrorMessage = string.Empty;
            CurrentTable = string.Empty;
            ItemsProcessed = 0;
            TotalItems = 0;
            // Timestamp is the local clock when the object is built, not when a handler runs.
            Timestamp = DateTime.Now;
        }

        public SyncProgressEventArgs(string operationName, string status, int percentComplete)
        {
            OperationName = operationName;
            Status = status;
            PercentComplete = percentComplete;
            ErrorMessage = string.Empty;
            CurrentTable = string.Empty;
            ItemsProcessed = 0;
            TotalItems = 0;
            Timestamp = DateTime.Now;
        }

        /// <summary>
        /// Same as the three-argument form except for ErrorMessage; no value is range-checked.
        /// </summary>
        public SyncProgressEventArgs(string operationName, string status, int percentComplete, string errorMessage)
        {
            OperationName = operationName;
            Status = status;
            PercentComplete = percentComplete;
            ErrorMessage = errorMessage;
            CurrentTable = string.Empty;
            ItemsProcessed = 0;
            TotalItems = 0;
            Timestamp = DateTime.Now;
        }
    }

    public delegate void SyncProgressChangedEventHandler(object sender, SyncProgressEventArgs e);
}
