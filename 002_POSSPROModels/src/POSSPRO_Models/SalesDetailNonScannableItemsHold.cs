/*
 * Stores, loads and deletes held non-scannable sale detail rows in one SQLite table, tying each
 * row to a header through header_id. InsertRecord gets its INSERT text from GetInsertSQLCommand,
 * which builds it from the model's property names. It then binds one parameter per property, so
 * property names must match column names. LoadDetailsByHeaderID maps columns back to properties by
 * those same names. Each database method works through the shared static DBConnect connection and
 * closes it in a finally block. Each method reports a failure by logging it, showing an error box
 * and returning an empty result, rather than throwing.
 */
using LorroNia;

using POSSPRO_Notifications;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace POSSPRO_Models
{
    public class SalesDetailNonScannableItemsHold
    {
        /// <summary>
        /// Every query in this class puts this name in brackets, so all reads, inserts and deletes
        /// go to this one table.
        /// </summary>
        public static string table_name = "stock_mvtdetails_nonscannable_hold";

        /// <summary>
        /// Names of numeric properties that InsertRecord sends as NULL when their value converts to
        /// zero.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>()
        {
            ""   
        };

        /// <summary>
        /// Names of string properties that InsertRecord sends as NULL when blank, so an empty item
        /// code or note is stored as NULL rather than as text.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>()
        {
            "itemCode", "notes"
        };

        /// <summary>
        /// Returns inserted_id and number_of_affected_rows on success, or an empty dictionary on
        /// any failure, so callers should check that the keys exist before reading them.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SalesDetailNonScannableItemHold salesDetailNonScannableItem)
        {

            try
            {
                DBConnect.OpenDBConnection();
                // The command is held in the shared DBConnect.sql_cmd field and is disposed at the
                // end of this block.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // A fresh model is passed only so its property names can be read; the column
                    // list leaves out id, matching the loop below, which binds no @id parameter.
                    string insert_command = GetInsertSQLCommand(new SalesDetailNonScannableItemHold(), true);
                    System.Data.SQLite.SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = insert_command;
                    // Walks the same property list as GetInsertSQLCommand and skips id the same
                    // way, so each @name placeholder gets exactly one parameter.
                    foreach (var prop_info in salesDetailNonScannableItem.GetType().GetProperties())
                    {
                        if (prop_info.Name.ToString() != "id")
                        {
                            // A listed field is stored as NULL when its value is blank or
                            // whitespace (strings) or zero (numbers), so "" and "   " in itemCode
                            // or notes both become NULL. A null string value is also stored as
                            // NULL.
                            if ((numeric_fields_allowed_null.Contains(prop_info.Name) && Convert.ToDouble(prop_info.GetValue(salesDetailNonScannableItem)) == 0) || (string_fields_allowed_null.Contains(prop_info.Name) && (string.IsNullOrEmpty(Convert.ToString(prop_info.GetValue(salesDetailNonScannableItem))) || string.IsNullOrWhiteSpace(Convert.ToString(prop_info.GetValue(salesDetailNonScannableItem))))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop_info.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop_info.Name.ToString(), prop_info.GetValue(salesDetailNonScannableItem)));
                            }
                        }
                    }
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read on the same open connection right after the insert, before the commit
                    // and the close, so it refers to the row just added.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();

                    return new Dictionary<string, long>()
                    {
                        {
                        "inserted_id",
                            inserted_id
                        },
                        {
                            "number_of_affected_rows",
                            number_of_affected_rows
                        }
                    };
                }
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                // An empty dictionary signals failure to the caller.
                return new Dictionary<string, long>();
            }
            finally
            {
                // Closes the connection even after the return above, once the command has been
                // disposed.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Removes every row for one header; the id is passed as a string parameter, and the result
        /// comes straight from DBConnect.ExecuteQuery.
        /// </summary>
        public static Dictionary<string, long> DeleteSalesDetails(long header_id)
        {
            try
            {
                string query_string = "DELETE FROM [" + table_name + "] WHERE header_id = @header_id";
                Dictionary<string, string> parameters_dictionary = new Dictionary<string, string>() { { "@header_id", header_id.ToString() } };
                return DBConnect.ExecuteQuery(query_string, parameters_dictionary, "");
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }


        }

        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string insertSQLColumns = "INSERT INTO [" + table_name + "](";
                string VALUES = "";

                foreach (dynamic prop_info in model.GetType().GetProperties())
                {
                    if (skipId == true && prop_info.Name.ToString() == "id")
                    {
                        continue;
                    }

                    insertSQLColumns += "[" + prop_info.Name.ToString() + "], ";
                    VALUES += "@" + prop_info.Name.ToString() + ", ";
                }

                return insertSQLColumns.TrimEnd(' ', ',') + ") VALUES (" + VALUES.TrimEnd(' ', ',') + ")";
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns one object per matching row, or an empty list when no rows match or reading
        /// fails.
        /// </summary>
        public static List<SalesDetailNonScannableItemHold> LoadDetailsByHeaderID(long id)
        {
            try
            {
                string query_string = "SELECT * FROM [" + table_name + "] WHERE header_id = @header_id";

                Dictionary<string, string> parameters_dictionary = new Dictionary<string, string>() { { "@header_id", id.ToString() } };
                using (System.Data.SQLite.SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(query_string, parameters_dictionary))
                {
                    if (rdr.HasRows)
                    {
                        List<SalesDetailNonScannableItemHold> sales_item_details = new List<SalesDetailNonScannableItemHold>();

                        while (rdr.Read())
                        {
                            SalesDetailNonScannableItemHold saleItemDetail = new SalesDetailNonScannableItemHold();

                            // Each property is filled from the column of the same name, so column
                            // names and property names must line up.
                            foreach (var prop_info in saleItemDetail.GetType().GetProperties())
                            {
                                // NULL columns are skipped and the property keeps whatever value
                                // the new object starts with, so values stored as NULL by
                                // InsertRecord come back as that starting value.
                                if (!(System.DBNull.Value == rdr[prop_info.Name.ToString()]))
                                {
                                    prop_info.SetValue(saleItemDetail, rdr[prop_info.Name.ToString()], null);
                                }
                            }

                            sales_item_details.Add(saleItemDetail);
                        }
                        return sales_item_details;
                    }
                }

                return new List<SalesDetailNonScannableItemHold>();
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new List<SalesDetailNonScannableItemHold>();
            }
            finally
            {
                // Runs after the using block has disposed the reader.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Runs the same statement as DeleteSalesDetails, removing all rows with the given
        /// header_id.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long header_id)
        {
            try
            {
                string query_string = "DELETE FROM [" + table_name + "] WHERE header_id = @header_id";
                Dictionary<string, string> parameters_dictionary = new Dictionary<string, string>() { { "@header_id", header_id.ToString() } };
                return DBConnect.ExecuteQuery(query_string, parameters_dictionary, "");
            }
            catch (Exception error)
            {
                Log.LogError(error);
                Message.Show(null, error.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
