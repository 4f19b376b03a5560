/*
 * Stores and reads the rows that list which items, drawn from which tank zones and at which ratio,
 * are mixed for a pump nozzle item, kept per warehouse in one SQLite table. Reads go through
 * DBConnect data readers, and single-row results are filled by reflection, matching each public
 * property of GasolinePumpMixedItem to the column of the same name. Writes build their INSERT or
 * UPDATE text from those same property names and bind one parameter per property on the shared
 * DBConnect.sql_cmd inside a transaction on DBConnect.sql_con. Each method ends by calling
 * DBConnect.CloseDBConnection in its finally block, so no connection is held between calls. On any
 * exception a method logs it, shows a message box titled with the method name, and returns an
 * empty or zero value instead of throwing.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
	public class GasolinePumpMixedItems
    {
        /// <summary>
        /// Public and static, so every query in this class reads it at call time; changing it
        /// redirects every method, including the reflection-built INSERT and UPDATE text.
        /// </summary>
        public static string table_name = "gasoline_pump_nozzle_mixed_items";
        /// <summary>
        /// Tested with string.Contains against a property name in InsertRecord and UpdateRecord: a
        /// property whose name appears in this string and whose value converts to 0.0 is written as
        /// NULL instead of 0.
        /// </summary>
        public static string numeric_fields_allowed_null = "";
        /// <summary>
        /// Same substring test as the numeric list, but a listed property is written as NULL when
        /// its value's ToString() is empty or whitespace.
        /// </summary>
        public static string string_fields_allowed_null = "";

        /// <summary>
        /// The column name is joined into the SQL text as given, and only the id is bound as a
        /// parameter. The first matching row's value is returned as a string; no row, or an error,
        /// gives an empty string.
        /// </summary>
        public static string GetFieldById(string field_to_retreive, long id)
        {
            try
            {
                string strFieldloaded = "";
                string strSql = "SELECT " + field_to_retreive + " FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"@id", id.ToString() },
                };
                using(SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(strSql, parameters))
                {
                    if(dr.HasRows)
                    {
                        while(dr.Read())
                        {
                            // The reader is indexed by the same name that was selected, so
                            // field_to_retreive must be a bare column name; a qualified or aliased
                            // expression would not match the key.
                            strFieldloaded = dr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return strFieldloaded;
            }
            catch(Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Same result as LoadRecordById, except that the id is embedded as a quoted literal rather
        /// than bound. LoadAllGasolinePumpNozzleMixedItems calls this overload once for each row it
        /// reads.
        /// </summary>
        public static GasolinePumpMixedItem LoadRecordByID(long id)
        {
            try
            {
                string strSql = "select * from [" + table_name + "] where id = '" + id + "'";
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(strSql))
                {
                    if (dr.HasRows)
                    {
                        GasolinePumpMixedItem gasolinePumpMixedItem = new GasolinePumpMixedItem();

                        while (dr.Read())
                        {
                            // get the object properties
                            foreach (PropertyInfo prop in gasolinePumpMixedItem.GetType().GetProperties())
                            {
                                // A NULL column leaves the property at the value the parameterless
                                // constructor gave it. A property with no column of the same name
                                // makes the reader lookup throw, so the catch returns an empty
                                // object.
                                if (!Convert.IsDBNull(dr[prop.Name.ToString()]))
                                {
                                    // The reader's value is assigned as returned, with no
                                    // conversion, so each property type must match what SQLite
                                    // hands back, for example long for an INTEGER column.
                                    prop.SetValue(gasolinePumpMixedItem, dr[prop.Name.ToString()], null);
                                }
                            }
                            // Only the first row is used; returning inside the loop ends the read
                            // even if several rows share the id.
                            return gasolinePumpMixedItem;
                        }
                    }
                }
                // if there are no matching record, then return empty object
                return new GasolinePumpMixedItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return new GasolinePumpMixedItem();
            }
			finally
			{
                DBConnect.CloseDBConnection();
			}
        }

        /// <summary>
        /// Returns the id of the first row in the warehouse whose field_to_filter equals value. The
        /// value is bound, while the column name and warehouse id are joined into the text. Zero
        /// means no match or an error, so callers cannot tell those two apart.
        /// </summary>
        public static long GetIdByFieldValue(long pos_warehouse_id, string field_to_filter, string value)
        {
            try
            {
                long idLoaded = 0;
                string strSql = "select id from [" + table_name + "] where " + field_to_filter + " = @value and pos_warehouse_id = " + pos_warehouse_id;
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"@value", value },
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(strSql, parameters))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Convert.ToInt64 accepts the long that SQLite returns for an integer
                            // id.
                            idLoaded = Convert.ToInt64(dr["id"]);
                            break;
                        }
                    }
                }
                return idLoaded;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Parameterised twin of LoadRecordByID. It gives an object with default properties both
        /// when no row matches and when an error occurs.
        /// </summary>
        public static GasolinePumpMixedItem LoadRecordById(long id)
        {
            try
            {
                string strSql = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"@id", id.ToString() },
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(strSql, parameters))
                {
                    if (dr.HasRows)
                    {
                        GasolinePumpMixedItem gasolinePumpMixedItem = new GasolinePumpMixedItem();

                        while (dr.Read())
                        {
                            // get the object properties
                            foreach (PropertyInfo prop in gasolinePumpMixedItem.GetType().GetProperties())
                            {
                                if (!Convert.IsDBNull(dr[prop.Name.ToString()]))
                                {
                                    prop.SetValue(gasolinePumpMixedItem, dr[prop.Name.ToString()], null);
                                }
                            }

                            return gasolinePumpMixedItem;
                        }
                    }
                }
                // if there are no matching record, then return empty object
                return new GasolinePumpMixedItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return new GasolinePumpMixedItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Removes every row in the table with DELETE, because SQLite has no TRUNCATE statement. It
        /// returns whatever dictionary DBConnect.ExecuteQuery reports, or an empty one on error.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                string sqlString = "delete from " + table_name;
                return DBConnect.ExecuteQuery(sqlString);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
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
                string strSqlFields = "INSERT INTO [" + table_name + "](";
                string strSqlValues = "";
                // generate the sql command
                foreach (dynamic prop in classname.GetType().GetProperties())
                {
                    // Skipping id here must match the parameter loop in the caller, so that every
                    // @name in the text gets exactly one bound value.
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }

                    strSqlFields += "[" + prop.Name.ToString() + "], ";
                    strSqlValues += "@" + prop.Name.ToString() + ", ";
                }
                // TrimEnd strips the trailing ", " left by the last property from both lists
                // before they are closed with parentheses.
                return strSqlFields.TrimEnd(' ', ',') + ") VALUES (" + strSqlValues.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Inserts the whole list in one transaction on one reused command. The returned counts are
        /// zero whether or not rows were written, so callers cannot learn from it how many rows
        /// went in. An empty list returns those zeros before any connection is opened.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<GasolinePumpMixedItem> list)
        {
            try
            {
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>()
                    {
                        {"inserted_id", 0},
                        {"number_of_affected_rows", 0}
                    };
                }

                // open connection
                DBConnect.OpenDBConnection();
                // define sql command
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // generate the sql command
                    string sqlString = GetInsertSQLCommand(new GasolinePumpMixedItem(), false);
                    // The transaction is begun only after the command is created on the same
                    // connection, and it is committed once after the loop. A failure partway
                    // through jumps to the catch block before Commit.
                    SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();
                    // loop through the list
                    foreach (GasolinePumpMixedItem gasolinePumpMixedItem in list)
                    {
                        // The command is reused for every row, so its parameters are cleared and
                        // rebuilt each time; otherwise values from the previous row would stay
                        // bound.
                        DBConnect.sql_cmd.CommandText = sqlString;
                        DBConnect.sql_cmd.Parameters.Clear();
                        // loop the fields & values
                        foreach (PropertyInfo prop in gasolinePumpMixedItem.GetType().GetProperties())
                        {
                            // Unlike InsertRecord, id is bound here (skipId was false), so each
                            // item's id is inserted as given. The null-allowed field lists are not
                            // applied, so zeros and empty strings are stored as they are.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(gasolinePumpMixedItem)));
                        }
                        // execute query
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    tr.Commit();
                }
                return new Dictionary<string, long>()
                    {
                        {"inserted_id", 0},
                        {"number_of_affected_rows", 0}
                    };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
			finally
			{
                DBConnect.CloseDBConnection();
			}
        }

        /// <summary>
        /// The inner joins drop any mixed-item row whose item_id or zone_id has no matching items
        /// or zones row, so such rows never reach the grid. The finally still calls
        /// CloseDBConnection, even though only a string is built.
        /// </summary>
        public static string GetInnerJoinSQL()
        {
            try
            {
                return @" inner join items on items.id = " + "gasoline_pump_nozzle_mixed_items.item_id " + @" inner join zones on zones.id = " + "gasoline_pump_nozzle_mixed_items.zone_id ";
            }
			catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The table_name parameter hides the static field of the same name inside this method. It
        /// is the alias of the wrapping subquery, not the stored table.
        /// </summary>
        public static string GetSearchSQL(string searchKey, string table_name, bool use_alias_column_names)
        {
            try
            {
                // The key is passed through StringManipulation.EscapeSingleQuote because it is
                // placed inside quoted LIKE literals rather than bound as a parameter.
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                if (!use_alias_column_names)
                {
                    // Raw-column mode matches code, barcode and zone name. It leaves out
                    // items.name, which the alias mode does match through 'Item'.
                    return @" (items.code like " + "'%" + searchKey + "%' or items.barcode like '%" + searchKey + "%' or zones.name like '%" + searchKey + @"%' )";
                }
                else
                {
                    // Alias mode refers to the column names produced by GetDataGridSQL. For key
                    // "95" and alias "TMP", it gives " (TMP.'SKU' like '%95%' or TMP.'Item' like
                    // '%95%' or TMP.'UPC' like '%95%' or TMP.'Tank' like '%95%' )".
                    return @" (" + table_name + ".'SKU' like " + "'%" + searchKey + "%' or " + table_name + ".'Item' like '%" + searchKey + "%' or " + table_name + ".'UPC' like '%" + searchKey + "%' or " + table_name + ".'Tank' like '%" + searchKey + @"%' )";
                }
            }
			catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Builds the grid query for one nozzle item in one warehouse, with columns id, SKU, UPC,
        /// Item, Tank and Ratio. The ids are joined into the text as numbers.
        /// </summary>
        public static string GetDataGridSQL(long pos_warehouse_id, string search_key, long pump_nozzle_item_id)
        {
            try
            {
                string sqlString = "";

                sqlString = "Select " + table_name + ".id, items.code as 'SKU', items.barcode as 'UPC', items.name as 'Item', zones.name as 'Tank', ratio as 'Ratio' from " + table_name + " " + GetInnerJoinSQL() + " where " + table_name + ".pump_nozzle_item_id = " + pump_nozzle_item_id + " and pos_warehouse_id = " + pos_warehouse_id;

                // Any key other than the empty string, null included, takes the search branch.
                if (search_key != "")
                {
                    // Wrapping the select in a TMP subquery lets the WHERE refer to the aliases
                    // SKU, Item, UPC and Tank, which GetSearchSQL's alias mode expects.
                    sqlString = "Select * from (" + sqlString + ") as TMP ";
                    sqlString += @" Where " + GetSearchSQL(search_key, "TMP", true);
                    // Both branches sort by item name: TMP.Item is the alias of items.name, used
                    // by the plain branch.
                    sqlString += " order by TMP.Item";
                }
                else
                {
                    sqlString += " order by items.name";
                }
                return sqlString;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes by a bound id and returns DBConnect.ExecuteQuery's result. An id with no row
        /// simply matches nothing.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                string strSql = "DELETE FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"@id", id.ToString() },
                };
                return DBConnect.ExecuteQuery(strSql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts one item and lets the database assign id. It returns "inserted_id" and
        /// "number_of_affected_rows" on success, and an empty dictionary on error, so callers need
        /// to check that the keys exist before reading them.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(GasolinePumpMixedItem gasolinePumpMixedItem)
        {
            try
            {
                // open connection
                DBConnect.OpenDBConnection();
                // define sql command
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // generate the sql command
                    string sqlString = GetInsertSQLCommand(new GasolinePumpMixedItem(), true);
                    SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sqlString;
                    // loop the fields & values
                    foreach (PropertyInfo prop in gasolinePumpMixedItem.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() == "id")
                            continue;

                        // For example, a property named in numeric_fields_allowed_null that holds
                        // 0 is bound as DBNull, and the column is stored as NULL instead of 0.
                        if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(gasolinePumpMixedItem)) == 0) || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(gasolinePumpMixedItem).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(gasolinePumpMixedItem).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(gasolinePumpMixedItem)));
                        }
                    }

                    var numberOfAffectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read before Commit, on the same connection that ran the
                    // INSERT, so it gives this row's rowid.
                    var inserted_id = DBConnect.sql_con.LastInsertRowId;

                    tr.Commit();
                    return new Dictionary<string, long>()
                    {
                        {"inserted_id", inserted_id},
                        {"number_of_affected_rows", numberOfAffectedRows}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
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
                string strSql = "UPDATE [" + table_name + "] SET ";
                // generate the sql command
                foreach (dynamic prop in model.GetType().GetProperties())
                {
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }

                    strSql += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                }
                // The row is chosen by the id argument that is joined into the text, not by the
                // object's own id property.
                return strSql.TrimEnd(' ', ',') + " WHERE id = '" + id + @"'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Writes every property except id onto the row with the given id, applying the same NULL
        /// rules as InsertRecord. An id that matches no row gives an affected-row count of 0.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, GasolinePumpMixedItem gasolinePumpMixedItem)
        {
            try
            {
                // open connection
                DBConnect.OpenDBConnection();
                // define sql command
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // generate the sql command
                    string sqlString = GetUpdateSQLCommand(new GasolinePumpMixedItem(), true, id);
                    SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sqlString;
                    // loop the fields & values
                    foreach (PropertyInfo prop in gasolinePumpMixedItem.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() == "id")
                            continue;

                        if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(gasolinePumpMixedItem)) == 0) || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(gasolinePumpMixedItem).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(gasolinePumpMixedItem).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(gasolinePumpMixedItem)));
                        }
                    }
                    var numberOfAffectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // In SQLite an UPDATE does not change the last insert rowid, so "inserted_id"
                    // here is not the updated row's id; the id argument is the reliable value.
                    var inserted_id = DBConnect.sql_con.LastInsertRowId;

                    tr.Commit();
                    return new Dictionary<string, long>()
                    {
                        {"inserted_id", inserted_id},
                        {"number_of_affected_rows", numberOfAffectedRows}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// First selects the matching rows for the warehouse and nozzle item, then builds each one
        /// by id through LoadRecordByID, so filling the objects costs one extra query per row.
        /// </summary>
        public static List<GasolinePumpMixedItem> LoadAllGasolinePumpNozzleMixedItems(long pos_warehouse_id, long pump_nozzle_item_id)
        {
            try
            {
                string strSql = "select * from [" + table_name + "] where pos_warehouse_id = " + pos_warehouse_id + " and pump_nozzle_item_id = " + pump_nozzle_item_id;
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(strSql))
                {
                    if (dr.HasRows)
                    {
                        List<GasolinePumpMixedItem> gasolinePumpNozzleMixedItems = new List<GasolinePumpMixedItem>();

                        while (dr.Read())
                        {
                            // Each row is reloaded by id through LoadRecordByID, whose finally
                            // leaves the shared connection open while this reader is still open.
                            gasolinePumpNozzleMixedItems.Add(LoadRecordByID(Convert.ToInt64(dr["id"])));
                        }
                        // The list keeps the order in which the reader returned the ids; the query
                        // has no ORDER BY.
                        return gasolinePumpNozzleMixedItems;
                    }
                }
                // No matching rows gives an empty list, the same result as an error.
                return new List<GasolinePumpMixedItem>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return new List<GasolinePumpMixedItem>();
            }
			finally
			{
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Duplicate check scoped to one nozzle item and one warehouse. It reports whether another
        /// row has field_value in field_name. without_record_id excludes the row being edited;
        /// passing an id that no row has checks every row.
        /// </summary>
        public static bool RecordHasFieldWithValue(long pos_warehouse_id, string field_name, string field_value, long pump_nozzle_item_id, long without_record_id)
        {
            try
            {
                bool FieldCode = false;
                string strSql = "select " + field_name + " from [" + table_name + "] where " + field_name + "=@field_value and " + table_name + ".pump_nozzle_item_id = " + pump_nozzle_item_id + " and pos_warehouse_id = " + pos_warehouse_id + " and id <> '" + without_record_id + "'";
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    {"@field_value", field_value },
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(strSql, parameters))
                {
                    // HasRows is enough here, so no row is read; any match at all gives true.
                    if (dr.HasRows)
                    {
                        FieldCode = true;
                    }
                    else
                    {
                        FieldCode = false;
                    }
                    return FieldCode;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                // default for bool is false, so an error reads as "no duplicate".
                return default;
            }
			finally
			{
                DBConnect.CloseDBConnection();
			}
        }

        /**************************************
			Synchronisation start section
		**************************************/
        public static List<Dictionary<string, string>> LoadAllToSyncPumpsMixedItems(string limit = "5000") {
			// Rows for sync are chosen by Session.settings.pos_id, not by an argument, and
			// pump_nozzle_item_id is renamed pumpNozzleKey in the result. At most limit rows are
			// returned, starting from offset 0, in no stated order.
			try
			{
				string sqlString = $@"SELECT pump_nozzle_item_id AS pumpNozzleKey, item_id, zone_id, pos_warehouse_id, ratio FROM [{table_name}] WHERE [{table_name}].[pos_warehouse_id] = @PosWarehouseId LIMIT 0,@Limit;";
				// The query runs on the shared DBConnect.sql_cmd, so CreateEmptySqlCmd has to run
				// before the text and parameters are set, and ExecuteCommandToList is then called
				// on that same command.
				DBConnect.CreateEmptySqlCmd();
				DBConnect.sql_cmd.CommandText = sqlString;
				DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@PosWarehouseId", Session.settings.pos_id.ToString()));
				// limit is bound as a string parameter in the LIMIT clause; its default, "5000",
				// caps each batch.
				DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

				return DBConnect.ExecuteCommandToList();
			}
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return new List<Dictionary<string, string>>();
            }
			finally
			{
                // The connection is closed after ExecuteCommandToList has built the list, so the
                // returned rows do not depend on an open reader.
                DBConnect.CloseDBConnection();
			}
		}
        /**************************************
			Synchronisation end section
		**************************************/
    }
}
