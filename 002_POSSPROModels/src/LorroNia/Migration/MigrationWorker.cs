using System;
using System.Reflection;

namespace LorroNia.Migration
{
    /// <summary>
    /// One database version step. A step lists, in GetUpdates, the names of its public
    /// parameterless methods that return one SQL text each; they run in that order, each as its
    /// own command with no enclosing transaction (VACUUM and PRAGMA foreign_keys need that).
    /// </summary>
    public abstract class MigrationWorker
    {
        protected abstract string[] GetUpdates();

        /// <summary>
        /// Runs the listed statements and stops at the first that fails, throwing its error with
        /// the name of the statement.
        /// </summary>
        public void Run()
        {
            foreach (string update in GetUpdates())
            {
                MethodInfo method = GetType().GetMethod(update, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (method == null)
                {
                    throw new MissingMethodException(GetType().Name, update);
                }
                try
                {
                    DBConnect.ExecuteQuery((string)method.Invoke(this, null));
                }
                catch (Exception ex)
                {
                    throw new Exception(GetType().Name + "." + update + ": " + ex.Message, ex);
                }
            }
        }
    }
}
