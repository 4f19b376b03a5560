/*
 * Reads and writes rows of the stock_mvtdetails_nonscannable table through static methods that
 * share the static DBConnect connection and command. Inserts build their SQL column list and their
 * parameters from the public properties of SalesDetailNonScannableItem, so a column and its
 * parameter both come from the same property name. Each public method closes the connection in its
 * finally block. On an exception it logs the error, shows it in a message box and returns an empty
 * result instead of throwing, so callers must handle missing keys or empty lists.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    public class SalesDetailNonScannableItems
    {   
        public static string table_name = "stock_mvtdetails_nonscannable";

        /// <summary>
        /// Properties named here are bound as NULL in InsertRecord when their value converts to 0
        /// as a double.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>
        {
            ""
        };

        /// <summary>
        /// In InsertRecord, itemCode and notes are bound as NULL when their value is null, empty or
        /// only whitespace.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>
        {
            "itemCode",
            "notes"
        };



        /// <summary>
        /// Inserts one item without its id and returns its new row id under "inserted_id" and the
        /// row count under "number_of_affected_rows", for example 42 and 1.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SalesDetailNonScannableItem salesDetailNonScannableItem)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    /* exclude the id in case it has been passed for insert */
                    String sql = GetInsertSQLCommand(new SalesDetailNonScannableItem(), true);

                    var transaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sql;

                    /* create params out of object properties */
                    foreach (PropertyInfo prop in salesDetailNonScannableItem.GetType().GetProperties())
                    {
                        // The id is not bound because the insert SQL was built without an id
                        // column.
                        if (prop.Name.ToString() != "id")
                        {
                            /* avoid sqlite can't convert '' to int or double etc. */
                            if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(salesDetailNonScannableItem)) == 0)
                           || (string_fields_allowed_null.Contains(prop.Name) && (String.IsNullOrEmpty(Convert.ToString(prop.GetValue(salesDetailNonScannableItem))) || String.IsNullOrWhiteSpace(Convert.ToString(prop.GetValue(salesDetailNonScannableItem))))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }   
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(salesDetailNonScannableItem)));
                            }
                                
                        }
                    }            

                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();

                    // The id is read before the commit, on the same connection that ran the
                    // insert.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();

                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", number_of_affected_rows }
                    };
                }
            }
            catch (Exception e)
            {
                Log.LogError(e);

                POSSPRO_Notifications.Message.Show(
                null,
                e.ToString(),
                "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error);

                // An empty dictionary has no "inserted_id" key, so callers that index it directly
                // will throw.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Deletes every row with the given header_id and returns whatever DBConnect.ExecuteQuery
        /// returns, or an empty dictionary on error.
        /// </summary>
        public static Dictionary<string, long> DeleteSalesDetails(long header_id)
        {
            try
            {
                string sql_command = "DELETE FROM [" + table_name + "] WHERE header_id = @header_id";

                // The header id is passed as a string parameter, not placed into the SQL text.
                var paramData = new Dictionary<string, string>()
                    {
                        { "@header_id", header_id.ToString() }
                    };

                Dictionary<string, long> results = DBConnect.ExecuteQuery(sql_command, paramData);

                return results;
            }
            catch(Exception e)
            {
                Log.LogError(e);

                POSSPRO_Notifications.Message.Show(
                null,
                e.ToString(),
                "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error);

                return new Dictionary<string, long>();

            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Returns up to limit rows, 5000 by default, for the session's company, each row as a
        /// column-to-string dictionary.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncSCMDetailsItems(string limit = "5000")
        {
            try
            {
                // Through the join with stock_mvtheaders, only rows whose header has toSync other
                // than '0' are kept. COALESCE turns a NULL toSync into '1', so those rows count as
                // still to sync. header_id is returned as stock_mvtheader_id. LIMIT 0,@Limit
                // starts at the first row.
                string sql_command = @"SELECT [stock_mvtdetails_nonscannable].id, [stock_mvtdetails_nonscannable].company_id, [stock_mvtdetails_nonscannable].header_id AS stock_mvtheader_id, [stock_mvtdetails_nonscannable].item_id, [stock_mvtdetails_nonscannable].itemCode, [stock_mvtdetails_nonscannable].description, [stock_mvtdetails_nonscannable].qty, [stock_mvtdetails_nonscannable].unitPriceLC, [stock_mvtdetails_nonscannable].vatRate, [stock_mvtdetails_nonscannable].notes, [stock_mvtdetails_nonscannable].mainLineNbr FROM[stock_mvtdetails_nonscannable] INNER JOIN[stock_mvtheaders] on[stock_mvtheaders].id = [stock_mvtdetails_nonscannable].header_id WHERE[stock_mvtdetails_nonscannable].[company_id] = @CompanyId AND '0' <> COALESCE([stock_mvtheaders].[toSync], '1') LIMIT 0,@Limit;";

                DBConnect.CreateEmptySqlCmd();

                DBConnect.sql_cmd.CommandText = sql_command;

                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@Limit", limit));

                List<Dictionary<string, string>> results = DBConnect.ExecuteCommandToList();

                return results;
            }
            catch (Exception e)
            {
                Log.LogError(e);

                POSSPRO_Notifications.Message.Show(null,
               e.ToString(),
               "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
               MessageBoxButton.OK,
               MessageBoxImage.Error);

                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }



        private static String GetInsertSQLCommand(Object model, bool skipId)
        {
            try
            {
                String sql = "INSERT INTO [" + table_name + "](";

                String paramData = "";

                foreach (dynamic prop in model.GetType().GetProperties())
                {
                    if (skipId == true && prop.Name.ToString() == "id")
                        continue;

                    sql += "[" + prop.Name.ToString() + "], ";
                    paramData += "@" + prop.Name.ToString() + ", ";
                }

                // TrimEnd removes the trailing ", " left after the last column and the last
                // parameter.
                return sql.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + paramData.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch(Exception e)
            {
                Log.LogError(e);

                POSSPRO_Notifications.Message.Show(
                null,
                e.ToString(),
                "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error);

                return string.Empty;
            }
            finally
            {
             
            }
        }

        /// <summary>
        /// Inserts all items in one transaction, including their id values, since the SQL is built
        /// with skipId false.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<SalesDetailNonScannableItem> list)
        {
            try
            {


                // An empty list returns zero counts without opening a connection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0 },
                        { "number_of_affected_rows", 0 }
                    };
                }
                    

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    /* build sql string */
                    String sql = GetInsertSQLCommand(new SalesDetailNonScannableItem(), false);

                    // Commit runs only after every row has been executed; an exception jumps past
                    // it to the catch block.
                    var transaction = DBConnect.sql_con.BeginTransaction();

                    foreach (SalesDetailNonScannableItem item in list)
                    {
                        // Each item runs the same SQL text with parameters added from that item's
                        // properties.
                        DBConnect.sql_cmd.CommandText = sql;

                        /* create params out of object properties */
                        foreach (PropertyInfo prop in item.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }

                // After a successful batch both values are 0, the same as for an empty list, so
                // this result does not carry the new ids or the row count.
                return new Dictionary<string, long>
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                };
            }
            catch (Exception e)
            {
                Log.LogError(e);

                POSSPRO_Notifications.Message.Show(
                null,
                e.ToString(),
                "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error);

                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads all items of one header, mapping each column to the property of the same name;
        /// with no matching rows it returns an empty list.
        /// </summary>
        public static List<SalesDetailNonScannableItem> LoadDetailsByHeaderID(long header_id)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE header_id = @header_id";

                var paramData = new Dictionary<string, string>()
                    {
                        { "@header_id", header_id.ToString() }
                    };

                using (var rd = DBConnect.GetDatareaderFromQueryString(sql, paramData))
                {
                    if (rd.HasRows)
                    {
                        var documents = new List<SalesDetailNonScannableItem>();

                        while (rd.Read())
                        {

                            SalesDetailNonScannableItem currentDoc = new SalesDetailNonScannableItem();

                            foreach (PropertyInfo prop in currentDoc.GetType().GetProperties())
                            {
                                // A NULL column leaves the property at the default value it has on
                                // a new SalesDetailNonScannableItem.
                                if (rd[prop.Name.ToString()] != DBNull.Value)
                                {
                                    // The raw reader value is assigned as is, so the column's
                                    // value type has to be assignable to the property type, or
                                    // SetValue throws and the catch returns an empty list.
                                    prop.SetValue(currentDoc, rd[prop.Name.ToString()], null);
                                }
                            }

                            documents.Add(currentDoc);
                        }

                        return documents;
                    }
                }

                return new List<SalesDetailNonScannableItem>();
            }
            catch (Exception e)
            {
                Log.LogError(e);

                POSSPRO_Notifications.Message.Show(
                null,
                e.ToString(),
                "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error);

                return new List<SalesDetailNonScannableItem>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
