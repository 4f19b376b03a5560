/*
 * Reads and writes the rows of the snack_item_categories_items table, which link a category id to
 * an item id along with a printer setup id and two flags. Each query method builds SQL text,
 * passes it with a dictionary of parameter values to the static DBConnect helper, and copies
 * reader columns onto SnackItemCategoriesItem properties by reflection, using each property name
 * as the column name. Every method that touches the database closes the shared connection in its
 * finally block. The write methods open the connection themselves, assign the shared static
 * DBConnect.sql_cmd and run inside a transaction. GetInnerJoinSQL, GetSearchSQL and GetHavingSQL
 * return SQL fragments that GetDataGridSQL assembles into one grid query. On any exception a
 * method logs it, shows a notification and returns an empty, zero or false result instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using LorroNia;

namespace POSSPRO_Models
{
    /// <summary>
    /// All members are static and the class keeps no instance state. The connection and command it
    /// works with belong to DBConnect, so calls from here share them.
    /// </summary>
    public class SnackItemCategoriesItems
    {
        /// <summary>
        /// Used by every query below. Changing it at run time redirects all of them, including the
        /// SQL returned by GetComboSQL.
        /// </summary>
        public static string table_name = "snack_item_categories_items";
        /// <summary>
        /// InsertRecord and UpdateRecord test each property name against this text with
        /// string.Contains. That is a substring test, so a name that appears anywhere inside the
        /// text matches, even as part of a longer name. When a matching numeric property converts
        /// to 0, it is stored as NULL.
        /// </summary>
        public static string numeric_fields_allowed_null = "";
        /// <summary>
        /// Uses the same substring test as the numeric list. When a matching property's text is
        /// null, empty or whitespace, it is stored as NULL instead of that text.
        /// </summary>
        public static string string_fields_allowed_null = "";

        /// <summary>
        /// Returns the named column of the row with this id as a string. The column name is spliced
        /// into the select list, and the same text is used as the reader key, so it must be a bare
        /// column name that comes back unchanged. For example, "item_id" works but "c.item_id"
        /// fails the lookup and ends in the catch.
        /// </summary>
        public static string GetFieldById(string field_to_retreive, Int64 id)
        {
            try
            {
                string retreivedValue = "";
                string query = "select " + field_to_retreive + " from [" + table_name + "] ";
                query += "where id = @id";

                Dictionary<string, string> queryValues = new Dictionary<string, string>()
                {
                    {"@id",id.ToString()}
                };

                // The reader is disposed when the using block ends. After that, the finally block
                // closes the connection.
                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // A NULL column gives DBNull, and DBNull.Value.ToString() returns
                            // String.Empty. A NULL value and a missing row therefore both produce
                            // the initial "".
                            retreivedValue = dataReader[field_to_retreive].ToString();
                            // Only the first row is read. If several rows match, the rest are
                            // ignored.
                            break;
                        }
                    }
                }
                // An empty result does not tell the caller whether the row was missing, the column
                // was NULL or an error happened.
                return retreivedValue;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The id of the first row whose column equals the value, or 0 when nothing matches or the
        /// query fails. Only the value is bound as a parameter. The column name is placed into the
        /// WHERE text as given.
        /// </summary>
        public static Int64 GetIdByFieldValue(string fieldToFilter, string value)
        {
            try
            {
                Int64 retreivedValue = 0;
                string query = "select id from [" + table_name + "] ";
                query += "where " + fieldToFilter + " = @Value";

                Dictionary<string, string> queryValues = new Dictionary<string, string>()
                {
                    {"@Value",value}
                };

                using (SQLiteDataReader dataReader =
                    DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // The value is read by the key "id", which matches the single column
                            // in the select list.
                            retreivedValue = Convert.ToInt64(dataReader["id"]);
                            break;
                        }
                    }
                }
                return retreivedValue;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills one SnackItemCategoriesItem from the row with this id. Each public property is
        /// looked up by name in the reader. Columns that are NULL are skipped, so those properties
        /// keep the defaults the new object starts with.
        /// </summary>
        public static SnackItemCategoriesItem LoadRecordById(Int64 id)
        {
            try
            {
                string query = "select * from [" + table_name + "] ";
                query += "where id = @id";

                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@id",id.ToString()}
                };
                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        SnackItemCategoriesItem current_record = new SnackItemCategoriesItem();
                        while (dataReader.Read())
                        {
                            foreach (var property in current_record.GetType().GetProperties())
                            {
                                // If the reader has no column named like a property, the indexer
                                // throws and the method falls through to the catch. The result is
                                // then an empty record rather than a partly filled one.
                                if (DBNull.Value != dataReader[property.Name.ToString()])
                                {
                                    // SetValue receives the raw reader value. If its type differs
                                    // from the property type, SetValue throws and the catch
                                    // returns a fresh record.
                                    property.SetValue(current_record, dataReader[property.Name.ToString()], null);
                                }
                            }
                            // The method returns after the first row, so at most one record comes
                            // back.
                            return current_record;
                        }
                    }
                }
                // No matching row gives a newly constructed object, not null. Callers see the same
                // result on error, so they have to inspect its fields to tell whether a row was
                // found.
                return new SnackItemCategoriesItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new SnackItemCategoriesItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Uses the same reflection mapping as LoadRecordById. The row has to match both the item
        /// id and the category id, and the first such row is returned.
        /// </summary>
        public static SnackItemCategoriesItem LoadRecordByItemIdAndCategory(Int64 itemId,Int64 categoryId)
        {
            try
            {
                string query = "select * from [" + table_name + "] ";
                query += "where item_id = @itemId and snack_item_categories_id = @categoryId";

                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@itemId", itemId.ToString()},
                    {"@categoryId", categoryId.ToString()}
                };
                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        SnackItemCategoriesItem current_record = new SnackItemCategoriesItem();
                        while (dataReader.Read())
                        {
                            foreach (var property in current_record.GetType().GetProperties())
                            {
                                if (DBNull.Value != dataReader[property.Name.ToString()])
                                {
                                    property.SetValue(current_record, dataReader[property.Name.ToString()], null);
                                }
                            }
                            return current_record;
                        }
                    }
                }
                return new SnackItemCategoriesItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new SnackItemCategoriesItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Filters on a caller-named column, which is placed into the WHERE text. Only the compared
        /// value is bound as a parameter. The result is the first matching row or a fresh empty
        /// record.
        /// </summary>
        public static SnackItemCategoriesItem LoadRecordByStringValue(string stringFieldToFilter, string stringValue)
        {
            try
            {
                // create a final sql query
                string query = "select * from [" + table_name + "] ";
                query += "where " + stringFieldToFilter + " = @stringValue";
                //add teh values in the prepared query sting, all values should be parsed as string ( 1 will be '1')
                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@stringValue",stringValue}
                };

                // call the method to return teh datareader
                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        SnackItemCategoriesItem current_record = new SnackItemCategoriesItem();
                        while (dataReader.Read())
                        {

                            foreach (var property in current_record.GetType().GetProperties())
                            {
                                if (DBNull.Value != dataReader[property.Name.ToString()])
                                {
                                    property.SetValue(current_record, dataReader[property.Name.ToString()], null);
                                }
                            }
                            return current_record;
                        }
                    }
                }
                return new SnackItemCategoriesItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new SnackItemCategoriesItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns one page of the category's rows. SQLite reads LIMIT a,b as offset a and count b.
        /// For example, skip 20 and limit 10 yields at most the 21st to 30th matching rows. Every
        /// property of SnackItemCategoriesItem must have a column of the same name in this
        /// projection, or the mapping loop throws and an empty list comes back.
        /// </summary>
        public static List<SnackItemCategoriesItem> LoadRecordsToListPaginated(Int64 skip, Int64 limit,Int64 categoryId)
        {
            try
            {
                // customizable carries the item's name for the sales screen's buttons; the flag
                // itself is read again when an item is picked.
                string query = "SELECT c.id, c.snack_item_categories_id, c.item_id, c.printer_setup_id, c.autoOpenCustomizationScreen, items.name as customizable FROM snack_item_categories_items AS c INNER JOIN items ON c.item_id = items.id WHERE snack_item_categories_id = @categoryId LIMIT @skip,@limit";
                // The numbers are passed as strings, matching the dictionary type DBConnect
                // expects.
                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@skip",skip.ToString()},
                    {"@limit",limit.ToString()},
                    {"@categoryId", categoryId.ToString() }
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        List<SnackItemCategoriesItem> recordsList = new List<SnackItemCategoriesItem>();
                        while (dataReader.Read())
                        {
                            // A new object is created for each row so that list entries do not
                            // share state.
                            SnackItemCategoriesItem current_record = new SnackItemCategoriesItem();
                            foreach (var property in current_record.GetType().GetProperties())
                            {
                                if (DBNull.Value != dataReader[property.Name.ToString()])
                                {
                                    property.SetValue(current_record, dataReader[property.Name.ToString()], null);
                                }
                            }
                            recordsList.Add(current_record);
                        }
                        return recordsList;
                    }
                }
                // When no row matches, or on error, the result is an empty list rather than null.
                return new List<SnackItemCategoriesItem>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new List<SnackItemCategoriesItem>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Counts the rows in one category. Together with the paginated loader, this fixes how many
        /// pages there are. For example, a count of 25 with pages of 10 needs skip values 0, 10 and
        /// 20.
        /// </summary>
        public static Int64 Count(Int64 categoryId)
        {
            try
            {
                Int64 count = 0;
                // The alias 'count' is the key read back below. Renaming one of them without the
                // other makes the lookup throw, and the method then returns 0.
                string query = "SELECT count(" + table_name + ".id) AS 'count' FROM " + table_name + " WHERE snack_item_categories_id = @categoryId";
                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@categoryId", categoryId.ToString()}
                };
                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // The value is converted through its text form, so whatever type the
                            // reader reports is turned into Int64 the same way.
                            count = Convert.ToInt64(dataReader["count"].ToString());
                            break;
                        }
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes every row, because the statement has no WHERE clause. It returns whatever
        /// DBConnect.ExecuteQuery reports, or an empty dictionary on error.
        /// </summary>
        public static Dictionary<string, Int64> TruncateTable()
        {
            try
            {
                string query = "delete from " + table_name;
                return DBConnect.ExecuteQuery(query);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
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
                string query = "INSERT INTO [" + table_name + "](";
                string values = "";
                foreach (var property in classname.GetType().GetProperties())
                {

                    if (skipId && property.Name.ToString() == "id")
                    {
                        continue;
                    }

                    query += "[" + property.Name.ToString() + "], ";
                    values += "@" + property.Name.ToString() + ", ";
                }
                // TrimEnd removes the trailing ", " left after the last column, both in the column
                // list and in the values list.
                return query.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Inserts the whole list inside one transaction, which is committed only after the last
        /// row. It passes skipId false, so each record's own id is written into the id column.
        /// </summary>
        public static Dictionary<string, Int64> InsertBatch(List<SnackItemCategoriesItem> list)
        {
            try
            {
                // An empty list returns a zero result without opening the connection. A null list
                // throws here and ends in the catch with an empty dictionary.
                if (!(list.Count > 0))
                {
                    return new Dictionary<string, long>() {
                        {"inserted_id",0},
                        {"number_of_affected_rows",0}
                    };
                }

                DBConnect.OpenDBConnection();
                // The command is stored in the shared DBConnect.sql_cmd and disposed at the end of
                // the using block. Any other code holding that field sees this command until then.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string query = GetInsertSQLCommand(new SnackItemCategoriesItem(), false);
                    SQLiteTransaction dbTransaction = DBConnect.sql_con.BeginTransaction();
                    foreach (SnackItemCategoriesItem record in list)
                    {
                        DBConnect.sql_cmd.CommandText = query;
                        foreach (var property in record.GetType().GetProperties())
                        {
                            // Every property, including id, is bound by name to the @-placeholder
                            // that GetInsertSQLCommand produced for it.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    dbTransaction.Commit();
                }
                // Both counts are reported as 0 even after rows were written. Failure is signalled
                // only by the empty dictionary that the catch returns.
                return new Dictionary<string, long>() {
                    {"inserted_id",0},
                    {"number_of_affected_rows",0}
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The pattern filters on the MajorSelections and DefaultIngredients aliases. Those exist
        /// only inside the grouped query of GetDataGridSQL. For example, searchKey "fries" gives
        /// HAVING (MajorSelections like '%fries%' OR DefaultIngredients like '%fries%').
        /// </summary>
        public static string GetHavingSQL(string searchKey)
        {
            try
            {
                // The key is written straight into a quoted LIKE literal rather than bound as a
                // parameter. Because of that, it is first passed through
                // StringManipulation.EscapeSingleQuote.
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                return " HAVING (MajorSelections like '%" + searchKey + "%' OR DefaultIngredients like '%" + searchKey + "%')";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// This condition refers to items.name and printer_setup.description. It therefore needs
        /// the items and printer_setup joins that GetInnerJoinSQL adds.
        /// </summary>
        public static string GetSearchSQL(string searchKey)
        {
            try
            {
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                return " (items.name like '%" + searchKey + "%' OR printer_setup.description like '%" + searchKey + "%')";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The fragment refers to the alias citems, so the caller's FROM clause must name
        /// snack_item_categories_items AS citems. The INNER JOIN drops rows whose item_id has no
        /// item. The LEFT JOIN keeps rows that have no printer setup and gives them a NULL
        /// description.
        /// </summary>
        public static string GetInnerJoinSQL(bool joinMajorSelectionsAndDefaultItems)
        {
            try
            {
                string query = " INNER JOIN items ON items.id = citems.item_id " +
                " LEFT JOIN printer_setup ON printer_setup.id = citems.printer_setup_id ";
                // The major selection and default ingredient joins multiply the rows per record.
                // They are only wanted by a query that groups them back together, such as
                // GetDataGridSQL.
                if (joinMajorSelectionsAndDefaultItems)
                {
                    query += " LEFT JOIN snack_item_categories_items_major_selections AS ms ON ms.snack_item_categories_items_id = citems.id " +
                    " LEFT JOIN snack_item_categories_items_default_ingredients AS di ON di.snack_item_categories_items_id = citems.id ";
                }

                return query;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds the grid query for one category. A row with no printer shows 'Print Only On
        /// Receipt', and each flag stored as '1' shows Yes, otherwise No. GROUP_CONCAT(DISTINCT
        /// ...) turns the joined selections and ingredients into comma-separated text. The
        /// categoryId is written into the SQL as a number.
        /// </summary>
        public static string GetDataGridSQL(string searchKey,long categoryId)
        {
            try
            {
                string query = "SELECT "
                     + " citems.id, items.name, "
                     + " (CASE WHEN printer_setup.description IS NULL THEN 'Print Only On Receipt' ELSE printer_setup.description END) AS description, "
                     + " (CASE WHEN citems.customizable = '1' THEN 'Yes' ELSE 'No' END) AS customizableString, "
                     + " (CASE WHEN citems.autoOpenCustomizationScreen = '1' THEN 'Yes' ELSE 'No' END) AS AutoOpenCustomizationScreenString, "
                     + " GROUP_CONCAT(DISTINCT(ms.description)) AS MajorSelections, GROUP_CONCAT(DISTINCT(di.description)) AS DefaultIngredients "
                     + " FROM snack_item_categories_items AS citems " + GetInnerJoinSQL(true) + " WHERE citems.snack_item_categories_id = " + categoryId.ToString() + " ";

                // Grouping folds the rows produced by the two left joins. For example, 2 major
                // selections and 3 default ingredients give 6 joined rows for one record. These
                // become one row, with MajorSelections holding the two descriptions joined by a
                // comma, and DISTINCT removes the repeats that the cross product creates.
                query += " GROUP BY items.id, ms.snack_item_categories_items_id, di.snack_item_categories_items_id ";

                // An empty key leaves the query unfiltered.
                if (searchKey != "")
                {
                    // The text becomes HAVING (...) OR (items.name like ... OR
                    // printer_setup.description like ...). The column search is therefore joined
                    // to the HAVING condition by OR.
                    query += " " + GetHavingSQL(searchKey) + " OR " + GetSearchSQL(searchKey);
                }

                // ORDER BY must come after the optional HAVING text, so it is appended last.
                query += " ORDER BY items.name";
                return query;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Only returns SQL text for every row ordered by id. The method does not run the query.
        /// </summary>
        public static string GetComboSQL()
        {
            try
            {
                string query = "SELECT * FROM " + table_name + " ORDER BY " + table_name + ".id";
                return query;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes the single row with this id through a bound parameter. It returns
        /// DBConnect.ExecuteQuery's result, or an empty dictionary on error.
        /// </summary>
        public static Dictionary<string, Int64> DeleteRecord(Int64 id)
        {
            try
            {

                string query = "delete from [" + table_name + "] ";
                query += "where id = @id";
                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@id",id.ToString()}
                };
                return DBConnect.ExecuteQuery(query, queryValues);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// True when any row other than withoutRecordId has this item_id. The WHERE clause has no
        /// category condition, so a row in any category counts. Passing the id of the record being
        /// edited keeps it from matching itself.
        /// </summary>
        public static bool ItemExistsForSameCategory(long itemId, long withoutRecordId)
        {
            try
            {
                bool recordExists = false;
                string query = "SELECT id FROM [" + table_name + "] ";
                query += "WHERE item_id = @itemId AND id <> @withoutRecordId";

                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@itemId",itemId.ToString() },
                    {"@withoutRecordId",withoutRecordId.ToString() }
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    // The answer depends only on whether the reader has any row. No values are
                    // read.
                    if (dataReader.HasRows)
                    {
                        recordExists = true;
                    }
                    else
                    {
                        recordExists = false;
                    }
                    return recordExists;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The same existence test for a caller-named column. The column name is written into the
        /// WHERE text, and the value is bound as a string parameter.
        /// </summary>
        public static bool RecordHasFieldWithValue(string fieldName, string fieldValue, long withoutRecordId)
        {
            try
            {
                bool recordExists = false;
                string query = "SELECT id FROM [" + table_name + "] ";
                query += "WHERE " + fieldName + "=@fieldValue AND id <> @withoutRecordId";

                Dictionary<string, string> queryValues = new Dictionary<string, string>() {
                    {"@fieldValue",fieldValue },
                    {"@withoutRecordId",withoutRecordId.ToString() }
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, queryValues))
                {
                    if (dataReader.HasRows)
                    {
                        recordExists = true;
                    }
                    else
                    {
                        recordExists = false;
                    }
                    return recordExists;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts one record and lets SQLite assign the id, because GetInsertSQLCommand is called
        /// with skipId true. The result holds the new id and the affected row count, for example
        /// inserted_id 42 and number_of_affected_rows 1. An empty dictionary means failure.
        /// </summary>
        public static Dictionary<string, Int64> InsertRecord(SnackItemCategoriesItem record)
        {
            try
            {
                // The connection is opened here because the command is created directly from
                // DBConnect.sql_con rather than through a DBConnect query helper.
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    string query = GetInsertSQLCommand(new SnackItemCategoriesItem(), true);
                    SQLiteTransaction dbTransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = query;

                    foreach (var property in record.GetType().GetProperties())
                    {
                        // The id property is skipped so that the parameters match the INSERT,
                        // which has no @id placeholder.
                        if (property.Name.ToString() != "id")
                        {
                            // NULL is stored only for properties named in the two lists above. A
                            // property whose value is null and which reaches the string check
                            // throws at ToString, and the insert ends in the catch.
                            if ((numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(record)) == 0) || (string_fields_allowed_null.Contains(property.Name) && (string.IsNullOrEmpty(property.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(property.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));
                            }
                        }
                    }

                    Int64 rows_count = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read on the same connection straight after the insert and
                    // before Commit. At that point it reports the row this call just added.
                    Int64 LastRowID64 = DBConnect.sql_con.LastInsertRowId;
                    dbTransaction.Commit();

                    return new Dictionary<string, long>() {
                        {"inserted_id",LastRowID64},
                        {"number_of_affected_rows",rows_count}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Writes every non-id property of the record onto the row selected by the id argument. The
        /// record's own id property is not used. number_of_affected_rows is 1 when that row exists
        /// and 0 when it does not.
        /// </summary>
        public static Dictionary<string, Int64> UpdateRecord(Int64 id, SnackItemCategoriesItem record)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The WHERE id value is built into the SQL text by GetUpdateSQLCommand. Only
                    // the SET values are bound as parameters.
                    string query = GetUpdateSQLCommand(new SnackItemCategoriesItem(), true, id);
                    SQLiteTransaction dbTransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = query;

                    foreach (var property in record.GetType().GetProperties())
                    {
                        if (property.Name.ToString() != "id")
                        {
                            // This applies the same NULL substitution rule as InsertRecord, so a
                            // field that is stored as NULL on insert is also stored as NULL on
                            // update.
                            if ((numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(record)) == 0) || (string_fields_allowed_null.Contains(property.Name) && (string.IsNullOrEmpty(property.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(property.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));
                            }
                        }
                    }

                    Int64 rows_count = DBConnect.sql_cmd.ExecuteNonQuery();
                    Int64 LastRowID64 = DBConnect.sql_con.LastInsertRowId;
                    dbTransaction.Commit();

                    return new Dictionary<string, long>() {
                        {"inserted_id",LastRowID64},
                        {"number_of_affected_rows",rows_count}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(dynamic model, bool skipId, Int64 id)
        {
            try
            {
                string query = "UPDATE [" + table_name + "] SET ";
                foreach (var property in model.GetType().GetProperties())
                {
                    if (skipId && property.Name.ToString() == "id")
                    {
                        continue;
                    }

                    query += "[" + property.Name.ToString() + "] = @" + property.Name.ToString() + ", ";
                }
                // TrimEnd removes the trailing ", " after the last assignment, so the WHERE clause
                // follows directly.
                return query.TrimEnd(' ', ',') + " WHERE id = '" + id + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns up to limit rows, 5000 by default, starting from the first row, as a list of
        /// dictionaries. It lists its columns explicitly instead of mapping them onto
        /// SnackItemCategoriesItem.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSync(string limit = "5000")
        {
            try
            {
                string query = "SELECT id, snack_item_categories_id, item_id, printer_setup_id, customizable, autoOpenCustomizationScreen FROM [" + table_name + "] LIMIT 0,@Limit;";
                // The command is prepared in DBConnect's shared sql_cmd. The text and the @Limit
                // parameter set here are what ExecuteCommandToList then runs.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = query;
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
