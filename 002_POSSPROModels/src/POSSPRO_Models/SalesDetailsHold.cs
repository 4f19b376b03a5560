/*
 * Loads, inserts and deletes rows of the stock_mvtdetails_hold table as SalesDetailHold objects,
 * matching columns to properties by name through reflection. Loading joins each row to the
 * mix_and_match_items rows whose date range covers the current date. Inserting builds its column
 * list from the model's properties, leaves out id, mmiRuleCode, requiredQty and mixAndMatchPrice,
 * and writes NULL for listed fields that hold zero or blank values. Errors are logged and shown in
 * a message box, and the method then returns an empty list or dictionary. Each public method
 * closes the DBConnect connection in its finally block.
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
    public class SalesDetailsHold
    {
        #region variables
        public static string table_name = "stock_mvtdetails_hold";
        public static List< String > numeric_fields_allowed_null = new List<string>()
        {
            "costcenter_id",
            "transferToWarehouse_id",
            "transferToZone_id",
            "recPercentage",
            "discRate",
            "disc1",
            "disc2",
            "disc3",
            "disc4",
            "disc5",
            "disc6",
            "disc7",
            "disc8",
            "disc9",
            "disc10",
            "calculatedDisc",
            "origCalcDisc",
            "mainLineNbr",
            "rewardPoints",
            "vatRate",
            "updatedAvgItemPriceLC",
            "updatedAvgItemPriceSC",
            "updatedAvgItemPriceFC",
            "relatedTo"
        };

        /// <summary>
        /// When one of these fields is null, empty or whitespace only, InsertRecord stores NULL
        /// instead of the text.
        /// </summary>
        public static List<String> string_fields_allowed_null = new List<string>()
        {
            "batchInput",
            "batch",
            "loyaltyCardNumber",
            "giftCardNumber",
            "itemType",
            "negativeQtyReason",
            "bundleName"
        };
        #endregion
        #region methods
        /// <summary>
        /// Returns one object per row with this header_id. The list is empty when no rows match and
        /// also when any error occurs.
        /// </summary>
        public static List<SalesDetailHold> LoadDetailsByHeaderID(Int64 id)
        {
            try
            {
                // The date bounds keep only mix-and-match rows that are active now. A detail row
                // with no matching item still comes back, with the mmi columns NULL.
                string sql = "SELECT [" + table_name + "].*, mmi.*  FROM [" + SalesDetailsHold.table_name +
                    "] LEFT JOIN mix_and_match_items AS mmi ON mmi.item_id = ["+SalesDetailsHold.table_name+
                    "].item_id AND mmi.fromDate <= @currentDate AND mmi.toDate >= @currentDate WHERE header_id = @header_id";
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    { "@header_id", id.ToString() },
                    { "@currentDate", ToDBDateTime.FormatDateAsString(DateTime.Now) }
                };
                using (var myDBReader = DBConnect.GetDatareaderFromQueryString(sql, dic))
                {
                    if (myDBReader.HasRows)
                    {
                        List<SalesDetailHold> LoadedList = new List<SalesDetailHold>();
                        while (myDBReader.Read())
                        {
                            SalesDetailHold salesDetailHold = new SalesDetailHold();
                            // Every property of SalesDetailHold must have a column of the same
                            // name in the result. Otherwise the reader's name indexer throws, and
                            // the whole load returns an empty list.
                            System.Reflection.PropertyInfo[] properties = salesDetailHold.GetType().GetProperties();
                            foreach (var prop in properties)
                            {
                                // A NULL column is skipped, so its property keeps the default
                                // value from the constructor.
                                if (!object.Equals(myDBReader[prop.Name.ToString()], DBNull.Value))
                                {
                                    // The raw reader value is assigned without conversion, so a
                                    // column type that does not match its property type throws and
                                    // fails the whole load.
                                    prop.SetValue(salesDetailHold, myDBReader[prop.Name.ToString()], null);
                                }
                            }
                            LoadedList.Add(salesDetailHold);
                        }
                        return LoadedList;
                    }
                }
                return new List<SalesDetailHold>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "");
                return new List<SalesDetailHold>();
            }
            finally
            {
                // Runs after the return value is built and after the reader has been disposed.
                DBConnect.CloseDBConnection();
            }
        }
        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string sql = "INSERT INTO [" + SalesDetailsHold.table_name + "](";
                string sqlparams = "";
                foreach (var property in model.GetType().GetProperties())
                {
                    // The empty branch leaves id out of the column list, so SQLite assigns the row
                    // id.
                    if (skipId && property.Name == "id")
                    {

                    }
                    else
                    {
                        if (property.Name == "mmiRuleCode" || property.Name == "requiredQty" || property.Name == "mixAndMatchPrice")
                        {
                            // skip
                            continue;
                        }
                        else
                        {
                            sql += "[" + property.Name + "], ";
                            sqlparams += "@" + property.Name + ", ";
                        }
                    }
                }
                // Trimming removes the trailing ", " that the loop leaves after the last column
                // and after the last parameter.
                sql = sql.TrimEnd(' ', ',') + ") VALUES (" + sqlparams.TrimEnd(' ', ',') + ")";
                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "");
                return string.Empty;
            }
            finally
            {
            }
        }
        public static Dictionary<string, long> InsertRecord(SalesDetailHold salesDetailHold)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SQL is built from a new instance, so the column list depends only on the
                    // type. The loop below must skip the same four properties so that the
                    // parameters match the placeholders.
                    string query = SalesDetailsHold.GetInsertSQLCommand(new SalesDetailHold(), true);
                    SQLiteTransaction sqlite_trans = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = query;
                    // Adds one parameter per remaining property, under the same @name used in the
                    // generated SQL.
                    foreach (var prop in salesDetailHold.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() == "id" || prop.Name.ToString() == "mmiRuleCode" || prop.Name.ToString() == "requiredQty" || prop.Name.ToString() == "mixAndMatchPrice")
                        {
                            // skip these fields
                            continue;
                        }
                        // Handles the allowed-null lists: a listed numeric property equal to 0, or
                        // a listed string property that is empty or whitespace, is bound as
                        // DBNull. Every other property is bound with its current value.
                        if (
                            (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(salesDetailHold)) == 0) ||
                            (string_fields_allowed_null.Contains(prop.Name) && (String.IsNullOrEmpty(Convert.ToString(prop.GetValue(salesDetailHold))) || String.IsNullOrWhiteSpace(Convert.ToString(prop.GetValue(salesDetailHold)))))
                            )
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(salesDetailHold)));
                        }

                    }
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read on the same connection before the commit, so it gives the id of the row
                    // that was just inserted.
                    long last_inserted_rowid = DBConnect.sql_con.LastInsertRowId;
                    sqlite_trans.Commit();
                    // Callers read the new key from "inserted_id" and the row count from
                    // "number_of_affected_rows". Both keys are missing when an error occurs.
                    return new Dictionary<string, long>{
                        { "inserted_id", last_inserted_rowid },
                        { "number_of_affected_rows",number_of_affected_rows }
                    }; ;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Removes every detail row belonging to the header at once. It returns the dictionary from
        /// DBConnect.ExecuteQuery unchanged, or an empty one on error.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(Int64 header_id)
        {
            try
            {
                string sql = "DELETE FROM [" + SalesDetailsHold.table_name + "] WHERE header_id = @header_id";
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    { "@header_id", header_id.ToString() }
                };
                Dictionary<string, long> result = DBConnect.ExecuteQuery(sql, dic);
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion
    }
}
