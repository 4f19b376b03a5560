/*
 * Reads and writes cash-out headers in the local SQLite database: loading and inserting single
 * records, finding the highest movement number per register and type, totalling a shift's
 * cash-outs from their detail rows, and the two steps of the upload. LoadAllToSyncSCMCashouts
 * lists unsent rows, and UpdateBatchToSync then marks the rows the server confirmed. Every method
 * catches its own exceptions, logs them, shows an error box and returns an empty or zero result
 * instead of throwing. Each one closes the shared DBConnect connection in finally, on success and
 * on failure.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static data access for scm_cashouts, the paid-out and safe-drop transactions of a register;
    /// their amounts are in scm_cashout_details (CashOutDetails).
    /// </summary>
    public static class CashOutHeaders
    {
        /// <summary>
        /// Table name used, in brackets, by every query in this class.
        /// </summary>
        public static string table_name = "scm_cashouts";

        public static CashOutHeader LoadRecordByID(long id)
        {
            try
            {
                return Records.LoadRecordByID<CashOutHeader>(table_name, id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // On error the caller gets an empty record rather than null.
                return new CashOutHeader();
            }
            finally
            {
                // Runs after the return value is computed, so the connection is closed whether the
                // load succeeded or not.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts the record without its id; SQLite assigns one, returned as inserted_id.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(CashOutHeader record)
        {
            try
            {
                return Records.InsertRecord(table_name, record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Both counts are 0 here, so an inserted_id of 0 signals a failed insert.
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The highest transaction number of this type (cashoutType) for the register, 0 when there
        /// is none.
        /// </summary>
        public static long GetMaxNumber(long company_id, long pos_id, long register_number, string type)
        {
            try
            {
                // COALESCE turns the NULL that MAX gives over no rows into 0. With mvtNumbers 3
                // and 7 for this company, register and type, the result is 7; with none it is 0.
                // The pos_id argument is matched against the warehouse_id column.
                string sql = "SELECT COALESCE(MAX(mvtNumber), 0) AS 'max_number' FROM [" + table_name + "] WHERE company_id = @company_id AND warehouse_id = @pos_id AND registerNumber = @register_number AND cashoutType = @type";
                var parameters = new Dictionary<string, string>
                {
                    { "@company_id", company_id.ToString() },
                    { "@pos_id", pos_id.ToString() },
                    { "@register_number", register_number.ToString() },
                    { "@type", type }
                };
                return Convert.ToInt64(Records.LoadValue(sql, parameters));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The amount (local currency) taken out of the drawer during the shift by every cash-out
        /// of the register, all types together.
        /// </summary>
        public static double GetTotalCashoutsForShift(long shift_id, long company_id, long register_number)
        {
            try
            {
                // The INNER JOIN sums detail amounts, so a header with no detail rows adds
                // nothing. There is no cashoutType filter. Two cash-outs with details 20, and 5
                // plus 10, give 35.
                string sql = "SELECT COALESCE(SUM(d.amountLC), 0) AS 'total' FROM [" + table_name + "] AS c INNER JOIN scm_cashout_details AS d ON d.cashout_id = c.id " +
                    "WHERE c.shift_id = @shift_id AND c.company_id = @company_id AND c.registerNumber = @register_number";
                var parameters = new Dictionary<string, string>
                {
                    { "@shift_id", shift_id.ToString() },
                    { "@company_id", company_id.ToString() },
                    { "@register_number", register_number.ToString() }
                };
                return Convert.ToDouble(Records.LoadValue(sql, parameters));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The cash-outs of the session company not yet confirmed by the server, at most limit
        /// rows, for the data upload.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncSCMCashouts(string limit = "5000")
        {
            try
            {
                DBConnect.CreateEmptySqlCmd();
                // A NULL toSync counts as '1', so only rows explicitly marked '0' are left out.
                // shift_id is selected a second time under the name local_pos_shift_id. LIMIT
                // 0,@Limit means offset 0 and at most limit rows.
                DBConnect.sql_cmd.CommandText = "SELECT id, company_id, warehouse_id, registerNumber, mvtNumber, relatedMvtNumber, user_id, toSync, mvtDate, addedOn, cashoutType, shift_id, shift_id AS local_pos_shift_id " +
                    "FROM [" + table_name + "] WHERE '0' <> COALESCE(toSync, '1') AND company_id = @CompanyId LIMIT 0,@Limit;";
                // The company comes from the session settings, not from a parameter.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Marks the cash-outs the server confirmed (each dictionary holds "id" and the server's
        /// number "mvtNumber", kept as relatedMvtNumber) as sent (toSync = "0"). Returns how many
        /// were given, 0 on error.
        /// </summary>
        public static long UpdateBatchToSync(List<Dictionary<string, string>> headers)
        {
            try
            {
                // Returns before opening a connection. The finally block still calls
                // CloseDBConnection.
                if (headers == null || headers.Count == 0)
                {
                    return 0;
                }
                DBConnect.OpenDBConnection();
                // The new command replaces the shared DBConnect.sql_cmd and is disposed when the
                // using block ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    // When a row has no mvtNumber, the parameter is DBNull, and COALESCE keeps the
                    // relatedMvtNumber already stored.
                    DBConnect.sql_cmd.CommandText = "UPDATE [" + table_name + "] SET toSync = '0', relatedMvtNumber = COALESCE(@relatedMvtNumber, relatedMvtNumber) WHERE id = @id";
                    foreach (Dictionary<string, string> header in headers)
                    {
                        // The same command is reused for each row, so the previous row's
                        // parameters must be removed first.
                        DBConnect.sql_cmd.Parameters.Clear();
                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@relatedMvtNumber", header.ContainsKey("mvtNumber") ? (object)header["mvtNumber"] : DBNull.Value));
                        // Each dictionary must contain "id". A missing key throws, Commit is never
                        // reached, and the method returns 0.
                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@id", header["id"]));
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    // All the row updates are committed together, once, after the loop.
                    transaction.Commit();
                }
                // This is the number of dictionaries given, not the number of rows changed; an id
                // with no matching row still counts.
                return headers.Count;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
