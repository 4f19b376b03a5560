/*
 * Data access for pump–nozzle rows in SQLite. It reads single fields or ids, loads full
 * GasolinePump objects by reflection, inserts, updates and deletes rows, and builds SQL strings
 * for grids, combo boxes, counts and searches. All database work goes through the static
 * DBConnect, and every public method closes the shared connection in its finally block. Every
 * method logs and shows any exception, then returns a default: an empty string, 0, false, an empty
 * object, an empty list or an empty dictionary. Insert and update statements come from
 * GasolinePump's public property names, so each property needs a column with the same name.
 */
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using LorroNia;
using System.Reflection;
using System.Data.SQLite;
using System.Data.Common;

namespace POSSPRO_Models
{
    /// <summary>
    /// Holds only static members. Its methods share DBConnect's single connection and command, so
    /// calls must run one after another, not side by side.
    /// </summary>
    public class GasolinePumps
    {

        /// <summary>
        /// Used as the table name by every statement in the class, sometimes inside square brackets
        /// and sometimes bare.
        /// </summary>
        public static string table_name = "gasoline_pump_nozzle_items";
        /// <summary>
        /// Properties named in this string are written as DBNull instead of zero by InsertRecord
        /// and UpdateRecord. The check is a plain substring search on this text, not a split list.
        /// </summary>
        public static string numeric_fields_allowed_null = "";
        /// <summary>
        /// Properties named in this string are written as DBNull by InsertRecord and UpdateRecord
        /// when their value is empty or whitespace. Matching is the same substring search used for
        /// the numeric list.
        /// </summary>
        public static string string_fields_allowed_null = "";

        /// <summary>
        /// Return a field value by id
        /// </summary>
        /// <param name="field_to_retreive"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetFieldById(string field_to_retreive, long id)
        {
            // The field name is pasted into the SQL text, so it must be a real column name. Only
            // the id is bound as a parameter.
            try
            {
                // Stays empty when no row has this id. An error also returns an empty string, so
                // callers cannot tell a missing row from a failed query.
                string value = "";
                string sql = "SELECT " + field_to_retreive + " FROM [" + GasolinePumps.table_name + "] WHERE id = @id";
                Dictionary<string, string> param_list = new Dictionary<string, string>()
                {
                    {"@id", id.ToString()},
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, param_list))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Reads the column by the same name the caller passed. The break keeps
                            // only the first row, even though an id should match just one.
                            value = dr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                return value;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Return the record id by field and value
        /// </summary>
        /// <param name="pos_warehouse_id"></param>
        /// <param name="field_to_filter"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static long GetIdByFieldValue(long pos_warehouse_id, string field_to_filter, string value)
        {
            try
            {
                // Zero is the "not found" result. The catch also returns 0, so both cases look the
                // same to the caller.
                long id = 0;
                // The match is limited to one warehouse. For example, value "Pump 1" on field
                // description with warehouse 3 only finds rows in warehouse 3.
                string sql = "SELECT id FROM [" + GasolinePumps.table_name + "] WHERE " + field_to_filter + " = @value AND pos_warehouse_id = @pos_warehouse_id";
                Dictionary<string, string> param_list = new Dictionary<string, string>()
                {
                    {"@value", value},
                    {"@pos_warehouse_id", pos_warehouse_id.ToString()},
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, param_list))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Only the first matching row's id is returned. With no ORDER BY,
                            // which row comes first when several share the value is left to
                            // SQLite.
                            id = Convert.ToInt64(dr["id"]);
                            break;
                        }
                    }
                }

