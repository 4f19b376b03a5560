/*
 * Static data-access helpers for the snack_item_categories_addons table, whose rows pair an
 * item_id with a snack_item_categories_id and join to the items table. Reads pass named parameters
 * to DBConnect.GetDatareaderFromQueryString, then copy each column onto the property of
 * SnackItemCategoriesAddOn or Item that has the same name. Writes open the shared connection, put
 * a new command in the shared DBConnect.sql_cmd, build the column list from the model's properties
 * and commit a transaction. Each public method closes the shared connection in its finally block,
 * so these calls share one connection state and are meant to run one at a time. Errors are logged,
 * shown in a message box and returned as an empty, zero or false result rather than rethrown.
 */
namespace POSSPRO_Models
{
    using LorroNia;
    using POSSPRO_Notifications;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Reflection;
    using System.Windows;

    public class SnackItemCategoriesAddOns
    {

        /// <summary>
        /// Used by every query in this class. Some queries wrap it in square brackets and some
        /// don't; both forms work because the name contains no special characters.
        /// </summary>
        public static string table_name = "snack_item_categories_addons";
        /// <summary>
        /// InsertRecord and UpdateRecord run a substring Contains test of each property name
        /// against this string. A numeric property that matches and holds 0 is stored as NULL.
        /// While the string is empty, no property name matches, so every value is written as it is.
        /// </summary>
        public static string numeric_fields_allowed_null = "";
        /// <summary>
        /// Works the same way as numeric_fields_allowed_null, but for strings. A matching property
        /// that is empty or whitespace is stored as NULL instead of the text.
        /// </summary>
        public static string string_fields_allowed_null = "";

