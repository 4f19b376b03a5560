/*
 * Static data-access helpers for the pos_other_payment_options table. Reads fetch one column's
 * text, or a whole row, by id or by company and description, and copy the row's columns onto the
 * PosOtherPaymentOption property of the same name using reflection. Two methods only build SQL
 * text for combo lists filtered by Session.company, and InsertBatch writes many rows inside one
 * transaction on the shared DBConnect connection. Each failure is logged and shown in a message
 * box, and the method then returns a fallback value (empty string, new empty object or empty
 * dictionary). Methods that touch the database close the shared connection in their finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using POSSPRO_Notifications;
using LorroNia;
using System.Windows;

namespace POSSPRO_Models
{
    public class PosOtherPaymentOptions
    {
        /// <summary>
        /// The read and insert statements put this name inside square brackets; the two combo-SQL
        /// methods write the table name out directly instead.
        /// </summary>
        public static string table_name = "pos_other_payment_options";

        /// <summary>
        /// Returns the text of one column for the row with this id, or "" when there is no such
        /// row; a NULL column also yields "" because DBNull's ToString is empty.
        /// </summary>
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string query_result = "";
                // A column name cannot be passed as a parameter, so it is bracketed and any ']' is
                // doubled, e.g. "a]b" becomes [a]]b]; a null name gives [].
                string sql_stmt = "SELECT [" + (field_to_retreive ?? "").Replace("]", "]]") + "] FROM [" + table_name + "] WHERE id = @id";
                var Params = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (var sql_datareader = DBConnect.GetDatareaderFromQueryString(sql_stmt, Params))
                {
                    if (sql_datareader.HasRows)
                    {
                        // Only the first row is read; the break stops after one value.
                        while (sql_datareader.Read())
                        {
                            query_result = sql_datareader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return query_result;
            }
            catch (Exception ex)
            {
                // Errors are not rethrown: the exception is logged, the method name is shown in
                // the message box caption, and the caller gets the fallback value.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                // This runs after the return value is computed, so the shared connection is closed
                // on both the success path and the error path.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads the row with this id into a new PosOtherPaymentOption. Each public property must
        /// have a column of the same name, or the reader lookup throws and the empty fallback
        /// object is returned.
        /// </summary>
        public static PosOtherPaymentOption LoadRecordByID(long id)
        {
            try
            {
                string sql_stmt = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                var Params = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (var sql_datareader = DBConnect.GetDatareaderFromQueryString(sql_stmt, Params))
                {
                    if (sql_datareader.HasRows)
                    {
                        PosOtherPaymentOption i = new PosOtherPaymentOption();
                        while (sql_datareader.Read())
                        {
                            foreach (PropertyInfo p in i.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so those properties keep their default
                                // values. A non-null value's runtime type must be assignable to
                                // the property, or SetValue throws.
                                if (DBNull.Value != sql_datareader[p.Name.ToString()])
                                {
                                    p.SetValue(i, sql_datareader[p.Name.ToString()], null);
                                }
                            }
                            // Returns after filling from the first row.
                            return i;
                        }
                    }
                }
                // When no row matches, the result is a default-constructed object rather than
                // null, so callers cannot test for null to detect "not found".
                return new PosOtherPaymentOption();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new PosOtherPaymentOption();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Same mapping as LoadRecordByID, but matches on company and description. If several rows
        /// match, only the first one the reader returns is used.
        /// </summary>
        public static PosOtherPaymentOption LoadRecordByDescription(long company_id, string description)
        {
            try
            {
                string sql_stmt = "SELECT * FROM [" + table_name + "] WHERE company_id = @company_id AND description = @description";
                var Params = new Dictionary<string, string>
                {
                    { "@company_id", company_id.ToString() },
                    { "@description", description }
                };
                using (var sql_datareader = DBConnect.GetDatareaderFromQueryString(sql_stmt, Params))
                {
                    if (sql_datareader.HasRows)
                    {
                        PosOtherPaymentOption i = new PosOtherPaymentOption();
                        while (sql_datareader.Read())
                        {
                            foreach (PropertyInfo p in i.GetType().GetProperties())
                            {
                                if (DBNull.Value != sql_datareader[p.Name.ToString()])
                                {
                                    p.SetValue(i, sql_datareader[p.Name.ToString()], null);
                                }
                            }
                            return i;
                        }
                    }
                }
                return new PosOtherPaymentOption();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new PosOtherPaymentOption();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Only builds the query text; nothing is executed here. The current company id is placed
        /// inline as a quoted literal, so a null Session.company ends in the catch path and returns
        /// "".
        /// </summary>
        public static string GetComboSQL()
        {
            try
            {
                string sql_stmt = "Select * from pos_other_payment_options where pos_other_payment_options.company_id = '" + Session.company.id.ToString() + "' order by pos_other_payment_options.description";
                return sql_stmt;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static string GetComboSQLStoreCredit(string storeCreditPaymentDescription)
        {
            try
            {
                // Single quotes in the description are doubled before being placed in the literal,
                // e.g. O'Brien becomes 'O''Brien'; a null description matches ''.
                string sql_stmt = "SELECT * FROM pos_other_payment_options WHERE pos_other_payment_options.company_id = '" + Session.company.id.ToString() + "' AND description = '" + (storeCreditPaymentDescription ?? "").Replace("'", "''") + "'" + "ORDER BY pos_other_payment_options.description";
                return sql_stmt;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds an INSERT whose column list and @-placeholders both come from the object's
        /// property names, in the same order. With skipId true, the "id" property is left out.
        /// </summary>
        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                string sql_stmt = "INSERT INTO [" + table_name + "](";
                string sql_stmt2 = "";
                foreach (var p in classname.GetType().GetProperties())
                {
                    if (skipId == true && p.Name.ToString() == "id")
                    { }
                    else { sql_stmt = sql_stmt + "[" + p.Name.ToString() + "], "; sql_stmt2 = sql_stmt2 + "@" + p.Name.ToString() + ", "; }
                }
                // Removes the trailing ", " from both lists. For properties id and description
                // with skipId false, this gives INSERT INTO [pos_other_payment_options]([id],
                // [description]) VALUES (@id, @description).
                return sql_stmt.TrimEnd(' ', ',') + ") VALUES (" + sql_stmt2.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// An empty list returns zero counts without opening a connection. Otherwise all items are
        /// written on the shared DBConnect.sql_cmd inside one transaction, which is committed only
        /// after the loop.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<PosOtherPaymentOption> list)
        {
            try
            {
                if (!(list.Count > 0)) { return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } }; }

                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The statement is built once with skipId false, so each item's own id value
                    // is written into the id column.
                    var sql_stmt = GetInsertSQLCommand(new PosOtherPaymentOption(), false);
                    var sql_trans = DBConnect.sql_con.BeginTransaction();

                    foreach (var item in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql_stmt;
                        foreach (var p in item.GetType().GetProperties())
                        {
                            // Parameter names are built from the same property list as the
                            // placeholders, so every @name in the statement has a matching
                            // parameter.
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + p.Name.ToString(), p.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    sql_trans.Commit();
                }
                // On success both entries are 0 whatever the list size, so the returned values
                // carry no real id or row count.
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // On failure the dictionary is empty, so reading "inserted_id" from it would throw
                // KeyNotFoundException.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
