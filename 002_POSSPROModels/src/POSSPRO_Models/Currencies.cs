/*
 * Reads and writes rows of the currencies table for Currency objects through the shared DBConnect
 * connection, mapping columns to Currency's public properties by name through reflection.
 * GetFieldbyID reads one column of one row, LoadRecordByID fills a whole Currency, and InsertBatch
 * writes a list using the INSERT text built by GetInsertSQLCommand. Each public method closes the
 * shared connection in its finally block. On an exception each method logs it, shows it through
 * Message.Show and returns an empty value rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SQLite;
using LorroNia;
using POSSPRO_Notifications;
using System.Windows;
using System.Runtime.CompilerServices;

namespace POSSPRO_Models
{
    public class Currencies
    {
        /// <summary>
        /// The table name is concatenated into every query rather than passed as a parameter, so it
        /// must stay a valid SQLite identifier; it is public, static and writable.
        /// </summary>
        public static string table_name = "currencies";

        /// <summary>
        /// Returns the matching row's value as a string, or an empty string when no row has the id
        /// or when any error occurs.
        /// </summary>
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string result = "";

                // The column name is wrapped in brackets with any ']' doubled, so it stays a
                // single quoted identifier; for example a]b becomes [a]]b]. The id is passed as
                // the @id parameter.
                string query = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM " + table_name + " WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };

                using (SQLiteDataReader dch = DBConnect.GetDatareaderFromQueryString(query, parameters))
                {
                    if (dch.HasRows)
                    {
                        while (dch.Read())
                        {
                            // The column is looked up by the unescaped name, which is the name of
                            // the selected column; break stops after the first row.
                            result = dch[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                // This runs after the return value is computed, on both the normal path and the
                // error path.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a new Currency when no row matches or on error, never null, so callers cannot
        /// tell a missing row from a default-valued one by checking for null.
        /// </summary>
        public static Currency LoadRecordByID(long id)
        {
            try
            {
                string query = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };

                using (SQLiteDataReader dch = DBConnect.GetDatareaderFromQueryString(query, parameters))
                {
                    if (dch.HasRows)
                    {
                        Currency currency = new Currency();
                        while (dch.Read())
                        {
                            // Each public property of Currency is read from the column of the same
                            // name. A property with no such column throws, which lands in the
                            // catch and yields an empty Currency. NULL columns leave the property
                            // at its default.
                            foreach (PropertyInfo piObject in currency.GetType().GetProperties())
                            {
                                if (DBNull.Value != dch[piObject.Name.ToString()])
                                {
                                    // SetValue needs the column's runtime type to fit the property
                                    // type, otherwise it throws into the catch.
                                    piObject.SetValue(currency, dch[piObject.Name.ToString()], null);
                                }
                            }
                            return currency;
                        }
                    }
                }
                return new Currency();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Currency();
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
                string query_insert_partition = "INSERT INTO [" + table_name + "](";
                string query_value_partition = "";
                foreach (var piObject in model.GetType().GetProperties())
                {
                    if (skipId && piObject.Name.ToString() == "id")
                    { }
                    else
                    {
                        query_insert_partition += "[" + piObject.Name.ToString() + "], ";
                        query_value_partition += "@" + piObject.Name.ToString() + ", ";
                    }
                }

                // TrimEnd strips the trailing ", " that the loop leaves on both the column list
                // and the value list.
                return query_insert_partition.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + query_value_partition.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally { }
        }

        /// <summary>
        /// Both dictionary entries are zero on the empty-list path and after a commit; on error an
        /// empty dictionary is returned.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<Currency> list)
        {
            try
            {
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0L },
                        { "number_of_affected_rows", 0L }
                    };
                }

                // The connection is opened explicitly because the command and the transaction are
                // created directly on DBConnect.sql_con.
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Passing skipId as false means the id property is inserted too, so each
                    // item's id value is written as given.
                    string sql_cmd_partitions = GetInsertSQLCommand(new Currency { }, false);
                    SQLiteTransaction sql_transaction_partitions = DBConnect.sql_con.BeginTransaction();

                    foreach (var item in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql_cmd_partitions;
                        foreach (var piObject in item.GetType().GetProperties())
                        {
                            // Parameter names come from the same property list as the statement,
                            // so every @name placeholder gets a value.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + piObject.Name.ToString(), piObject.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    // Commits once after all items; an exception before this point skips the
                    // commit.
                    sql_transaction_partitions.Commit();
                }

                return new Dictionary<string, long>
                {
                    { "inserted_id", 0L },
                    { "number_of_affected_rows", 0L }
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
