/*
 * Stores, reads and deletes rows of the snack_item_categories_items_default_ingredients table
 * through static methods that build SQL and hand it to DBConnect. Reads run a query, take the
 * first row or every row, and copy columns onto SnackItemCategoriesItemsDefaultIngredient
 * properties by matching property names to column names through reflection. Writes build INSERT or
 * UPDATE text from the same property list and bind one parameter per property inside a
 * transaction. The list, count, grid and duplicate-check methods filter on the parent column
 * snack_item_categories_items_id. Every method catches its own exceptions, logs them, shows an
 * error message and returns an empty or zero value, and most close the shared DBConnect connection
 * in finally.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;
using System.Reflection;
using System.Data.SQLite;

namespace POSSPRO_Models
{
    /// <summary>
    /// Holds no instance state; every member is static and works on table_name and, for queries,
    /// the connection and command held by DBConnect.
    /// </summary>
    public class SnackItemCategoriesItemsDefaultIngredients
    {
        /// <summary>
        /// Concatenated into every statement: bracketed in most of them, but bare in the grid,
        /// count, combo and search SQL.
        /// </summary>
        public static string table_name = "snack_item_categories_items_default_ingredients";
        /// <summary>
        /// InsertRecord and UpdateRecord check these property-name lists, together with the string
        /// list below, using string.Contains, so a property matches when its name appears anywhere
        /// in the string. A numeric match whose value is 0, or a string match whose value is blank,
        /// is written as DBNull. Both lists are empty here, so no non-empty property name matches
        /// and every value is bound as it is.
        /// </summary>
        public static string numeric_fields_allowed_null = "";
        public static string string_fields_allowed_null = "";

        /// <summary>
        /// Returns one column of the row with the given id as text. It returns an empty string when
        /// no row matches or the query fails, so a blank value and a missing row look the same. The
        /// column name goes into the SQL text and also indexes the reader, so it must be a real
        /// column name spelled the same way.
        /// </summary>
        public static string GetFieldById(string field_to_retreive, long id)
        {
            try
            {
                string retreived_value = "";
                string sql = "select " + field_to_retreive + " from [" + table_name + "] where id = @id";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                using (var row = DBConnect.GetDatareaderFromQueryString(sql, sqlParameters))
                {
                    // Reads at most one row; the value is turned to text with ToString, so a NULL
                    // column also gives an empty string.
                    if (row.HasRows)
                    {
                        while (row.Read())
                        {
                            retreived_value = row[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return retreived_value;
            }
            catch (Exception e)
            {
                // Failure path used throughout this class: the exception is logged, shown through
                // Message.Show with the method name in the title, and replaced by a neutral return
                // value.
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                // Runs after the return value is computed and after the reader's using block has
                // disposed it, so the connection is closed on success and failure alike.
                DBConnect.CloseDBConnection();
            }
        }

        public static long GetIdByFieldValue(string fieldToFilter, string value)
        {
            try
            {
                long id = 0;

                string sql = "select id from [" + table_name + "] where " + fieldToFilter + " = @Value";
                Dictionary<string, string> dict = new Dictionary<string, string>() { { "@Value", value } };
                using (var row = DBConnect.GetDatareaderFromQueryString(sql, dict))
                {
                    if (row.HasRows)
                    {
                        while (row.Read())
                        {
                            id = Convert.ToInt64(row["id"]);
                            break;
                        }
                    }
                }
                return id;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads the row with the given id into a new model object. With no row or on error it
        /// returns a fresh default object rather than null, so callers must recognise "not found"
        /// by its default property values.
        /// </summary>
        public static SnackItemCategoriesItemsDefaultIngredient LoadRecordById(long id)
        {
            try
            {
                string sql = "select * from [" + table_name + "] where id = @id";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                using (var row = DBConnect.GetDatareaderFromQueryString(sql, sqlParameters))
                {
                    if (row.HasRows)
                    {
                        SnackItemCategoriesItemsDefaultIngredient record = new SnackItemCategoriesItemsDefaultIngredient();
                        while (row.Read())
                        {
                            // Each public property of the model is looked up in the result by its
                            // exact name, so each needs a column of that name. A property without
                            // one makes the lookup fail, and the method falls into the catch.
                            foreach (var prop in record.GetType().GetProperties())
                            {
                                // NULL columns are skipped, leaving that property at the new
                                // object's default.
                                if (DBNull.Value != row[prop.Name.ToString()])
                                {
                                    // The reader value is assigned without conversion, so each
                                    // property's type must accept the type the reader returns for
                                    // that column, or SetValue throws.
                                    prop.SetValue(record, row[prop.Name.ToString()], null);
                                }
                            }
                            // Returning from inside the loop means only the first matching row is
                            // used.
                            return record;
                        }
                    }
                }
                return new SnackItemCategoriesItemsDefaultIngredient();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new SnackItemCategoriesItemsDefaultIngredient();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns every row for one parent item sorted by description, or an empty list when there
        /// are none or on error. Because itemId is a long, concatenating it yields only digits and
        /// an optional minus sign; for itemId 12 the filter reads snack_item_categories_items_id =
        /// 12.
        /// </summary>
        public static List<SnackItemCategoriesItemsDefaultIngredient> LoadAllRecordsToList(long itemId)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE [" + table_name + "].snack_item_categories_items_id = " + itemId + " ORDER BY description ";
                using (var row = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (row.HasRows)
                    {
                        List<SnackItemCategoriesItemsDefaultIngredient> list = new List<SnackItemCategoriesItemsDefaultIngredient>();
                        while (row.Read())
                        {
                            SnackItemCategoriesItemsDefaultIngredient record = new SnackItemCategoriesItemsDefaultIngredient();
                            foreach (var prop in record.GetType().GetProperties())
                            {
                                if (DBNull.Value != row[prop.Name.ToString()])
                                {
                                    prop.SetValue(record, row[prop.Name.ToString()], null);
                                }
                            }
                            list.Add(record);
                        }
                        // Each row becomes a new object, filled the same way as in LoadRecordById
                        // and added in reader order, which is description order.
                        return list;
                    }
                }
                return new List<SnackItemCategoriesItemsDefaultIngredient>();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new List<SnackItemCategoriesItemsDefaultIngredient>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Works like LoadRecordById but matches a caller-named column against a bound string; the
        /// first matching row wins, and no match gives a default object. The filter column is
        /// placed in the SQL text, so stringFieldToFilter must hold a column name.
        /// </summary>
        public static SnackItemCategoriesItemsDefaultIngredient LoadRecordByStringValue(string stringFieldToFilter, string stringValue)
        {
            try
            {
                string sql = "select * from [" + table_name + "] where " + stringFieldToFilter + " = @stringValue";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>() { { "@stringValue", stringValue } };
                using (var row = DBConnect.GetDatareaderFromQueryString(sql, sqlParameters))
                {
                    if (row.HasRows)
                    {
                        SnackItemCategoriesItemsDefaultIngredient record = new SnackItemCategoriesItemsDefaultIngredient();
                        while (row.Read())
                        {
                            foreach (var prop in record.GetType().GetProperties())
                            {
                                if (DBNull.Value != row[prop.Name.ToString()])
                                {
                                    prop.SetValue(record, row[prop.Name.ToString()], null);
                                }
                            }
                            return record;
                        }
                    }
                }
                return new SnackItemCategoriesItemsDefaultIngredient();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new SnackItemCategoriesItemsDefaultIngredient();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Removes every row with DELETE, since SQLite has no TRUNCATE statement. It passes back
        /// whatever ExecuteQuery reports, or an empty dictionary on error.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                string sql = "delete from " + table_name;
                return DBConnect.ExecuteQuery(sql, null);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                string result = "INSERT INTO [" + table_name + "](";
                string temp = "";
                foreach (var prop in classname.GetType().GetProperties())
                {
                    // The comparison is case-sensitive, so only a property spelled exactly id is
                    // left out.
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }

                    result += "[" + prop.Name + "], ";
                    temp += "@" + prop.Name + ", ";
                }

                // TrimEnd strips the trailing ", " that the last property leaves in both the
                // column list and the placeholder list.
                return result.TrimEnd(' ', ',') + ") VALUES (" + temp.TrimEnd(' ', ',') + ")";
                
              
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                
            }  
        }

        /// <summary>
        /// Inserts each record, including its own id value, in one transaction, since this INSERT
        /// keeps the id column. An empty list returns zero counts without opening a connection,
        /// although finally still closes it. On success both counts are reported as 0 whatever was
        /// inserted, and any failure returns an empty dictionary instead.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<SnackItemCategoriesItemsDefaultIngredient> list)
        {
            try
            {
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }

                // The connection must be open before CreateCommand and BeginTransaction use
                // DBConnect.sql_con.
                DBConnect.OpenDBConnection();

                // The new command is stored in the shared DBConnect.sql_cmd field and disposed at
                // the end of the using block.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SQL is built once from an empty model and reused for every record,
                    // because the column list depends only on the type.
                    string sqlCommand = GetInsertSQLCommand(new SnackItemCategoriesItemsDefaultIngredient() { }, false);
                    // All inserts go into this one transaction and are committed together at
                    // Commit; an exception before that jumps to the catch without committing.
                    var sqlTransaction = DBConnect.sql_con.BeginTransaction();
                    foreach (var record in list)
                    {
                        DBConnect.sql_cmd.CommandText = sqlCommand;
                        Type typ = record.GetType();
                        foreach (var prop in typ.GetProperties())
                        {
                            // Parameters are named @ plus the property name, id included, matching
                            // the placeholders from GetInsertSQLCommand.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name, prop.GetValue(record)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    sqlTransaction.Commit();
                }
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a bracketed LIKE condition on description for appending to a WHERE clause; for
        /// "ham" it gives " (snack_item_categories_items_default_ingredients.description like
        /// '%ham%')". The key goes into a quoted literal rather than a parameter, which is why it
        /// passes through EscapeSingleQuote first.
        /// </summary>
        public static string GetSearchSQL(string searchKey)
        {
            try
            {
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                return " (" + table_name + ".description like '%" + searchKey + "%')";
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds, without running, the SELECT for the grid: rows of one parent item, narrowed by
        /// GetSearchSQL when searchKey is not empty, sorted by description. For id 3 and "ham" the
        /// text is the parent filter, then AND with the description condition, then ORDER BY on
        /// description.
        /// </summary>
        public static string GetDataGridSQL(long snackItemCategoriesItemsId, string searchKey = "")
        {
            try
            {
                string sql = "SELECT * FROM " + table_name + " WHERE " + table_name + ".snack_item_categories_items_id = " + snackItemCategoriesItemsId + " ";
                if (searchKey != "")
                {
                    sql = sql + " AND " + GetSearchSQL(searchKey);
                }
                sql = sql + " ORDER BY " + table_name + ".description";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Counts the rows of one parent item using the same optional description filter as
        /// GetDataGridSQL; null and empty searchKey both skip the filter. COUNT returns one row
        /// even when nothing matches, so the loop reads it once, and 0 is also returned on error.
        /// </summary>
        public static long Count(long snackItemCategoriesItemsId, string searchKey = "")
        {
            try
            {
                long count = 0;
                string sql = "SELECT COUNT(" + table_name + ".id) AS 'count'  FROM " + table_name + " WHERE " + table_name + ".snack_item_categories_items_id = " + snackItemCategoriesItemsId + " ";
                if (searchKey != "" && searchKey != null)
                {
                    sql = sql + " AND " + GetSearchSQL(searchKey);
                }

                using (var row = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (row.HasRows)
                    {
                        while (row.Read())
                        {
                            // The value is read under the alias count and converted through its
                            // text form.
                            count = Convert.ToInt64(row["count"].ToString());
                            break;
                        }
                    }
                }
                return count;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns SQL for every row of the table, not filtered by parent and sorted by
        /// description; nothing is executed here.
        /// </summary>
        public static string GetComboSQL()
        {
            try
            {
                string sql = "SELECT * FROM " + table_name + " ORDER BY " + table_name + ".description";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes the row with the given id and returns ExecuteQuery's result, or an empty
        /// dictionary on error.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                string sql = "delete from [" + table_name + "] where id = @id";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                return DBConnect.ExecuteQuery(sql, sqlParameters);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes every row whose snack_item_categories_items_id equals the given id and returns
        /// ExecuteQuery's result, or an empty dictionary on error.
        /// </summary>
        public static Dictionary<string, long> DeleteRecordsForSnackRestaurantItemsCategoriesItem(long itemsCategoriesItemId)
        {
            try
            {
                string sql = "delete from [" + table_name + "] where snack_item_categories_items_id = @itemsCategoriesItemId";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>() { { "@itemsCategoriesItemId", itemsCategoriesItemId.ToString() } };
                return DBConnect.ExecuteQuery(sql, sqlParameters);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Reports whether another row of the same parent item already has fieldValue in fieldName.
        /// The row whose id is withoutRecordId is excluded, so a record being edited does not match
        /// itself. For example, editing record 5 under item 3 passes 3 and 5, and any other row of
        /// item 3 with the same value gives true. The column name is concatenated, while the three
        /// values are bound.
        /// </summary>
        public static bool RecordHasFieldWithValue(string fieldName, string fieldValue, long snackItemCategoriesItemsId, long withoutRecordId)
        {
            try
            {
                bool hasFieldValue = false;
                string sql = "SELECT id FROM [" + table_name + "] WHERE " + fieldName + "=@fieldValue AND snack_item_categories_items_id = @snackItemCategoriesItemsId AND id <> @withoutRecordId";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>() { { "@fieldValue", fieldValue }, { "@withoutRecordId", withoutRecordId.ToString() }, { "@snackItemCategoriesItemsId", snackItemCategoriesItemsId.ToString() } };
                using (var row = DBConnect.GetDatareaderFromQueryString(sql, sqlParameters))
                {
                    // Any returned row counts as a match and no row is read; errors give false.
                    if (row.HasRows)
                    {
                        hasFieldValue = true;
                    }
                    else
                    {
                        hasFieldValue = false;
                    }
                    return hasFieldValue;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts one record and returns its new rowid under inserted_id plus the affected-row
        /// count. On error the dictionary is empty, so callers reading either key must check that
        /// it exists. The id property is not written, leaving the id to the database.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SnackItemCategoriesItemsDefaultIngredient record)
        {
            try
            {
                // The connection has to be open before the command and transaction are created
                // from DBConnect.sql_con.
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The INSERT text is built from an empty model with skipId true, and the loop
                    // below also skips id, so placeholders and parameters line up.
                    string sqlCommand = GetInsertSQLCommand(new SnackItemCategoriesItemsDefaultIngredient() { }, true);

                    var sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sqlCommand;

                    foreach (PropertyInfo prop in record.GetType().GetProperties())
                    {
                        // A parameter gets DBNull only when its property is listed in
                        // numeric_fields_allowed_null with value 0, or listed in
                        // string_fields_allowed_null with a blank value; otherwise the property
                        // value is bound.
                        if (prop.Name.ToString() != "id")
                        {
                            //this section checks if the field can have db null and value = 0 and set it to dbnull
                            if (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0 ||
                                (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name, DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name, prop.GetValue(record)));
                            }
                        }
                    }

                    long number_of_rows_affected = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read on the same connection right after the insert and before Commit, so it
                    // is the rowid of this row.
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;
                    sqlTransaction.Commit();
                    return new Dictionary<string, long>() { { "inserted_id", last_inserted_id }, { "number_of_affected_rows", number_of_rows_affected } };
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Overwrites every non-id column of the row with the given id using the values in record;
        /// the id inside record is ignored. The inserted_id entry holds the connection's last
        /// insert rowid, which an UPDATE does not set. So number_of_affected_rows is the value that
        /// describes this call, and it is 0 when no row has that id.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, SnackItemCategoriesItemsDefaultIngredient record)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SET list comes from an empty model's type with id skipped, matching the
                    // parameters bound below.
                    string sqlCommand = GetUpdateSQLCommand(new SnackItemCategoriesItemsDefaultIngredient() { }, true, id);

                    var sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sqlCommand;

                    // Uses the same null rule as InsertRecord, so each bound name matches one
                    // @name in the SET list.
                    foreach (PropertyInfo prop in record.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            //this section checks if the field can have db null and value = 0 and set it to dbnull
                            if (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0 ||
                                (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name, DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name, prop.GetValue(record)));
                            }
                        }
                    }

                    long number_of_rows_affected = DBConnect.sql_cmd.ExecuteNonQuery();
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    sqlTransaction.Commit();

                    return new Dictionary<string, long>() { { "inserted_id", last_inserted_id }, { "number_of_affected_rows", number_of_rows_affected } };

                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string result = "UPDATE [" + table_name + "] SET ";

                foreach (var prop in model.GetType().GetProperties())
                {
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }
                    result += "[" + prop.Name + "] = @" + prop.Name + ", ";
                }
                // The id is a long, so the quoted literal holds only digits and an optional minus
                // sign.
                return result.TrimEnd(' ', ',') + " WHERE " + "id" + " = '" + id + "'";
                
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                
            }
        }

        public static List<Dictionary<string, string>> LoadAllToSync(string limit = "5000")
        {
            try
            {
                string sqlCommand = "SELECT id, snack_item_categories_items_id, description FROM [" + table_name + "] LIMIT 0,@Limit;";
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sqlCommand;
                // The limit is bound as a parameter on the shared DBConnect.sql_cmd that
                // CreateEmptySqlCmd prepared just before.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
