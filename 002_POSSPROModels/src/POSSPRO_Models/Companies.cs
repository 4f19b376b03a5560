/*
 * Reads and writes the companies table through the shared DBConnect connection, using reflection
 * over Company's public properties to map table columns by matching names. Reads fetch one column
 * or a whole row by id from a parameterized query. Writes build a named-parameter INSERT from the
 * same property list and run it for a batch inside one transaction, or delete every row whose id
 * differs from a given one. Each public method catches exceptions, logs them, shows an error
 * dialog and returns an empty or default result instead of throwing, then closes the shared
 * connection in finally. Company property names must equal the table's column names for these
 * mappings to work.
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
    public class Companies
    {
        /// <summary>
        /// Used by every query here except GetComboSQL, which names the companies table directly.
        /// </summary>
        public static string table_name = "companies";

        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string r = "";
                // A column name cannot be a query parameter, so it is concatenated into the SQL;
                // only names matching a public Company property (case-sensitive) reach the query,
                // and any other name returns an empty string without touching the database.
                if (typeof(Company).GetProperty(field_to_retreive) == null)
                {
                    return r;
                }
                string str_qry = "SELECT [" + field_to_retreive + "] FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> dic_param = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (SQLiteDataReader sql_data_rdr = DBConnect.GetDatareaderFromQueryString(str_qry, dic_param))
                {
                    if (sql_data_rdr.HasRows)
                    {
                        // Only the first row is read; the break stops after it.
                        while (sql_data_rdr.Read())
                        {
                            // A NULL column yields an empty string here, because DBNull converts
                            // to an empty string.
                            r = sql_data_rdr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return r;
            }
            catch (Exception ex)
            {
                // Errors are logged and also shown to the user as a modal dialog, and the method
                // falls back to an empty string.
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Company LoadRecordByID(long id)
        {
            try
            {
                string str_qry = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> dic_param = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (SQLiteDataReader sql_data_rdr = DBConnect.GetDatareaderFromQueryString(str_qry, dic_param))
                {
                    if (sql_data_rdr.HasRows)
                    {
                        Company obj = new Company();
                        while (sql_data_rdr.Read())
                        {
                            // Every Company property is looked up as a column, so a property with
                            // no matching column makes the reader throw, and the catch then
                            // returns a blank Company.
                            foreach (PropertyInfo item in obj.GetType().GetProperties())
                            {
                                // NULL columns are skipped so those properties keep their
                                // defaults; a non-null value whose runtime type cannot be assigned
                                // to the property makes SetValue throw.
                                if (DBNull.Value != sql_data_rdr[item.Name.ToString()])
                                {
                                    item.SetValue(obj, sql_data_rdr[item.Name.ToString()], null);
                                }
                            }
                            return obj;
                        }
                    }
                }
                // No matching row gives a fresh default Company, the same result a failure
                // returns.
                return new Company();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Company();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static string GetComboSQL()
        {
            try
            {
                // Only builds the query text for a combo box source: public-visibility companies
                // sorted by name; nothing runs, though finally still closes the connection.
                string strsql = "Select * from companies where companies.visibility = 'public' order by companies.name";

                return strsql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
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
                string str_qry_column = "INSERT INTO [" + table_name + "](";
                string str_qry_value = "";

                foreach (var item in model.GetType().GetProperties())
                {
                    if ((skipId == true && item.Name.ToString() != "id") || (skipId == false))
                    {
                        str_qry_column += "[" + item.Name.ToString() + "], ";
                        str_qry_value += "@" + item.Name.ToString() + ", ";
                    }
                }
                // TrimEnd strips the trailing comma and space left by the loop.
                return str_qry_column.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + str_qry_value.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
            }
        }

        public static Dictionary<string, long> InsertBatch(List<Company> list)
        {
            try
            {
                // An empty list returns zero counts without opening the connection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id" ,0},
                        { "number_of_affected_rows",0}
                    };
                }
                DBConnect.OpenDBConnection();
                // Code to Start Insert
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId is false, so each item's own id value is inserted as well.
                    string commandText = GetInsertSQLCommand(new Company(), false);
                    // All inserts run inside this one transaction, and Commit is reached only
                    // after every item's insert has run.
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    foreach (Company item in list)
                    {
                        DBConnect.sql_cmd.CommandText = commandText;
                        foreach (PropertyInfo item_Property in item.GetType().GetProperties())
                        {
                            // Parameter names are @ plus the property name, matching the
                            // placeholders from GetInsertSQLCommand.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + item_Property.Name.ToString(), item_Property.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                //Code End Insert Action
                return new Dictionary<string, long>
                {
                    { "inserted_id", 0},
                    { "number_of_affected_rows", 0}
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // Failure returns a dictionary with no keys, while success returns both keys set
                // to zero, so callers can tell them apart by key presence.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecordsNotBelongingToCompany(long company_id)
        {
            try
            {
                // Removes every row except the one with company_id; if no row has that id, all
                // rows are deleted. The id is a long, so concatenating it adds only digits and a
                // possible minus sign.
                string sqlqry = "delete from [" + table_name + "] where id <> " + company_id.ToString();
                return DBConnect.ExecuteQuery(sqlqry, null, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
