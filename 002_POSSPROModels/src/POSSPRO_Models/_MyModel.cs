/*
 * Base model helpers that map a model object's public properties onto a SQLite table.
 * SetTableAndClassNames must run first, because every query reads table_name, and InsertRecord and
 * UpdateRecord also create a template instance from class_name. The command builders turn a
 * template's property list into bracketed columns and @-named parameters. InsertRecord and
 * UpdateRecord then bind each non-id property of the caller's model to those parameters inside a
 * transaction, sending listed zero numbers and blank strings as NULL. Every method catches its own
 * exceptions, logs them, shows an error box and returns an empty result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;

using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    public class _MyModel
    {
        /// <summary>
        /// Target table for every query below; it stays unset until SetTableAndClassNames runs.
        /// </summary>
        public string table_name;
        /// <summary>
        /// Full type name looked up in the executing assembly to create the template whose
        /// properties define the column list.
        /// </summary>
        public string class_name;
        public void SetTableAndClassNames(string tableName, string className) 
        {
            table_name = tableName;
            class_name = className;
        }

        /// <summary>
        /// Reads one column of the row whose id matches. Only the first row read is used, and an
        /// empty string comes back when no row matches or an error occurs.
        /// </summary>
        public string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string field = "";
                string query = "select " + field_to_retreive + " from [" + table_name + "] where id = '" + id + "'";

                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(query))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            field = reader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                // The connection is closed only after the using block has disposed the reader.
                DBConnect.CloseDBConnection();

                return field;
            }
            catch (Exception ex)
            {
                // Each catch block in this class logs the exception, shows it in an error box
                // titled with the method name, then returns an empty value.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        public string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string result = "INSERT INTO [" + table_name + "](";
                string params_joined = "";

                foreach (dynamic property in model.GetType().GetProperties())
                {
                    if ((skipId) && (property.Name.ToString() == "id")) { continue; }
                    result += "[" + property.Name.ToString() + "], ";

                    params_joined += "@" + property.Name.ToString() + ", ";
                }

                // TrimEnd strips the trailing comma and space left after the last column and the
                // last parameter.
                return result.TrimEnd(' ', ',') + ") VALUES (" + params_joined.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        public string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string result = "UPDATE [" + table_name + "] SET ";

                foreach (dynamic property in model.GetType().GetProperties())
                {
                    if ((skipId) && (property.Name.ToString() == "id")) { continue; }
                    result += "[" + property.Name.ToString() + "] = @" + property.Name.ToString() + ", ";
                }

                return result.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Property names listed here are bound as NULL when their value converts to 0 as a double.
        /// Only the empty string is listed at first, and no property name can equal it, so nothing
        /// is nulled until names are added.
        /// </summary>
        public List<string> numeric_fields_allowed_null = new List<string> 
        {
            ""
        };

        /// <summary>
        /// Listed string properties whose value is null, empty or whitespace only, such as "  ",
        /// are bound as NULL.
        /// </summary>
        public List<string> string_fields_allowed_null = new List<string>
        {
            ""
        };

        /// <summary>
        /// Returns inserted_id and number_of_affected_rows on success and an empty dictionary on
        /// failure, so callers should check that the keys exist.
        /// </summary>
        public Dictionary<string, long> InsertRecord(dynamic model)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Columns come from a fresh instance of class_name, while values come from
                    // model, so both types need the same property names for every parameter to be
                    // bound.
                    string query = GetInsertSQLCommand(Assembly.GetExecutingAssembly().CreateInstance(class_name), true);

                    // If anything throws before Commit, disposing the uncommitted transaction
                    // rolls the insert back.
                    using (SQLiteTransaction trans = DBConnect.sql_con.BeginTransaction())
                    {
                    DBConnect.sql_cmd.CommandText = query;
                    
                    foreach (dynamic property in model.GetType().GetProperties())
                    {
                        // id is never bound, because the column list built with skipId true omits
                        // it; the new key is read back afterwards.
                        if (property.Name.ToString() != "id")
                        {
                            if (((numeric_fields_allowed_null.Contains(property.Name)) && (Convert.ToDouble(property.GetValue(model)) == 0))
                                ||
                                ((string_fields_allowed_null.Contains(property.Name)) && ((string.IsNullOrEmpty(property.GetValue(model)?.ToString())) || (string.IsNullOrWhiteSpace(property.GetValue(model)?.ToString())))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            }
                            else
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(model)));
                        }
                    }

                    long affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();

                    // Read on the same connection before Commit, giving the rowid of the row just
                    // inserted.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    trans.Commit();

                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", affected_rows }
                    };
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                // Runs on both success and failure, so each call leaves the connection closed.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Mirrors InsertRecord but targets the row with the given id. The model's own id property
        /// is never bound, so only the WHERE clause chooses the row.
        /// </summary>
        public Dictionary<string, long> UpdateRecord(long id, dynamic model)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string query = GetUpdateSQLCommand(Assembly.GetExecutingAssembly().CreateInstance(class_name), true, id);

                    using (SQLiteTransaction trans = DBConnect.sql_con.BeginTransaction())
                    {
                    DBConnect.sql_cmd.CommandText = query;

                    foreach (dynamic property in model.GetType().GetProperties())
                    {
                        if (property.Name.ToString() != "id")
                        {
                            if (((numeric_fields_allowed_null.Contains(property.Name)) && (Convert.ToDouble(property.GetValue(model)) == 0))
                                ||
                                ((string_fields_allowed_null.Contains(property.Name)) && ((string.IsNullOrEmpty(property.GetValue(model)?.ToString())) || (string.IsNullOrWhiteSpace(property.GetValue(model)?.ToString())))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            }
                            else
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(model)));
                        }
                    }

                    // number_of_affected_rows is 0 when no row has the given id.
                    long affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();

                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    trans.Commit();

                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", affected_rows }
                    };
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes every row of table_name through DBConnect.ExecuteQuery with no parameters and
        /// passes its result dictionary back; the table itself remains.
        /// </summary>
        public Dictionary<string, long> TruncateTable()
        {
            try
            {
                string query = @"delete from " + table_name;
                return DBConnect.ExecuteQuery(query, null, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string,long>();
            }
        }

    } //end ns class
} //end ns namespace