                return id;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Load record by ID into class 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static GasolinePump LoadRecordById(long id)
        {
            try
            {
                // Selects every column so each GasolinePump property can find its value by name.
                string sql = "SELECT * FROM [" + GasolinePumps.table_name + "] WHERE id = @id";
                Dictionary<string, string> param_list = new Dictionary<string, string>()
                {
                    {"@id", id.ToString()},
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, param_list))
                {
                    if (dr.HasRows)
                    {
                        // Built only when a row exists. Properties whose column is NULL keep
                        // whatever value the constructor gave them.
                        GasolinePump record = new GasolinePump();
                        while (dr.Read())
                        {
                            // Maps the row by reflection, reading the column named after each
                            // public property. A property with no such column makes the lookup
                            // fail, and the method falls into the catch.
                            foreach (PropertyInfo prop in record.GetType().GetProperties())
                            {
                                // NULL columns are skipped, because SetValue cannot place DBNull
                                // into a typed property.
                                if (DBNull.Value != dr[prop.Name.ToString()])
                                {
                                    // SetValue does not convert types, so the reader's value must
                                    // already match the property type. SQLite INTEGER values come
                                    // back as Int64, so they fit long properties.
                                    prop.SetValue(record, dr[prop.Name.ToString()], null);
                                }
                            }
                            // Returns right after the first row is mapped.
                            return record;
                        }
                    }
                }

                // A missing id gives a fresh GasolinePump rather than null. Callers must look at
                // its fields to detect a miss.
                return new GasolinePump();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new GasolinePump();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Clear Table
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // Has no WHERE clause, so rows for every warehouse are removed, not just the
                // current one.
                string sql = "delete from " + table_name;
                return DBConnect.ExecuteQuery(sql);
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Create the insert statement for the class
        /// </summary>
        /// <param name="classname"></param>
        /// <param name="skipId"></param>
        /// <returns></returns>
        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                // Builds the statement text only. The values are bound later by the caller under
                // matching @name parameters.
                string sql = "INSERT INTO [" + GasolinePumps.table_name + "](";
                string sqlParam = "";

                // The type is read at run time from the dynamic argument. Callers pass a new
                // GasolinePump only to supply the property list.
                foreach (PropertyInfo prop in classname.GetType().GetProperties())
                {
                    // With skipId true, the id column is left out so SQLite assigns it on insert.
                    if (skipId == true && prop.Name == "id")
                        continue;

                    sql += "[" + prop.Name.ToString() + "], ";

                    sqlParam += "@" + prop.Name.ToString() + ", ";
                }

                // Removes the trailing ", " from both lists. For example, properties id,
                // description and item_id with skipId true give: INSERT INTO
                // [gasoline_pump_nozzle_items]([description], [item_id]) VALUES (@description,
                // @item_id).
                return sql.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + sqlParam.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
            finally { }
        }

