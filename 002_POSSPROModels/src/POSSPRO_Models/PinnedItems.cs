/*
 * Reads and writes pinned-item rows in pos_pinned_items, grouped by category and ordered by
 * itemOrder, and moves them to and from an XML file. Every query goes through the static
 * LorroNia.DBConnect members, mostly the shared sql_cmd and sql_con. Every method except the two
 * private statement builders calls CloseDBConnection in its finally block, so calling one of them
 * while another method holds the connection open runs that close on it. INSERT and UPDATE text is
 * built by reflection from PinnedItem's public properties, and rows are mapped back to objects the
 * same way, so property names must equal column names. Errors are logged and shown in a message
 * box, and the method returns a default value (0, false, an empty string, list or dictionary, or a
 * new PinnedItem) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System.Windows;

namespace POSSPRO_Models
{
    public class PinnedItems
    {
        /// <summary>
        /// Most queries concatenate this field. The join in LoadRecordsByCategory, GetXMLSQL,
        /// GetCategoriesComboSQL and the import statements spell pos_pinned_items out directly, so
        /// changing this field alone does not redirect them.
        /// </summary>
        public static string table_name = "pos_pinned_items";

        /// <summary>
        /// Names of numeric properties that InsertRecord and UpdateRecord write as NULL when the
        /// value converts to 0. The list is empty, so every numeric property is written as its
        /// value, 0 included.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>
        {
        };

        /// <summary>
        /// Names of string properties written as NULL when empty or whitespace. A displayNumber of
        /// two spaces is therefore stored as NULL, not as spaces. InsertBatch does not consult this
        /// list.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>
        {
            "displayNumber"
        };

        /// <summary>
        /// Returns the largest itemOrder in the category, not a row count; InsertRecord adds 1 to
        /// it to place a new pin last. For orders 1, 2 and 5 this returns 5, where
        /// GetNewOrderUnderCategory would return 3.
        /// </summary>
        public static long CountPinnedItemsInCategory(string category)
        {
            try
            {
                // MAX over no rows yields NULL, and Coalesce maps a row whose itemOrder is NULL to
                // 0 before the maximum is taken. The aggregate always produces exactly one row, so
                // only its value needs checking.
                string sql = "Select Max(Coalesce(itemOrder,0)) as 'itemOrder' from [" + table_name + "] where category = @category";
                // sql_cmd is a static member shared by the methods here, so it is set up before
                // its text and parameter are assigned.
                LorroNia.DBConnect.CreateEmptySqlCmd();
                LorroNia.DBConnect.sql_cmd.CommandText = sql;
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@category", category));
                using (SQLiteDataReader rdr = LorroNia.DBConnect.sql_cmd.ExecuteReader())
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            // DBNull means the category has no rows; returning 0 then gives a
                            // first pin itemOrder 1 in InsertRecord.
                            if (rdr["itemOrder"] != DBNull.Value)
                            {
                                return Convert.ToInt64(rdr["itemOrder"]);
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                    return 0;
                }
            }
            catch (Exception err)
            {
                // Failures are logged and shown with the method name in the title, then reported
                // as 0, which looks the same to a caller as an empty category.
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                // Runs on every path, including the returns from inside the reader loop.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Counts rows in the category whose item_id is not NULL, because COUNT(item_id) skips
        /// NULLs. An empty or unknown category gives 0.
        /// </summary>
        public static long GetNewOrderUnderCategory(string category)
        {
            try
            {
                long count = 0;
                string sql = "select count(item_id) as 'count' from " + table_name + " where " + table_name + ".category = @category";
                LorroNia.DBConnect.CreateEmptySqlCmd();
                LorroNia.DBConnect.sql_cmd.CommandText = sql;
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@category", category));
                using (SQLiteDataReader rdr = LorroNia.DBConnect.sql_cmd.ExecuteReader())
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            // The count query yields one row; the value is read through its text
                            // form and parsed back into a long.
                            count = Convert.ToInt64(rdr["count"].ToString());
                            break;
                        }
                    }
                }
                return count;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(object classname, bool skipId)
        {
            try
            {
                var sql = "INSERT INTO [" + table_name + "](";
                var sqlValues = "";
                foreach (var item in classname.GetType().GetProperties())
                {
                    if (item.Name.ToString() == "id" && skipId)
                    {
                        continue;
                    }
                    sql += "[" + item.Name.ToString() + "], ";
                    sqlValues += "@" + item.Name.ToString() + ", ";
                }
                // TrimEnd strips the trailing comma and space the loop leaves on both lists.
                var result = sql.TrimEnd(new Char[] { ' ', ',' }) + ") VALUES (" + sqlValues.TrimEnd(new Char[] { ' ', ',' }) + ")";
                return result;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the PinnedItem property names joined by commas without spaces, such as
        /// id,category,itemOrder, in reflection order. No query is run.
        /// </summary>
        public static string GetFieldNames()
        {
            try
            {
                var sql = "";
                var classes = new PinnedItem();
                foreach (var item in classes.GetType().GetProperties())
                {
                    sql += item.Name.ToString() + ",";
                }
                var result = sql.TrimEnd(new Char[] { ',' });
                return result;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Reads one column of one row as text. The column name is bracket-quoted with any ]
        /// doubled so it stays a single identifier, while the id goes in as a parameter. Returns an
        /// empty string when no row matches, when the stored value is NULL (DBNull converts to an
        /// empty string), or on error.
        /// </summary>
        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            try
            {
                var result = "";
                var sql = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM [" + table_name + "] WHERE id = @id";
                var dict = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                // GetDatareaderFromQueryString takes its parameters as strings, so the id is
                // passed in decimal text form.
                using (SQLiteDataReader rdr = LorroNia.DBConnect.GetDatareaderFromQueryString(sql, dict))
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            // The reader column is looked up by the unescaped name, and only the
                            // first row is read.
                            result = rdr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills a PinnedItem from the row with this id by matching each property to the column of
        /// the same name. Every property needs such a column, because the reader throws on an
        /// unknown name. Values are assigned without conversion, so property types must match what
        /// the reader returns, such as long for an INTEGER column. NULL columns leave the property
        /// as a new PinnedItem has it.
        /// </summary>
        public static PinnedItem LoadRecordByid(long id)
        {
            try
            {
                var sql = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                var dict = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (SQLiteDataReader rdr = LorroNia.DBConnect.GetDatareaderFromQueryString(sql, dict))
                {
                    if (rdr.HasRows)
                    {
                        var classes = new PinnedItem();
                        while (rdr.Read())
                        {
                            foreach (PropertyInfo prop in classes.GetType().GetProperties())
                            {
                                if (DBNull.Value != rdr[prop.Name.ToString()])
                                {
                                    prop.SetValue(classes, rdr[prop.Name.ToString()], null);
                                }
                            }
                            // Returns after the first row.
                            return classes;
                        }
                    }
                }
                // No matching row gives a fresh PinnedItem, not null, and so does an error. The
                // result alone does not tell a missing id from a failure.
                return new PinnedItem();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new PinnedItem();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads a category's pins in itemOrder, keyed by the linked item's barCode, which is read
        /// as UPC. The INNER JOIN drops pins whose item_id matches no row in items. A NULL barcode
        /// becomes the empty-string key.
        /// </summary>
        public static Dictionary<string, PinnedItem> LoadRecordsByCategory(string category)
        {
            try
            {
                // category and itemOrder are unqualified here, so they must not also be columns of
                // items, or SQLite rejects them as ambiguous.
                var sql = "SELECT pos_pinned_items.*, items.barCode AS UPC FROM [" + table_name + "] INNER JOIN items ON items.id = pos_pinned_items.item_id WHERE category = @category ORDER BY itemOrder";
                LorroNia.DBConnect.CreateEmptySqlCmd();
                LorroNia.DBConnect.sql_cmd.CommandText = sql;
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@category", category));
                using (SQLiteDataReader rdr = LorroNia.DBConnect.sql_cmd.ExecuteReader())
                {
                    if (rdr.HasRows)
                    {
                        var results = new Dictionary<string, PinnedItem>();
                        while (rdr.Read())
                        {
                            var classes = new PinnedItem();
                            foreach (PropertyInfo prop in classes.GetType().GetProperties())
                            {
                                // Mapping works as in LoadRecordByid. The extra UPC column fills
                                // an object only if PinnedItem has a property of that name.
                                if (DBNull.Value != rdr[prop.Name.ToString()])
                                {
                                    prop.SetValue(classes, rdr[prop.Name.ToString()], null);
                                }
                            }                                
                            // The dictionary holds one entry per key. If two pinned rows share a
                            // barcode, only the first in itemOrder is kept.
                            if (!results.ContainsKey(rdr["UPC"].ToString()))
                            {
                                results.Add(rdr["UPC"].ToString(), classes);
                            }
                        }
                        return results;
                    }
                }
                // An empty or unknown category gives an empty dictionary, as does an error.
                return new Dictionary<string, PinnedItem>();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, PinnedItem>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns each category once, sorted by SQLite's default binary text order, which is
        /// case-sensitive. A NULL category sorts first and comes back as an empty string.
        /// </summary>
        public static List<string> GetListofDistinctCategories()
        {
            try
            {
                var sql = "select DISTINCT(category) from [" + table_name + "] order by category";
                using (SQLiteDataReader rdr = LorroNia.DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (rdr.HasRows)
                    {
                        var results = new List<string>();
                        while (rdr.Read())
                        {
                            results.Add(rdr["category"].ToString());
                        }
                        return results;
                    }
                }
                return new List<string>();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<string>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Reports whether a pin for itemId exists in the category. The extra condition compares
        /// item_id, not the row id, with exceptId. ItemExistsInCategory("Drinks", 7) is true when
        /// Drinks has a row with item_id 7, but ItemExistsInCategory("Drinks", 7, 7) is always
        /// false, because both conditions cannot hold at once. With the default exceptId of 0, the
        /// condition only excludes item_id 0.
        /// </summary>
        public static Boolean ItemExistsInCategory(string category, long itemId, long exceptId = 0)
        {
            try
            {
                var sql = "select * from [" + table_name + "] where category = @category and item_id = @itemId and item_id <> @exceptId order by category";
                LorroNia.DBConnect.CreateEmptySqlCmd();
                LorroNia.DBConnect.sql_cmd.CommandText = sql;
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@category", category));
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@itemId", itemId));
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@exceptId", exceptId));
                using (SQLiteDataReader rdr = LorroNia.DBConnect.sql_cmd.ExecuteReader())
                {
                    // Only the presence of a row is checked. No column is read, and the ORDER BY
                    // does not affect the answer.
                    if (rdr.HasRows)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// SQLite has no TRUNCATE, so every row is removed with an unconditioned DELETE. The result
        /// is whatever ExecuteQuery reports.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                var sql = "delete from " + table_name;
                return DBConnect.ExecuteQuery(sql);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Appends a pin to the end of its category and returns inserted_id (the new rowid) and
        /// number_of_affected_rows. itemOrder is overwritten on the passed object. With existing
        /// orders 1, 2 and 5 the new pin gets 6; in an empty category it gets 1.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(PinnedItem item)
        {
            try
            {
                // Runs before OpenDBConnection because the helper's own finally block calls
                // CloseDBConnection.
                item.itemOrder = 1 + CountPinnedItemsInCategory(item.category);
                LorroNia.DBConnect.OpenDBConnection();
                // The using assigns a new command to the shared static sql_cmd and disposes it
                // when the block ends.
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // The statement comes from a blank PinnedItem with id left out of the column
                    // list; the parameter values below come from the real item.
                    string sql = PinnedItems.GetInsertSQLCommand(new PinnedItem(), true);
                    var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();
                    LorroNia.DBConnect.sql_cmd.CommandText = sql;
                    foreach (PropertyInfo prop in item.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() == "id")
                        {
                            continue;
                        }
                        // Properties in the two allow-null lists are sent as NULL when 0 or blank;
                        // all others go in as their value. A listed string property is read
                        // through ToString, so it must be non-null here. A null value ends in the
                        // catch block and an empty dictionary.
                        if ((PinnedItems.numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(item)) == 0) || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(item).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(item).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), System.DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }
                    }
                    var no_of_affected_rows = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read on the same connection right after the insert and
                    // before Commit, so it names the row just added.
                    var inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", no_of_affected_rows }
                    };
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(object model, bool skipId, long id)
        {
            try
            {
                var sql = "UPDATE [" + table_name + "] SET ";
                foreach (var item in model.GetType().GetProperties())
                {
                    if (item.Name.ToString() == "id" && skipId)
                    {
                        continue;
                    }
                    sql += "[" + item.Name.ToString() + "] = @" + item.Name.ToString() + ", ";
                }
                var result = sql.TrimEnd(new Char[] { ' ', ',' }) + " WHERE id = '" + id.ToString() + "'";
                return result;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Overwrites every column except id in the row whose id equals item.id, using the same
        /// NULL rules as InsertRecord. itemOrder is written as the caller set it. An id with no row
        /// updates nothing and reports 0 affected rows.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(PinnedItem item)
        {
            try
            {
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    string sql = PinnedItems.GetUpdateSQLCommand(new PinnedItem(), true, item.id);
                    var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();
                    LorroNia.DBConnect.sql_cmd.CommandText = sql;
                    foreach (PropertyInfo prop in item.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() == "id")
                        {
                            continue;
                        }
                        if ((PinnedItems.numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(item)) == 0) || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(item).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(item).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), System.DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }
                    }
                    var no_of_affected_rows = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    // An UPDATE does not change SQLite's last insert rowid, so inserted_id holds
                    // the connection's earlier insert, not item.id. Only number_of_affected_rows
                    // reflects this update.
                    var inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", no_of_affected_rows }
                    };
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts every item in one transaction. Ids, itemOrder and displayNumber are written as
        /// given, without the NULL mapping InsertRecord applies. Both counts in the result are 0
        /// after success and after an empty list; only a failure returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<PinnedItem> list)
        {
            try
            {
                // An empty list returns before any connection is opened.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0 },
                        { "number_of_affected_rows", 0 }
                    };
                }                    
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // skipId is false, so each item's own id value is written into the id column.
                    string sql = PinnedItems.GetInsertSQLCommand(new PinnedItem(), false);
                    var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();
                    foreach (var item in list)
                    {
                        // The same statement text is reused for each item, and parameters are
                        // added from that item's properties.
                        LorroNia.DBConnect.sql_cmd.CommandText = sql;
                        foreach (PropertyInfo prop in item.GetType().GetProperties())
                        {
                            LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }
                        LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    // The rows are written as one transaction and committed here, after the last
                    // item.
                    transaction.Commit();
                }
                return new Dictionary<string, long>
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                };
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns SQL text for the distinct categories, with the result column named name, for
        /// callers that run the query themselves.
        /// </summary>
        public static string GetCategoriesComboSQL(long company_id)
        {
            try
            {
                var sql = "Select DISTINCT(category) as 'name' from pos_pinned_items order by category";
                return sql;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes by id. The id is passed as a string parameter, and the result dictionary comes
        /// straight from ExecuteQuery.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                var sql = "DELETE FROM [" + table_name + "] WHERE id = @id";
                var dict = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                return LorroNia.DBConnect.ExecuteQuery(sql, dict);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Removes every pin in the category on a newly created shared command, without a
        /// transaction. Returns the number of deleted rows, with inserted_id fixed at 0; an unknown
        /// category reports 0.
        /// </summary>
        public static Dictionary<string, long> DeleteRecordsUnderCategory(string category)
        {
            try
            {
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    string sql = "delete from [" + table_name + "] where category = @category";
                    LorroNia.DBConnect.sql_cmd.CommandText = sql;
                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@category", category));
                    var no_of_affected_rows = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0 },
                        { "number_of_affected_rows", no_of_affected_rows }
                    };
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static string GetXMLSQL()
        {
            try
            {
                // Gives one row per pin with its category, order and display number, plus the
                // linked item's code as upc, sorted by category and then itemOrder. Items are
                // identified by items.code, matching the join ImportFromXML uses, while
                // LoadRecordsByCategory keys by barCode.
                var sql = "SELECT pos_pinned_items.category, pos_pinned_items.itemOrder, pos_pinned_items.displayNumber, items.code as 'upc' FROM pos_pinned_items INNER JOIN items ON items.id = pos_pinned_items.item_id ORDER BY category, itemOrder";
                return sql;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Writes all pins to a .pi file on the current user's desktop, replacing any earlier file
        /// of that name, then shows a notification with the path. The name joins the company name
        /// as is with the register number, so company Main on register 2 gives
        /// Pinned_Items_Main_Register_2.pi.
        /// </summary>
        public static void ExportToXML()
        {
            try
            {
                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Pinned_Items_" + LorroNia.Session.company.name + "_Register_" + LorroNia.Session.settings.register_number.ToString() + ".pi");
                LorroNia.FilesAndFolders.DeleteFileIfExists(path);
                var dt = LorroNia.DBConnect.GenerateDataTable(PinnedItems.GetXMLSQL());
                // WriteSchema stores the column definitions with the data, so ReadXml in
                // ImportFromXML can rebuild the category, itemOrder, displayNumber and upc
                // columns.
                dt.WriteXml(path, XmlWriteMode.WriteSchema);
                POSSPRO_Notifications.Message.Notify("Pinned Items Exported to " + Environment.NewLine + path, "Success", POSSPRO_Notifications.ToastNotificationType.Information);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static string GetSQLFromTempandItemsTableForXMLImport()
        {
            try
            {
                // Uses the same join as the INSERT in ImportFromXML, with a constant 0 as id. It
                // returns rows only while temp_pos_pinned_items exists, and ImportFromXML creates
                // that table and drops it again.
                var sql = "SELECT 0 as id, temp_pos_pinned_items.category, items.id as 'item_id', temp_pos_pinned_items.itemOrder, temp_pos_pinned_items.displayNumber FROM temp_pos_pinned_items INNER JOIN items ON items.code = temp_pos_pinned_items.upc ORDER BY category, itemOrder";
                return sql;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Replaces all pins with those in an export file. The file is loaded into a DataTable
        /// first, so an unreadable file fails before the database changes. The rows are copied into
        /// a newly created temp_pos_pinned_items, the pinned table is emptied, and pins are
        /// inserted back by matching upc to items.code. itemOrder comes from the file unchanged.
        /// </summary>
        public static void ImportFromXML(string path)
        {
            try
            {
                using (var tblPinnedItems = new DataTable())
                {
                    tblPinnedItems.ReadXml(path);
                    LorroNia.DBConnect.OpenDBConnection();
                    LorroNia.DBConnect.ExecuteQuery("DROP TABLE IF EXISTS temp_pos_pinned_items");
                    // Column names match those ExportToXML writes, and the adapter copies the
                    // DataTable's columns into them by name.
                    LorroNia.DBConnect.ExecuteQuery("CREATE TABLE temp_pos_pinned_items (category TEXT, itemOrder INTEGER, displayNumber TEXT, upc TEXT)");
                    using (SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT * FROM temp_pos_pinned_items", LorroNia.DBConnect.sql_con))
                    {
                        using (SQLiteCommandBuilder cb = new SQLiteCommandBuilder(da))
                        {
                            // Update writes the loaded rows into the temp table through the
                            // commands the builder derives from the SELECT.
                            da.Update(tblPinnedItems);
                            // Existing pins are deleted only after the file's rows are in the temp
                            // table.
                            LorroNia.DBConnect.ExecuteQuery("Delete from [" + table_name + "]");
                            // The INNER JOIN keeps only pins whose upc matches an existing item's
                            // code, so others are dropped silently. id is left out of the column
                            // list.
                            LorroNia.DBConnect.ExecuteQuery("INSERT INTO pos_pinned_items (category, item_id, itemOrder, displayNumber) SELECT temp_pos_pinned_items.category, items.id as 'item_id', temp_pos_pinned_items.itemOrder, temp_pos_pinned_items.displayNumber FROM temp_pos_pinned_items INNER JOIN items ON items.code = temp_pos_pinned_items.upc ORDER BY category, itemOrder");
                            LorroNia.DBConnect.ExecuteQuery ("DROP TABLE IF EXISTS temp_pos_pinned_items");
                        }
                    }
                }                
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(null, err.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
    }
}
