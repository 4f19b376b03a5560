/*
 * Reads and writes the non-scannable detail lines of an order, mapping each row to and from an
 * item object by matching public property names to column names through reflection. Most methods
 * work on the table named by table_name; the sync query reads its own stock tables. Inserts build
 * their column list and their parameter names from the same property list, so a property added to
 * the item type needs a matching column. Every public method uses the static DBConnect command and
 * connection and closes the connection in its finally block. Failures are logged, shown in a
 * message box and turned into an empty result instead of being rethrown.
 */
using LorroNia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using POSSPRO_Notifications;


namespace POSSPRO_Models
{
    /// <summary>
    /// Static-only repository with no instance members, so all of its configuration lives in the
    /// static fields below.
    /// </summary>
    public class OrderDetailNonScannableItems
    {

        #region "PROPERTIES"

        /// <summary>
        /// Target table of the generated INSERT, DELETE and SELECT statements here, except the sync
        /// query, which names its own tables. Because it is a public static field, reassigning it
        /// redirects all of those statements at once.
        /// </summary>
        public static string table_name = "order_mvtdetails_nonscannable";




        /// <summary>
        /// Names of properties whose value InsertRecord writes as NULL when it converts to zero.
        /// InsertBatch does not consult this list.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string> { "" };

        /// <summary>
        /// Names of properties that InsertRecord writes as NULL when the value is null, empty or
        /// whitespace. For example, notes = "  " is stored as NULL, not as a blank string.
        /// InsertBatch does not consult this list.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string> { "itemCode", "notes" };


        #endregion
        #region "REPOSITORY FUNCTIONS"


        /// <summary>
        /// Inserts one item inside a transaction and lets the database assign id. Returns
        /// inserted_id (the new rowid) and number_of_affected_rows. On any exception it returns an
        /// empty dictionary, so callers must check that the keys exist before reading them.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(OrderDetailNonScannableItem orderDetailNonScannableItem)
        {
            try
            {
                DBConnect.OpenDBConnection();

                // The new command is stored in the shared DBConnect.sql_cmd and disposed at the
                // end of the using block.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SQL is built from a fresh instance because only the property names
                    // matter. skipId true leaves id out of the column list, so the row gets a new
                    // rowid.
                    var query = GetInsertSQLCommand(new OrderDetailNonScannableItem(), true);
                 

                    // The transaction is begun on the same connection the command came from, and
                    // it is committed only after the row id has been read.
                    var trans = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = query;

                    // PASS VALUES
                    foreach (var property in orderDetailNonScannableItem.GetType().GetProperties())
                    {
                        // id is skipped to match the column list built with skipId true.
                        if (property.Name.ToString() != "id")
                        {
                            if ((numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(orderDetailNonScannableItem)) == 0) || (string_fields_allowed_null.Contains(property.Name) && (String.IsNullOrEmpty(Convert.ToString(property.GetValue(orderDetailNonScannableItem))) || String.IsNullOrWhiteSpace(Convert.ToString(property.GetValue(orderDetailNonScannableItem))))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            } else
                            {
                                // Parameters are matched by name, so the order in which
                                // GetProperties returns them need not line up with the column
                                // list.
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), property.GetValue(orderDetailNonScannableItem)));
                            }
                            
                        }
                    }

