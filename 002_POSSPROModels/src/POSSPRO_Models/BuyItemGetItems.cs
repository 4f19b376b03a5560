/*
 * Data access for the buy_item_get_item table. Static methods build SQL, run it through the shared
 * DBConnect connection and command, and map rows onto BuyItemGetItem by matching each property
 * name to a column of the same name through reflection. Each public method catches any exception,
 * logs it, shows an error message and returns an empty value (empty string, blank entity or empty
 * dictionary) instead of throwing. Each also closes the shared connection in finally. The insert
 * methods take their column and parameter lists from GetInsertSQLCommand, and write results come
 * back as dictionaries keyed "inserted_id" and "number_of_affected_rows".
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    public class BuyItemGetItems
    {
        /// <summary>
        /// Table name used by every query in this class.
        /// </summary>
        public static string table_name = "buy_item_get_item";
        /// <summary>
        /// Property names whose value of 0 is stored as NULL by InsertRecord; with the list empty,
        /// that branch is never taken.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>
        {
        };

        /// <summary>
        /// Property names whose empty or whitespace string is stored as NULL by InsertRecord; also
        /// empty, so that branch is never taken.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>
        {
        };

        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                var sql = $"INSERT INTO [{table_name}](";
                var args = "";
                foreach (var i in classname.GetType().GetProperties())
                {
                    if (skipId && i.Name.ToString() == "id") continue;

                    sql += "[" + i.Name.ToString() + "], ";
                    args += "@" + i.Name.ToString() + ", ";
                }

                // Trimming strips the trailing ", " left by the loop from both the column list and
                // the argument list.
                return sql.TrimEnd(' ', ',') + ") VALUES (" + args.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the named column from the first row whose buy_item_id matches, as a string, or
        /// an empty string when no row matches. The name is placed in the select list and also used
        /// as the reader index, so it must be a bare column name.
        /// </summary>
        public static string GetFieldByBuyId(string field_to_retreive, Int64 buy_item_id)
        {
            try
            {
                var return_field_data = "";
                var sql = $"select {field_to_retreive} from [{table_name}] where buy_item_id = {buy_item_id.ToString()}";
                using (var rs = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (rs.HasRows)
                        while (rs.Read())
                        {
                            return_field_data = rs[field_to_retreive].ToString();
                            // Only the first matching row is read.
                            break;
                        }
                }

                return return_field_data;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads the first row with the given buy_item_id into a new entity. Each entity property
        /// is read from the column of the same name, so a property with no matching column makes
        /// the reader throw, and the caller gets a blank entity.
        /// </summary>
        public static BuyItemGetItem LoadRecordByBuyid(Int64 buy_item_id)
        {
            try
            {
                var sql = "SELECT * FROM [" + table_name + "] WHERE buy_item_id = @buy_item_id";
                var args = new Dictionary<string, string> {{"@buy_item_id", buy_item_id.ToString()}};
                using (var rs = DBConnect.GetDatareaderFromQueryString(sql, args))
                {
                    if (rs.HasRows)
                        while (rs.Read())
                        {
                            var entity = new BuyItemGetItem();
                            foreach (var i in entity.GetType().GetProperties())
                                if (!(DBNull.Value == rs[i.Name.ToString()]))
                                    i.SetValue(entity, rs[i.Name.ToString()], null);

                            return entity;
                        }
                }

                // No matching row gives the same blank entity as an error does.
                return new BuyItemGetItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                return new BuyItemGetItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes every row in the table and passes on the result dictionary from
        /// DBConnect.ExecuteQuery.
        /// </summary>
        public static Dictionary<string, Int64> TruncateTable()
        {
            try
            {
                var sql = "delete from " + table_name;
                return DBConnect.ExecuteQuery(sql, null);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts one record inside a transaction and returns its new row id and the count of
        /// affected rows.
        /// </summary>
        public static Dictionary<string, Int64> InsertRecord(BuyItemGetItem record)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The column list depends only on the type, so it is built from a fresh
                    // instance; id is left out so that SQLite assigns it.
                    var sql = GetInsertSQLCommand(new BuyItemGetItem(), true);
                    var transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;

                    foreach (var p in record.GetType().GetProperties())
                    {
                        // id is skipped here too, so the parameters line up with the column list
                        // built with skipId true.
                        if (p.Name.ToString() == "id") continue;

                        if (numeric_fields_allowed_null.Contains(p.Name) &&
                            Convert.ToDouble(p.GetValue(record)) == 0.00)
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + p.Name.ToString(),
                                DBNull.Value));
                        else if (string_fields_allowed_null.Contains(p.Name) &&
                                 (string.IsNullOrEmpty(p.GetValue(record).ToString()) ||
                                  string.IsNullOrWhiteSpace(p.GetValue(record).ToString())))
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + p.Name.ToString(),
                                DBNull.Value));
                        else
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + p.Name.ToString(),
                                p.GetValue(record)));
                    }

                    // Both the affected-row count and LastInsertRowId are read on the same
                    // connection before it is closed in finally.
                    var inserted_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    var row_id = DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();
                    // For example, a row stored as id 42 returns {"inserted_id": 42,
                    // "number_of_affected_rows": 1}.
                    return new Dictionary<string, Int64> {{"inserted_id", row_id}, {"number_of_affected_rows", inserted_rows}};
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts every record in the list through one shared command and a single transaction.
        /// </summary>
        public static Dictionary<string, Int64> InsertBatch(List<BuyItemGetItem> list)
        {
            try
            {
                // An empty list returns zeros at once without opening the connection, though
                // finally still calls CloseDBConnection.
                if (list.Count <= 0)
                    return new Dictionary<string, Int64>
                        {{"inserted_id", 0}, {"number_of_affected_rows", 0}};
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    var sql = GetInsertSQLCommand(new BuyItemGetItem(), true);
                    var transaction = DBConnect.sql_con.BeginTransaction();
                    foreach (var s in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql;

                        // Every property, id included, is added as a parameter on each pass.
                        foreach (var p in s.GetType().GetProperties())
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + p.Name.ToString(),
                                p.GetValue(s)));

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    // All rows in the loop are committed together at the end.
                    transaction.Commit();
                }

                // On success both keys are fixed at 0; no id or row count is returned.
                return new Dictionary<string, Int64> {{"inserted_id", 0}, {"number_of_affected_rows", 0}};
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes the row with the given primary key and passes on the result dictionary from
        /// DBConnect.ExecuteQuery.
        /// </summary>
        public static Dictionary<string, Int64> DeleteRecord(Int64 id)
        {
            try
            {
                var sql = "DELETE FROM [" + table_name + "] WHERE id = @id";
                var args = new Dictionary<string, string> {{"@id", id.ToString()}};
                return DBConnect.ExecuteQuery(sql, args);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
