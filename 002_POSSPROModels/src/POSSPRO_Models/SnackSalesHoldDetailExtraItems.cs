/*
 * Reads and writes rows of the snack_sales_hold_extra_items SQLite table and maps them to and from
 * SnackSalesHoldDetailExtraItem objects by reflection: each public property name is used as a
 * column name, both when filling an object from a row and when building INSERT and UPDATE text.
 * Reads go through DBConnect.GetDatareaderFromQueryString with a parameter dictionary. Writes
 * either call DBConnect.ExecuteQuery or open the connection shared in DBConnect and assign
 * DBConnect.sql_cmd directly. Every public method closes that shared connection in its finally
 * block. Every method catches any exception, logs it, shows an error box and returns an empty
 * string, object, list or dictionary instead of throwing.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static-only data access for the extra items attached to held snack sale lines; it holds no
    /// instance state, only the shared table name.
    /// </summary>
    public class SnackSalesHoldDetailExtraItems
    {
        /// <summary>
        /// Public and mutable, and read at call time by every query below, so assigning it
        /// redirects all of them to another table.
        /// </summary>
        public static string table_name = "snack_sales_hold_extra_items";
        /// <summary>
        /// Returns one column of the row with the given id as a string. The column name is
        /// bracket-quoted with any ']' doubled, so a name such as a]b becomes [a]]b] and stays one
        /// identifier; the id goes in as a parameter.
        /// </summary>
        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            try
            {
                //string to store the value to be retrieved

                string field_value = "";

                //set up SQL query
                string sql = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM [" + SnackSalesHoldDetailExtraItems.table_name + "] WHERE id = @id";

                //set up parameters
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };

                // The reader is disposed by the using block, while the connection behind it is
                // closed separately in finally.
                using (System.Data.SQLite.SQLiteDataReader datareader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    if (datareader.HasRows)
                    {
                        while (datareader.Read())
                        {
                            // The reader is indexed by the raw name, because the brackets only
                            // quoted the column and the result column keeps its plain name.
                            field_value = datareader[field_to_retreive].ToString();
                            // Only the first matching row is used, so if several rows shared the
                            // id, any row after the first would be ignored.
                            break;
                        }

                    }
                }

                // Empty string when no row matches, and also when the column holds NULL, since
                // DBNull.ToString() returns an empty string.
                return field_value;
            }

            catch (Exception ex)
            {
                // The caller cannot tell this empty string from a missing row or a NULL value; the
                // error is only logged and shown.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK"); return string.Empty;
            }

            finally
            {

                //close connection
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Loads the row with the given id into a new object by copying each public property's
        /// same-named column.
        /// </summary>
        public static SnackSalesHoldDetailExtraItem LoadRecordById(long id)
        {
            try
            {
                //set up SQL query
                string sql = "SELECT * FROM [" + SnackSalesHoldDetailExtraItems.table_name + "] WHERE id = @id";

                //set up parameters
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };

                using (System.Data.SQLite.SQLiteDataReader datareader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    if (datareader.HasRows)
                    {
                        SnackSalesHoldDetailExtraItem snackSalesDetailExtraitems = new SnackSalesHoldDetailExtraItem();

                        while (datareader.Read())
                        {

                            // Every public property needs a column of the same name in SELECT *,
                            // or the reader indexer throws and the catch returns a blank object.
                            foreach (PropertyInfo prop in snackSalesDetailExtraitems.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so those properties keep the defaults
                                // set by the parameterless constructor.
                                if (System.DBNull.Value != datareader[prop.Name.ToString()])
                                {
                                    // SetValue does no type conversion, so each property's type
                                    // must accept the runtime type the reader returns for that
                                    // column.
                                    prop.SetValue(snackSalesDetailExtraitems, datareader[prop.Name.ToString()], null);
                                }


                            }

                            // Returns after the first row, as GetFieldbyid does.
                            return snackSalesDetailExtraitems;

                        }

                    }
                }

                // No row gives the same blank object the catch returns, so to the caller a missing
                // id and a failed query look alike.
                return new SnackSalesHoldDetailExtraItem();

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new SnackSalesHoldDetailExtraItem();
            }

            finally
            {

                //close connection
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns every extra item row for one header, each mapped by the same reflection rules as
        /// LoadRecordById. The query has no ORDER BY, so the list follows whatever order SQLite
        /// returns.
        /// </summary>
        public static List<SnackSalesHoldDetailExtraItem> LoadDetailsByHeaderID(long header_id)
        {
            try
            {

                //set up SQL query
                string sql = "SELECT * FROM [" + SnackSalesHoldDetailExtraItems.table_name + "] WHERE header_id = @header_id";
                

                //set up parameters
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "@header_id", header_id.ToString() }
                };

                using (System.Data.SQLite.SQLiteDataReader datareader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    if (datareader.HasRows)
                    {
                        List<SnackSalesHoldDetailExtraItem> salesDetailExtraItems = new List<SnackSalesHoldDetailExtraItem>();

                        while (datareader.Read())
                        {
                            // A new object per row keeps the list entries independent of one
                            // another.
                            SnackSalesHoldDetailExtraItem salesItem = new SnackSalesHoldDetailExtraItem();

                            foreach (PropertyInfo prop in salesItem.GetType().GetProperties())
                            {
                                if (System.DBNull.Value != datareader[prop.Name.ToString()])
                                {
                                    prop.SetValue(salesItem, datareader[prop.Name.ToString()], null);
                                }

                            }

                            salesDetailExtraItems.Add(salesItem);
                        }

                        return salesDetailExtraItems;
                    }

                }

                // An empty list for a header with no rows, and also from the catch on error, so
                // callers can iterate the result without a null check.
                return new List<SnackSalesHoldDetailExtraItem>();

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<SnackSalesHoldDetailExtraItem>();
            }

            finally
            {

                //close connection
                DBConnect.CloseDBConnection();
            }
        }



        /// <summary>
        /// Removes every row of the table with an unconditional DELETE; the table itself and its
        /// schema stay.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                //set up sql query
                string sql = "delete from " + SnackSalesHoldDetailExtraItems.table_name;

                // Whatever dictionary ExecuteQuery builds is passed straight back to the caller.
                return LorroNia.DBConnect.ExecuteQuery(sql, null);
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }

            finally
            {
                //close connection
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                //get the name of the table
                var sql = "INSERT INTO [" + (SnackSalesHoldDetailExtraItems.table_name) + "](";

                string values = "";


                //loop through all the properties in the class
                foreach (var item in classname.GetType().GetProperties())
                {
                    //dont add column if primary key
                    if (skipId == true && item.Name == "id")
                        continue;

                    // Column list and placeholder list are appended in the same loop, so their
                    // positions always line up.
                    sql += "[" + item.Name + "], ";
                    values += "@" + item.Name + ", ";

                }

                // TrimEnd strips the trailing ", " left by the last property. A model with no
                // public properties would give empty column and value lists.
                return sql.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK"); return string.Empty;
            }

            finally
            {

               
            }

        }

        /// <summary>
        /// insert a batch of records in one transaction
        /// </summary>
        /// <param name="list"></param>
        /// <returns>dictionary:inserted_id and number_of_affected_rows</returns>
        public static Dictionary<string, long> InsertBatch(List<SalesDetailExtraItem> list)
        {
            // Inserts all items inside one transaction on the shared connection, with one command
            // whose text is prepared once. An empty list returns both counts as 0 without opening
            // the connection.
            try
            {
                Dictionary<string, long> return_object = new Dictionary<string, long>()
                {{ "inserted_id",0 },{ "number_of_affected_rows",0}
                };


                // The early return still runs finally, so CloseDBConnection is called even though
                // OpenDBConnection was not.
                if (!(list.Count > 0))
                {
                    return return_object;
                }

                //open connection
                DBConnect.OpenDBConnection();

                //set up SQL command
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The INSERT text comes from a SnackSalesHoldDetailExtraItem template, while
                    // parameters are named from each list item's own properties, so those names
                    // must match the template's placeholders.
                    string sql = SnackSalesHoldDetailExtraItems.GetInsertSQLCommand(new SnackSalesHoldDetailExtraItem(), true);

                    // All rows commit together at Commit; an exception before it jumps to the
                    // catch, so no part of the batch is committed.
                    System.Data.SQLite.SQLiteTransaction t = DBConnect.sql_con.BeginTransaction();

                    foreach (SalesDetailExtraItem item in list)
                    {
                        //set up SQL
                        DBConnect.sql_cmd.CommandText = sql;

                        foreach (PropertyInfo prop in item.GetType().GetProperties())
                        {
                            if (prop.Name.ToString() != "id")
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                            }

                        }



                        // Runs the insert once for each item, inside the open transaction.
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    t.Commit();
                }

                return return_object;

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();

            }
            finally
            {
                //close connection
                DBConnect.CloseDBConnection();
            }
        }



        /// <summary>
        /// insert one record
        /// </summary>
        /// <param name="snackSalesHoldDetailExtraItem"></param>
        /// <returns>dictionary:inserted_id and number_of_affected_rows</returns>
        public static Dictionary<string, long> InsertRecord(SnackSalesHoldDetailExtraItem snackSalesHoldDetailExtraItem)
        {
            // Inserts one object, leaving out its id property, and reports the new rowid and the
            // affected row count. A successful insert of one row returns, for example, inserted_id
            // 42 and number_of_affected_rows 1.
            try
            {
                //local variables
                long affected_rows;
                long last_inserted_id;

                //open connection
                DBConnect.OpenDBConnection();

                //set up SQL command
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId true removes id from both the column list and the parameters, so
                    // SQLite assigns the key.
                    string sql = SnackSalesHoldDetailExtraItems.GetInsertSQLCommand(new SnackSalesHoldDetailExtraItem(), true);

                    System.Data.SQLite.SQLiteTransaction t = DBConnect.sql_con.BeginTransaction();

                    //set up SQL
                    DBConnect.sql_cmd.CommandText = sql;

                    // One parameter per non-id property, named to match the placeholders built by
                    // GetInsertSQLCommand.
                    foreach (PropertyInfo prop in snackSalesHoldDetailExtraItem.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(snackSalesHoldDetailExtraItem)));
                        }

                    }

                    //execute query
                    affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();

                    //get the inserted id
                    last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    // LastInsertRowId is read before Commit, on the same connection, so it is the
                    // rowid of this insert.
                    t.Commit();

                    //return array
                    Dictionary<string, long> return_object = new Dictionary<string, long>()
                    {
                        {"inserted_id",last_inserted_id}
                    ,{ "number_of_affected_rows",affected_rows}
                    };

                    return return_object;
                }

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                // On failure the dictionary has no keys, so indexing inserted_id would throw
                // KeyNotFoundException; TryGetValue avoids that.
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK"); return new Dictionary<string, long>() { };

            }

            finally
            {
                //close connection
                DBConnect.CloseDBConnection();


            }
        }
        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                //get the name of the table
                var sql = "UPDATE [" + SnackSalesHoldDetailExtraItems.table_name + "] SET ";


                //loop through all the properties in the class
                foreach (var item in model.GetType().GetProperties())
                {
                    //dont add column if primary key
                    if (skipId == true && item.Name == "id")
                        continue;

                    // Each column is bracket-quoted and paired with a placeholder of the same
                    // name.
                    string field_with_ms_access_bracket = "[" + item.Name + "] = @" +  item.Name.ToString();

                     sql += field_with_ms_access_bracket +", ";

                }

                // TrimEnd drops the trailing ", " before the WHERE clause is added.
                return sql.TrimEnd(' ', ',') +  " WHERE id = '" + id.ToString() + "'";

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK"); return string.Empty;
            }

            finally
            {
              
                
            }

        }

        /// <summary>
        /// Update one record
        /// This function will execute a SQLite query and then return and object that will contain 2 different values i.e. insert_id & number_of_affected_rows
        /// </summary>
        /// <param name="id"></param>
        /// <param name="snackSalesHoldDetailExtraItem"></param>
        /// <returns></returns>
        public static Dictionary<string, long> UpdateRecord(long id, SnackSalesHoldDetailExtraItem snackSalesHoldDetailExtraItem)
        {
            // Overwrites every non-id column of the row with the given id using the object's
            // property values. The object's own id property is ignored, so the row is chosen only
            // by the id argument.
            try
            {
                //local variables
                long affected_rows;
                long last_inserted_id;

                //open connection
                DBConnect.OpenDBConnection();

                //set up SQL command
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The id argument goes only into the WHERE text; a new template object
                    // supplies the column names.
                    string sql = SnackSalesHoldDetailExtraItems.GetUpdateSQLCommand(new SnackSalesHoldDetailExtraItem(), true, id);

                    System.Data.SQLite.SQLiteTransaction t = DBConnect.sql_con.BeginTransaction();

                    //set up SQL
                    DBConnect.sql_cmd.CommandText = sql;

                    // Parameters come from the object being saved and must match the template's
                    // placeholders one for one.
                    foreach (PropertyInfo prop in snackSalesHoldDetailExtraItem.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(snackSalesHoldDetailExtraItem)));
                        }

                    }

                    //execute query
                    affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();

                    //get the inserted id
                    last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    // The update is committed before the result dictionary is built, and
                    // number_of_affected_rows is 0 when no row has that id.
                    t.Commit();

                    //return array
                    Dictionary<string, long> return_object = new Dictionary<string, long>()
                    {
                        {"inserted_id",last_inserted_id}
                    ,{ "number_of_affected_rows",affected_rows}
                    };

                    return return_object;
                }

            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>() { };

            }

            finally
            {
                //close connection
                DBConnect.CloseDBConnection();


            }
        }
        /// <summary>
        /// Deletes every extra item row belonging to one header; the header_id is written into the
        /// SQL text as a quoted literal, not passed as a parameter.
        /// </summary>
        public static Dictionary<string, long> DeleteRecordsByHeaderId(long header_id)
        {
            try
            {
                //set up sql query
                string sql = "delete from [" + SnackSalesHoldDetailExtraItems.table_name + "] where header_id = '" + header_id.ToString() + "'";

                return LorroNia.DBConnect.ExecuteQuery(sql, null);
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }

            finally
            {
                //close connection
                DBConnect.CloseDBConnection();
            }
        }

    }
}
