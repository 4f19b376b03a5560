/*
 * Stores and syncs non-scannable item records in the SQLite table nonscannable_items, using the
 * shared static connection and command held by DBConnect. Single inserts build their INSERT text
 * by reflection from NonScannableItem's properties and turn blank optional strings into NULL,
 * while batch inserts keep each item's id and bind values unchanged. The sync path loads up to a
 * limit of the current company's rows still flagged for sync, and UpdateBatchToSync then sets
 * toSync to '0' for the ids it is given. Every public method closes the connection in its finally
 * block, and on failure logs, shows the error and returns an empty or zero result instead of
 * throwing.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace POSSPRO_Models
{
    public class NonScannableItems
    {
        /// <summary>
        /// Used by the generated INSERT and by UpdateBatchToSync; the sync SELECT names the table
        /// literally, so changing this alone does not change that query.
        /// </summary>
        public static string table_name = "nonscannable_items";

        /// <summary>
        /// InsertRecord binds a listed numeric property as NULL when its value converts to 0; the
        /// only entry is an empty string, which no property name equals, so numeric values are
        /// bound as they are.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>()
        {
            "",
        };

        /// <summary>
        /// InsertRecord stores a null, empty or whitespace-only value of these properties as NULL;
        /// names are matched exactly and case-sensitively.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>()
        {
            "itemCode",
            "notes",
        };

        /// <summary>
        /// Inserts a record to the database. Returns the inserted row's id
        /// </summary>
        /// <param name="NonScannableItem"></param>
        /// <returns></returns>
        public static Dictionary<string, long> InsertRecord(NonScannableItem NonScannableItem)
        {
            try
            {
                DBConnect.OpenDBConnection();
                // The command is assigned to the shared DBConnect.sql_cmd and disposed when the
                // using block ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    // The column list comes from a fresh instance with id skipped, so id is not
                    // inserted; placeholders are @ plus each property name, which the binding loop
                    // below must match exactly.
                    string sql_cmd_text = GetInsertSQLCommand(new NonScannableItem());

                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql_cmd_text;

                    // HANDLES NULL VALUES IF NEEDED
                    foreach (var property in NonScannableItem.GetType().GetProperties())
                    {
                        // id is skipped here as well, because the command text has no @id
                        // placeholder.
                        if (property.Name.ToString() == "id")
                        {
                            continue;
                        }
                        if ( (numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(NonScannableItem)) == 0) ||
                             (string_fields_allowed_null.Contains(property.Name) && ( String.IsNullOrEmpty(Convert.ToString(property.GetValue(NonScannableItem))) || String.IsNullOrWhiteSpace(Convert.ToString(property.GetValue(NonScannableItem))) ) )
                            ) // if the property is in the null allowed list & the value is set to 0, then set it as null
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(NonScannableItem)));
                        }
                    }

                    // Gets number of affected rows
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();

                    // Obtain last insert id of executed command
                    var insert_id = DBConnect.sql_con.LastInsertRowId;

                    // The new row's id is read from the connection before Commit; if anything
                    // above throws, Commit is skipped and the catch returns an empty dictionary,
                    // so callers should check for the inserted_id key.
                    transaction.Commit();
                    // Example result for one successful row: inserted_id 42,
                    // number_of_affected_rows 1.
                    return new Dictionary<string, long>() {
                        {
                            "inserted_id",
                            insert_id
                        },
                        {
                            "number_of_affected_rows",
                            number_of_affected_rows
                        },
                    };
                }
            }
            catch (Exception ex)
            {
                // HANDLE ERRORS
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, showImmediately: true);
                // An empty dictionary marks failure.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads all data to sync
        /// </summary>
        /// <returns></returns>
        public static List<Dictionary<string, string>> LoadAllToSyncSCM_nonscannableitems(string limit = "5000")
        {
            try
            {
                // Selects the session company's unsynced rows: COALESCE turns a NULL toSync into
                // '1', so only rows whose toSync is '0' are left out. unitPriceLC is returned as
                // unitPrice, and LIMIT 0,@Limit means offset 0 and at most limit rows, the first
                // 5000 by default.
                var sql_cmd_text = "" +
                    "SELECT [nonscannable_items].id, [nonscannable_items].company_id, [nonscannable_items].toSync, [nonscannable_items].item_id, " +
                    "[nonscannable_items].itemCode, [nonscannable_items].description, [nonscannable_items].unitPriceLC AS unitPrice, [nonscannable_items].vatRate, " +
                    "[nonscannable_items].notes " +
                    "FROM [nonscannable_items] " +
                    "WHERE [nonscannable_items].[company_id] = @CompanyId AND '0' <> COALESCE([nonscannable_items].[toSync], '1') " +
                    "LIMIT 0,@Limit;";

                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sql_cmd_text;
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

                // Each row comes back as a dictionary of strings; the selected id column is what
                // UpdateBatchToSync reads to mark rows synced.
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                // HANDLE ERRORS
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, showImmediately: true);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        ///  Utility function Get the SQLite insert command out of a class
        /// </summary>
        /// <param name="model"></param>
        /// <param name="skipId"></param>
        /// <returns></returns>
        private static string GetInsertSQLCommand(dynamic model, bool skipId = true)
        {
            try
            {
                // Builds the column and placeholder lists in property order; for properties id,
                // itemCode and notes with skipId true the result is INSERT INTO
                // [nonscannable_items]([itemCode], [notes]) VALUES (@itemCode, @notes).
                string sql_columns = "INSERT INTO [" + table_name + "](";
                string sql_values = "";
                foreach (var property in model.GetType().GetProperties())
                {
                    if (skipId && property.Name.ToString() == "id")
                    {
                        continue;
                    }
                    sql_columns += "[" + property.Name.ToString() + "], ";
                    sql_values += "@" + property.Name.ToString() + ", ";
                }
                // TrimEnd strips the trailing ", " left by the last loop pass from both lists.
                return sql_columns.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + sql_values.TrimEnd(new char[] { ' ', ',' }) + ")";
            }

            catch (Exception ex)
            {
                // HANDLE ERRORS
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, showImmediately: true);
                // An empty string is returned on failure after the error is logged and shown.
                return String.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Insert a batch to the database. Returns zero for the id and the number of affected rows
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static Dictionary<string, long> InsertBatch(List<NonScannableItem> list)
        {
            try
            {
                // An empty list returns zero counts without opening the connection; the finally
                // block still calls CloseDBConnection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>() {
                        {
                            "inserted_id",
                            0
                        },
                        {
                            "number_of_affected_rows",
                            0
                        },
                    };
                }

                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId: false includes id in the columns, so each item is inserted with its
                    // own id, and every property is bound without the NULL mapping InsertRecord
                    // applies.
                    string sql = GetInsertSQLCommand(new NonScannableItem(), skipId: false);
                    // All rows share one transaction, committed only after every insert succeeds;
                    // an exception skips Commit.
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

                    // Executes each insert command
                    foreach (NonScannableItem item in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql;

                        // Adds the parameter values from the provided existing class
                        foreach (var property in item.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(item)));
                        }

                        // Execute the SQL command
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }

                // Success reports zero for both keys; the number of rows inserted is not counted.
                return new Dictionary<string, long>() {
                    {
                        "inserted_id",
                        0
                    },
                    {
                        "number_of_affected_rows",
                        0
                    },
                };
            }

            catch (Exception ex)
            {
                // HANDLE ERRORS
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, showImmediately: true);
                // Failure returns an empty dictionary, unlike the zero-filled success result.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Bulk update synced with current db
        /// </summary>
        /// <returns></returns>
        public static long UpdateBatchToSync(List<Dictionary<string, string>> items)
        {
            try
            {
                // An empty list returns 0 without touching the database.
                if (items.Count <= 0)
                {
                    return 0;
                }

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Rows are set to toSync '0', the value the sync query leaves out, so marked
                    // rows are not loaded again.
                    string sql_cmd_text = "UPDATE [" + table_name + "] SET toSync = @toSync WHERE id = @id;";
                   
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

                    foreach (var item in items)
                    {
                        DBConnect.sql_cmd.CommandText = sql_cmd_text;

                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@toSync", "0"));
                        // Each dictionary must hold an id key; a missing key throws, Commit is
                        // skipped and the method returns 0.
                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@id", item["id"]));

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }

                // Returns the number of items supplied, not the rows actually changed; an id with
                // no matching row still counts.
                return items.Count;
            }

            catch (Exception ex)
            {
                // HANDLE ERRORS
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, showImmediately: true);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