        /// <summary>
        /// Insert a record in the table using a batch records list
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static Dictionary<string, long> InsertBatch(List<GasolinePump> list)
        {
            try
            {
                // An empty list returns zero counts without opening a connection or starting a
                // transaction.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>()
                    {
                        { "inserted_id" , 0},
                        { "number_of_affected_rows" , 0}
                    };
                }

                // Opened here because the command below is created straight from
                // DBConnect.sql_con.
                DBConnect.OpenDBConnection();

                // The command is stored in the shared DBConnect.sql_cmd field, and the using block
                // disposes it when the batch ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId is false, so each item's own id is inserted as given instead of being
                    // assigned by SQLite.
                    string sql = GasolinePumps.GetInsertSQLCommand(new GasolinePump(), false);
                    // All rows run inside one transaction. Commit is reached only if every
                    // ExecuteNonQuery succeeds; otherwise the exception jumps to the catch first.
                    SQLiteTransaction dbTrans = DBConnect.sql_con.BeginTransaction();
                    foreach (GasolinePump item in list)
                    {
                        // Every item runs the same statement text, so only the bound values change
                        // between rows.
                        DBConnect.sql_cmd.CommandText = sql;
                        foreach (PropertyInfo prop in item.GetType().GetProperties())
                        {
                            // Binds each property value under the @name that GetInsertSQLCommand
                            // produced for it.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();
                }

                return new Dictionary<string, long>()
                {
                    { "inserted_id" , 0},
                    { "number_of_affected_rows" , 0}
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Create the table-join sql for partial command
        /// </summary>
        /// <returns></returns>
        public static string GetInnerJoinSQL()
        {
            try
            {
                // Inner joins drop any pump whose item_id or zone_id has no row in items or zones.
                // Such pumps appear neither in the grid nor in Count.
                return " inner join items on items.id = gasoline_pump_nozzle_items.item_id inner join zones on zones.id = gasoline_pump_nozzle_items.zone_id ";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Create the search sql for the data tables search field
        /// </summary>
        /// <param name="searchKey"></param>
        /// <param name="table_name"></param>
        /// <param name="use_alias_column_names"></param>
        /// <returns></returns>
        public static string GetSearchSQL(string searchKey, string table_name, bool use_alias_column_names)
        {
            try
            {
                // The key is pasted into quoted LIKE literals, so it goes through the
                // quote-escaping helper first.
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                // The table_name parameter hides the static field of the same name. In this method
                // it names whatever table or alias the caller passes.
                if (use_alias_column_names == false)
                {
                    // Uses raw column names for queries on the joined base tables, as Count does.
                    // For example, key 95 yields items.code like '%95%' or items.barcode like
                    // '%95%' and so on.
                    return " (items.code like '%" + searchKey
                                                + "%' or items.barcode like '%" + searchKey
                                                + "%' or " + table_name + ".description like '%" + searchKey
                                                + "%' or zones.name like '%" + searchKey
                                                + "%' )";
                }
                else
                {
                    // Uses the display aliases from GetDataGridSQL's select list. The caller must
                    // pass the alias of the subquery that defines them, such as TMP. This branch
                    // also searches the item name, which the raw-name branch does not.
                    return " (" + table_name + ".'SKU' like '%" + searchKey
                    + "%' or " + table_name + ".'Item' like '%" + searchKey
                    + "%' or " + table_name + ".'UPC' like '%" + searchKey
                    + "%' or " + table_name + ".'Pump - Nozzle Description' like '%" + searchKey
                    + "%' or " + table_name + ".'Tank' like '%" + searchKey
                    + "%' )";
                }
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Gets pump data-grid SQL for loading record into DataGrid
        /// </summary>
        /// <param name="search_key"></param>
        /// <param name="pos_warehouse_id"></param>
        /// <returns></returns>
        public static string GetDataGridSQL(string search_key, long pos_warehouse_id)
        {
            try
            {
                string sql = "";

                // Column aliases are the grid's headings. The warehouse id is a long, so it is
                // pasted in as a bare number.
                sql = "Select " + table_name + ".id, " +
                    "" + table_name + ".description as 'Pump - Nozzle Description', " +
                    "items.code as 'SKU', " +
                    "items.barcode as 'UPC', " +
                    "items.name as 'Item', " +
                    "zones.name as 'Tank' " +
                    "from " + table_name + " " + GetInnerJoinSQL() + " where " + table_name + ".pos_warehouse_id = " + pos_warehouse_id.ToString() + " ";

                // Only an exactly empty key skips the filter. Count also skips it for null.
                if (search_key != "")
                {
                    // Wraps the base query as subquery TMP so the search can use the aliased
                    // column names.
                    sql = "Select * from (" + sql + ") as TMP ";
                    // Calls GetSearchSQL with the alias names, so the search runs on TMP's display
                    // columns.
                    sql += " Where " + GetSearchSQL(search_key, "TMP", true);

                    // Both branches sort by pump description; this one does it through the alias,
                    // because only TMP's columns are visible here.
                    sql += " order by TMP.'Pump - Nozzle Description'";
                }
                else
                {
                    sql += " order by " + table_name + ".Description";
                }

                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }


        }

        /// <summary>
        /// Return the record count by search key
        /// </summary>
        /// <param name="search_string"></param>
        /// <returns></returns>
        public static long Count(string search_string, long pos_warehouse_id)
        {
            try
            {
                long count = 0;

                // Uses the same join and warehouse filter as GetDataGridSQL. For the same key, the
                // count matches the number of grid rows.
                string sql = "select count(" + table_name + ".id) as 'count' from " + table_name + GetInnerJoinSQL() + " where " + table_name + ".pos_warehouse_id = " + pos_warehouse_id.ToString() + " "; ;

                // Uses the raw-column search, since this query has no alias subquery.
                if (search_string != "" && search_string != null)
                {
                    sql += " and " + GetSearchSQL(search_string, table_name, false);
                }

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // count() always returns one row, so this reads it once.
                            count = Convert.ToInt64(dr["count"].ToString());
                            break;
                        }
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }



        /// <summary>
        /// Count records by column (item) and field (description)
        /// </summary>
        /// <param name="pos_warehouse_id"></param>
        /// <param name="item_id"></param>
        /// <param name="pump_description"></param>
        /// <param name="exclude_id"></param>
        /// <returns></returns>
        public static long CountItemsForPump(long pos_warehouse_id, long item_id, string pump_description, long exclude_id)
        {
            try
            {
                long count = 0;

                // Counts other rows in the warehouse that have the same description and item,
                // leaving out exclude_id. For example, when editing row 7 ("Pump 1", item 12), any
                // other such row gives a result above 0.
                string sql = "select count(" + table_name + ".id) as 'count' from " + table_name + " where " + table_name + ".pos_warehouse_id = " + pos_warehouse_id.ToString() + " and " + table_name + ".description = @pump_description and " + table_name + ".item_id = " + item_id.ToString() + " and " + table_name + ".id <> " + exclude_id.ToString() + " ";
                Dictionary<string, string> param_list = new Dictionary<string, string>()
                {
                    {"@pump_description", pump_description},
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, param_list))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            count = Convert.ToInt64(dr["count"].ToString());
                            break;
                        }
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Gets pumps data-grid SQL for loading record into combo-box
        /// </summary>
        /// <param name="pos_warehouse_id"></param>
        /// <returns></returns>
        public static string GetComboSQL(long pos_warehouse_id)
        {
            try
            {
                // The left join keeps pumps whose item is missing, and it is used only for sorting
                // by item name. Only the pump table's own columns are selected.
                string sql = "Select " + table_name + ".* from " + table_name + " left join items on items.id = " + table_name + ".item_id where " + table_name + ".pos_warehouse_id = " + pos_warehouse_id.ToString() + " order by items.name";
                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Delete record from the table by ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                // Child mixed-item rows are loaded with the session's pos_id and this pump's id,
                // then deleted before the pump row. Each child delete is a separate call, outside
                // any shared transaction with the final delete.
                List<GasolinePumpMixedItem> mixedItems = GasolinePumpMixedItems.LoadAllGasolinePumpNozzleMixedItems(Session.settings.pos_id, id);
                foreach (var item in mixedItems)
                {
                    GasolinePumpMixedItems.DeleteRecord(item.id);
                }

                string sql = "DELETE FROM [" + GasolinePumps.table_name + "] WHERE id = @id";
                Dictionary<string, string> param_list = new Dictionary<string, string>()
                {
                    {"@id", id.ToString()},
                };

                // The pump row itself is removed by id only, with no warehouse filter.
                return DBConnect.ExecuteQuery(sql, param_list);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Insert record into table
        /// </summary>
        /// <param name="gasolinePump"></param>
        /// <returns></returns>
        public static Dictionary<string, long> InsertRecord(GasolinePump gasolinePump)
        {
            try
            {
                // Opened explicitly because the command is created directly from the shared
                // connection.
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The statement leaves out id, so SQLite assigns the new row's key.
                    string sql = GasolinePumps.GetInsertSQLCommand(new GasolinePump(), true);
                    // The transaction covers this single insert. Commit runs only after the row id
                    // has been read.
                    SQLiteTransaction dbtransaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;
                    foreach (PropertyInfo prop in gasolinePump.GetType().GetProperties())
                    {
                        // Skipped to match the id-less column list from GetInsertSQLCommand.
                        if (prop.Name.ToString() == "id")
                            continue;

                        // Chooses NULL over the real value: a listed numeric property equal to 0,
                        // or a listed string property that is empty or whitespace, is stored as
                        // DBNull. Every other property binds its own value.
                        if ((GasolinePumps.numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(gasolinePump)) == 0)
                            || (GasolinePumps.string_fields_allowed_null.Contains(prop.Name)
                            && (String.IsNullOrEmpty(prop.GetValue(gasolinePump).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(gasolinePump).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(gasolinePump)));
                        }
                    }
                    // The affected-row count and the new id are both taken before Commit, on the
                    // same connection.
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is the key SQLite gave to the row just inserted on this
                    // connection.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;
                    dbtransaction.Commit();
                    // Callers read the keys inserted_id and number_of_affected_rows. The catch
                    // returns an empty dictionary, so they must check that a key exists before
                    // reading it.
                    return new Dictionary<string, long>()
                    {
                        { "inserted_id" , inserted_id},
                        { "number_of_affected_rows" , number_of_affected_rows}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Create the update statement for the class
        /// </summary>
        /// <param name="model"></param>
        /// <param name="skipId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                // Like GetInsertSQLCommand, this builds text only; values are bound by
                // UpdateRecord under the same @name parameters.
                string sql = "UPDATE [" + GasolinePumps.table_name + "] SET ";

                foreach (PropertyInfo prop in model.GetType().GetProperties())
                {
                    if (skipId == true && prop.Name == "id")
                        continue;

                    sql += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                }

                // For example, properties id, description and item_id with skipId true and id 7
                // give: UPDATE [gasoline_pump_nozzle_items] SET [description] = @description,
                // [item_id] = @item_id WHERE id = '7'.
                return sql.TrimEnd(new char[] { ' ', ',' }) + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return String.Empty;
            }
            finally { }
        }

        /// <summary>
        /// Update the object into the table
        /// </summary>
        /// <param name="id"></param>
        /// <param name="gasolinePump"></param>
        /// <returns></returns>
        public static Dictionary<string, long> UpdateRecord(long id, GasolinePump gasolinePump)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The row is chosen by the id argument, not by gasolinePump's own id. Skipping
                    // id in SET leaves the stored key unchanged.
                    string sql = GasolinePumps.GetUpdateSQLCommand(new GasolinePump(), true, id);
                    SQLiteTransaction dbTransaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;
                    foreach (PropertyInfo prop in gasolinePump.GetType().GetProperties())
                    {
                        // Left unbound because the SET list has no @id.
                        if (prop.Name.ToString() == "id")
                            continue;

                        // Uses the same DBNull rule as InsertRecord, so inserts and updates store
                        // blank or zero values the same way.
                        if ((GasolinePumps.numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(gasolinePump)) == 0)
                            || (GasolinePumps.string_fields_allowed_null.Contains(prop.Name)
                            && (String.IsNullOrEmpty(prop.GetValue(gasolinePump).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(gasolinePump).ToString()))))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(gasolinePump)));
                        }
                    }

                    // A result of 0 means no row had the given id.
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;
                    dbTransaction.Commit();
                    return new Dictionary<string, long>()
                    {
                        { "inserted_id" , inserted_id},
                        { "number_of_affected_rows" , number_of_affected_rows}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Load all records from the table
        /// </summary>
        /// <param name="pos_warehouse_id"></param>
        /// <returns></returns>
        public static List<GasolinePump> LoadAllGasolinePumps(long pos_warehouse_id)
        {
            try
            {
                // Only the id column of each row is used. Each row is then reloaded in full
                // through LoadRecordById.
                string sql = "select * from [" + GasolinePumps.table_name + "]  where " + table_name + ".pos_warehouse_id = " + pos_warehouse_id.ToString();
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (dr.HasRows)
                    {
                        List<GasolinePump> list = new List<GasolinePump>();
                        while (dr.Read())
                        {
                            // Each id triggers a separate LoadRecordById query, so N rows cost N+1
                            // queries. Their finally blocks leave the shared connection open
                            // while this reader is still being read.
                            list.Add(GasolinePumps.LoadRecordById(Convert.ToInt64(dr["id"])));
                        }
                        // Rows come back in whatever order SQLite returns them, since there is no
                        // ORDER BY.
                        return list;
                    }
                }

                // Reached when the warehouse has no rows. Errors also return an empty list.
                return new List<GasolinePump>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new List<GasolinePump>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Load All pump records by ITEM
        /// </summary>
        /// <param name="pos_warehouse_id"></param>
        /// <param name="item_id"></param>
        /// <returns></returns>
        public static List<GasolinePump> LoadAllGasolinePumpsByItem(long pos_warehouse_id, long item_id)
        {
            try
            {
                // Filters on the item and the warehouse; the result is sorted by description.
                string sql = "select * from [" + GasolinePumps.table_name + "] where " + table_name + ".item_id = " + item_id.ToString() + " and " + table_name + ".pos_warehouse_id = @pos_warehouse_id order by description ASC";
                // The warehouse id is bound as a parameter, while the item id is pasted into the
                // SQL as a number.
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, new Dictionary<string, string>() { { "@pos_warehouse_id", pos_warehouse_id.ToString() } }))
                {
                    if (dr.HasRows)
                    {
                        List<GasolinePump> list = new List<GasolinePump>();
                        while (dr.Read())
                        {
                            // Loading each row by id keeps the reflection mapping in one place, in
                            // LoadRecordById.
                            list.Add(GasolinePumps.LoadRecordById(Convert.ToInt64(dr["id"])));
                        }
                        return list;
                    }
                }

                return new List<GasolinePump>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new List<GasolinePump>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Check if table contains record with field and value
        /// </summary>
        /// <param name="field_name"></param>
        /// <param name="field_value"></param>
        /// <returns>bool</returns>
        public static bool RecordHasFieldWithValue(string field_name, string field_value, long pos_warehouse_id, long without_record_id)
        {
            try
            {
                bool foundRecord = false;
                // Used for uniqueness checks that leave out the record being edited. For example,
                // field description, value "Pump 1", warehouse 3 and without_record_id 7 look for
                // another row in warehouse 3 with that description.
                string sql = "select " + field_name + " from [" + GasolinePumps.table_name + "] where " + field_name + "=@field_value and " + table_name + ".pos_warehouse_id = " + pos_warehouse_id.ToString() + " and id <> '" + without_record_id.ToString() + "'";
                Dictionary<string, string> param_list = new Dictionary<string, string>()
                {
                    {"@field_value", field_value},
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, param_list))
                {
                    // HasRows is enough here, so no row is read. A single match makes the result
                    // true.
                    if (dr.HasRows)
                    {
                        foundRecord = true;
                    }
                    else
                    {
                        foundRecord = false;
                    }

                    return foundRecord;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                // An error returns false, which is the same answer as "no duplicate".
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Load all records to sync for the current warehouse
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        public static List<Dictionary<string, string>> LoadAllToSyncPumpsItems(string limit = "5000")
        {
            try
            {
                // Renames id to pumpNozzleKey for the sync result. LIMIT 0,@Limit starts at the
                // first row and returns at most limit rows, 5000 by default.
                string sql =
                "SELECT id AS pumpNozzleKey, description, item_id, zone_id, pos_warehouse_id FROM [" + GasolinePumps.table_name + "] WHERE [" + GasolinePumps.table_name + "].[pos_warehouse_id] = @PosWarehouseId LIMIT 0,@Limit;";

                // Text and parameters are set on the shared DBConnect.sql_cmd before
                // ExecuteCommandToList is called, so these steps must stay in this order.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sql;
                // The warehouse comes from the session's pos_id, not from an argument as in the
                // other loaders.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@PosWarehouseId", Session.settings.pos_id.ToString()));
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

                // Each row comes back as a dictionary of string values keyed by the column names
                // selected above.
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }

        }



    }
}
