using System;
using System.Collections.Generic;

namespace POSSPRO_Models
{
    /// <summary>
    /// Represents a single error that occurred during synchronization
    /// </summary>
    public class SyncError
    {
        /// <summary>
        /// Description of the operation that failed
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Error message or exception details
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Timestamp when the error occurred
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Type or category of error (e.g., "Critical", "Warning", "Skipped")
        /// </summary>
        public string ErrorType { get; set; }

        /// <summary>
        /// Every constructor stamps Timestamp with local DateTime.Now, so ToString shows local
        /// clock time and the default category is "General", not "Critical".
        /// </summary>
        public SyncError()
        {
            Operation = string.Empty;
            ErrorMessage = string.Empty;
            Timestamp = DateTime.Now;
            ErrorType = "General";
        }

        /// <summary>
        /// Null arguments are stored as given; GetErrorsByOperation will throw on an error whose
        /// Operation is null, because it becomes a dictionary key.
        /// </summary>
        public SyncError(string operation, string errorMessage)
        {
            Operation = operation;
            ErrorMessage = errorMessage;
            Timestamp = DateTime.Now;
            ErrorType = "General";
        }

        public SyncError(string operation, string errorMessage, string errorType)
        {
            Operation = operation;
            ErrorMessage = errorMessage;
            Timestamp = DateTime.Now;
            ErrorType = errorType;
        }

        /// <summary>
        /// Formatted string representation of the error
        /// </summary>
        public override string ToString()
        {
            return $"[{Timestamp:HH:mm:ss}] {Operation}: {ErrorMessage}";
        }
    }

    /// <summary>
    /// Collects and manages all errors that occur during a synchronization operation
    /// </summary>
    public class SyncErrorCollection
    {
        private List<SyncError> errors = new List<SyncError>();

        /// <summary>
        /// Number of errors in the collection
        /// </summary>
        public int Count => errors.Count;

        /// <summary>
        /// Add a new error to the collection
        /// </summary>
        public void Add(SyncError error)
        {
            errors.Add(error);
        }

        /// <summary>
        /// Add a new error using individual parameters
        /// </summary>
        public void Add(string operation, string errorMessage, string errorType = "General")
        {
            errors.Add(new SyncError(operation, errorMessage, errorType));
        }

        /// <summary>
        /// Clear all errors from the collection
        /// </summary>
        public void Clear()
        {
            errors.Clear();
        }

        /// <summary>
        /// Get all errors
        /// </summary>
        public List<SyncError> GetAll()
        {
            // Returns a copy of the list, so callers can add or remove entries without changing
            // the collection; the SyncError objects themselves are shared.
            return new List<SyncError>(errors);
        }

        /// <summary>
        /// Check if any errors occurred
        /// </summary>
        public bool HasErrors => errors.Count > 0;

        /// <summary>
        /// Check if any critical errors occurred
        /// </summary>
        public bool HasCriticalErrors => errors.Exists(e => e.ErrorType == "Critical");

        /// <summary>
        /// Get a formatted string of all errors for reporting
        /// </summary>
        public string GetFormattedReport()
        {
            // An empty collection gives an empty string rather than a header line, so callers can
            // test the report for emptiness.
            if (errors.Count == 0)
                return string.Empty;

            var report = new System.Text.StringBuilder();
            // The embedded "\n" plus AppendLine's own newline leaves one blank line between the
            // header and the bullet list.
            report.AppendLine($"Sync encountered {errors.Count} error(s):\n");

            foreach (var error in errors)
            {
                report.AppendLine($"• {error.Operation}: {error.ErrorMessage}");
            }

            return report.ToString();
        }

        /// <summary>
        /// Get errors grouped by operation
        /// </summary>
        public Dictionary<string, List<string>> GetErrorsByOperation()
        {
            // Keys keep the order in which each operation first failed, and messages keep their
            // insertion order, including duplicates.
            var result = new Dictionary<string, List<string>>();

            foreach (var error in errors)
            {
                if (!result.ContainsKey(error.Operation))
                    result[error.Operation] = new List<string>();

                result[error.Operation].Add(error.ErrorMessage);
            }

            return result;
        }
    }
}