        /// <summary>
        /// Reads one column of the row with the given id. Only the id is bound as a parameter;
        /// field_to_retreive is pasted into the SQL and is also used to index the reader, so it
        /// must be a real column name. The result is "" when no row matches, when the column is
        /// NULL (DBNull.ToString() gives "") or when an error occurs.
        /// </summary>
        public static string GetFieldById(string field_to_retreive, long id)
        {
            try
            {
                string results = "";
                string sql = $"select {field_to_retreive} from [{table_name}] where id = @id";
                Dictionary<string, string> args = new Dictionary<string, string>{
                { "@id", id.ToString() }
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, args))
                {
                    if (dr.HasRows)
                    {
                        // The break after the first row means only one row is read, even if the
                        // query could return several.
                        while (dr.Read())
                        {
                            {
                                results = dr[field_to_retreive].ToString();
                                break;
                            }
                        }
                    }
                }
                return results;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static long GetIdByFieldValue(string fieldToFilter, string value)
        {
            try
            {
                long id = 0;
                string sql = $"select id from [{table_name}] where {fieldToFilter} = @Value";
                Dictionary<string, string> args = new Dictionary<string, string>{
                { "@Value", value }
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, args))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            {
                                // Convert.ToInt64 handles the Int64 that SQLite returns for an
                                // integer id.
                                id = Convert.ToInt64(dr["id"]);
                                break;
                            }
                        }
                    }
                }
                return id;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills a new SnackItemCategoriesAddOn from the row with this id. Every public property
        /// needs a column of the same name; a missing column makes the reader's indexer throw, and
        /// the catch then returns a blank object. The column value is assigned as it is, so its
        /// runtime type must fit the property (SQLite integers arrive as Int64). If there is no
        /// match or an error occurs, the result is a default-constructed object.
        /// </summary>
        public static SnackItemCategoriesAddOn LoadRecordById(long id)
        {
            try
            {
                string sql = $"select * from [{table_name}] where id = @id";
                Dictionary<string, string> args = new Dictionary<string, string>{
                { "@id", id.ToString() }
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, args))
                {
                    if (dr.HasRows)
                    {
                        SnackItemCategoriesAddOn obj = new SnackItemCategoriesAddOn();
                        while (dr.Read())
                        {
                            foreach (PropertyInfo pi in obj.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so the property keeps the default
                                // value the object was built with.
                                if (dr[pi.Name.ToString()] != DBNull.Value)
                                {
                                    pi.SetValue(obj, dr[pi.Name.ToString()]);
                                }
                            }
                            // Returning inside the loop means the object is built from the first
                            // row only.
                            return obj;
                        }
                    }
                    else
                    {
                        return new SnackItemCategoriesAddOn();
                    }
                }
                // Reached only if HasRows was true but Read returned no row.
                return new SnackItemCategoriesAddOn();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return new SnackItemCategoriesAddOn();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static SnackItemCategoriesAddOn LoadRecordByStringValue(string stringFieldToFilter, string stringValue)
        {
            try
            {
                string sql = $"select * from [{table_name}] where {stringFieldToFilter} = @stringValue";
                Dictionary<string, string> args = new Dictionary<string, string>{
                { "@stringValue", stringValue }
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, args))
                {
                    if (dr.HasRows)
                    {
                        SnackItemCategoriesAddOn obj = new SnackItemCategoriesAddOn();
                        while (dr.Read())
                        {
                            foreach (PropertyInfo pi in obj.GetType().GetProperties())
                            {
                                if (dr[pi.Name.ToString()] != DBNull.Value)
                                {
                                    pi.SetValue(obj, dr[pi.Name.ToString()]);
                                }
                            }
                            return obj;
                        }
                    }
                    else
                    {
                        return new SnackItemCategoriesAddOn();
                    }
                }
                return new SnackItemCategoriesAddOn();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return new SnackItemCategoriesAddOn();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // There is no WHERE clause, so every row in the table is removed. The dictionary
                // returned by DBConnect.ExecuteQuery is passed back unchanged.
                string sql = $"delete from {table_name}";
                return DBConnect.ExecuteQuery(sql);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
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
                string fieldstoInsert = $"INSERT INTO [{table_name}](";
                string parameterNamestoInsert = $"";
                foreach (PropertyInfo prop in classname.GetType().GetProperties())
                {
                    if (skipId && prop.Name == "id")
                    {
                        // skip
                    }
                    else
                    {
                        fieldstoInsert += $"[{prop.Name}], ";
                        parameterNamestoInsert += $"@{prop.Name}, ";
                    }
                }
                // TrimEnd removes the ", " left after the last column and the last parameter. If
                // every property is skipped, the result is an empty "() VALUES ()".
                return fieldstoInsert.TrimEnd(' ', ',') + ") VALUES (" + parameterNamestoInsert.TrimEnd(' ', ',') + ")";
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Inserts every item in one transaction. Because skipId is false, the id column is
        /// included and each row keeps the id it had in the list. An empty list returns the zero
        /// result without opening the connection.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<SnackItemCategoriesAddOn> list)
        {
            try
            {
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>()
                    {
                        {
                            "inserted_id", 0
                        },
                        {
                            "number_of_affected_rows", 0
                        },
                    };
                }
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SQL is built once from a blank model and reused for every item, because
                    // the column list depends only on the type.
                    string sql = GetInsertSQLCommand(new SnackItemCategoriesAddOn(), false);
                    // If any ExecuteNonQuery throws, control jumps to the catch before Commit, so
                    // none of the batch is committed.
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    foreach (var item in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql;
                        foreach (PropertyInfo prop in item.GetType().GetProperties())
                        {
                            // Each property is bound under the same @name that GetInsertSQLCommand
                            // wrote into the SQL.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                // The success result holds zero for both keys, the same shape as the empty-list
                // result. It reports neither ids nor row counts.
                return new Dictionary<string, long>()
                {
                    {
                        "inserted_id", 0
                    },
                    {
                        "number_of_affected_rows", 0
                    },
                };
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a WHERE fragment that filters on items.name, so it only works in a query that
        /// includes GetInnerJoinSQL. Single quotes are escaped before the text is embedded. The %
        /// and _ characters in searchKey still act as LIKE wildcards. For example, "cola" gives "
        /// (items.name like '%cola%')".
        /// </summary>
        public static string GetSearchSQL(string searchKey)
        {
            try
            {
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                string sql = $" (items.name like '%" + searchKey + "%')";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static string GetInnerJoinSQL()
        {
            try
            {
                // Joins each add-on row to its item through item_id. The leading and trailing
                // spaces let the fragment be concatenated directly between other SQL pieces.
                string sql = $" inner join items ON items.id = {table_name}.item_id ";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds the grid query for one category. With categoryId 3 and searchKey "tea", the
        /// result selects id, items.name and items.sellingPriceSc, adds the join, then "WHERE
        /// snack_item_categories_addons.snack_item_categories_id = 3 AND (items.name like '%tea%')
        /// ORDER BY items.name". Here only "" skips the search filter; Count also skips it for
        /// null.
        /// </summary>
        public static string GetDataGridSQL(string searchKey, long categoryId)
        {
            try
            {
                string sql =
                    $"SELECT {table_name}.id, items.name, items.sellingPriceSc  FROM {table_name}" + GetInnerJoinSQL() + $" WHERE {table_name}.snack_item_categories_id = {categoryId.ToString()} ";
                if (searchKey != "")
                {
                    sql += $" AND {GetSearchSQL(searchKey)}";
                }
                sql += $" ORDER BY items.name";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Uses the same FROM, join and WHERE as GetDataGridSQL, without ORDER BY, so the count
        /// matches the number of rows the grid query returns for the same arguments.
        /// </summary>
        public static long Count(string searchKey, long categoryId)
        {
            try
            {
                long count = 0;
                string sql =
                    $"SELECT COUNT({table_name}.id) AS 'count'  FROM {table_name}" + GetInnerJoinSQL() + $" WHERE {table_name}.snack_item_categories_id = {categoryId.ToString()} ";
                if (searchKey != "" && searchKey != null)
                {
                    sql += $" AND {GetSearchSQL(searchKey)}";
                }
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // The value is read through the 'count' alias given in the SELECT. It
                            // is converted to a string and then parsed, so a 0 or missing count
                            // yields 0.
                            count = Convert.ToInt64(dr["count"].ToString());
                            break;
                        }
                    }
                }
                return count;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return 0;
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
                // Returns every column of every row, ordered by id, with no join and no filter.
                string sql = $"SELECT * FROM {table_name} ORDER BY {table_name}.id";
                return sql;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                // The id is bound as @id. The ExecuteQuery result dictionary is returned as it is,
                // and an empty dictionary is returned on error.
                string sql = $"delete from [{table_name}] where id = @id";
                Dictionary<string, string> args = new Dictionary<string, string>{
                { "@id", id.ToString() }
                };
                return DBConnect.ExecuteQuery(sql, args);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns true when another row already pairs this item with this category. The row whose
        /// id equals withoutRecordId is left out, so an edited record doesn't match itself. For
        /// example, when editing row 5 with item 12 in category 3, an existing row 9 with item 12
        /// and category 3 gives true, while row 5 alone gives false.
        /// </summary>
        public static bool ItemExistsForSameCategory(long itemId, long categoryId, long withoutRecordId)
        {
            try
            {
                bool withAddOns = false;
                string sql = $"SELECT id FROM [{table_name}] WHERE item_id = @itemId AND snack_item_categories_id = @categoryId AND id <> @withoutRecordId";
                Dictionary<string, string> args = new Dictionary<string, string>{
                { "@itemId", itemId.ToString() },
                { "@categoryId", categoryId.ToString() },
                { "@withoutRecordId", withoutRecordId.ToString() },
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, args))
                {
                    // Only the presence of rows matters here; no row is read.
                    if (dr.HasRows)
                    {
                        withAddOns = true;
                    }
                    else
                    {
                        withAddOns = false;
                    }
                    return withAddOns;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Checks whether any other row has fieldValue in fieldName, leaving out the row
        /// withoutRecordId. This is the same check as ItemExistsForSameCategory but for any column.
        /// fieldName is pasted into the SQL; fieldValue is bound.
        /// </summary>
        public static bool RecordHasFieldWithValue(string fieldName, string fieldValue, long withoutRecordId)
        {
            try
            {
                bool result = false;
                string sql = $"SELECT id FROM [{table_name}] WHERE {fieldName}=@fieldValue AND id <> @withoutRecordId";
                Dictionary<string, string> args = new Dictionary<string, string>{
                { "@fieldValue", fieldValue },
                { "@withoutRecordId", withoutRecordId.ToString() },
                };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql, args))
                {
                    if (dr.HasRows)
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
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts one record and returns its new row id under "inserted_id" and the
        /// ExecuteNonQuery count under "number_of_affected_rows". The id column is left out of both
        /// the SQL and the parameters, so the database assigns it. On error the dictionary is
        /// empty, with neither key present.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SnackItemCategoriesAddOn record)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string sql = GetInsertSQLCommand(new SnackItemCategoriesAddOn(), true);
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;
                    foreach (PropertyInfo prop in record.GetType().GetProperties())
                    {
                        // This skip has to match skipId true in the SQL builder; otherwise an @id
                        // parameter would be bound that the statement never uses.
                        if (prop.Name.ToString() != "id")
                        {
                            if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0) ||
                            (string_fields_allowed_null.Contains(prop.Name) && (String.IsNullOrEmpty(prop.GetValue(record).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                            }
                        }
                    }
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read on the same connection straight after the insert,
                    // before Commit, so it refers to this row.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();
                    return new Dictionary<string, long>()
                    {
                        {
                            "inserted_id", inserted_id
                        },
                        {
                            "number_of_affected_rows", number_of_affected_rows
                        },
                    };
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Writes every property of record except id to the row whose id is the id argument;
        /// record.id itself is ignored. number_of_affected_rows is the number of rows whose id
        /// matched. The "inserted_id" entry is the connection's LastInsertRowId, which an UPDATE
        /// doesn't set.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, SnackItemCategoriesAddOn record)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Here skipId true keeps id out of the SET list, so the key column is never
                    // overwritten.
                    string sql = GetUpdateSQLCommand(new SnackItemCategoriesAddOn(), true, id);
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;
                    foreach (PropertyInfo prop in record.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(record)) == 0) ||
                            (string_fields_allowed_null.Contains(prop.Name) && (String.IsNullOrEmpty(prop.GetValue(record).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                            }
                        }
                    }
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();
                    return new Dictionary<string, long>()
                    {
                        {
                            "inserted_id", inserted_id
                        },
                        {
                            "number_of_affected_rows", number_of_affected_rows
                        },
                    };
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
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
                string sql = $"UPDATE [{table_name}] SET ";
                foreach (PropertyInfo prop in model.GetType().GetProperties())
                {
                    if (skipId && prop.Name == "id")
                    {
                        // skip
                    }
                    else
                    {
                        sql += $"[{prop.Name}] = @{prop.Name}, ";
                    }
                }
                string ret = sql.TrimEnd(' ', ',') + $" WHERE id = '{id.ToString()}'";
                return ret;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return string.Empty;
            }
            finally
            {
            }
        }


        /// <summary>
        /// Loads the full items rows linked to one category, keyed by item id. categoryId is pasted
        /// into the SQL as a number. Every public Item property must have a column of the same name
        /// in items. results.Add throws on a repeated item id, which sends control to the catch and
        /// returns an empty dictionary. So a category that links the same item twice loads no items
        /// at all.
        /// </summary>
        public static Dictionary<long, Item> LoadAllAddOnItemsToListByCategoryId(long categoryId)
        {
            try
            {
                string sql = $"SELECT items.* FROM [{table_name}] INNER JOIN items on items.id = [{table_name}].item_id WHERE [{table_name}].snack_item_categories_id = {categoryId.ToString()} ORDER BY name ";
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (dr.HasRows)
                    {
                        Dictionary<long, Item> results = new Dictionary<long, Item>();
                        while (dr.Read())
                        {
                            Item obj = new Item();
                            foreach (PropertyInfo pi in obj.GetType().GetProperties())
                            {
                                if (dr[pi.Name.ToString()] != DBNull.Value)
                                {
                                    pi.SetValue(obj, dr[pi.Name.ToString()]);
                                }
                            }
                            results.Add(obj.id, obj);
                        }
                        return results;
                    }
                    else
                    {
                        return new Dictionary<long, Item>();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return new Dictionary<long, Item>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns up to limit rows of id, snack_item_categories_id and item_id, starting at offset
        /// 0, with each row given as a string dictionary from DBConnect.ExecuteCommandToList. The
        /// query has no ORDER BY, so it doesn't fix which rows fall inside the limit.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSync(string limit = "5000")
        {
            try
            {
                string sql = $"SELECT id, snack_item_categories_id, item_id FROM [{table_name}] LIMIT 0,@Limit;";
                // CreateEmptySqlCmd must run before CommandText and the parameters are set,
                // because they go onto the shared DBConnect.sql_cmd that ExecuteCommandToList then
                // executes.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sql;
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                var results = DBConnect.ExecuteCommandToList();
                return results;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), $"POSSPRO ERROR - {MethodBase.GetCurrentMethod().Name}");
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
