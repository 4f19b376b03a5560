/*
 * Reads and writes rows of the stock_mvtdetails_extra_items SQLite table as SalesDetailExtraItem
 * objects, matching columns to the object's public properties by name through reflection. Reads go
 * through LorroNia.DBConnect's data reader helper with @-parameters. Inserts and updates open the
 * shared connection, assign the shared sql_cmd and run inside a transaction. Two private builders
 * generate the INSERT and UPDATE text from the property list, and the parameter names they emit
 * must match the ones the callers add. Every public method logs failures, shows an error dialog,
 * returns an empty or default-constructed result, and closes the shared connection in its finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SQLite = System.Data.SQLite;

namespace POSSPRO_Models
{
    public class SalesDetailExtraItems
    {
        /// <summary>
        /// Names the table that every query in this class targets; it is spliced into the SQL text,
        /// so it must stay a valid SQLite identifier.
        /// </summary>
        public static string table_name = "stock_mvtdetails_extra_items";

        //get a field from db
        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            try
            {
                string result = "";

                // The column name cannot be a parameter, so it is bracket-quoted with any ']'
                // doubled; for example a field a]b becomes [a]]b]. The id value itself is passed
                // as @id.
                string query = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> myDIC = new Dictionary<string, string>() { { "@id", id.ToString() } };

                using (SQLite.SQLiteDataReader sqlite_datareader = LorroNia.DBConnect.GetDatareaderFromQueryString(query, myDIC))
                {
                    if (sqlite_datareader.HasRows)
                    {
                        // Only the first row is read, because of the break. With no matching row
                        // the result stays "", and a NULL column also yields "" because DBNull
                        // converts to an empty string.
                        while (sqlite_datareader.Read())
                        {
                            result = sqlite_datareader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                // On any failure the error is logged and shown in a modal box, and "" is returned,
                // so callers cannot tell a failure from a missing row or an empty value.
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                // Runs on every path, including the early returns, so the shared connection is
                // closed after each call.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static SalesDetailExtraItem LoadRecordById(long id)
        {
            try
            {
                string query = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> myDIC = new Dictionary<string, string>() { { "@id", id.ToString() } };

                using (SQLite.SQLiteDataReader sqlite_datareader = LorroNia.DBConnect.GetDatareaderFromQueryString(query, myDIC))
                {
                    if (sqlite_datareader.HasRows)
                    {
                        // The object is created before reading so that every public property can
                        // be filled from the column of the same name.
                        var response = new SalesDetailExtraItem();

                        while (sqlite_datareader.Read())
                        {

                            // Each public property must have a matching column in the result. The
                            // raw reader value is assigned without conversion, so the property
                            // type must accept the object the reader returns.
                            foreach (var p in response.GetType().GetProperties())
                            {
                                {
                                    // NULL columns are skipped, which leaves the property at
                                    // whatever the default constructor set.
                                    if (!(System.DBNull.Value == sqlite_datareader[p.Name.ToString()]))
                                    {
                                        p.SetValue(response, sqlite_datareader[p.Name.ToString()], null);
                                    }
                                }
                            }
                            // Returns on the first row, so at most one record is produced even if
                            // several rows share the id.
                            return response;
                        }
                    }
                }
                // When no row matches, a default-constructed item comes back rather than null, the
                // same value the error path returns.
                return new SalesDetailExtraItem();
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new SalesDetailExtraItem();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static List<SalesDetailExtraItem> LoadDetailsByHeaderID(long header_id)
        {
            try
            {
                // Selects every extra item that belongs to one header; the header id is passed as
                // a parameter.
                string query = "SELECT * FROM [" + table_name + "] WHERE header_id = @header_id";
                Dictionary<string, string> myDIC = new Dictionary<string, string>() { { "@header_id", header_id.ToString() } };

                using (SQLite.SQLiteDataReader sqlite_datareader = LorroNia.DBConnect.GetDatareaderFromQueryString(query, myDIC))
                {
                    if (sqlite_datareader.HasRows)
                    {
                        var response = new List<SalesDetailExtraItem>();

                        // Each row becomes a new item using the same property-by-name mapping as
                        // LoadRecordById, and rows are added in the order the reader returns them.
                        while (sqlite_datareader.Read())
                        {
                            var extraItem = new SalesDetailExtraItem();

                            foreach (var p in extraItem.GetType().GetProperties())
                            {
                                {
                                    if (!(System.DBNull.Value == sqlite_datareader[p.Name.ToString()]))
                                    {
                                        p.SetValue(extraItem, sqlite_datareader[p.Name.ToString()], null);
                                    }
                                }
                            }

                            response.Add(extraItem);
                        }

                        return response;
                    }
                }
                // No matching rows yields an empty list rather than null, so callers can iterate
                // the result without a check.
                return new List<SalesDetailExtraItem>();
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<SalesDetailExtraItem>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // This DELETE has no WHERE clause, so it removes every row of the table.
                string query = "delete from " + table_name;

                // ExecuteQuery is called with no parameters, and its dictionary is passed straight
                // back to the caller.
                return LorroNia.DBConnect.ExecuteQuery(query, null);
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        //generate insert command
        static string GetInsertSQLCommand(object classname, bool skipId)
        {
            try
            {
                // Builds the column list and the matching @-parameter list in one pass over the
                // properties, so both stay in the same order.
                string fieldString = "INSERT INTO [" + table_name + "](";
                string valueString = "";
                foreach (var p in classname.GetType().GetProperties())
                {
                    // The id column is left out only when skipId is true. For a type with
                    // properties id, P1 and P2 and skipId true, the result is INSERT INTO
                    // [stock_mvtdetails_extra_items]([P1], [P2]) VALUES (@P1, @P2).
                    if (!(skipId) || (!(p.Name.ToString() == "id")))
                    {
                        fieldString += "[" + p.Name.ToString() + "], ";
                        valueString += "@" + p.Name.ToString() + ", ";
                    }
                }

                // TrimEnd removes the trailing ", " left by the last property before the lists are
                // closed.
                return fieldString.TrimEnd(' ', ',') + ") VALUES (" + valueString.TrimEnd(' ', ',') + ")";
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Unlike the public methods, this builder has an empty finally. It is called while
                // a caller holds the connection open, so it must not close it.
                return string.Empty;
            }
            finally
            {
            }
        }

        //Important Note: for this function, be sure to set autoincrement integer field as Key in table
        //this will return a dictionary containing inserted id as key (e.g. inserted_id) and number of affected rows as value
        //handle Key errors on the calling function side
        public static Dictionary<string, long> InsertBatch(List<SalesDetailExtraItem> list)
        {
            try
            {
                //check list first
                if (list.Count == 0)
                {
                    // An empty list returns early with both counters at zero, without opening a
                    // connection or starting a transaction.
                    return  new Dictionary<string, long>()
                    {
                        {"inserted_id", 0},
                        { "number_of_affected_rows", 0 }
                    };
                }

                // The connection is opened explicitly because this method works on
                // DBConnect.sql_con and sql_cmd directly instead of going through a helper.
                LorroNia.DBConnect.OpenDBConnection();
                // The shared static sql_cmd is assigned here and disposed when the using block
                // ends, so no other code may use it during this call.
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    //get insert command
                    string query = GetInsertSQLCommand(new SalesDetailExtraItem(), true);
                    //put this in transaction for quick loading
                    var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();
                    //loop
                    foreach (SalesDetailExtraItem e in list)
                    {
                        //set parameters
                        LorroNia.DBConnect.sql_cmd.CommandText = query;
                        // Parameters are added for every property except id, matching the @-names
                        // that GetInsertSQLCommand emitted with skipId true.
                        foreach (var p in e.GetType().GetProperties())
                        {
                            if (p.Name.ToString() != "id")
                            {
                                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLite.SQLiteParameter("@" + p.Name.ToString(), p.GetValue(e)));
                            }
                        }
                        //execute command
                        LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    // All inserts are committed together, so they become visible as one unit.
                    transaction.Commit();
                }
                // After a successful run both entries are 0, so this result carries neither the
                // number of inserted rows nor any new id.
                return new Dictionary<string, long>()
                {
                    {"inserted_id", 0},
                    { "number_of_affected_rows", 0 }
                };
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        //Important Note: this function will return a dictionary containing inserted id as key (e.g. inserted_id) and number of affected rows as value
        //handle Key errors on the calling function side
        public static Dictionary<string, long> InsertRecord(SalesDetailExtraItem salesDetailExtraItem)
        {
            try
            {
                // InsertRecord follows the same steps as InsertBatch for a single item, but
                // reports the new row id and the affected-row count.
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // The statement is built from a fresh instance because the column list depends
                    // only on the type, not on the values being inserted.
                    string query = GetInsertSQLCommand(new SalesDetailExtraItem(), true);
                    //put this in transaction for quick loading
                    var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();

                    LorroNia.DBConnect.sql_cmd.CommandText = query;
                    foreach (var p in salesDetailExtraItem.GetType().GetProperties())
                    {
                        if (p.Name.ToString() != "id")
                        {
                            LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLite.SQLiteParameter("@" + p.Name.ToString(), p.GetValue(salesDetailExtraItem)));
                        }
                    }

                    // The statement is executed before LastInsertRowId is read on the same
                    // connection, so the id belongs to this insert.
                    var numRowsAffected = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    var inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;
                    // The commit comes after both values are captured. An exception before this
                    // point skips the commit and goes to the error path, which returns an empty
                    // dictionary.
                    transaction.Commit();
                    return new Dictionary<string, long>()
                    {
                        {"inserted_id", inserted_id},
                        { "number_of_affected_rows", numRowsAffected }
                    };
                }
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }        

        static string GetUpdateSQLCommand(object model, bool skipId, long id)
        {
            try
            {
                // Produces one "[name] = @name" pair per property, so the parameters the caller
                // adds must use exactly these names.
                string fieldString = "UPDATE [" + table_name + "] SET ";
                foreach (var p in model.GetType().GetProperties())
                {
                    if (!(skipId) || (!(p.Name.ToString() == "id")))
                    {
                        fieldString += "[" + p.Name.ToString() + "] = @" + p.Name.ToString() + ", ";
                    }
                }

                // The id is placed into the WHERE clause as a quoted literal rather than a
                // parameter. For id 7 the statement ends in WHERE id = '7'.
                return fieldString.TrimEnd(' ', ',') + " WHERE id = " + "'" + id.ToString() + "'";

            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
            }
        }

        //Important Note: this function will return a dictionary containing inserted id as key (e.g. inserted_id) and number of affected rows as value
        //handle Key errors on the calling function side
        public static Dictionary<string, long> UpdateRecord(long id, SalesDetailExtraItem salesDetailExtraItem)
        {
            try
            {
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // The id to update comes from the argument, not from the item. The item's own
                    // id property is skipped here and when parameters are added.
                    string query = GetUpdateSQLCommand(new SalesDetailExtraItem(), true, id);

                    //put this in transaction for quick loading
                    var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();

                    LorroNia.DBConnect.sql_cmd.CommandText = query;
                    foreach (var p in salesDetailExtraItem.GetType().GetProperties())
                    {
                        if (p.Name.ToString() != "id")
                        {
                            LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLite.SQLiteParameter("@" + p.Name.ToString(), p.GetValue(salesDetailExtraItem)));
                        }
                    }

                    // numRowsAffected is 0 when no row has that id, which lets the caller see that
                    // nothing was updated.
                    var numRowsAffected = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is a connection-level value that an UPDATE does not set, and
                    // the method returns it under the inserted_id key.
                    var inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;
                    transaction.Commit();
                    return new Dictionary<string, long>()
                    {
                        {"inserted_id", inserted_id},
                        { "number_of_affected_rows", numRowsAffected }
                    };
                }
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecordsByHeaderId(long header_id)
        {
            try
            {
                // header_id is placed into the statement as a quoted literal. For header 12 the
                // statement is delete from [stock_mvtdetails_extra_items] where header_id = '12',
                // which removes every extra item of that header.
                string query = "delete from [" + table_name + "] where header_id = " + "'" + header_id.ToString() + "'";

                return LorroNia.DBConnect.ExecuteQuery(query, null);
            }
            catch (Exception exc)
            {
                LorroNia.Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                // Closes the shared connection even after ExecuteQuery has returned or failed, the
                // same pattern as TruncateTable.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
    }
}