                    // For this single-row insert, a successful call reports 1.
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read on the same connection right after the insert and
                    // before the commit, so it identifies this row.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;
                    trans.Commit();
                    return new Dictionary<string, long>() { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
                }

            }

                                                                                                                                                    catch (Exception ex)
                                                                                                                                                    {
                // The error is logged and shown to the user, not rethrown, and the transaction is
                // not committed on this path.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                // Runs after the return inside the try as well as after an error, so the
                // connection is closed in every case.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes every detail line of one order header. Returns what DBConnect.ExecuteQuery
        /// reports, or an empty dictionary if it throws.
        /// </summary>
        public static Dictionary<string, long> DeleteOrderDetails(long header_id)
        {
            try
            {


                // header_id is a long, so the quoted value is digits only. For example, 42 gives:
                // delete from [order_mvtdetails_nonscannable] where header_id = '42'.
                var query = "delete from [" + table_name + "] where header_id = '" + header_id + "'";

                return DBConnect.ExecuteQuery(query);




            }

                                                                                                                                                                                                                    catch (Exception ex)
                                                                                                                                                                                                                    {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                // Closes the shared connection after ExecuteQuery, even when it threw.
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Returns up to limit rows for syncing, each as a column-name-to-string dictionary. It
        /// reads stock_mvtdetails_nonscannable rather than table_name.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncSCMDetailsItems(string limit = "5000")
        {

            try
            {
                // A detail row is kept only for the session's company and only when its header's
                // toSync is not '0'. COALESCE turns a NULL toSync into '1', so headers with no
                // flag are included. header_id appears under the key stock_mvtheader_id. LIMIT
                // 0,@Limit starts at the first row, so the default returns at most the first 5000
                // rows.
                var query = "SELECT [stock_mvtdetails_nonscannable].id, [stock_mvtdetails_nonscannable].company_id, [stock_mvtdetails_nonscannable].header_id AS stock_mvtheader_id, [stock_mvtdetails_nonscannable].item_id, [stock_mvtdetails_nonscannable].itemCode, [stock_mvtdetails_nonscannable].description, [stock_mvtdetails_nonscannable].qty, [stock_mvtdetails_nonscannable].unitPriceLC, [stock_mvtdetails_nonscannable].vatRate, [stock_mvtdetails_nonscannable].notes, [stock_mvtdetails_nonscannable].mainLineNbr FROM[stock_mvtdetails_nonscannable] INNER JOIN[stock_mvtheaders] on[stock_mvtheaders].id = [stock_mvtdetails_nonscannable].header_id WHERE[stock_mvtdetails_nonscannable].[company_id] = @CompanyId AND '0' <> COALESCE([stock_mvtheaders].[toSync], '1') LIMIT 0,@Limit;";

                DBConnect.CreateEmptySqlCmd();

                DBConnect.sql_cmd.CommandText = query;
                // The company id comes from the current session settings and is bound as a string.
                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@Limit", limit));

                return DBConnect.ExecuteCommandToList();
            }

                                                                                                                                                                                                                                                            catch (Exception ex)
                                                                                                                                                                                                                                                            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                // Closes the connection after the rows are read, or after an error.
                DBConnect.CloseDBConnection();
            }
        }

        #endregion
        #region "HELPER FUNCTIONS"

        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                var query = "INSERT INTO [" + table_name + "](";
                var values = "";
                foreach (var property in model.GetType().GetProperties())
                {
                    if (skipId == false || property.Name.ToString() != "id")
                    {
                        query += "[" + property.Name.ToString() + "], ";
                        values += "@" + property.Name.ToString() + ", ";
                    }
                }
                // TrimEnd removes the trailing ", " left after the last column and the last
                // parameter.
                return query.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";

            }

                                                                                                                                                                                                                                                                                                                                                                                                                catch (Exception ex)
                                                                                                                                                                                                                                                                                                                                                                                                                {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {

            }
        }

        
        /// <summary>
        /// Inserts every item of list in one transaction, using each item's own id value. On
        /// success the returned dictionary holds 0 for both keys rather than real counts; an empty
        /// dictionary means an exception occurred.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<OrderDetailNonScannableItem> list)
        {
            try
            {
                // An empty list returns early without opening the connection, but the finally
                // block still calls CloseDBConnection. A null list throws here and ends in the
                // catch.
                if (list.Count <= 0) return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId false keeps id in the column list, so each row is written with the id
                    // its item already holds.
                    var query = GetInsertSQLCommand(new OrderDetailNonScannableItem(), false);
              
                    var trans = DBConnect.sql_con.BeginTransaction();

                    foreach (OrderDetailNonScannableItem item in list)
                    {
                        // The same SQL text is used for every item.
                        DBConnect.sql_cmd.CommandText = query;
                        // PASS VALUES
                        foreach (var property in item.GetType().GetProperties())
                        {
                            // Unlike InsertRecord, no value is replaced with NULL here, so an
                            // empty notes is stored as an empty string.
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), property.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    // Commits once, after all rows. An exception on any row skips this commit and
                    // goes to the catch.
                    trans.Commit();
                }

                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };

            }

                                                                                                                                                                                                                                                                                                                                                                            catch (Exception ex)
                                                                                                                                                                                                                                                                                                                                                                            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion
        #region "SEARCH FUNCTIONS"
        /// <summary>
        /// Loads all detail lines of one header as OrderDetailNonScannableItem objects. Returns an
        /// empty list when there are none or on error.
        /// </summary>
        public static List<OrderDetailNonScannableItem> LoadDetailsByHeaderID(long header_id)
        {
            try
            {
                // header_id is a long, so the quoted value is digits only, as in
                // DeleteOrderDetails.
                var query = "select * from [" + table_name + "] where header_id = '" + header_id + "'";
                using (System.Data.SQLite.SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(query))
                {
                    if (dr.HasRows)
                    {
                        var list = new List<OrderDetailNonScannableItem>();
                        while (dr.Read())
                        {
                            OrderDetailNonScannableItem obj = new OrderDetailNonScannableItem();
                            // Each public property is filled from the column of the same name. If
                            // that column is missing from the result, the indexer throws, which
                            // ends in the catch and an empty list.
                            foreach (var property in obj.GetType().GetProperties())
                            {
                                // NULL columns are skipped, leaving the property at its default
                                // value.
                                if (DBNull.Value != dr[property.Name.ToString()])
                                {
                                    // The value the reader returns must be assignable to the
                                    // property type; otherwise SetValue throws and the whole load
                                    // returns an empty list.
                                    property.SetValue(obj, dr[property.Name.ToString()]);
                                }
                            }
                            list.Add(obj);
                        }
                        return list;
                    }
                }
                // Reached only when the reader has no rows; the using block has already disposed
                // the reader.
                return new List<OrderDetailNonScannableItem>();


                       

            }

                                                                                                                                                                                                                                                                                                                                            catch (Exception ex)
                                                                                                                                                                                                                                                                                                                                            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new List<OrderDetailNonScannableItem>();
            }
            finally
            {
                // Closes the connection after the reader is done, or after an error.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Reads the same rows as LoadDetailsByHeaderID but maps them into
        /// SalesDetailNonScannableItem. Every public property of that type therefore needs a column
        /// of the same name in table_name.
        /// </summary>
        public static List<SalesDetailNonScannableItem> LoadDetailsByHeaderIDAsSales(long header_id)
        {
            try
            {
                var query = "select * from [" + table_name + "] where header_id = '" + header_id + "'";
                using (System.Data.SQLite.SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(query))
                {
                    if (dr.HasRows)
                    {
                        var list = new List<SalesDetailNonScannableItem>();
                        while (dr.Read())
                        {
                            SalesDetailNonScannableItem obj = new SalesDetailNonScannableItem();
                            foreach (var property in obj.GetType().GetProperties())
                            {
                                if (DBNull.Value != dr[property.Name.ToString()])
                                {
                                    // The same type rule as in LoadDetailsByHeaderID applies, now
                                    // against the properties of the sales item type.
                                    property.SetValue(obj, dr[property.Name.ToString()]);
                                }
                            }
                            list.Add(obj);
                        }
                        return list;
                    }
                }
                // Reached only when the header has no detail rows.
                return new List<SalesDetailNonScannableItem>();


                       
            }

                                                                                                                                                                                                                                                                                                                                                                                            catch (Exception ex)
                                                                                                                                                                                                                                                                                                                                                                                            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new List<SalesDetailNonScannableItem>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion
    }
}
