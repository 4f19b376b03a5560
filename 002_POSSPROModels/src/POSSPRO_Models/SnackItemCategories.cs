/*
 * Reads and writes snack item category rows in a SQLite table through the static DBConnect helper,
 * for paging, grid and combo SQL, counts, sync export, inserts, updates and guarded deletes. Rows
 * are mapped to SnackItemCategory by reflection, so each public property name is read as a column
 * of the same name. Most methods share DBConnect's static connection and command and close the
 * connection in a finally block, so calls must run one after another. Failures are logged, passed
 * to Message.Show, and turned into an empty or default result rather than thrown.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace POSSPRO_Models
{
    public class SnackItemCategories
    {
        /// <summary>
        /// Return data list of records by paginate
        /// </summary>
        public static List<SnackItemCategory> LoadRecordsToListPaginated(long skip, long limit)
        {
            // LIMIT in SQLite takes the offset first and the row count second. For example, skip
            // 20 and limit 10 return rows 21 to 30 in onScreenOrder order.
            try
            {
                string query_string = "SELECT * FROM [" + table_name + "] ORDER by onScreenOrder LIMIT @skip,@limit";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {"@skip", skip.ToString()},
                    {"@limit", limit.ToString()}
                };
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string, parameters))
                {
                    // With no rows the method falls through to an empty list, never null, so
                    // callers can iterate the result without checking it.
                    if (sql_data_reader.HasRows)
                    {
                        List<SnackItemCategory> entries = new List<SnackItemCategory>();
                        while (sql_data_reader.Read())
                        {
                            SnackItemCategory record = new SnackItemCategory();
                            // Mapping walks the model's properties, not the reader's columns.
                            // Extra columns in the result are ignored, but every property needs a
                            // column with the same name in the result.
                            foreach (System.Reflection.PropertyInfo prop in record.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so the property keeps whatever value
                                // the SnackItemCategory constructor gave it.
                                if (System.DBNull.Value != sql_data_reader[prop.Name.ToString()])
                                {
                                    // The raw reader value is assigned as is, so its runtime type
                                    // must fit the property's type. System.Data.SQLite returns
                                    // INTEGER columns as Int64, which fits a long property.
                                    prop.SetValue(record, sql_data_reader[prop.Name.ToString()], null);
                                }
                            }
                            entries.Add(record);
                        }
                        return entries;
                    }
                }
                return new List<SnackItemCategory>();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                // The caption names the failing method through reflection, so the same catch block
                // can be copied into each method unchanged.
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new List<SnackItemCategory>();
            }
            finally
            {
                // The using block disposes the reader before this runs, so the shared connection
                // is closed after both the return path and the error path.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Return data list of all records
        /// </summary>
        public static List<SnackItemCategory> LoadAllRecordsToList()
        {
            try
            {
                // LEFT JOINs keep categories that have no items or add-ons. Joining both tables
                // multiplies the rows: 3 items and 2 add-ons give 6 joined rows. COUNT(DISTINCT)
                // reduces this back to 3 and 2, and a category with neither gets 0, because COUNT
                // skips NULL. GROUP BY categories.id folds the joined rows back to one row per
                // category.
                string query_string = "SELECT categories.*, COUNT(DISTINCT(citems.id)) as NoOfItems, COUNT(DISTINCT(addOns.id)) as NoOfAddOns FROM " + table_name
                                + " AS categories LEFT JOIN snack_item_categories_addons AS addOns ON addOns.snack_item_categories_id = categories.id"
                                + " LEFT JOIN snack_item_categories_items AS citems ON citems.snack_item_categories_id = categories.id"
                                + " GROUP BY categories.id ORDER BY categories.onScreenOrder";
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string))
                {
                    if (sql_data_reader.HasRows)
                    {
                        List<SnackItemCategory> entries = new List<SnackItemCategory>();
                        while (sql_data_reader.Read())
                        {
                            SnackItemCategory record = new SnackItemCategory();
                            foreach (System.Reflection.PropertyInfo prop in record.GetType().GetProperties())
                            {
                                if (System.DBNull.Value != sql_data_reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(record, sql_data_reader[prop.Name.ToString()], null);
                                }
                            }
                            entries.Add(record);
                        }
                        return entries;
                    }
                }
                return new List<SnackItemCategory>();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new List<SnackItemCategory>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Return data list of all snack_item_categories records for syncing
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSync(string limit = "5000")
        {
            // Only id, description and onScreenOrder are exported. The limit is a string bound as
            // a parameter and defaults to 5000 rows, starting at offset 0.
            try
            {
                //  List only the columns that need to be synched with the online database, AND, id
                //  Ex: SELECT id, syncid, firstName, lastName FROM table1
                string query_string = "SELECT id, description, onScreenOrder FROM [" + table_name + "] LIMIT 0,@Limit;";
                // The shared command is reset before its text and parameter are set, and
                // ExecuteCommandToList then runs that same shared command. This order must hold,
                // so no other DBConnect call may come in between.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = query_string;
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// SQLITE DO NOT CURRENTLY USE PARAMETER LIKE "=@Parameter",
        /// SO MANUAL ESCAPING OF STRING NEEDED FIRST BEFORE USING "InsertBatch"
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<SnackItemCategory> list)
        {
            try
            {
                // An empty list returns the zero result at once, without opening the connection or
                // a transaction.
                if (list.Count > 0)
                {
                    DBConnect.OpenDBConnection();
                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {

                        // The id column is not skipped here, so the ids supplied on each record
                        // are written as they are.
                        string query_string = GetInsertSQLCommand(new SnackItemCategory(), false);

                        // All rows go into one transaction, and it is committed only after every
                        // row has run. An exception before the commit reaches the catch block, and
                        // the commit is never called.
                        SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();
                        foreach (var record in list)
                        {
                            DBConnect.sql_cmd.CommandText = query_string;
                            foreach (System.Reflection.PropertyInfo prop in record.GetType().GetProperties())
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                            }
                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }

                        sqlTransaction.Commit();
                    }
                    // Rows are not counted, so success always reports 0 for both keys.
                    return new Dictionary<string, long> { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
                else
                {
                    return new Dictionary<string, long> { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // On failure the dictionary has no keys at all. That separates it from the
                // zero-valued success result, but callers must check that a key exists before
                // reading it.
                return new Dictionary<string, long> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns an sql "search condition" command string for the module, 
        /// in the case of datagrid searching. Make sure to check & select correct data type for comparison
        /// </summary>
        public static string GetSearchSQL(string searchKey)
        {
            try
            {
                // The key is embedded inside quoted LIKE literals rather than bound as a
                // parameter, so single quotes are escaped first.
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                // The fragment uses the alias categories, so the query it is added to must alias
                // the table that way, as GetDataGridSQL and Count do. It matches substrings: the
                // key "2" matches onScreenOrder 2, 12 or 20, and any description containing "2".
                string sqlSearch = " (categories.description like '%" + searchKey + "%' OR categories.onScreenOrder like '%" + searchKey + "%')";
                return sqlSearch;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the sql command string that returns datatable for DataGridView
        /// </summary>
        public static string GetDataGridSQL(string searchKey)
        {
            try
            {
                // The trailing space after citems.id keeps the appended GROUP BY apart from the
                // join when no search is added.
                var sql = "SELECT categories.*, COUNT(DISTINCT(citems.id)) as NoOfItems, COUNT(DISTINCT(addOns.id)) as NoOfAddOns FROM " + table_name + " AS categories"
                                + " LEFT JOIN snack_item_categories_addons AS addOns ON addOns.snack_item_categories_id = categories.id"
                                + " LEFT JOIN snack_item_categories_items AS citems ON citems.snack_item_categories_id = categories.id ";
                // Only the empty string skips filtering. The WHERE is placed before GROUP BY, so
                // it filters the joined rows before the counts are taken.
                if (searchKey != "")
                {
                    sql += " WHERE " + GetSearchSQL(searchKey);
                }
                // GROUP BY and ORDER BY must come after any WHERE clause, which is why they are
                // appended last.
                sql += "GROUP BY categories.id ORDER BY categories.onScreenOrder";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the total count of records in this module's table 
        /// with applied search conditions, if key is provided
        /// </summary>
        public static long Count(string searchKey)
        {
            try
            {
                // The count starts at 0, so a result with no rows still returns 0.
                long count = 0;
                string query_string = "SELECT count(categories.id) AS 'count' FROM " + table_name + " AS categories";
                // Both null and empty keys count all rows. Any other key reuses the same condition
                // that GetDataGridSQL uses, so the grid's count matches its rows.
                if (searchKey != "" && searchKey != null)
                {
                    query_string += " WHERE " + GetSearchSQL(searchKey);
                }
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string))
                {
                    if (sql_data_reader.HasRows)
                    {
                        while (sql_data_reader.Read())
                        {
                            // count() always yields exactly one row, so only the first read is
                            // needed.
                            count = Convert.ToInt64(sql_data_reader["count"].ToString());
                            break;
                        }
                    }
                }
                return count;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the sql command string for a combobox or lookup
        /// </summary>
        public static string GetComboSQL()
        {
            try
            {
                // Only the SQL text is built here. It selects every column, ordered by id, and
                // running it is left to the caller.
                var sql = "SELECT * FROM " + table_name;
                sql += " ORDER BY " + table_name + ".id";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the success status of the sql command
        /// </summary>
        public static Dictionary<string, object> DeleteRecord(long id)
        {
            try
            {
                // The result always carries both keys, so callers can read success and error
                // without checking that they exist.
                var result = new Dictionary<string, object>()
                {
                    {"success", false},
                    {"error", ""}
                };

                // Check if attributes exist
                if (SnackItemCategoriesItems.GetIdByFieldValue("snack_item_categories_id", id.ToString()) > 0
                    || SnackItemCategoriesAddOns.GetIdByFieldValue("snack_item_categories_id", id.ToString()) > 0)
                {
                    // GetIdByFieldValue returns 0 when nothing matches. A value above 0 in either
                    // the items table or the add-ons table means the category is still in use, and
                    // the delete is refused before any SQL runs.
                    result["success"] = false;
                    result["error"] = "Items and/or AddOn Items Exist. Cannot Delete Category.";
                }
                else
                {
                    string commandText = "delete from [" + table_name + "] where id = @id";
                    Dictionary<string, string> parameters = new Dictionary<string, string>
                    {
                        {"@id", id.ToString()}
                    };

                    // ExecuteQuery reports the affected row count. A count of 0 means no row had
                    // this id, and that is reported as a failed delete.
                    Dictionary<string, long> queryResult = DBConnect.ExecuteQuery(commandText, parameters);

                    if (queryResult["number_of_affected_rows"] > 0)
                    {
                        result["success"] = true;
                    }
                    else
                    {
                        result["success"] = false;
                        result["error"] = "Delete Operation Failed";
                    }
                }
                
                return result;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // On an exception, success is false with a generic message. Callers get the same
                // shape as a refused delete.
                return new Dictionary<string, object>()
                {
                    {"success", false},
                    {"error", "Cannot Delete Record"}
                };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Check's if a sensitive field/value is already in the table, while ignoring current record id
        /// </summary>
        public static bool RecordHasFieldWithValue(string fieldName, string fieldValue, long withoutRecordId)
        {
            try
            {
                bool result = false;
                // The row whose id equals withoutRecordId is excluded. When an existing record is
                // edited, passing its own id stops it from matching itself.
                string commandText = "SELECT id FROM [" + table_name + "] WHERE " + fieldName + "=@fieldValue AND id <> @withoutRecordId";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                {"@fieldValue", fieldValue},
                {"@withoutRecordId", withoutRecordId.ToString()}
                };
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(commandText, parameters))
                {
                    // Any returned row means another record already holds the value. Only HasRows
                    // is checked, and the data is never read.
                    if (sql_data_reader.HasRows)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // An error also returns false, which looks the same as "value not taken".
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts the object to table. 
        /// If success, returns the inserted row id, and affected row count (1)
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SnackItemCategory record)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The id column is left out so that SQLite assigns the new row id.
                    string query_string = GetInsertSQLCommand(new SnackItemCategory(), true);

                    // The insert and the read of LastInsertRowId happen on the same open
                    // connection, before the commit. Because of that, the id read afterwards
                    // belongs to this insert.
                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = query_string;
                    foreach (System.Reflection.PropertyInfo prop in record.GetType().GetProperties())
                    {
                        // id is skipped to match the column list built with skipId true. Otherwise
                        // an @id parameter would be bound with no matching placeholder.
                        if (prop.Name.ToString() == "id")
                        {
                            continue;
                        }
                        // A property is sent as NULL when it is listed in
                        // numeric_fields_allowed_null and its value converts to 0, or when it is
                        // listed in string_fields_allowed_null and its value is blank or
                        // whitespace. Membership is a substring test on the comma-separated list.
                        // With both lists empty, Contains is false for every property name, so
                        // every value is sent as it is.
                        if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0)
                            || (string_fields_allowed_null.Contains(prop.Name) && (String.IsNullOrEmpty(prop.GetValue(record).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), System.DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                        }
                    }
                    // For a single-row insert, number_of_affected_rows is 1.
                    var number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    var inserted_id = DBConnect.sql_con.LastInsertRowId;

                    sqlTransaction.Commit();

                    // A successful insert returns, for example, inserted_id 7 and
                    // number_of_affected_rows 1. A failed insert returns an empty dictionary.
                    return new Dictionary<string, long> { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Update's the object data in the table.
        /// If success, returns the inserted row id, and affected row count (1)
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(SnackItemCategory record)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The WHERE clause uses record.id, and the SET list leaves id out, so the key
                    // column itself is never changed.
                    string query_string = GetUpdateSQLCommand(new SnackItemCategory(), true, record.id);

                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = query_string;
                    foreach (System.Reflection.PropertyInfo prop in record.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() == "id")
                        {
                            continue;
                        }
                        // The same NULL-substitution rule as InsertRecord applies, so a value can
                        // be cleared to NULL on update in the same way.
                        if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0)
                            || (string_fields_allowed_null.Contains(prop.Name) && (String.IsNullOrEmpty(prop.GetValue(record).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), System.DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                        }
                    }
                    // The affected row count is 1 when a row with record.id exists and 0 when none
                    // does.
                    var number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    var inserted_id = DBConnect.sql_con.LastInsertRowId;

                    sqlTransaction.Commit();

                    return new Dictionary<string, long> { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns an sql "insert command" string for the module, based on Table Name and Properties & Values of the class passed (reflection)
        /// </summary>
        private static string GetInsertSQLCommand(object classname, bool skipId)
        {
            try
            {
                // For a model whose properties were id, description and onScreenOrder, with skipId
                // true, this builds: INSERT INTO [snack_item_categories]([description],
                // [onScreenOrder]) VALUES (@description, @onScreenOrder).
                string query_string = "INSERT INTO [" + table_name + "](";
                string parameters = "";
                foreach (var prop in classname.GetType().GetProperties())
                {
                    if (skipId)
                    {
                        if (prop.Name.ToString() == "id")
                        {
                            continue;
                        }
                    }
                    query_string += "[" + prop.Name.ToString() + "], ";
                    // Each placeholder is "@" plus the property name, which is the same name the
                    // callers use when they add parameters. Because parameters are bound by name,
                    // their order does not matter.
                    parameters += "@" + prop.Name.ToString() + ", ";
                }
                // TrimEnd strips the trailing ", " left by the last column and the last
                // placeholder.
                return query_string.TrimEnd(' ', ',') + ") VALUES (" + parameters.TrimEnd(' ', ',') + ")";
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns an sql "update command" string for the module, based on Table Name and Properties & Values of the class passed (reflection)
        /// </summary>
        private static string GetUpdateSQLCommand(object model, bool skipId, long id)
        {
            try
            {
                string sqlCommand = "UPDATE [" + table_name + "] SET ";
                foreach (var prop in model.GetType().GetProperties())
                {
                    if (skipId)
                    {
                        if (prop.Name.ToString() == "id")
                        {
                            continue;
                        }
                    }
                    // Each property becomes a pair such as [description] = @description. The
                    // placeholders follow the same naming as in GetInsertSQLCommand.
                    sqlCommand += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                }
                // The id is a long, so the quoted literal holds only digits. For id 5 the command
                // ends in WHERE id = '5'.
                return sqlCommand.TrimEnd(' ', ',') + " WHERE id = '" + id + "'";
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns a field value based on field name and primary key value (id)
        /// </summary>
        public static string GetFieldById(string field_to_retreive, long id)
        {
            try
            {
                string entry = "";
                // The field name is inserted into the SQL text, so it must be a real column name.
                // Only the id is bound as a parameter.
                string query_string = "select " + field_to_retreive + " from [" + table_name + "] where id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {"@id", id.ToString()}
                };
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string, parameters))
                {
                    if (sql_data_reader.HasRows)
                    {
                        while (sql_data_reader.Read())
                        {
                            // DBNull.ToString() gives an empty string, so a NULL field and a
                            // missing row both return "".
                            entry = sql_data_reader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return entry;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a primary key returning id from a specific field filter
        /// </summary>
        public static long GetIdByFieldValue(string fieldToFilter, string value)
        {
            try
            {
                long id = 0;
                // Returns the first matching id only. 0 means no match or an error, so callers
                // such as DeleteRecord test for a value above 0.
                string query_string = "select id from [" + table_name + "] where " + fieldToFilter + " = @Value";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {"@Value", value}
                };
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string, parameters))
                {
                    if (sql_data_reader.HasRows)
                    {
                        while (sql_data_reader.Read())
                        {
                            id = Convert.ToInt64(sql_data_reader["id"]);
                            break;
                        }
                    }
                }
                return id;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes all the table records
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // A DELETE with no WHERE clause removes every row. The caller receives
                // ExecuteQuery's result dictionary unchanged.
                string query_string = "delete from " + table_name;
                return DBConnect.ExecuteQuery(query_string);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a module record by ID, into a DB object
        /// </summary>
        public static SnackItemCategory LoadRecordById(long id)
        {
            try
            {
                string query_string = "select * from [" + table_name + "] where id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {"@id", id.ToString()}
                };
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string, parameters))
                {
                    if (sql_data_reader.HasRows)
                    {
                        // One record object is filled from the first row and returned at once, so
                        // any further rows are never read.
                        SnackItemCategory record = new SnackItemCategory();
                        while (sql_data_reader.Read())
                        {
                            foreach (System.Reflection.PropertyInfo prop in record.GetType().GetProperties())
                            {
                                if (System.DBNull.Value != sql_data_reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(record, sql_data_reader[prop.Name.ToString()], null);
                                }
                            }
                            return record;
                        }
                    }
                }
                // A freshly constructed SnackItemCategory is returned for a missing id, and the
                // catch block returns one too. Not-found and error therefore look the same to
                // callers.
                return new SnackItemCategory();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new SnackItemCategory();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a module record by a string value, into a DB object (will ignore current record's id)
        /// </summary>
        public static SnackItemCategory LoadRecordByStringValue(string stringFieldToFilter, string stringValue, long withoutRecordId)
        {
            try
            {
                // The row whose id equals withoutRecordId is excluded, and only the first
                // remaining match is returned.
                string query_string = "select * from [" + table_name + "] where " + stringFieldToFilter + " = @stringValue AND id <> @withoutRecordId";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {"@stringValue", stringValue},
                    {"@withoutRecordId", withoutRecordId.ToString()}
                };
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string, parameters))
                {
                    if (sql_data_reader.HasRows)
                    {
                        SnackItemCategory record = new SnackItemCategory();
                        while (sql_data_reader.Read())
                        {
                            foreach (System.Reflection.PropertyInfo prop in record.GetType().GetProperties())
                            {
                                if (System.DBNull.Value != sql_data_reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(record, sql_data_reader[prop.Name.ToString()], null);
                                }
                            }
                            return record;
                        }
                    }
                }
                return new SnackItemCategory();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new SnackItemCategory();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the max placement number of snack items
        /// </summary>
        public static long GetMaxOnScreenOrder()
        {
            try
            {
                long result = 0;
                // COALESCE counts NULL orders as 0. For example, orders 1, 3 and NULL give 3. MAX
                // over an empty table returns NULL.
                string query_string = "SELECT MAX(COALESCE(onScreenOrder,0)) AS maxOnScreenOrder FROM [" + table_name + "]";
                using (SQLiteDataReader sql_data_reader = DBConnect.GetDatareaderFromQueryString(query_string))
                {
                    if (sql_data_reader.HasRows)
                    {
                        while (sql_data_reader.Read())
                        {
                            // The NULL from an empty table becomes "0" before conversion, so the
                            // method returns 0 instead of throwing.
                            result = Convert.ToInt64(sql_data_reader["maxOnScreenOrder"] == DBNull.Value ? "0" : sql_data_reader["maxOnScreenOrder"]);
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        #region VALIDATIONS FOR SQLITE INSERT/UPDATE
        //****** NUMBER FIELDS AND STRING FIELDS ALLOWED TO BE SET AS NULL INSTEAD OF 0 OR EMPTY STRING (COMMA-SEPARATED) ***********
        // Example: account_id,invoice_id,check_datetime
        public static string table_name = "snack_item_categories";
        /// <summary>
        /// table_name, above, supplies the table for every query in this class. These two
        /// comma-separated lists name the properties that are sent as NULL in place of 0 or blank
        /// text. With both lists empty, nothing is replaced.
        /// </summary>
        public static string numeric_fields_allowed_null = "";
        public static string string_fields_allowed_null = "";
        #endregion
    }
}
