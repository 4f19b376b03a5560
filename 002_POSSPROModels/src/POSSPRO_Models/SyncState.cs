using System;

namespace POSSPRO_Models
{
    /// <summary>
    /// Tracks the current state of a synchronization operation
    /// </summary>
    public class SyncState
    {
        /// <summary>
        /// Name of the current operation being executed
        /// </summary>
        public string CurrentOperation { get; set; }

        /// <summary>
        /// Name of the current table being synced
        /// </summary>
        public string CurrentTable { get; set; }

        /// <summary>
        /// When did the current operation start
        /// </summary>
        public DateTime OperationStartTime { get; set; }

        /// <summary>
        /// Percentage complete (0-100)
        /// </summary>
        public int PercentComplete { get; set; }

        /// <summary>
        /// Estimated time remaining
        /// </summary>
        public TimeSpan EstimatedTimeRemaining { get; set; }

        /// <summary>
        /// Last error message if any
        /// </summary>
        public string LastError { get; set; }

        /// <summary>
        /// Index of current operation
        /// </summary>
        public int CurrentOperationIndex { get; set; }

        /// <summary>
        /// Total number of operations in the sync
        /// </summary>
        public int TotalOperations { get; set; }

        /// <summary>
        /// Number of items processed so far in current operation
        /// </summary>
        public long ItemsProcessed { get; set; }

        /// <summary>
        /// Total items to process in current operation
        /// </summary>
        public long TotalItems { get; set; }

        /// <summary>
        /// Whether sync is currently running
        /// </summary>
        public bool IsRunning { get; set; }

        public SyncState()
        {
            CurrentOperation = string.Empty;
            CurrentTable = string.Empty;
            OperationStartTime = DateTime.Now;
            PercentComplete = 0;
            EstimatedTimeRemaining = TimeSpan.Zero;
            LastError = string.Empty;
            CurrentOperationIndex = 0;
            // Progress is measured against this fixed count of six operations unless a caller sets
            // TotalOperations.
            TotalOperations = 6; // Total number of operations in sync
            ItemsProcessed = 0;
            TotalItems = 0;
            IsRunning = false;
        }

        /// <summary>
        /// Set the current operation and update progress
        /// </summary>
        public void SetCurrentOperation(string operation, int operationIndex)
        {
            CurrentOperation = operation;
            CurrentOperationIndex = operationIndex;
            OperationStartTime = DateTime.Now;
            // OperationStartTime restarts here, so UpdateEstimatedTime measures elapsed time from
            // the latest operation only.
            IsRunning = true;
        }

        /// <summary>
        /// Set the current table being synced
        /// </summary>
        public void SetCurrentTable(string table)
        {
            CurrentTable = table;
        }

        /// <summary>
        /// Update the progress percentage
        /// </summary>
        public void UpdateProgress()
        {
            if (TotalOperations > 0)
            {
                // Only the operation index drives the percentage; with index 3 of 6 the result is
                // (3 / 6.0) * 100 = 50. Dividing as double avoids integer division returning 0.
                int baseProgress = (int)((CurrentOperationIndex / (double)TotalOperations) * 100);
                PercentComplete = Math.Min(baseProgress, 100);
            }
        }

        /// <summary>
        /// Update progress with item count within current operation
        /// </summary>
        public void UpdateProgress(long itemsProcessed, long totalItems)
        {
            ItemsProcessed = itemsProcessed;
            TotalItems = totalItems;
            // ItemsProcessed and TotalItems are stored but do not affect PercentComplete, which
            // still comes only from the operation index.
            UpdateProgress();
        }

        /// <summary>
        /// Estimate remaining time based on elapsed time and progress
        /// </summary>
        public void UpdateEstimatedTime()
        {
            // Skipped at 0 percent to avoid dividing by zero, leaving the previous estimate in
            // place.
            if (PercentComplete > 0)
            {
                TimeSpan elapsed = DateTime.Now - OperationStartTime;
                // Despite its name, this local holds the percentage still remaining; at 25 percent
                // after 30 seconds, 30 / 25 = 1.2 s per percent times 75 gives 90 seconds left.
                double percentComplete = 100 - PercentComplete;
                double secondsPerPercent = elapsed.TotalSeconds / PercentComplete;
                EstimatedTimeRemaining = TimeSpan.FromSeconds(secondsPerPercent * percentComplete);
            }
        }

        /// <summary>
        /// Record an error that occurred
        /// </summary>
        public void SetError(string error)
        {
            LastError = error;
        }

        /// <summary>
        /// Mark operation as complete
        /// </summary>
        public void Complete()
        {
            IsRunning = false;
            PercentComplete = 100;
            CurrentOperation = "Completed";
            EstimatedTimeRemaining = TimeSpan.Zero;
        }

        /// <summary>
        /// Reset state for new sync operation
        /// </summary>
        public void Reset()
        {
            // TotalOperations is deliberately left unchanged so a custom count survives between
            // runs.
            CurrentOperation = string.Empty;
            CurrentTable = string.Empty;
            OperationStartTime = DateTime.Now;
            PercentComplete = 0;
            EstimatedTimeRemaining = TimeSpan.Zero;
            LastError = string.Empty;
            CurrentOperationIndex = 0;
            ItemsProcessed = 0;
            TotalItems = 0;
            IsRunning = false;
        }

        /// <summary>
        /// Get formatted status string
        /// </summary>
        public string GetStatusString()
        {
            if (!string.IsNullOrEmpty(CurrentTable))
                return $"{CurrentOperation} - {CurrentTable}";
            return CurrentOperation;
        }

        /// <summary>
        /// Get formatted estimated time string
        /// </summary>
        public string GetEstimatedTimeString()
        {
            // Each branch truncates rather than rounds: 59.9 s shows "59s", 125 s shows "2m 5s",
            // and 3,720 s shows "1h 2m".
            if (EstimatedTimeRemaining.TotalSeconds < 60)
                return $"{(int)EstimatedTimeRemaining.TotalSeconds}s";
            if (EstimatedTimeRemaining.TotalMinutes < 60)
                return $"{(int)EstimatedTimeRemaining.TotalMinutes}m {EstimatedTimeRemaining.Seconds}s";
            return $"{(int)EstimatedTimeRemaining.TotalHours}h {EstimatedTimeRemaining.Minutes}m";
        }
    }
}
