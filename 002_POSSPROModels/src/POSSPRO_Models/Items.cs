/*
 * Reads and writes rows of the SQLite items table through an Item model, and builds SQL text that
 * other code runs for grids and combo lists. Loaders fill Item by reflection: each public property
 * is matched to the column of the same name, and DBNull columns leave the property at its default.
 * The insert, update and replace builders take their column lists from the same property set, so
 * Item's properties and the table's columns must stay in step. Every query goes through the static
 * DBConnect helpers, and most methods call DBConnect.CloseDBConnection in a finally block.
 * Failures are logged, shown in a message box and turned into a neutral return value instead of
 * being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Windows;
using LorroNia;

namespace POSSPRO_Models
{
    public class Items
    {
        /// <summary>
        /// Table name spliced into most SQL strings here; several statements also hard-code items,
        /// so changing this value alone would not retarget every query.
        /// </summary>
        public static string table_name = "items";
        public static List<string> numeric_fields_allowed_null = new List<string>() { "statistic1_level_id", "statistic2_level_id", "warranty", "stockMinimum", "stockMaximum", "minSellingPriceSc", "vatRate", "lastPurchaseCondition", "avCostPriceFc", "avCostPriceSc", "avCostPriceLc", "previousAvPriceFc", "previousAvPriceSc", "previousAvPriceLc", "country_id", "statistic3_level_id", "statistic4_level_id", "statistic5_level_id", "color_id", "minAvailabilityForEcommerce" };
        /// <summary>
        /// String Item properties that InsertRecord and UpdateRecord store as NULL when the value
        /// is empty or only whitespace, so a notes value of two spaces becomes NULL. Names are
        /// matched exactly against Item property names.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>() { "vat", "name2", "itemPattern", "machine", "service", "codeAsPerSupplier", "searchKey", "notes", "attachedDocument", "attachedDocumentName", "ecommerceVisibility", "barCoe", "otherNotes", "vatIncludedSellPrie", "itemPhoto", "uomType", "uomIsu" };

        /// <summary>
        /// Counts the company's active items that also have matching currency, brand, group and
        /// sub-group rows, because the inner joins drop items missing any of them. An item_group of
        /// 0 means every group. A null or empty search_string adds no text filter; otherwise the
        /// unaliased LIKE filter from GetSearchSQL is added, and that filter needs the joined
        /// groups, sub_groups and brands tables.
        /// </summary>
        public static long Count(long company_id, string search_string, long item_group = 0)
        {
            long count_items = 0;

            try
            {
                //Build the new data grid sql
                string sql = @"SELECT COUNT(" + table_name + ".id) AS 'count'  FROM " + table_name + GetInnerJoinSQL() + " WHERE items.id > 0  AND " + table_name + ".company_id = '" + company_id.ToString() + "' AND isActive = 1 ";
                //Filter by group
                if (item_group != 0)
                {
                    // Any nonzero id narrows the count to that group, e.g. item_group 4 adds
                    // items.group_id = 4.
                    sql += " AND items.group_id = " + item_group.ToString() + " ";
                }
                //search sql
                if (search_string != "" && search_string != null)
                {
                    //ADD OUR DYNAMIC SEARCH FUNCTION  
                    sql += " AND " + GetSearchSQL(search_string, table_name, false);
                }

                //Open Connection
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    // A COUNT without GROUP BY returns exactly one row, so the first Read holds
                    // the total and the break ends the loop.
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            count_items = Convert.ToInt64(rdr["count"].ToString());

                            break;
                        }
                    }
                }

                return count_items;
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and shown and 0 is returned, which a caller
                // cannot tell apart from a real count of zero.
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return 0;
            }
            finally
            {
                // Runs on success and on failure alike, after the using block has already disposed
                // the reader.
                DBConnect.CloseDBConnection();
            }
        }

        //Get ONE FIEld by id. Used across the app in class libraries and projects
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {

                string data_value = "";
                // field_to_retreive is placed into the SELECT as written and then used as the
                // reader's column key, so it must name a column of items. The result is the
                // column's text form. It is an empty string both when no active row has this id
                // and when the value is DBNull, since DBNull.ToString() is empty.
                string sqlStr = @"SELECT "  + field_to_retreive + @" FROM [" + table_name + "] WHERE id = '" + id.ToString() + "' AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            data_value = rdr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                return data_value;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // The empty string returned on failure is the same value returned for a missing
                // row or a NULL column.
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Finds the id of an active item in the given company whose barCode equals UPC exactly,
        /// and returns 0 when none matches or on error. Doubling each single quote turns 12'A into
        /// 12''A, so the quote stays inside the literal. A null UPC gives null from ?.Replace, and
        /// concatenating null adds nothing, so the query then looks for barCode = ''.
        /// </summary>
        public static long GetIDbyUPC(string UPC, long company_id)
        {
            try
            {
                long item_id = 0;
                string sqlStr = @"SELECT id FROM [" + table_name + "] WHERE company_id = '" + company_id.ToString() + "' AND barCode = '" + UPC?.Replace("'", "''") + "' AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            // If several active items share the barcode, only the first row read
                            // is used; the query has no ORDER BY, so this code does not fix which
                            // row that is.
                            item_id = Convert.ToInt64(rdr["id"].ToString());
                            break;
                        }
                    }
                }

                return item_id;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Same lookup as GetIDbyUPC, but the value may match either barCode or code. The company
        /// comes from Session.company rather than from a parameter, so Session.company must be set
        /// before calling. If the value is one item's SKU and another item's UPC, both rows match
        /// and the first row read wins.
        /// </summary>
        public static long GetIDbyUPCorSKU(string UPCorSKU)
        {
            try
            {
                long item_id = 0;
                string sqlStr = @"SELECT id FROM [" + table_name + "] WHERE company_id = '" + Session.company.id.ToString() + "' AND (barCode = '" + UPCorSKU?.Replace("'", "''") + "' or code = '" + UPCorSKU?.Replace("'", "''") + "') AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {

                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            item_id = Convert.ToInt64(rdr["id"].ToString());
                            break;
                        }
                    }
                }

                return item_id;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads one active item into a new Item by copying, for each public property of Item, the
        /// column with the same name. Every property therefore needs a matching column, or the
        /// reader indexer throws and the catch returns a default Item. Values are assigned as the
        /// reader returns them, with no conversion, so each property type must accept that value or
        /// SetValue throws. If no active row has the id, a new Item with its default values comes
        /// back, the same as on failure.
        /// </summary>
        public static Item LoadRecordByID(long id)
        {
            try
            {
                string sqlStr = "SELECT * FROM [" + table_name + "] WHERE id = '" + id.ToString() + "' AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    if (rdr.HasRows)
                    {
                        Item item = new Item();
                        while (rdr.Read())
                        {
                            foreach (System.Reflection.PropertyInfo prop in item.GetType().GetProperties())
                            {
                                // A NULL column is skipped, so that property keeps the value a new
                                // Item starts with instead of being set to null.
                                if (DBNull.Value != rdr[prop.Name.ToString()])
                                {
                                    prop.SetValue(item, rdr[prop.Name.ToString()], null);
                                }
                            }

                            // Returning inside the loop means only the first row is mapped.
                            return item;
                        }
                    }
                }

                return new Item();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Item();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads several active items in one query and returns them keyed by id. Ids that are
        /// missing or inactive are simply absent from the dictionary, and an id listed twice still
        /// yields one row because IN matches each row once. A null list throws on ids.Count and
        /// ends in the catch, which returns an empty dictionary.
        /// </summary>
        public static Dictionary<long, Item> GetRecordsByListOfIds(List<long> ids)
        {
            try
            {
                string idsStr = string.Empty;
                // An empty list returns at once without touching the database.
                if (ids.Count == 0)
                {
                    return new Dictionary<long, Item>();
                }

                // Builds the IN list: ids 3, 7 and 9 give "3,7,9,", and the TrimEnd below removes
                // the last comma to leave "3,7,9".
                foreach (var id in ids)
                {
                    idsStr += id.ToString() + ",";
                }

                idsStr = idsStr.TrimEnd(',');

                Dictionary<long, Item> dicItems = new Dictionary<long, Item>();

                string sqlStr = "SELECT * FROM [" + table_name + "] WHERE id IN(" + idsStr + ") AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            Item item = new Item();
                            foreach (System.Reflection.PropertyInfo prop in item.GetType().GetProperties())
                            {
                                if (DBNull.Value != rdr[prop.Name.ToString()])
                                {
                                    prop.SetValue(item, rdr[prop.Name.ToString()], null);
                                }
                            }
                            // Keys come from each mapped row's id property; Add throws if two rows
                            // carry the same id value, which sends the whole call to the catch.
                            dicItems.Add(item.id, item);
                        }

                        return dicItems;
                    }
                }

                return new Dictionary<long, Item>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<long, Item>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Works like LoadRecordByID but matches code, with quotes doubled. There is no company
        /// filter, so when several companies hold the same code the first row returned is used.
        /// </summary>
        public static Item LoadRecordBySKU(string sku)
        {
            try
            {
                string sqlStr = "SELECT * FROM [" + table_name + "] WHERE code = '" + sku?.Replace("'", "''") + "' AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    if (rdr.HasRows)
                    {
                        Item item = new Item();
                        while (rdr.Read())
                        {
                            foreach (System.Reflection.PropertyInfo prop in item.GetType().GetProperties())
                            {
                                if (DBNull.Value != rdr[prop.Name.ToString()])
                                {
                                    prop.SetValue(item, rdr[prop.Name.ToString()], null);
                                }
                            }

                            return item;
                        }
                    }
                }

                return new Item();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Item();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Works like LoadRecordBySKU but matches barCode. It also has no company filter and
        /// returns a default Item when nothing matches.
        /// </summary>
        public static Item LoadRecordByUPC(string upc)
        {
            try
            {
                string sqlStr = "SELECT * FROM [" + table_name + "] WHERE barCode = '" + upc?.Replace("'", "''") + "' AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    if (rdr.HasRows)
                    {
                        Item item = new Item();
                        while (rdr.Read())
                        {
                            foreach (System.Reflection.PropertyInfo prop in item.GetType().GetProperties())
                            {
                                if (DBNull.Value != rdr[prop.Name.ToString()])
                                {
                                    prop.SetValue(item, rdr[prop.Name.ToString()], null);
                                }
                            }

                            return item;
                        }
                    }
                }

                return new Item();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Item();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Looks up one active item of a company by barcode or code and, in the same query, the
        /// best discount rule and a mix-and-match entry in force today. On success the result holds
        /// the keys item, discSellpriceMatrix and mixAndMatchItem, with default objects wherever
        /// nothing matched. Only a failure returns an empty dictionary, and reading a key from it
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, object> LoadItemWithDiscountByUPCorSKU(string UPCorSKU, long company_id, long cash_client_id)
        {
            try
            {
                // The date bounds are compared as text with the stored fromdate, toDate and
                // mix-and-match date columns, so the format from ToDBDateTime has to match how
                // those columns are written.
                string todaysDateStr = ToDBDateTime.FormatDateAsString(DateTime.Now);
                Dictionary<string, object> dicItems = new Dictionary<string, object>();

                // The NULL AS disc_columns_start and NULL AS mmi_columns_start columns mark where
                // each joined table's columns begin. The three tables share names such as
                // company_id, and GetOrdinalAfter searches from a marker so that each object is
                // filled from its own table's columns rather than from the first same-named
                // column, which belongs to items. In a rule, a NULL or 0 cash_client_id, group_id,
                // sub_group_id, brand_id or item_id means any value. A nonzero item_id restricts
                // the rule by comparing its itemCode with the item's code.
                string sqlStr = @"SELECT items.*, NULL AS disc_columns_start, disc_sellprice_matrices.*, NULL AS mmi_columns_start, mmi.* FROM items " +
                                "LEFT JOIN disc_sellprice_matrices ON disc_sellprice_matrices.company_id = items.company_id " +
                                    "AND  disc_sellprice_matrices.fromdate <= '" + todaysDateStr + @"'  
                                            AND ( disc_sellprice_matrices.toDate IS NULL OR disc_sellprice_matrices.toDate >= '" + todaysDateStr + @"' )  
                                            AND(   
                                                (
                                                    COALESCE(disc_sellprice_matrices.cash_client_id,0) = 0 OR disc_sellprice_matrices.cash_client_id = " + cash_client_id.ToString() + @"
                                                ) 
                                                AND  (
                                                    COALESCE(disc_sellprice_matrices.group_id,0) = 0 OR disc_sellprice_matrices.group_id = items.group_id
                                                ) 
                                                AND    (
                                                    COALESCE(disc_sellprice_matrices.sub_group_id,0) = 0 OR disc_sellprice_matrices.sub_group_id = items.sub_group_id
                                                ) 
                                                AND    (
                                                    COALESCE(disc_sellprice_matrices.brand_id,0) = 0 OR disc_sellprice_matrices.brand_id = items.brand_id
                                                ) 
                                                AND    (
                                                    COALESCE(disc_sellprice_matrices.item_id,0) = 0 OR disc_sellprice_matrices.itemCode = items.code
                                                )   
                                            )  
                            LEFT JOIN mix_and_match_items AS mmi ON mmi.item_id = items.id AND mmi.fromDate <= '" + ToDBDateTime.FormatDateAsString(DateTime.Now)+"' AND mmi.toDate >= '"+ ToDBDateTime.FormatDateAsString(DateTime.Now) + @"'
                            WHERE items.company_id = " + company_id.ToString() + " AND (barCode = '" + UPCorSKU?.Replace("'", "''") + "' or code = '" + UPCorSKU?.Replace("'", "''") + @"') AND isActive = 1 
                            ORDER BY disc_sellprice_matrices.priority DESC, disc_sellprice_matrices.discount ASC
                            LIMIT 1 ";

                // ORDER BY priority DESC, discount ASC with LIMIT 1 keeps a single joined row: the
                // matching rule with the highest priority, and among equal priorities the one with
                // the smallest discount. Given rules (priority 2, discount 10) and (priority 2,
                // discount 5), the second is chosen, and a priority 3 rule would beat both. With
                // no matching rule the LEFT JOIN leaves those columns NULL and the matrix object
                // keeps its defaults.
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    // When there are no rows, this branch (taken when cash_client_id is 0) and the
                    // else branch end with the same three default objects: here the loop body
                    // never runs and control reaches the code after the using block.
                    if (rdr.HasRows || cash_client_id == 0)
                    {
                        Item item = new Item();
                        DiscSellpriceMatrix disc_Sellprice_Matrix = new DiscSellpriceMatrix();
                        MixAndMatchItem mixAndMatchItem = new MixAndMatchItem();
                        while (rdr.Read())
                        {
                            foreach (System.Reflection.PropertyInfo prop in item.GetType().GetProperties())
                            {
                                if (DBNull.Value != rdr[prop.Name.ToString()])
                                {
                                    prop.SetValue(item, rdr[prop.Name.ToString()], null);
                                }
                            }

                            // GetOrdinal returns the marker's position, and the discount matrix
                            // properties are looked up only from there on.
                            int discStart = rdr.GetOrdinal("disc_columns_start");
                            foreach (System.Reflection.PropertyInfo prop in disc_Sellprice_Matrix.GetType().GetProperties())
                            {
                                int ordinal = GetOrdinalAfter(rdr, prop.Name.ToString(), discStart);
                                if (DBNull.Value != rdr[ordinal])
                                {
                                    prop.SetValue(disc_Sellprice_Matrix, rdr[ordinal], null);
                                }
                            }

                            // The second marker starts the mix_and_match_items columns, which come
                            // after all the discount columns, so their same-named fields are read
                            // from the mmi part.
                            int mmiStart = rdr.GetOrdinal("mmi_columns_start");
                            foreach (System.Reflection.PropertyInfo prop in mixAndMatchItem.GetType().GetProperties())
                            {
                                int ordinal = GetOrdinalAfter(rdr, prop.Name.ToString(), mmiStart);
                                if (DBNull.Value != rdr[ordinal])
                                {
                                    prop.SetValue(mixAndMatchItem, rdr[ordinal], null);
                                }
                            }

                            // Callers read these fixed key strings back, and because the values
                            // are stored as object they must be cast to Item, DiscSellpriceMatrix
                            // and MixAndMatchItem.
                            dicItems.Add("item", item);
                            dicItems.Add("discSellpriceMatrix", disc_Sellprice_Matrix);
                            dicItems.Add("mixAndMatchItem", mixAndMatchItem);
                            return dicItems;
                        }
                    }
                    else
                    {
                        dicItems.Add("item", new Item());
                        dicItems.Add("discSellpriceMatrix", new DiscSellpriceMatrix());
                        dicItems.Add("mixAndMatchItem", new MixAndMatchItem());
                        return dicItems;
                    }
                }

                dicItems.Add("item", new Item());
                dicItems.Add("discSellpriceMatrix", new DiscSellpriceMatrix());
                dicItems.Add("mixAndMatchItem", new MixAndMatchItem());
                return dicItems;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, object>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the first column at or after start whose name equals name, ignoring case.
        /// Example: with the items id at 0, disc_columns_start at 40 and the matrix id at 41, the
        /// name id with start 40 gives 41, not 0. If nothing from start onward matches, it falls
        /// back to GetOrdinal over the whole row, which can find a same-named column that lies
        /// before start, such as one from items.
        /// </summary>
        private static int GetOrdinalAfter(SQLiteDataReader rdr, string name, int start)
        {
            for (int i = start; i < rdr.FieldCount; i++)
            {
                if (string.Equals(rdr.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return rdr.GetOrdinal(name);
        }



        /// <summary>
        /// Inserts one item in its own transaction. It returns inserted_id, taken from the
        /// connection's LastInsertRowId, and number_of_affected_rows. The id column is left out of
        /// the statement, so SQLite assigns the id and item.id is ignored. On failure the
        /// dictionary is empty, so a caller checking for the inserted_id key can tell failure from
        /// success.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(Item item)
        {
            try
            {
                DBConnect.OpenDBConnection();

                // The command is stored in DBConnect's shared sql_cmd field and disposed when the
                // using block ends; the parameters added below go onto this command.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The column list is taken from a fresh Item, so it names the same properties
                    // as the item bound below, minus id.
                    string sqlCmd = GetInsertSQLCommand(new Item(), true);

                    SQLiteTransaction txtn = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sqlCmd;


                    // Each parameter is named @ plus the property name, matching the placeholders
                    // from GetInsertSQLCommand. id is skipped here too, since the statement has no
                    // @id placeholder.
                    foreach (System.Reflection.PropertyInfo prop in item.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            // Values in the two allow-null lists become DBNull: a listed numeric
                            // whose value converts to 0, or a listed string that is empty or
                            // whitespace. For example, stockMinimum = 0 and notes = "" both go in
                            // as NULL, while stockMinimum = 5 is bound as 5. Every other property
                            // is bound as it is.
                            if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(item)) == 0)
                            || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(item).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(item).ToString())))
                            )
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                            }
                        }
                    }

                    //Execute Imports
                    long numAffectedRows = DBConnect.sql_cmd.ExecuteNonQuery();

                    //get last inserted row
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    //commit transaction
                    txtn.Commit();

                    // The id is read before Commit, on the same connection that ran the INSERT.
                    return new Dictionary<string, long>() {
                    { "inserted_id", last_inserted_id },
                    { "number_of_affected_rows", numAffectedRows }
                };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(object model, bool skipId, long id)
        {
            try
            {
                string strUpdate = "UPDATE [" + table_name + "] SET ";

                foreach (var prop in model.GetType().GetProperties())
                {
                    if ((skipId && prop.Name.ToString() != "id") || !skipId)
                    {
                        strUpdate = strUpdate + "[" + prop.Name.ToString() + "] = @" + prop.Name + ", ";
                    }
                }

                return strUpdate.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Overwrites every column except id of the row with this id, inside a transaction, using
        /// the same NULL mapping as InsertRecord, so blank listed fields are cleared to NULL rather
        /// than left alone. There is no isActive filter, so an inactive row is updated too.
        /// number_of_affected_rows is 0 when no row has the id, and an empty dictionary means
        /// failure.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, Item item)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    // The statement is built from a fresh Item and the parameters from the passed
                    // item; both enumerate Item's properties, so the @ names line up.
                    string sqlCmd = GetUpdateSQLCommand(new Item(), true, id);

                    SQLiteTransaction txtn = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sqlCmd;


                    foreach (System.Reflection.PropertyInfo prop in item.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            // Same rule as in InsertRecord: setting attachedDocument to whitespace
                            // stores NULL in that column.
                            if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(item)) == 0)
                            || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(item).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(item).ToString())))
                            )
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                            }
                        }
                    }

                    //Execute Imports
                    long numAffectedRows = DBConnect.sql_cmd.ExecuteNonQuery();

                    //get last inserted row
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    //commit transaction
                    txtn.Commit();

                    return new Dictionary<string, long>() {
                    { "inserted_id", last_inserted_id },
                    { "number_of_affected_rows", numAffectedRows }
                };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Changes only the itemPhoto column of one row, inside a transaction. Unlike UpdateRecord,
        /// itemPhoto is bound as passed, so an empty string is stored as an empty string rather
        /// than NULL. The id is a long and is concatenated into the WHERE clause.
        /// </summary>
        public static Dictionary<string, long> UpdateItemImage(long id, string itemPhoto)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    string sqlCmd = "UPDATE items SET itemPhoto = @itemPhoto WHERE id = " + id.ToString();

                    SQLiteTransaction txtn = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sqlCmd;


                    // The photo value travels as a parameter, so its characters, quotes included,
                    // are stored unchanged.
                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@itemPhoto", itemPhoto));


                    //Execute Imports
                    long numAffectedRows = DBConnect.sql_cmd.ExecuteNonQuery();

                    //get last inserted row
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    //commit transaction
                    txtn.Commit();

                    // number_of_affected_rows is 0 when no row has the id.
                    return new Dictionary<string, long>() {
                    { "inserted_id", last_inserted_id },
                    { "number_of_affected_rows", numAffectedRows }
                };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Removes the row outright, whether active or not, and returns whatever
        /// DBConnect.ExecuteQuery reports. Rows in other tables that point at this item are not
        /// touched here; DeleteSyncItems is the path that first repoints or clears them.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                string sqlCmd = "DELETE FROM [" + table_name + "] WHERE id = '" + id.ToString() + "'";

                return DBConnect.ExecuteQuery(sqlCmd);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes items, together with their references in other tables, for the current session
        /// company. It needs a placeholder item id, deletedSyncItem in the company's stock
        /// parameters. If that value is missing or not positive, or itemIds is empty, nothing is
        /// changed.
        /// </summary>
        public static void DeleteSyncItems(long[] itemIds)
        {
            try
            {
                if (itemIds.Count() > 0)
                {
                    // GetValueOrDefault turns a missing setting into 0, which the next check
                    // treats as absent.
                    long generalItemId = StockParameters.LoadRecordByCompanyId(Session.company.id).deletedSyncItem.GetValueOrDefault();
                    if (generalItemId > 0)
                    {
                        // Rows in tableUpdates1 tables are deleted along with the item. Rows in
                        // tableUpdates2 tables are kept and repointed to the placeholder item, so
                        // they still reference an item id that exists.
                        string[] tableUpdates1 = new string[] { "disc_sellprice_matrices", "gasoline_items", "gasoline_pump_nozzle_items", "gasoline_pump_nozzle_mixed_items", "nonscannable_items", "pos_pinned_items", "scm_inventory_audit", "scm_prize_items", "snack_item_categories_addons", "snack_item_categories_items" };
                        string[] tableUpdates2 = new string[] { "mix_and_match_items", "order_mvtdetails", "bundle_items", "order_mvtdetails_nonscannable", "snack_sales_hold_details", "snack_sales_hold_extra_items", "stock_mvtdetails", "stock_mvtdetails_extra_items", "stock_mvtdetails_hold", "stock_mvtdetails_nonscannable", "stock_mvtdetails_nonscannable_hold" };

                        // For each item the order is: repoint tableUpdates2, delete from
                        // tableUpdates1, delete buy_item_get_item rows naming it on either side,
                        // and only then delete the item row itself. Each statement runs separately
                        // through ExecuteQuery and no transaction is opened here, so an exception
                        // stops the rest while the statements already run stay applied.
                        foreach (long itemId in itemIds)
                        {
                            //update table field set to deleted items
                            foreach (string tableName in tableUpdates2)
                            {
                                // Example: with placeholder 900 and itemId 42, every
                                // stock_mvtdetails row with item_id 42 ends up with item_id 900.
                                DBConnect.ExecuteQuery("UPDATE [" + tableName + "] SET item_id = " + generalItemId.ToString() + " WHERE item_id = '" + itemId.ToString() + "'");
                            }

                            //delete item from tables
                            foreach (string tableName in tableUpdates1)
                            {
                                DBConnect.ExecuteQuery("DELETE FROM [" + tableName + "] WHERE item_id = '" + itemId.ToString() + "'");
                            }

                            // buy_item_get_item refers to items through two columns, so both are
                            // matched.
                            DBConnect.ExecuteQuery("DELETE FROM buy_item_get_item WHERE buy_item_id = '" + itemId.ToString() + "' OR get_item_id = '" + itemId.ToString() + "'");
                            DBConnect.ExecuteQuery("DELETE FROM items WHERE id = '" + itemId.ToString() + "'");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Tells whether another active item of the company already holds field_value in
        /// field_name, ignoring the row without_record_id. While editing item 12, checking code ABC
        /// returns true only if some other active item has code ABC. For a new record, an id that
        /// matches no row excludes nothing. field_name is placed into the SQL as written, while
        /// quotes in field_value are doubled.
        /// </summary>
        public static bool RecordHasFieldWithValue(string field_name, string field_value, long company_id, long without_record_id)
        {
            try
            {
                bool record_exists;
                string sqlCmd = "SELECT " + field_name + " FROM [" + table_name + "] WHERE " + field_name + "='" + field_value?.Replace("'", "''") + "' AND company_id = '" + company_id.ToString() + "' AND id <> '" + without_record_id.ToString() + "' AND isActive = 1";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlCmd))
                {

                    // HasRows is enough; the selected values are never read.
                    if (rdr.HasRows)
                    {
                        //Record exists
                        return record_exists = true;
                    }
                    else
                    {
                        //Record doesn't exist
                        return record_exists = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // false is returned on failure, the same answer as when no other row holds the
                // value.
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the fixed join fragment that ties items to currencies, brands, groups and
        /// sub_groups, padded with spaces so it fits between FROM items and WHERE. Count and
        /// GetDataGridSQL build their SQL with it, and the unaliased form of GetSearchSQL needs the
        /// groups, sub_groups and brands names it brings in. Its finally block also calls
        /// DBConnect.CloseDBConnection.
        /// </summary>
        public static string GetInnerJoinSQL()
        {
            try
            {
                return " inner join currencies on currencies.id = items.currency_id inner join brands on brands.id = items.brand_id inner join groups on groups.id = items.group_id inner join sub_groups on sub_groups.id = items.sub_group_id ";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        //Table Name table_name defined in this class - items
        public static string GetSearchSQL(string searchKey, string table_name, bool use_alias_column_names)
        {
            // Builds a parenthesised OR of LIKE '%key%' tests, so a row matches when any listed
            // column contains the key; cola matches a name of Diet Cola. The table_name parameter
            // hides the static field. Count passes items with use_alias_column_names false, which
            // uses real column names plus the joined group, sub-group and brand names.
            // GetDataGridSQL passes TMP with true, which uses its display aliases. Numeric columns
            // such as sellingPriceSc are compared by their text form, so 99 matches 1.99.
            try
            {
                // The key goes through StringManipulation.EscapeSingleQuote before it is placed
                // inside the quoted patterns.
                searchKey = StringManipulation.EscapeSingleQuote(searchKey);
                if (use_alias_column_names == false)
                {
                    return " (" + table_name + ".code like '%" + searchKey + "%' or " + table_name + ".name like '%" + searchKey + "%' or " + table_name + ".barcode like '%" + searchKey + "%' or " + table_name + ".unit like '%" + searchKey + "%' or " + table_name + ".packing like '%" + searchKey + "%' or " + table_name + ".sellingPriceSc like '%" + searchKey + "%' or groups.name like '%" + searchKey + "%' or sub_groups.name like '%" + searchKey + "%' or brands.name like '%" + searchKey + "%' or " + table_name + ".vat like '%" + searchKey + "%' or " + table_name + ".vatRate like '%" + searchKey + "%')";
                }
                else
                    return " (" + table_name + ".'SKU' like '%" + searchKey + "%' or " + table_name + ".'Description' like '%" + searchKey + "%' or " + table_name + ".'UPC' like '%" + searchKey + "%' or " + table_name + ".'UOM' like '%" + searchKey + "%' or " + table_name + ".'Packing' like '%" + searchKey + "%' or " + table_name + ".'Retail Price' like '%" + searchKey + "%' or " + table_name + ".'Group' like '%" + searchKey + "%' or " + table_name + ".'Sub Group' like '%" + searchKey + "%' or " + table_name + ".'Brand' like '%" + searchKey + "%' or " + table_name + ".'Taxable' like '%" + searchKey + "%' or " + table_name + ".'Tax Rate' like '%" + searchKey + "%')";

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns, without running it, the SQL for the item grid: the company's active items with
        /// display column names such as SKU, UPC, Retail Price and Taxable, optionally limited to
        /// one group. Because of the inner joins, items lacking a currency, brand, group or
        /// sub-group row are not listed, the same rows that Count leaves out.
        /// </summary>
        public static string GetDataGridSQL(long company_id, string search_key, long item_group = 0)
        {
            try
            {
                string sql = "";

                //Build the new data grid sql
                sql = @"SELECT items.id AS 'ID', items.code AS 'SKU', items.barcode AS 'UPC', items.name AS 'Description', items.unit AS 'UOM', items.packing AS 'Packing', items.sellingPriceSc AS 'Retail Price', CASE items.vat WHEN 'yes' THEN 'Yes' ELSE 'No' End AS 'Taxable', items.vatRate AS 'Tax Rate', groups.name AS 'Group', sub_groups.name AS 'Sub Group', sub_groups.id AS 'sub_group_id', brands.name AS 'Brand' FROM items " + GetInnerJoinSQL() + "WHERE items.id > 0 ";
                //Filter by group
                if (item_group != 0)
                {
                    // Same group filter as Count; 0 lists every group.
                    sql += " AND items.group_id = " + item_group.ToString() + " ";
                }
                // The company and active filters are appended after the optional group filter, so
                // the WHERE clause stays one AND chain starting at items.id > 0.
                sql += " AND items.company_id = " + company_id.ToString() + " AND items.isActive = 1";

                // With a search key the query is wrapped as TMP, so the filter can use the
                // aliases, including the Yes/No text computed for Taxable; the key Yes then
                // matches taxable items. The sort changes to TMP.SKU because items is not visible
                // outside the subquery.
                if (search_key != "")
                {
                    sql = "SELECT * FROM (" + sql + ") AS TMP ";
                    //ADD OUR DYNAMIC SEARCH FUNCTION  
                    sql += " Where " + GetSearchSQL(search_key, "TMP", true);
                    sql += " ORDER BY TMP.SKU";
                }
                else
                {
                    // Without a search, rows are sorted by SKU through the underlying items.code
                    // column.
                    sql += " ORDER BY items.code";
                }

                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(object classname, bool skipId)
        {
            try
            {
                string strInsert = "INSERT INTO [" + table_name + "](";

                string strColumns = "";

                foreach (var prop in classname.GetType().GetProperties())
                {
                    if ((skipId && prop.Name.ToString() != "id") || !skipId)
                    {
                        strInsert = strInsert + "[" + prop.Name.ToString() + "], ";

                        strColumns = strColumns + "@" + prop.Name.ToString() + ", ";
                    }
                }

                return strInsert.TrimEnd(' ', ',') + ") VALUES (" + strColumns.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {


            }
        }

        /// <summary>
        /// Inserts every Item of the list inside one transaction, including each item's own id,
        /// since the statement is built with skipId false. Unlike InsertRecord, values are bound as
        /// they are with no NULL mapping, so a warranty of 0 stays 0. Success and an empty list
        /// both return 0 for inserted_id and number_of_affected_rows; only a failure returns an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<Item> list)
        {
            try
            {
                if (list.Count <= 0) //empty dictionaries
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
                else
                {
                    DBConnect.OpenDBConnection();

                    long cnt = 0;

                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        string sqlCmd = GetInsertSQLCommand(new Item(), false);


                        // One transaction covers all rows, and the Commit after the loop is
                        // reached only if every insert ran without throwing.
                        SQLiteTransaction txtn = DBConnect.sql_con.BeginTransaction();

                        foreach (Item a in list)
                        {
                            DBConnect.sql_cmd.CommandText = sqlCmd;

                            foreach (System.Reflection.PropertyInfo prop in a.GetType().GetProperties())
                            {
                                // Each parameter is @ plus a property name, matching the
                                // placeholders of the statement built from a fresh Item.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(a)));
                            }

                            DBConnect.sql_cmd.ExecuteNonQuery();

                            cnt++;
                        }

                        txtn.Commit();

                    }
                }

                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetReplaceSQLCommand(Item item)
        {
            try
            {
                string strReplace = "REPLACE INTO [" + table_name + "](";

                string strColumns = "";

                foreach (var prop in item.GetType().GetProperties())
                {
                    strReplace = strReplace + "[" + prop.Name.ToString() + "], ";

                    strColumns = strColumns + "@" + prop.Name.ToString() + ", ";
                }

                return strReplace.TrimEnd(' ', ',') + ") VALUES (" + strColumns.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Writes each Item of the list with REPLACE INTO in one transaction, so an item whose id
        /// already exists replaces that row in full and a new id adds a row. Values are bound
        /// unchanged, with no NULL mapping. It reports 0 for both keys on success or for an empty
        /// list, and an empty dictionary on failure.
        /// </summary>
        public static Dictionary<string, long> ReplaceIntoBatch(List<Item> list)
        {
            try
            {
                if (list.Count <= 0) //empty dictionaries
                {
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
                else
                {
                    DBConnect.OpenDBConnection();

                    long cnt = 0;

                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        // The statement is built once from a fresh Item and reused for every
                        // element; only the bound values differ.
                        string sqlCmd = GetReplaceSQLCommand(new Item());

                        SQLiteTransaction txtn = DBConnect.sql_con.BeginTransaction();

                        foreach (Item a in list)
                        {
                            DBConnect.sql_cmd.CommandText = sqlCmd;

                            foreach (System.Reflection.PropertyInfo prop in a.GetType().GetProperties())
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(a)));
                            }

                            DBConnect.sql_cmd.ExecuteNonQuery();

                            cnt++;
                        }

                        txtn.Commit();

                    }
                }

                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns SQL selecting every column of the company's active items sorted by name; nothing
        /// is executed here.
        /// </summary>
        public static string GetComboSQL(long company_id)
        {
            try
            {
                string sqlStr = @"Select * FROM " + table_name + " WHERE " + table_name + ".company_id = " + company_id.ToString() + " AND isActive = 1 " +
                    "ORDER BY items.name"; ;

                return sqlStr;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        //Get items SQL by company id and sub group id
        public static string GetComboSQLBySubgroupId(long company_id, long sub_group_id)
        {
            // Returns SQL for all items of one company and sub-group sorted by name. Unlike
            // GetComboSQL it has no isActive filter, so inactive items are included.
            try
            {
                //Write the SQL
                string sqlStr = @"Select [" + table_name + "].* FROM [" + table_name + "] WHERE [" + table_name + "].company_id = '" + company_id.ToString() + "' AND [" + table_name + "].sub_group_id = '" + sub_group_id.ToString() + "' ORDER BY [" + table_name + "].name";

                return sqlStr;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        //Get all ItemCode to be synced

        public static List<Dictionary<string, string>> LoadAllToSyncItems(string limit = "5")
        {
            // Returns id, code and name for up to limit items of the company in Session.settings,
            // one dictionary per row, from DBConnect.ExecuteCommandToList. LIMIT 0,@Limit starts
            // at the first row, so the default "5" returns at most five rows. The company id and
            // the limit are bound as parameters. There is no isActive filter and no ORDER BY.
            try
            {
                string sqlCmd = "SELECT [" + table_name + "].id,[" + table_name + "].code, [" + table_name + "].name FROM [" + table_name + @"] WHERE [" + table_name + "].[company_id] = @CompanyId LIMIT 0,@Limit;";

                // Must come before the lines below, which set the text and parameters on
                // DBConnect.sql_cmd.
                DBConnect.CreateEmptySqlCmd();

                DBConnect.sql_cmd.CommandText = sqlCmd;

                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));

                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Counts the items of one company and sub-group directly in the items table, with no joins
        /// and no isActive filter. It therefore also counts inactive items and items that the joins
        /// in Count would drop. It returns 0 on error as well as for an empty sub-group.
        /// </summary>
        public static long CountItemsBySubgroupId(long company_id, long sub_group_id)
        {
            try
            {
                long count_items = 0;

                //Write the SQL
                string sqlStr = @"SELECT COUNT(" + table_name + ".id) AS 'count' FROM " + table_name + " WHERE " + table_name + ".company_id = '" + company_id.ToString() + "' AND " + table_name + ".sub_group_id = '" + sub_group_id.ToString() + "'";

                //Open Connection
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(sqlStr))
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            count_items = Convert.ToInt64(rdr["count"].ToString());
                            break;
                        }
                    }
                }

                return count_items;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a three-line summary: SKU: A1, UPC: 123 and Description:Milk on separate lines,
        /// with no space after Description:. An id of 0 or less gives an empty string. An unknown
        /// or inactive id still yields the three labels, filled from the default Item that
        /// LoadRecordByID returns. There is no finally block here; LoadRecordByID calls
        /// DBConnect.CloseDBConnection itself.
        /// </summary>
        public static string GetItemSelectionString(long itemId)
        {
            try
            {
                if (itemId <= 0) return string.Empty;

                Item item = LoadRecordByID(itemId);

                return "SKU: " + item.code + Environment.NewLine + "UPC: " + item.barCode + Environment.NewLine + "Description:" + item.name;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }
    }
}
