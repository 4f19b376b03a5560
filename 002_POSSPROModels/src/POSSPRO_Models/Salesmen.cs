/*
 * Reads and writes rows of the salesmen SQLite table as Salesman objects, matching each public
 * Salesman property to the column of the same name through reflection. Reads pass a query and a
 * parameter dictionary to DBConnect.GetDatareaderFromQueryString, and the batch insert opens the
 * shared connection itself, reuses DBConnect.sql_cmd and takes its statement text from
 * GetInsertSQLCommand. Every public method closes the shared connection in a finally block. On any
 * exception, each method logs it, shows an error dialog and returns an empty default instead of
 * throwing, so a caller gets the same result on failure as when no row is found.
 */
using Microsoft.CSharp.RuntimeBinder;
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static helpers with no instance state; table_name is the only shared value, and every query
    /// here builds its table reference from it.
    /// </summary>
    public class Salesmen
    {
        /// <summary>
        /// Name of the table that is mapped to this class
        /// </summary>
        public static string table_name = "salesmen";

        /// <summary>
        /// Gets a field value by its id
        /// </summary>
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string ret_val = "";
                // The column name goes in square brackets with any ] doubled, so a]b becomes
                // [a]]b]; the id is bound as the @id parameter, using its decimal string.
                string sql_query = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };

                using (SQLiteDataReader sql_datareader = DBConnect.GetDatareaderFromQueryString(sql_query, parameters))
                {
                    if (sql_datareader.HasRows)
                    {
                        // The loop body ends with break, so only the first row with this id is
                        // read.
                        while (sql_datareader.Read())
                        {
                            // The column is looked up by the name as passed, without brackets; a
                            // NULL value gives an empty string because DBNull.ToString returns
                            // one.
                            ret_val = sql_datareader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                // Still empty here when no row has the id.
                return ret_val;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                // This runs after a normal return, an early return or the catch, so each call ends
                // by closing the shared connection.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads the domain class by searching the DB row by parameter value.
        /// </summary>
        /// <param name="id">ID of the record</param>
        /// <returns>Object with the data</returns>
        public static Salesman LoadRecordByID(long id)
        {
            try
            {
                string sql_query = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };

                using (SQLiteDataReader sql_datareader = DBConnect.GetDatareaderFromQueryString(sql_query, parameters))
                {
                    if (sql_datareader.HasRows)
                    {
                        Salesman salesman = new Salesman();

                        while (sql_datareader.Read())
                        {
                            // Every public property needs a column of the same name in the result,
                            // because indexing the reader by an unknown name throws and lands in
                            // the catch.
                            foreach (var property in salesman.GetType().GetProperties())
                            {
                                // NULL columns are skipped, leaving that property at the value the
                                // Salesman constructor gave it.
                                if (sql_datareader[property.Name.ToString()] != DBNull.Value)
                                {
                                    // SetValue gets the raw reader value, so each property type
                                    // must match what SQLite returns, for example an INTEGER
                                    // column read as Int64 into a long property; a mismatch throws
                                    // ArgumentException.
                                    property.SetValue(salesman, sql_datareader[property.Name.ToString()]);
                                }
                            }
                            // Returns after the first row, so any further matching rows are never
                            // read.
                            return salesman;
                        }
                    }
                }

                // A Salesman with default values stands for "no row with this id".
                return new Salesman();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Salesman();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads the domain class by searching the DB row by parameter value.
        /// </summary>
        /// <param name="user_id">user_id</param>
        /// <returns>Object with the data</returns>
        public static Salesman LoadRecordByUserID(long user_id)
        {
            try
            {
                // Same mapping as LoadRecordByID but filtered on user_id; if several rows share a
                // user_id, only the first one the reader yields is used.
                string sql_query = "SELECT * FROM [" + table_name + "] WHERE user_id = @user_id";
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "@user_id", user_id.ToString() } };

                using (SQLiteDataReader sql_datareader = DBConnect.GetDatareaderFromQueryString(sql_query, parameters))
                {
                    if (sql_datareader.HasRows)
                    {
                        Salesman salesman = new Salesman();

                        while (sql_datareader.Read())
                        {
                            foreach (var property in salesman.GetType().GetProperties())
                            {
                                if (sql_datareader[property.Name.ToString()] != DBNull.Value)
                                {
                                    property.SetValue(salesman, sql_datareader[property.Name.ToString()]);
                                }
                            }
                            return salesman;
                        }
                    }
                }

                return new Salesman();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Salesman();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Gets the Insert SQL command to be used to insert all the rows of the table
        /// </summary>
        static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string sql_field_names = "INSERT INTO [" + table_name + "](";
                string sql_field_values = "";

                // For a model with properties id and name and skipId false, this produces INSERT
                // INTO [salesmen]([id], [name]) VALUES (@id, @name); with skipId true, id is left
                // out of both lists.
                foreach (PropertyInfo property in model.GetType().GetProperties())
                {
                    if (skipId && property.Name.ToString() == "id")
                    {
                        continue;
                    }
                    sql_field_names += "[" + property.Name + "], ";
                    sql_field_values += "@" + property.Name.ToString() + ", ";
                }

                // TrimEnd strips the trailing ", " left by the last property, along with any other
                // trailing commas or spaces.
                return sql_field_names.TrimEnd(' ', ',') + ") VALUES (" + sql_field_values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Insert a list of rows into a table
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<Salesman> list)
        {
            try
            {
                // An empty list returns zero counts without opening the connection, though the
                // finally block still calls CloseDBConnection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }

                DBConnect.OpenDBConnection();
                // The command is held in the shared DBConnect.sql_cmd field and disposed when the
                // using block ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Built once with skipId false, so the id column is inserted from each
                    // object's own id; every item reuses this text.
                    string sql_insert = GetInsertSQLCommand(new Salesman(), false);

                    // All rows go through one transaction that is committed after the last insert;
                    // an exception on any row skips the Commit and goes to the catch.
                    var transaction = DBConnect.sql_con.BeginTransaction();
                    foreach (Salesman salesman in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql_insert;
                        // Parameters are cleared per item so that each execution binds only this
                        // salesman's values, with one parameter per property named to match the @
                        // placeholders.
                        DBConnect.sql_cmd.Parameters.Clear();

                        foreach (PropertyInfo property in salesman.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(salesman)));
                        }

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }

                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // This dictionary has neither the inserted_id key nor the number_of_affected_rows
                // key, so callers must check for those keys before reading them.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
