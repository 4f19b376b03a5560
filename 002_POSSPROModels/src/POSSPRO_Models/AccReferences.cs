/*
 * Reads and writes rows of the acc_references SQLite table as AccReference objects, through the
 * static DBConnect helper. Column names are taken from the public property names of AccReference,
 * both when a row is read into an object and when INSERT text and its parameters are built. Each
 * public method that touches the database closes the shared connection in its finally block. On
 * any exception a method logs it, shows the exception text in a message box titled with the method
 * name, and returns an empty value in place of a result.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    public class AccReferences
    {
        /// <summary>
        /// Table name put in brackets into every query built here except GetComboSQL, which writes
        /// the name out itself.
        /// </summary>
        public static string table_name = "acc_references";

        public AccReferences()
        {
        }

        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string result = "";
                // The column name is bracket-quoted with any ] doubled, so a field "a]b" becomes
                // [a]]b]; the id goes in as a parameter.
                string query = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, parameters))
                {
                    // Only the first row is read. If no row matches, or if the call fails, the
                    // result is the empty string.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            result = reader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show((Window)null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a blank AccReference rather than null when no row matches or an error occurs.
        /// </summary>
        public static AccReference LoadRecordByID(long id)
        {
            try
            {
                string query = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query, parameters))
                {
                    if (reader.HasRows)
                    {
                        AccReference record = new AccReference();
                        while (reader.Read())
                        {
                            // Each public property is filled from the column with the same name.
                            // The value is assigned without conversion, so the property type must
                            // match what the reader returns. DBNull columns are skipped and keep
                            // their default values.
                            foreach (PropertyInfo property in record.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[property.Name.ToString()])
                                {
                                    property.SetValue(record, reader[property.Name.ToString()], null);
                                }
                            }
                            return record;
                        }
                    }
                }
                return new AccReference();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show((Window)null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new AccReference();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Only builds and returns the query text for a list of the company's references, sorted by
        /// description. It does not run the query.
        /// </summary>
        public static string GetComboSQL(long company_id)
        {
            try
            {
                string query = "Select * from acc_references where acc_references.company_id = '" + company_id.ToString() + "' order by acc_references.description";
                return query;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show((Window)null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string columns = "INSERT INTO [" + table_name + "](";
                string values = "";
                foreach (dynamic property in model.GetType().GetProperties())
                {
                    // When skipId is true the id column is left out of the statement.
                    if (skipId && property.Name.ToString() == "id")
                    {
                        continue;
                    }
                    columns += "[" + property.Name.ToString() + "], ";
                    values += "@" + property.Name.ToString() + ", ";
                }
                // TrimEnd removes the trailing ", " left by the loop from both lists.
                return columns.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + values.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show((Window)null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        public static Dictionary<string, long> InsertBatch(List<AccReference> list)
        {
            try
            {
                // An empty list returns at once, before any connection is opened.
                if (!(list.Count > 0))
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0L }, { "number_of_affected_rows", 0L } };
                }
                DBConnect.OpenDBConnection();
                // The command is stored in the shared static DBConnect.sql_cmd, so other users of
                // that field see this command while the batch runs.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The id column is included, so each item's own id value is written.
                    string insertCommand = GetInsertSQLCommand(new AccReference(), false);
                    // A single transaction spans every insert, so the rows are committed together
                    // once the loop ends.
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    foreach (AccReference item in list)
                    {
                        DBConnect.sql_cmd.CommandText = insertCommand;
                        foreach (PropertyInfo property in item.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                return new Dictionary<string, long>() { { "inserted_id", 0L }, { "number_of_affected_rows", 0L } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show((Window)null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // On failure the dictionary has no keys at all. On success both keys are present,
                // which lets callers tell the two cases apart.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
