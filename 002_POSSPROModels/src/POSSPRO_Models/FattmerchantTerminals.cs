/*
 * Reads and writes rows of the fattmerchant_terminals SQLite table, matching columns to
 * FattmerchantTerminal properties by reflection, so property names must equal column names. Reads
 * build a query string, get a reader from DBConnect and close the shared connection in finally.
 * The batch insert opens that connection itself, reuses DBConnect's shared command and runs every
 * row inside one transaction. Each method catches exceptions, logs them, shows an error box and
 * returns an empty value instead of throwing.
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
    public class FattmerchantTerminals
    {
        /// <summary>
        /// Table name used in every query built here.
        /// </summary>
        public static string table_name = "fattmerchant_terminals";

        /// <summary>
        /// Returns the requested column of the first row with this id as text, or an empty string
        /// when no row matches or an error occurs.
        /// </summary>
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string return_value = "";
                // Doubling any "]" keeps the column name inside its brackets, so "a]b" becomes
                // [a]]b]; id 5 yields where id = '5'.
                var sqlstr = "select [" + field_to_retreive.Replace("]", "]]") + "] from [" + table_name + "] where id = '" + id.ToString() + "'";
                using (var sqlite_reader = DBConnect.GetDatareaderFromQueryString(sqlstr))
                {
                    if (sqlite_reader.HasRows)
                    {
                        while (sqlite_reader.Read())
                        {
                            return_value = sqlite_reader[field_to_retreive].ToString();
                            // Only the first row is read.
                            break;
                        }
                    }
                }
                return return_value;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
            finally
            {
                // Runs after the return or the catch, so the connection is closed on every path.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds a FattmerchantTerminal from the first row with this id. Null columns leave the
        /// property at its default. A property without a matching column, or a value whose type
        /// doesn't fit the property, throws and ends in the catch.
        /// </summary>
        public static FattmerchantTerminal LoadRecordByID(long id)
        {
            try
            {
                var sqlstr = "select * from [" + table_name + "] where id = '" + id.ToString() + "'";
                using (var sqlite_reader = DBConnect.GetDatareaderFromQueryString(sqlstr))
                {
                    if (sqlite_reader.HasRows)
                    {
                        FattmerchantTerminal Item = new FattmerchantTerminal();
                        while (sqlite_reader.Read())
                        {
                            foreach (PropertyInfo prop in Item.GetType().GetProperties())
                            {
                                if (DBNull.Value != sqlite_reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(Item, sqlite_reader[prop.Name.ToString()]);
                                }
                            }
                            // Returning inside the loop stops after the first row.
                            return Item;
                        }
                    }
                }
                // No matching row gives a default instance rather than null.
                return new FattmerchantTerminal();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new FattmerchantTerminal();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Only builds the query text for a nickname-sorted list of all terminals; nothing is
        /// executed here.
        /// </summary>
        public static string GetComboSQL()
        {
            try
            {
                string return_string = "Select * from [" + table_name + "] order by [" + table_name + "].nickname";
                return return_string;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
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
                string return_string = "INSERT INTO [" + table_name + "](";
                string valueString = "";
                foreach (var prop in model.GetType().GetProperties())
                {
                    // With skipId set, id is left out of both the column list and the value list.
                    if (skipId == true && prop.Name == "id")
                    {
                        // do nothing
                    }
                    else
                    {
                        return_string += "[" + prop.Name.ToString() + "], ";
                        valueString += "@" + prop.Name.ToString() + ", ";
                    }
                }
                // TrimEnd removes the trailing ", " left by the last property in each list.
                return return_string.TrimEnd(' ', ',') + ") VALUES (" + valueString.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Inserts all items in one transaction. An empty list skips the database but still returns
        /// the dictionary of zeros.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<FattmerchantTerminal> list)
        {
            try
            {
                if (list.Count > 0)
                {
                    DBConnect.OpenDBConnection();
                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        // The query is built once from a blank instance with id included, so each
                        // item's own id value is sent.
                        string query = GetInsertSQLCommand(new FattmerchantTerminal(), false);
                        SQLiteTransaction myTransaction = DBConnect.sql_con.BeginTransaction();
                        foreach (FattmerchantTerminal Item in list)
                        {
                            DBConnect.sql_cmd.CommandText = query;
                            // The shared command is reused for every row, so the previous row's
                            // parameters must be cleared first.
                            DBConnect.sql_cmd.Parameters.Clear();
                            foreach (var prop in Item.GetType().GetProperties())
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(Item)));
                            }
                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }
                        // Commit happens only after every row succeeds. An exception earlier jumps
                        // to the catch without committing.
                        myTransaction.Commit();
                    }
                }
                // On success both entries are 0. An error returns an empty dictionary instead.
                Dictionary<string, long> newdict = new Dictionary<string, long>
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 },
                };
                return newdict;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
