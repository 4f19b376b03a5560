/*
 * Reads and writes order line rows in the order_mvtdetails SQLite table through the shared
 * DBConnect connection and command, plus one query that fetches stock movement lines waiting to
 * sync. Inserts build both the column list and the parameter set by reflecting over OrderDetail
 * properties, applying the same name filters, so each placeholder in the SQL text gets a parameter
 * of the same name. Loads work the other way, copying each result column into the property with
 * the same name. Every public method catches exceptions, logs them, shows an error dialog and
 * returns an empty or zero result, and calls DBConnect.CloseDBConnection in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using POSSPRO_Notifications;
using System.Data.SQLite;
using System.Reflection;
using LorroNia;

namespace POSSPRO_Models
{
    /// <summary>
    /// All members are static and most assign DBConnect.sql_cmd, so that command object is state
    /// shared by every call in this class.
    /// </summary>
    public class OrderDetails
    {
        /// <summary>
        /// Used by the count, insert, delete and load-by-header queries; the sync query below names
        /// its own tables instead.
        /// </summary>
        public static string table_name = "order_mvtdetails";

        /// <summary>
        /// InsertRecord writes NULL for these properties when their value converts to 0, so disc1 =
        /// 0 is stored as NULL while disc1 = 2.5 is stored as 2.5. InsertBatch does not apply this
        /// mapping.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>()
            {"costcenter_id","transferToWarehouse_id" ,"transferToZone_id", "recPercentage","discRate","disc1","disc2",
            "disc3","disc4","disc5","disc6","disc7","disc8","disc9","disc10","origCalcDisc","mainLineNbr","rewardPoints","vatRate","updatedAvgItemPriceLC",
            "updatedAvgItemPriceSC","updatedAvgItemPriceFC","relatedTo"};

        /// <summary>
        /// InsertRecord writes NULL for these properties when their text is empty or only
        /// whitespace, so a batch of "   " is stored as NULL.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>()
            { "batchInput", "batch", "loyaltyCardNumber", "giftCardNumber" };

        /// <summary>
        /// OrderDetail properties with no matching column; both insert paths leave them out of the
        /// SQL text and the parameters alike.
        /// </summary>
        public static List<string> fieldsNotInTable = new List<string>() { "mmiRuleCode", "requiredQty", "mixAndMatchPrice","sub_group_id" };

        public static long CountRecordsByGiftCardNumber(string giftCardNumber)
        {
            try
            {
                long number_of_rows_affected = 0;
                // The aggregate is aliased as count so the reader below can fetch it by name.
                string query_str = "select count(" + table_name + ".id) as 'count'" +
                    " from " + table_name +
                    " where giftCardNumber = @giftCardNumber";

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    DBConnect.sql_cmd.CommandText = query_str;
                    // A null card number is bound as an empty string, so the query then counts
                    // rows whose giftCardNumber is ''.
                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@giftCardNumber", giftCardNumber ?? ""));

                    using (var sql_rdr = DBConnect.sql_cmd.ExecuteReader())
                    {
                        if(sql_rdr.HasRows)
                        {
                            // COUNT yields a single row, so only the first row is read before
                            // breaking out.
                            while (sql_rdr.Read())
                            {
                                number_of_rows_affected = Convert.ToInt64(sql_rdr["count"].ToString());
                                break;
                            }
                        }
                    }
                }
                return number_of_rows_affected;
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // A failure also returns 0, which callers cannot tell apart from finding no
                // matching rows.
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Insert full orderDetail information into DBConnect
        /// Using table order_mvtdetails
        /// </summary>
        /// <param name="orderDetail"></param>
        /// <returns> Dictionary object with inserted ID or 0 if table_name has FIELD id as PK and/or number_of_affected_rows 0 </returns>
        public static Dictionary<string, long> InsertRecord(OrderDetail orderDetail)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // A fresh OrderDetail is enough here because only its property names matter;
                    // skipId is true so the id column is left out and SQLite assigns it.
                    string sql_str = GetInsertSQLCommand(new OrderDetail(), true);
                    
                    // The transaction is committed only after the insert has run and
                    // LastInsertRowId has been read.
                    var trans = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql_str;

                    foreach (PropertyInfo prop in orderDetail.GetType().GetProperties())
                    {
                        // These filters must stay identical to those in GetInsertSQLCommand with
                        // skipId true, or a placeholder in the SQL would be left without a
                        // parameter.
                        if (prop.Name.ToString() != "id" && !fieldsNotInTable.Contains(prop.Name.ToString()))
                        {
                            // Zero numerics in numeric_fields_allowed_null and blank strings in
                            // string_fields_allowed_null are bound as DBNull so the column stores
                            // NULL instead of 0 or "".
                            if (
                                (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(orderDetail)) == 0.0)
                                || (string_fields_allowed_null.Contains(prop.Name) && 
                                (string.IsNullOrEmpty(prop.GetValue(orderDetail).ToString())
                                || string.IsNullOrWhiteSpace(prop.GetValue(orderDetail).ToString())))
                            )
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(orderDetail)));
                            }
                        }
                    }

                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read on the same connection straight after the insert, so it gives the rowid
                    // this insert created.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    trans.Commit();

                    return new Dictionary<string, long>() { 
                            { "inserted_id", inserted_id },
                            { "number_of_affected_rows", number_of_affected_rows }
                        };
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // The failure result has no keys, unlike the success result, so callers indexing
                // "inserted_id" must allow for that.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteOrderDetails(long header_id)
        {
            try
            {
                // header_id is a long, so the concatenated text holds only digits and an optional
                // minus sign inside the quoted literal.
                var query_str = "delete from [" + table_name + "] where header_id = '" + header_id + "'";

                // The result dictionary is whatever DBConnect.ExecuteQuery reports for the delete.
                return DBConnect.ExecuteQuery(query_str);
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        public static List<Dictionary<string, string>> LoadAllToSyncSCMDetails(string limit = "5000")
        {
            try
            {
                // Reads stock_mvtdetails joined to its header rather than table_name. COALESCE
                // treats a NULL toSync as '1', so lines whose header toSync is NULL or anything
                // other than '0' are returned. LIMIT 0,@Limit starts at offset 0 and returns at
                // most limit rows, 5000 by default.
                string query_str = @"SELECT 
                                         [stock_mvtdetails].id,
                                         [stock_mvtdetails].header_id,
                                         [stock_mvtdetails].company_id,
                                         [stock_mvtdetails].item_id, 
                                         [stock_mvtdetails].warehouse_id, 
                                         [stock_mvtdetails].zone_id,
                                         [stock_mvtdetails].batch,
                                         qty, 
                                         [stock_mvtdetails].unitPriceFC,
                                         [stock_mvtdetails].unitPriceLC,
                                         [stock_mvtdetails].unitPriceSC, 
                                         [stock_mvtdetails].inOut,
                                         [stock_mvtdetails].disc1,
                                         [stock_mvtdetails].disc2, 
                                         [stock_mvtdetails].calculatedDisc, 
                                         [stock_mvtdetails].mainLineNbr,
                                         [stock_mvtdetails].rewardPoints,
                                         [stock_mvtdetails].vatRate,
                                         [stock_mvtdetails].loyaltyCardNumber,
                                         [stock_mvtdetails].giftCardNumber,
                                         [stock_mvtdetails].relatedTo
                                     FROM
                                       [stock_mvtdetails]
                                          INNER JOIN
                                       [stock_mvtheaders]
                                       on
                                           [stock_mvtheaders].id = [stock_mvtdetails].header_id 
                                           WHERE
                                           [stock_mvtdetails].[company_id] = @CompanyId
                                           AND '0' <> COALESCE([stock_mvtheaders].[toSync], '1')
                                           LIMIT 0,@Limit;";

                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = query_str;
                // The company comes from the current session settings and is bound as a string.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

                // Runs the command prepared above and returns each row as a column-name-to-string
                // dictionary.
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns string to be used for INSERT query_str
        /// </summary>
        private static string GetInsertSQLCommand(object model, bool skipId)
        {
            try
            {
                string return_str = "INSERT INTO [" + table_name + "](";
                string var_str = "";

                foreach (var prop in model.GetType().GetProperties())
                {
                    // Dropping id lets the database assign it; InsertBatch passes false to keep
                    // it.
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }

                    if (fieldsNotInTable.Contains(prop.Name.ToString()))
                        continue;

                    return_str += "[" + prop.Name.ToString() + "], ";
                    var_str += "@" + prop.Name.ToString() + ", ";
                }

                // Each name was appended with a trailing ", ", so TrimEnd strips the last
                // separator before the lists are closed.
                return return_str.TrimEnd(' ', ',') + ") VALUES (" +
                    var_str.TrimEnd(' ', ',') + ")";
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // An empty string is returned on failure, so a caller would then run empty SQL
                // text.
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Insert list of records into DBConnect
        /// Using table order_mvtdetails
        /// </summary>
        /// <returns>Dictionary with inserted_id and number_of_affected_rows both set to 0</returns>
        public static Dictionary<string, long> InsertBatch(List<OrderDetail> list)
        {
            try
            {
                // An empty list returns zeros without opening the connection, though the finally
                // block still calls CloseDBConnection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>() {
                            { "inserted_id", 0 },
                            { "number_of_affected_rows", 0 }
                        };
                }

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                { 
                    // skipId is false, so the id column is included and each item's own id value
                    // is inserted explicitly.
                    string sql_str = GetInsertSQLCommand(new OrderDetail(), false);

                    // One transaction covers the whole list and is committed once after every row
                    // has been executed.
                    var trans = DBConnect.sql_con.BeginTransaction();

                    foreach (var item in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql_str;

                        foreach (PropertyInfo prop in item.GetType().GetProperties())
                        {
                            if (fieldsNotInTable.Contains(prop.Name.ToString()))
                                continue;

                            // Values are bound as they are, with no zero-to-NULL or blank-to-NULL
                            // mapping as in InsertRecord.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
                // The success result always reports zero for both keys, so it carries no id or row
                // count.
                return new Dictionary<string, long>() {
                            { "inserted_id", 0 },
                            { "number_of_affected_rows", 0 }
                        };
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static List<OrderDetail> LoadDetailsByHeaderID(long header_id)
        {
            try
            {
                // header_id is a long, so the concatenated literal holds only digits and an
                // optional minus sign.
                string query_str = "select * from [" + table_name + "] where header_id = '" + header_id + "'";

                using (var rdrOrderDetail = DBConnect.GetDatareaderFromQueryString(query_str))
                {
                    // With no rows the method falls through to the empty list below.
                    if (rdrOrderDetail.HasRows)
                    {
                        List<OrderDetail> objOrderDetail = new List<OrderDetail>();
                        List<string> field_names_in_table = new List<string>();

                        // Reads the first row only to capture the column names, then breaks; that
                        // row stays current, so the do-while below maps it before calling Read
                        // again. A plain while loop there would skip the first row.
                        while (rdrOrderDetail.Read())
                        {
                            for (int i = 0; i < rdrOrderDetail.FieldCount; i++)
                            {
                                field_names_in_table.Add(rdrOrderDetail.GetName(i));
                            }
                            break;
                        }

                        do
                        {
                            OrderDetail orderDetail = new OrderDetail();

                            foreach (PropertyInfo prop in orderDetail.GetType().GetProperties())
                            {
                                // Properties with no matching column keep their default value.
                                if (!field_names_in_table.Contains(prop.Name.ToString()))
                                    continue;

                                // NULL columns are skipped, leaving the property at its default.
                                if (!(DBNull.Value == rdrOrderDetail[prop.Name.ToString()]))
                                {
                                    // The raw reader value is assigned without conversion; if its
                                    // type does not fit the property, SetValue throws and the
                                    // catch returns an empty list for the whole header.
                                    prop.SetValue(orderDetail, rdrOrderDetail[prop.Name.ToString()], null);
                                }
                            }

                            objOrderDetail.Add(orderDetail);

                        } while (rdrOrderDetail.Read());

                        return objOrderDetail;
                    }
                }
                return new List<OrderDetail>();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new List<OrderDetail>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static List<SalesDetail> LoadDetailsByHeaderIDAsSales(long header_id)
        {
            try
            {
                // Reads the same order_mvtdetails rows as LoadDetailsByHeaderID but maps them into
                // SalesDetail, matching columns to SalesDetail property names.
                string query_str = "select * from [" + table_name + "] where header_id = '" + header_id + "'";

                using (var rdrOrderDetail = DBConnect.GetDatareaderFromQueryString(query_str))
                {
                    if (rdrOrderDetail.HasRows)
                    {
                        List<SalesDetail> objOrderDetail = new List<SalesDetail>();
                        List<string> field_names_in_table = new List<string>();

                        // As above, only the column names are captured here, and the first row
                        // stays current for the do-while below.
                        while (rdrOrderDetail.Read())
                        {
                            for (int i = 0; i < rdrOrderDetail.FieldCount; i++)
                            {
                                field_names_in_table.Add(rdrOrderDetail.GetName(i));
                            }
                            break;
                        }

                        do
                        {
                            SalesDetail orderDetail = new SalesDetail();

                            foreach (PropertyInfo prop in orderDetail.GetType().GetProperties())
                            {
                                // SalesDetail properties that have no column in the order table
                                // keep their defaults.
                                if (!field_names_in_table.Contains(prop.Name.ToString()))
                                    continue;

                                if (!(DBNull.Value == rdrOrderDetail[prop.Name.ToString()]))
                                {
                                    // As above, a column value whose type does not fit its
                                    // property makes the whole load fail and return an empty list.
                                    prop.SetValue(orderDetail, rdrOrderDetail[prop.Name.ToString()], null);
                                }
                            }

                            objOrderDetail.Add(orderDetail);

                        } while (rdrOrderDetail.Read());

                        return objOrderDetail;
                    }
                }
                return new List<SalesDetail>();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new List<SalesDetail>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
