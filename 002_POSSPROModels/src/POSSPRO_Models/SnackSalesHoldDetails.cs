/*
 * Reads and writes the rows of snack_sales_hold_details, the line items of a held snack sale
 * grouped by header_id, through the shared DBConnect connection. Inserts build their column list
 * by reflection over SnackSalesHoldDetail's properties in GetInsertSQLCommand, then bind one named
 * parameter per property, skipping names in fieldsNotInTable and binding NULL for empty values of
 * the nullable fields. Loads copy reader columns onto properties whose names match, and the joined
 * loads also pull item and mix-and-match data. Each public method logs and shows any exception,
 * returns an empty result, and closes the connection in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using LorroNia;
using static POSSPRO_Notifications.Message;

namespace POSSPRO_Models
{
    /// <summary>
    /// Holds no instance state; the three static lists below decide which properties reach the
    /// INSERT and which are bound as NULL, for both InsertRecord and InsertBatch.
    /// </summary>
    public class SnackSalesHoldDetails
    {
        /// <summary>
        /// Always wrapped in square brackets when spliced into SQL, so the same string serves as
        /// both table name and column qualifier in the joined queries.
        /// </summary>
        public static string table_name = "snack_sales_hold_details";
        public static List<string> numeric_fields_allowed_null = new List<string>() { "costcenter_id", "transferToWarehouse_id", "transferToZone_id", "recPercentage", "discRate", "disc1", "disc2", "disc3", "disc4", "disc5", "disc6", "disc7", "disc8", "disc9", "disc10", "origCalcDisc", "mainLineNbr", "rewardPoints", "vatRate", "updatedAvgItemPriceLC", "updatedAvgItemPriceSC", "updatedAvgItemPriceFC", "relatedTo" };
        /// <summary>
        /// Names of properties bound as NULL when their string form is null, empty or only
        /// whitespace.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>() { "batchInput", "batch", "loyaltyCardNumber", "giftCardNumber" };
        /// <summary>
        /// Properties left out of both the INSERT column list and the bound parameters;
        /// sub_group_id, for one, is read from the items table by LoadDetailsByHeaderID.
        /// </summary>
        public static List<string> fieldsNotInTable = new List<string>() { "mmiRuleCode", "requiredQty", "mixAndMatchPrice", "sub_group_id"};

		/// <summary>
		/// Returns one PrinterSetup per printer linked through snack_item_categories_items to an
		/// item on the given header, counting only lines whose mainLineNbr is set and non-zero.
		/// Grouping by printerId collapses lines whose items share a printer, so three items on one
		/// printer yield a single entry.
		/// </summary>
		public static List<PrinterSetup> GetSnackSalesDistinctPrinters(Int64 headerId)
        {
            try
            {
                List<PrinterSetup> list = new List<PrinterSetup>();

                string query = "SELECT DISTINCT(ci.printer_setup_id) AS printerId, p.description, p.printerName, p.enabled, p.printerType " +
                    "FROM [" + table_name + "] " +
                    "INNER JOIN snack_item_categories_items AS ci ON ci.item_id = [" + table_name + "].item_id " +
                    "INNER JOIN printer_setup AS p ON p.id = ci.printer_setup_id " +
                    "WHERE [" + table_name + "].header_id = " + headerId + " AND " +
                    "([" + table_name + "].mainLineNbr IS NOT NULL AND [" + table_name + "].mainLineNbr <> 0) " +
                    "GROUP BY printerId ";

                using (var reader = DBConnect.GetDatareaderFromQueryString(query, null))
                {
                    // When the header has no qualifying lines the list stays empty and is returned
                    // as is.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // enabled is kept as the column's text form, while id and printerType
                            // must convert to Int64 or the whole call falls to the catch.
                            list.Add(new PrinterSetup()
                            {
                                id = Convert.ToInt64(reader["printerId"]),
                                description = reader["description"].ToString(),
                                enabled = reader["enabled"].ToString(),
                                printerName = reader["printerName"].ToString(),
                                printerType = Convert.ToInt64(reader["printerType"]),
                            });
                        }
                    }
                    return list;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // The dialog title carries the current method's name, so each method's error
                // message identifies where it came from.
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new List<PrinterSetup>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
		/// Inserts the object as a record into the database table
		/// </summary>
		/// <param name="snackSalesHoldDetail"></param>
		/// <returns></returns>
		public static Dictionary<string, Int64> InsertRecord(SnackSalesHoldDetail snackSalesHoldDetail)
        {
            // Inserts one detail row inside its own transaction and returns the new row id under
            // inserted_id and the affected row count under number_of_affected_rows.
            try
            {
                DBConnect.OpenDBConnection();
                // sql_cmd is a static field on DBConnect, so this command object is shared and is
                // disposed when the using block ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // A fresh instance is passed only for its type, since column names come from
                    // property names; skipId is true so the id column is left for the database to
                    // assign.
                    string query = GetInsertSQLCommand(new SnackSalesHoldDetail(), true);

                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = query;
                    // Each parameter name is the property name with an @ prefix, matching the
                    // placeholders built by GetInsertSQLCommand, so binding does not depend on
                    // property order.
                    foreach (PropertyInfo prop in snackSalesHoldDetail.GetType().GetProperties())
                    {
                        // Always skipped here, which matches the skipId of true used when the
                        // query was built.
                        if (prop.Name.ToString() == "id")
                        {
                            continue;
                        }
                        if (fieldsNotInTable.Contains(prop.Name.ToString()))
                        {
                            continue;
                        }
                        // A zero in a nullable numeric field is stored as NULL, so a real 0 (for
                        // example a 0 vatRate) cannot be saved and reads back unset. A blank or
                        // whitespace string in a nullable string field is also stored as NULL, as
                        // is a null string property.
                        if (
                            (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(snackSalesHoldDetail)) == 0) ||
                            (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(Convert.ToString(prop.GetValue(snackSalesHoldDetail))) || string.IsNullOrWhiteSpace(Convert.ToString(prop.GetValue(snackSalesHoldDetail)))))
                        )
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(snackSalesHoldDetail)));
                        }
                    }

                    Int64 number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read on the same connection right after the insert and before the commit, so
                    // it reflects this row's id.
                    Int64 last_inserted_id = DBConnect.sql_con.LastInsertRowId;
                    sqlTransaction.Commit();

                    Dictionary<string, Int64> return_transaction_info = new Dictionary<string, Int64>
                        {
                            { "inserted_id", last_inserted_id },
                            { "number_of_affected_rows", number_of_affected_rows },
                        };

                    return return_transaction_info;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // On failure the dictionary has no keys at all, so a caller reading inserted_id
                // must check for the key first.
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Clears the hasChanges flag on every detail row of the header in one UPDATE; a header
        /// with no rows simply affects nothing.
        /// </summary>
        public static Dictionary<string, Int64> ResetSnackSalesHoldDetailsHasChanges(Int64 header_id)
        {
            try
            {
                string query = "UPDATE [" + table_name + "] SET hasChanges = 0 WHERE header_id = @header_id";
                Dictionary<string, string> param_dict = new Dictionary<string, string>
                {
                    { "@header_id", header_id.ToString() }
                };

                // Whatever dictionary DBConnect.ExecuteQuery produces is handed back unchanged.
                var result = DBConnect.ExecuteQuery(query, param_dict, "");
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Removes every detail row belonging to the header; rows of other headers are untouched.
        /// </summary>
        public static Dictionary<string, Int64> DeleteSnackSalesHoldDetails(Int64 header_id)
        {
            try
            {
                string query = "DELETE FROM [" + table_name + "] WHERE header_id = @header_id";
                Dictionary<string, string> param_dict = new Dictionary<string, string>
                {
                    { "@header_id", header_id.ToString() }
                };

                var result = DBConnect.ExecuteQuery(query, param_dict, "");
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string query = "INSERT INTO [" + table_name + "](";
                string temp = "";

                foreach (var item in model.GetType().GetProperties())
                {
                    // Names in fieldsNotInTable are always dropped, while id is dropped only when
                    // skipId is set.
                    if (
                        (skipId && item.Name.ToString() == "id") ||
                        (fieldsNotInTable.Contains(item.Name.ToString()))
                    )
                    {
                        continue;
                    }
                    query += "[" + item.Name.ToString() + "], ";
                    temp += "@" + item.Name.ToString() + ", ";
                }

                // TrimEnd strips the trailing comma and space left by the last appended column and
                // placeholder.
                return query.TrimEnd(' ', ',') + ") VALUES (" + temp.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                // Returns an empty string on error after logging and showing it.
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Inserts all rows of the list in one transaction using a single prepared query text. With
        /// skipInsertingId false the id column is included and each row's own id value is written.
        /// </summary>
        public static Dictionary<string, Int64> InsertBatch(List<SnackSalesHoldDetail> list, bool skipInsertingId)
        {
            try
            {
                // An empty list returns zeros straight away, without opening the connection or
                // starting a transaction.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, Int64>
                        {
                            { "inserted_id", 0 },
                            { "number_of_affected_rows", 0 },
                        };
                }
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Built once, since every row has the same column set; only the bound values
                    // change per row.
                    string query = GetInsertSQLCommand(new SnackSalesHoldDetail(), skipInsertingId);

                    // All inserts share this transaction, so rows become visible together at the
                    // single Commit below.
                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    foreach (SnackSalesHoldDetail snackSalesHoldDetail in list)
                    {
                        DBConnect.sql_cmd.CommandText = query;
                        // Parameters are added to the same command object on every pass; one
                        // added under a name already there replaces it, so each row binds its own
                        // values.
                        foreach (PropertyInfo prop in snackSalesHoldDetail.GetType().GetProperties())
                        {
                            // The id parameter is skipped only when skipInsertingId is true,
                            // matching the column list built by GetInsertSQLCommand.
                            if (skipInsertingId && prop.Name.ToString() == "id")
                            {
                                continue;
                            }
                            if (fieldsNotInTable.Contains(prop.Name.ToString()))
                            {
                                continue;
                            }
                            if (
                                (numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(snackSalesHoldDetail)) == 0) ||
                                (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(Convert.ToString(prop.GetValue(snackSalesHoldDetail))) || string.IsNullOrWhiteSpace(Convert.ToString(prop.GetValue(snackSalesHoldDetail)))))
                           )
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(snackSalesHoldDetail)));
                            }
                        }

                        // Executes once per list element, so n rows mean n INSERT statements.
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    sqlTransaction.Commit();

                    // A successful batch also reports zeros under both keys, the same as the
                    // empty-list case; only a failure returns a dictionary without keys.
                    return new Dictionary<string, Int64>
                        {
                            { "inserted_id", 0 },
                            { "number_of_affected_rows", 0 },
                        };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads every detail row of the header, joined to its item and to any mix-and-match rule
        /// active at the current time, and maps the columns onto SnackSalesHoldDetail properties by
        /// name.
        /// </summary>
        public static List<SnackSalesHoldDetail> LoadDetailsByHeaderID(Int64 header_id)
        {
            try
            {
                // The INNER JOIN drops detail rows whose item_id has no matching item, while the
                // LEFT JOIN keeps lines that have no active rule, leaving their mmi columns NULL.
                string query = "SELECT [" + table_name + "].*, mmi.*, items.sub_group_id FROM [" + table_name + "] " +
                    "INNER JOIN items ON items.id = [" + table_name + "].item_id " +
                    "LEFT JOIN mix_and_match_items AS mmi ON mmi.item_id = [" + table_name + "].item_id AND mmi.fromDate <= @currentDate AND mmi.toDate >= @currentDate " +
                    "WHERE header_id = @header_id";
                Dictionary<string, string> param_dict = new Dictionary<string, string>
                    {
                        { "@header_id", header_id.ToString() },
                        { "@currentDate", ToDBDateTime.FormatDateAsString(DateTime.Now) }
                    };

                using (var reader = DBConnect.GetDatareaderFromQueryString(query, param_dict))
                {
                    if (reader.HasRows)
                    {
                        List<SnackSalesHoldDetail> list = new List<SnackSalesHoldDetail>();
                        List<string> field_names = new List<string>();
                        // Reads only the first row to collect the column names, then breaks out,
                        // leaving the reader positioned on that first row.
                        while (reader.Read())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                field_names.Add(reader.GetName(i));
                            }
                            break;
                        }
                        // The do-while processes the row already read above before advancing, so
                        // the first row is not skipped.
                        do
                        {
                            SnackSalesHoldDetail paymentMethod = new SnackSalesHoldDetail();
                            foreach (PropertyInfo prop in paymentMethod.GetType().GetProperties())
                            {
                                if (!field_names.Contains(prop.Name.ToString()))
                                {
                                    continue;
                                }
                                // NULL columns are skipped, so the property keeps the default set
                                // by the SnackSalesHoldDetail constructor.
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    // The value is assigned without conversion; a column type that
                                    // does not match the property type makes SetValue throw, which
                                    // lands in the catch and yields an empty list.
                                    prop.SetValue(paymentMethod, reader[prop.Name.ToString()]);
                                }
                            }
                            list.Add(paymentMethod);
                        } while (reader.Read());
                        return list;
                    }
                }
                // Reached when the query returns no rows.
                return new List<SnackSalesHoldDetail>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new List<SnackSalesHoldDetail>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads the header's main lines (mainLineNbr set and non-zero) with their items, returning
        /// "details" keyed by detail id and "items" keyed by item id.
        /// </summary>
        public static Dictionary<string, dynamic> LoadMainItemDetailsByHeaderIDSnackSales(Int64 header_id)
        {
            try
            {
                // Both tables contribute an id column, so the reader's id column cannot
                // distinguish the two; the item id is corrected from item_id further down.
                string query = "SELECT [" + table_name + "].*, items.* FROM [" + table_name + "] " +
                    "INNER JOIN items ON items.id = [" + table_name + "].item_id " +
                    "WHERE [" + table_name + "].header_id = @header_id AND [" + table_name + "].mainLineNbr IS NOT NULL AND [" + table_name + "].mainLineNbr <> 0";
                Dictionary<string, string> param_dict = new Dictionary<string, string>
                    {
                        { "@header_id", header_id.ToString() }
                    };

                using (var reader = DBConnect.GetDatareaderFromQueryString(query, param_dict))
                {
                    if (reader.HasRows)
                    {
                        List<string> field_names = new List<string>();
                        Dictionary<Int64, SnackSalesHoldDetail> list = new Dictionary<Int64, SnackSalesHoldDetail>();
                        Dictionary<Int64, Item> items_dict = new Dictionary<Int64, Item>();
                        while (reader.Read())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                field_names.Add(reader.GetName(i));
                            }
                            break;
                        }
                        do
                        {
                            SnackSalesHoldDetail snackSalesHoldDetail = new SnackSalesHoldDetail();
                            Item item = new Item();
                            foreach (PropertyInfo prop in snackSalesHoldDetail.GetType().GetProperties())
                            {
                                if (!field_names.Contains(prop.Name.ToString()))
                                {
                                    continue;
                                }
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(snackSalesHoldDetail, reader[prop.Name.ToString()]);
                                    if (prop.Name.ToString() == "qty")
                                    {
                                        // The stored quantity is negated after assignment, so a
                                        // line saved with qty 3 comes back with qty -3.
                                        snackSalesHoldDetail.qty = -1 * Convert.ToInt64(reader["qty"]);
                                    }
                                }
                            }
                            foreach (PropertyInfo prop in item.GetType().GetProperties())
                            {
                                if (!field_names.Contains(prop.Name.ToString()))
                                {
                                    continue;
                                }
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(item, reader[prop.Name.ToString()]);
                                    if (prop.Name.ToString() == "id")
                                    {
                                        // Replaces the id the generic copy read from the shared id
                                        // column with the detail's item_id, so items_dict is keyed
                                        // by the real item id.
                                        item.id = Convert.ToInt64(reader["item_id"]);
                                    }
                                }
                            }
                            // Dictionary.Add throws on a repeated detail id, which would send the
                            // call to the catch and return the two empty dictionaries.
                            list.Add(snackSalesHoldDetail.id, snackSalesHoldDetail);
                            // Several main lines may share one item; only the first one seen is
                            // kept for that item id.
                            if (!items_dict.ContainsKey(item.id))
                            {
                                items_dict.Add(item.id, item);
                            }
                        } while (reader.Read());
                        Dictionary<string, dynamic> return_dict = new Dictionary<string, dynamic>
                        {
                            { "details", list },
                            { "items", items_dict },
                        };
                        return return_dict;
                    }
                }
                // No qualifying rows give the same shape as a success, with both dictionaries
                // empty, so callers can index "details" and "items" without a key check.
                return new Dictionary<string, dynamic>
                {
                    { "details", new Dictionary<Int64, SnackSalesHoldDetail>() },
                    { "items", new Dictionary<Int64, Item>() },
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, dynamic>
                {
                    { "details", new Dictionary<Int64, SnackSalesHoldDetail>() },
                    { "items", new Dictionary<Int64, Item>() },
                };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
