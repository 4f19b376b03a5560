using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace POSSPRO_Models
{
    public class SnackItemCategoriesItemsQuickNotes
    {
        /// <summary>
        /// The table name is concatenated into SQL throughout this class, so it must remain a plain
        /// identifier.
        /// </summary>
        public static string table_name = "snack_item_categories_items_quick_notes";
        public static string numeric_fields_allowed_null = "";
        public static string string_fields_allowed_null = "";

        /// <summary>
        /// Only allows plain column names to be put into the SQL.
        /// </summary>
        private static string ValidateFieldName(string fieldName)
        {
            // Only letters, digits, underscore, dot and square brackets are allowed. For example,
            // "description" and "[t].description" pass, while "id; drop" fails on the space and
            // the semicolon. Null input throws ArgumentException from Regex.IsMatch, and the
            // caller's catch block handles it.
            if (!Regex.IsMatch(fieldName, @"^[A-Za-z0-9_.\[\]]+$"))
            {
                // Callers invoke this inside their try blocks, so a rejected name is logged and
                // shown like any other error, and the caller returns its default value.
                throw new ArgumentException("Invalid field name: " + fieldName);
            }
            return fieldName;
        }

        // <summary>
        ///This is used to get a field form a record, if you know it's ID.
        /// <param name="field_to_retreive">The name of the field you want to retreive form the database.</param>
        /// <param name="id">The record id.</param>
        /// <returns>String</returns>
        public static string GetFieldById(string field_to_retreive, long id)
        {
            try
            {
                string retreived_field = "";
                // The column name cannot be a parameter, so it is spliced into the SQL after
                // validation. The id itself is still bound as @id.
                string sqlstringline = "select " + ValidateFieldName(field_to_retreive) + " from [" + SnackItemCategoriesItemsQuickNotes.table_name + "] where id = @id";
                Dictionary<string, string> search_terms = new Dictionary<string, string>()
                {
                    {"@id", id.ToString()}
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sqlstringline, search_terms))
                {
                    //If the supplied id matches an id in the table
                    if (reader.HasRows)
                    {
                        //Get the first id - there should be only one.
                        while (reader.Read())
                        {
                            // The column is read back by the same name given in the SELECT. A
                            // qualified name such as "t.description" may not match the reader's
                            // column name and would throw, ending up in the catch block.
                            retreived_field = reader[field_to_retreive].ToString();
                            // Only the first matching row is used. If no row matches, the result
                            // stays an empty string, the same value returned on error.
                            break;
                        }
                    }
                }

                //Return the field.
                return retreived_field;
            }
            catch (Exception e)
            {
                //Log the error and display to the user.
                Log.LogError(e);
                // Errors are not rethrown. The user sees a message box and the caller gets the
                // default value, so an empty string cannot tell "not found" apart from "failed".
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }

        // <summary>
        /// Seach the table for a record that has the supplied field having the supplied value(exact match). Return the id of the first record found.
        ///  <param name="fieldToFilter">The name of the field you want to test against.</param>
        /// <param name="value">The value to match, this is exact match.</param>
        /// <returns>Long</returns>
        /// </summary>
        //
        public static long GetIdByFieldValue(string fieldToFilter, string value)
        {
            try
            {
                // 0 is returned both when no row matches and when an exception occurs.
                long id = 0;
                string sqlstringline = "select id from [" + SnackItemCategoriesItemsQuickNotes.table_name + "] where " + ValidateFieldName(fieldToFilter) + " = @Value";
                Dictionary<string, string> search_terms = new Dictionary<string, string>()
                {
                    {"@Value", value}
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sqlstringline, search_terms))
                {
                    //If the supplied id matches an id in the table
                    if (reader.HasRows)
                    {
                        //Get the first id - there should be only one.
                        while (reader.Read())
                        {
                            id = Convert.ToInt64(reader["id"]);
                            break;
                        }
                    }
                }

                //Return the id.
                return id;
            }
            catch (Exception e)
            {
                //Log the error and display to the user.
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return 0;    
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// This is used to load one record by ID.
        /// <returns> the Record class, or new Record() for no found record and/or we have an exception.</returns>
        /// </summary>
        public static SnackItemCategoriesItemsQuickNote LoadRecordById(long id)
        {
            try
            {
                string sqlstringline = "select * from [" + SnackItemCategoriesItemsQuickNotes.table_name + "] where id = @id";
                Dictionary<string, string> search_terms = new Dictionary<string, string>()
                {
                    {"@id", id.ToString()}
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sqlstringline, search_terms))
                {
                    //If the supplied id matches an id in the table
                    if (reader.HasRows)
                    {
                        //Returning the first record - there should in theory be only one instance so this is fine.
                        SnackItemCategoriesItemsQuickNote vals = new SnackItemCategoriesItemsQuickNote();
                        while (reader.Read())
                        {
                            // Each public property is filled from the reader column of the same
                            // name. A property with no matching column makes the reader throw, so
                            // the catch block returns an empty record.
                            foreach (var prop in vals.GetType().GetProperties())
                            {
                                // A DBNull column leaves the property at its default value.
                                // Assigning DBNull to a typed property would throw.
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    // The reader's value is assigned without conversion. The
                                    // property type must match the type SQLite returns for the
                                    // column, for example long for INTEGER.
                                    prop.SetValue(vals, reader[prop.Name.ToString()], null);
                                }
                            }
                            // The loop returns after the first row, so any duplicates are ignored.
                            return vals;
                        }
                    }
                }
                //Default return for no found record.
                return new SnackItemCategoriesItemsQuickNote();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new SnackItemCategoriesItemsQuickNote();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// This is used to load all the records to a record list, which can then be data bound.
        /// <returns>List of the Record class.</returns>
        /// </summary>
        public static List<SnackItemCategoriesItemsQuickNote> LoadAllRecordsToList(long itemId)
        {
            try
            {
                // itemId is a long, so concatenating it cannot inject SQL. The results are sorted
                // by description for display.
                string sqlstringline = "SELECT * FROM [" + SnackItemCategoriesItemsQuickNotes.table_name + "] WHERE [" + SnackItemCategoriesItemsQuickNotes.table_name + "].snack_item_categories_items_id = " + itemId.ToString() + " ORDER BY description ";
                using (var reader = DBConnect.GetDatareaderFromQueryString(sqlstringline))
                {
                    //If there are records in the table
                    if (reader.HasRows)
                    {
                        List<SnackItemCategoriesItemsQuickNote> all_records = new List<SnackItemCategoriesItemsQuickNote>();
                        while (reader.Read())
                        {
                            SnackItemCategoriesItemsQuickNote vals = new SnackItemCategoriesItemsQuickNote();
                            foreach (var prop in vals.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(vals, reader[prop.Name.ToString()], null);
                                }
                            }
                            all_records.Add(vals);
                        }
                        return all_records;
                    }
                    else
                    {
                        // An empty list is returned when there are no rows or when an error
                        // occurs. Null is never returned.
                        return new List<SnackItemCategoriesItemsQuickNote>();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new List<SnackItemCategoriesItemsQuickNote>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// This is used to load one record by string.
        /// </summary>
        public static SnackItemCategoriesItemsQuickNote LoadRecordByStringValue(string stringFieldToFilter, string stringValue)
        {
            try
            {
                // The field name is validated and inlined, while the value is bound as a
                // parameter, so any text can be matched exactly.
                string sqlstringline = "select * from [" + SnackItemCategoriesItemsQuickNotes.table_name + "] where " + ValidateFieldName(stringFieldToFilter) + " = @stringValue";
                Dictionary<string, string> search_terms = new Dictionary<string, string>()
                {
                    {"@stringValue", stringValue}
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sqlstringline, search_terms))
                {
                    //If the supplied field name has the string value
                    if (reader.HasRows)
                    {
                        //Returning the first record - there should in theory be only one instance so this is fine.
                        SnackItemCategoriesItemsQuickNote vals = new SnackItemCategoriesItemsQuickNote();
                        while (reader.Read())
                        {
                            foreach (var prop in vals.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(vals, reader[prop.Name.ToString()], null);
                                }
                            }
                            return vals;
                        }
                    }
                }
                //Default return for no found record.
                return new SnackItemCategoriesItemsQuickNote();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new SnackItemCategoriesItemsQuickNote();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Truncates the current table.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            //WARNING - ONLY USE FOR SYNCHRONISATION IN CERTAIN TABLES
            try
            {
                // This deletes every row of the table with no WHERE clause. The table_name is
                // inlined without brackets.
                string sqlstringline = "delete from " + SnackItemCategoriesItemsQuickNotes.table_name;
                return DBConnect.ExecuteQuery(sqlstringline, null);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// The columns and parameter names are built from the public properties of classname. The
        /// record class's property names must therefore match the table's column names exactly.
        /// </summary>
        private static string GetInsertSQLCommand(object classname, bool skipId)
        {
            try
            {
                string sqlstringline = "INSERT INTO [" + SnackItemCategoriesItemsQuickNotes.table_name + "](";
                string sqlstring_values = "";


                //Loop through the property fields to create string of fields
                foreach (var prop in classname.GetType().GetProperties())
                {
                    //Standard field name
                    if (!(skipId && prop.Name.ToString() == "id"))
                    {
                        // Property names are bracketed and not passed through ValidateFieldName.
                        // They come from the class definition, not from user input.
                        sqlstringline += "[" + prop.Name.ToString() + "], ";
                        sqlstring_values += "@" + prop.Name.ToString() + ", ";
                    }
                }
                // The trailing ", " is trimmed from both lists. With properties id and description
                // this builds "INSERT INTO [...]([id], [description]) VALUES (@id, @description)".
                return sqlstringline.TrimEnd(' ', ',') + ") VALUES (" + sqlstring_values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
        }


        /// <summary>
        /// Inserts an array list into the database. Must be all of the same type of class.
        /// <param name="list">The records to insert.</param>
        /// <returns>Dictionary of ExecuteQuery - inserted_id and number_of_affected_rows</returns>
        /// </summary>
        //
        public static Dictionary<string, long> InsertBatch(List<SnackItemCategoriesItemsQuickNote> list)
        {
            //WARNING - ONLY USE FOR SYNCHRONISATION IN CERTAIN TABLES
            try
            {
                //If there are no records to process, return empty result.
                if (!(list.Count > 0))
                {
                    // An empty list returns early, before any connection is opened.
                    return new Dictionary<string, long>()
                    {
                        {"inserted_id", 0},
                        {"number_of_affected_rows", 0}
                    };
                }

                //Ensure we open a connection to the database
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId is false here, so the id column is inserted as well. This keeps the
                    // ids from the synchronisation source rather than letting SQLite assign new
                    // ones.
                    string sqlstringline = SnackItemCategoriesItemsQuickNotes.GetInsertSQLCommand(new SnackItemCategoriesItemsQuickNote(), false);

                    //Prepare
                    using (var transaction = DBConnect.sql_con.BeginTransaction())
                    {
                        foreach (SnackItemCategoriesItemsQuickNote item in list)
                        {
                            DBConnect.sql_cmd.CommandText = sqlstringline;
                            foreach (var prop in item.GetType().GetProperties())
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                            }
                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }

                    // This always returns zeros for both keys. Callers cannot use it to learn how
                    // many rows were written.
                    return new Dictionary<string, long>()
                    {
                        {"inserted_id", 0},
                        {"number_of_affected_rows", 0}
                    };
                }
            }
            catch (Exception e)
            {
                //Log the error and clean
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }

        // <summary>
        /// This is used to get the search condition on the description. You would want to append this to a where statement.
        ///  <param name="searchKey">The text to search for.</param>
        /// <returns>String</returns>
        /// </summary>

        public static string GetSearchSQL(string searchKey)
        {
            try
            {
                //Don't allow any sql commands to be put into the search string.
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);

                // The condition is qualified with the table name so it can be ANDed onto
                // GetDataGridSQL and Count. For example, searchKey "tea" gives "
                // (snack_item_categories_items_quick_notes.description like '%tea%')".
                return " (" + SnackItemCategoriesItemsQuickNotes.table_name + ".description like '%" +  searchKey + "%')";
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }


      


        // <summary>
        /// This is used to get all of the records for a Datagrid.
        ///  <param name="searchKey">Optional text to search the description for.</param>
        /// <returns>String</returns>
        /// </summary>
        public static string GetDataGridSQL(long snackItemCategoriesItemsId, string searchKey = "")
        {
            try
            {
                string sqlstringline;

                // This only builds the SQL string and does not run it. The finally block still
                // calls CloseDBConnection.
                sqlstringline = "SELECT * FROM " + SnackItemCategoriesItemsQuickNotes.table_name +
                                " WHERE " + SnackItemCategoriesItemsQuickNotes.table_name +
                                ".snack_item_categories_items_id = " + snackItemCategoriesItemsId.ToString() +
                                " ";

                //Search Key
                if (searchKey != "")
                {
                    sqlstringline += " AND " + GetSearchSQL(searchKey);
                }

                sqlstringline += " ORDER BY " + SnackItemCategoriesItemsQuickNotes.table_name + ".description";

                return sqlstringline;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// This is used to get the datagrid record count. This is for display within the datagrid.
        /// </summary>
        public static long Count(long snackItemCategoriesItemsId, string searchKey = "")
        {
            try
            {
                long count = 0;
                string sqlstringline;

                // return count only.
                sqlstringline = "SELECT COUNT(" + SnackItemCategoriesItemsQuickNotes.table_name + ".id) AS 'count' " + 
                                " FROM " + SnackItemCategoriesItemsQuickNotes.table_name + 
                                " WHERE " + SnackItemCategoriesItemsQuickNotes.table_name + ".snack_item_categories_items_id = " + snackItemCategoriesItemsId.ToString() + 
                                " ";

                //Search Key
                if (searchKey != "" && searchKey != null)
                {
                    sqlstringline += " AND " + GetSearchSQL(searchKey);
                }

                using (var reader = DBConnect.GetDatareaderFromQueryString(sqlstringline))
                {
                    //Records in the table
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // The COUNT column is aliased as 'count' so it can be read by name.
                            // COUNT always returns one row, so 0 remains only on error.
                            count = Convert.ToInt64(reader["count"].ToString());
                            break;
                        }
                    }
                }
                return count;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return 0;
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }


        // <summary>
        /// This is used to get all of the records for a Combobox. You would want to append a where statement to this SQL.
        /// <returns>String</returns>
        /// </summary>
        public static string GetComboSQL()
        {
            try
            {
                // No WHERE or LIMIT is included, and the ORDER BY is already attached. A caller
                // adding a filter has to place it before the ORDER BY.
                string sqlstringline = "SELECT * FROM " + SnackItemCategoriesItemsQuickNotes.table_name + " ORDER BY " + SnackItemCategoriesItemsQuickNotes.table_name + ".description";
                return sqlstringline;
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }

        // <summary>
        /// This is used to delete a single record from the database by ID. 
        /// <param name="id">The id of the record</param>
        /// <returns>Dictionary of ExecuteQuery - inserted_id and number_of_affected_rows</returns>
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {

                string sqlstringline = "delete from [" + SnackItemCategoriesItemsQuickNotes.table_name + "] where id = @id";
                Dictionary<string, string> search_terms = new Dictionary<string, string>()
                {
                    {"@id", id.ToString()}
                };
                // The returned dictionary holds inserted_id and number_of_affected_rows. An empty
                // dictionary means the delete failed.
                return DBConnect.ExecuteQuery(sqlstringline, search_terms);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }

        // <summary>
        /// This is used to delete all of the Snack Restaurant items quick note records for a Snack Restaurant item category items record
        /// <param name="itemsCategoriesItemId">The id of the Snack Restaurant items category items record</param>
        /// <returns>Dictionary of ExecuteQuery - inserted_id and number_of_affected_rows</returns>
        /// </summary>
        public static Dictionary<string, long> DeleteRecordsForSnackRestaurantItemsCategoriesItem(long itemsCategoriesItemId)
        {
            try
            {

                // This removes every quick note for one item in a single statement. It is meant to
                // be used when the parent item is deleted.
                string sqlstringline = "delete from [" + SnackItemCategoriesItemsQuickNotes.table_name + "] where snack_item_categories_items_id = @itemsCategoriesItemId";
                Dictionary<string, string> search_terms = new Dictionary<string, string>()
                {
                    {"@itemsCategoriesItemId", itemsCategoriesItemId.ToString()}
                };
                return DBConnect.ExecuteQuery(sqlstringline, search_terms);
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }


        // <summary>
        /// This is used to check if a record field has a value. This is used for unique key validation.
        /// <param name="fieldName">The field name to check for</param>
        /// <param name="fieldValue">The object to check the field against</param>
        /// <param name="withoutRecordId">The record we might not want to include in the search (typically used for edit).</param>
        /// <returns>Boolean</returns>
        /// </summary>
        public static bool RecordHasFieldWithValue(string fieldName, string fieldValue, long snackItemCategoriesItemsId, long withoutRecordId)
        {
            try
            {
                bool returnValue = false;
                // The check is limited to one item's notes and excludes withoutRecordId. When
                // editing, pass the record's own id so the record does not clash with itself. When
                // adding, pass 0 if no row has id 0.
                String sqlstringline = "SELECT id FROM [" + SnackItemCategoriesItemsQuickNotes.table_name + "] " +
                                       "WHERE " + ValidateFieldName(fieldName) + "=@fieldValue AND snack_item_categories_items_id = @snackItemCategoriesItemsId AND id <> @withoutRecordId";
                Dictionary<string, string> search_terms = new Dictionary<string, string>()
                {
                    {"@fieldValue", fieldValue},
                    {"@withoutRecordId", withoutRecordId.ToString()},
                    {"@snackItemCategoriesItemsId", snackItemCategoriesItemsId.ToString()}
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sqlstringline, search_terms))
                {
                    //If the supplied id matches an id in the table
                    if (reader.HasRows)
                    {
                        // Only whether any row exists matters, so no row is read.
                        returnValue = true;
                    }
                    else
                    {

                        returnValue = false;
                    }

                    return returnValue;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                // On error this returns false, which reads as "value not taken".
                return false;
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }


        // <summary>
        /// This is used to insert a record to the table.
        /// <param name="record">Instance of the Record Class containing the data required to insert.</param>
        /// <returns>Dictionary of ExecuteQuery - inserted_id and number_of_affected_rows</returns>
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SnackItemCategoriesItemsQuickNote record)
        {
            try
            {
                //Ensure we open a connection to the database
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The column list comes from a fresh record but the values come from the
                    // record passed in. Both have the same properties, so every @name placeholder
                    // gets a parameter.
                    string sqlstringline = SnackItemCategoriesItemsQuickNotes.GetInsertSQLCommand(new SnackItemCategoriesItemsQuickNote(), true);

                    //Prepare
                    using (var transaction = DBConnect.sql_con.BeginTransaction())
                    {
                        DBConnect.sql_cmd.CommandText = sqlstringline;
                        foreach (var prop in record.GetType().GetProperties())
                        {
                            if (prop.Name.ToString() != "id")
                            {
                                // A value is sent as NULL when its name appears in
                                // numeric_fields_allowed_null and it converts to zero, or when it
                                // appears in string_fields_allowed_null and its text is empty or
                                // whitespace. Otherwise the property value is bound as it is.
                                if (
                                    (SnackItemCategoriesItemsQuickNotes.numeric_fields_allowed_null.Contains(prop.Name)
                                     && Convert.ToDouble(prop.GetValue(record)) == 0) ||
                                    (SnackItemCategoriesItemsQuickNotes.string_fields_allowed_null.Contains(prop.Name)
                                     && (string.IsNullOrEmpty(prop.GetValue(record).ToString()) ||
                                         string.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                                {
                                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                                }
                                else
                                {
                                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                                }
                            }
                        }

                        // The command, the transaction and the id read all use the shared
                        // DBConnect.sql_con. They must stay on that one connection until the
                        // finally block closes it.
                        long NumberOfAffectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                        // The row id is read before the commit, on the same connection that ran
                        // the insert, so it belongs to this INSERT.
                        long LastInsertedRowId = DBConnect.sql_con.LastInsertRowId;

                        transaction.Commit();

                        return new Dictionary<string, long>()
                        {
                            {"inserted_id", LastInsertedRowId},
                            {"number_of_affected_rows", NumberOfAffectedRows}
                        };
                    }
                }
            }
            catch (Exception e)
            {
                //Log the error and clean
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }


        // <summary>
        /// This is used to Update a record to the table.
        /// <param name="id">The id of the record to update</param>
        /// <param name="record">Instance of the Record Class containing the data required to insert.</param>
        /// <returns>Dictionary of ExecuteQuery - inserted_id and number_of_affected_rows</returns>
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, SnackItemCategoriesItemsQuickNote record)
        {
            try
            {
                //Ensure we open a connection to the database
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId is true, so id is never in the SET list and cannot be changed. The id
                    // itself is inlined as a quoted literal in the WHERE clause.
                    string sqlstringline = SnackItemCategoriesItemsQuickNotes.GetUpdateSQLCommand(new SnackItemCategoriesItemsQuickNote(), true, id);

                    //Prepare
                    using (var transaction = DBConnect.sql_con.BeginTransaction())
                    {
                        DBConnect.sql_cmd.CommandText = sqlstringline;
                        foreach (var prop in record.GetType().GetProperties())
                        {
                            if (prop.Name.ToString() != "id")
                            {
                                // The same NULL rule as in InsertRecord applies here, so that an
                                // insert and an update of the same record store the same values.
                                if (
                                    (SnackItemCategoriesItemsQuickNotes.numeric_fields_allowed_null.Contains(prop.Name)
                                     && Convert.ToDouble(prop.GetValue(record)) == 0) ||
                                    (SnackItemCategoriesItemsQuickNotes.string_fields_allowed_null.Contains(prop.Name)
                                     && (string.IsNullOrEmpty(prop.GetValue(record).ToString()) ||
                                         string.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))))
                                {
                                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                                }
                                else
                                {
                                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                                }
                            }
                        }

                        long NumberOfAffectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                        long LastInsertedRowId = DBConnect.sql_con.LastInsertRowId;

                        transaction.Commit();

                        return new Dictionary<string, long>()
                        {
                            {"inserted_id", LastInsertedRowId},
                            {"number_of_affected_rows", NumberOfAffectedRows}
                        };
                    }
                }
            }
            catch (Exception e)
            {
                //Log the error and clean
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// This is used to get the update SQL command. This may be used in other methods.
        /// </summary>
        private static string GetUpdateSQLCommand(object model, bool skipId, long id)
        {
            try
            {
                string sqlstringline = "UPDATE [" + SnackItemCategoriesItemsQuickNotes.table_name + "] SET ";

                //Loop through the property fields to create string of fields
                foreach (var prop in model.GetType().GetProperties())
                {
                    //Standard field name
                    if (!(skipId && prop.Name.ToString() == "id"))
                    {
                        sqlstringline += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                    }
                }
                // A long's ToString holds only digits and a minus sign, so the quoted literal
                // cannot break out of the statement. For example, id 42 gives "... WHERE id =
                // '42'".
                return sqlstringline.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return string.Empty;
            }
        }

        /// <summary>
        /// This is used to get the records for synchronisation WAN side, limited to the supplied number of records.
        /// <returns>List of the Synchronisation Record class.</returns>
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSync(string limit = "5000")
        {
            try
            {
                // Only the columns needed for synchronisation are selected, and at most limit rows
                // are returned from offset 0. The order is not fixed because there is no ORDER BY.
                string sqlstringline = "SELECT id, snack_item_categories_items_id, description " +
                                       "FROM [" + SnackItemCategoriesItemsQuickNotes.table_name + "] " +
                                       "LIMIT 0," + "@Limit" + ";";
                // The command is built on the shared DBConnect.sql_cmd, so this must not overlap
                // with another use of that command.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sqlstringline;
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception e)
            {
                Log.LogError(e);
                Message.Show(null, e.ToString(), 
                    "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name,
                    MessageBoxButton.OK, MessageBoxImage.Hand, "OK");
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                //Ensure we close the connection to the database
                DBConnect.CloseDBConnection();
            }
        }
    }
}
