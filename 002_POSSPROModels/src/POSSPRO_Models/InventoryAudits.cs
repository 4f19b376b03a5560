/*
 * Static helpers for the scm_inventory_audit table: they seed audit rows from a shift's stock
 * movements, delete rows, load rows with item, group and user details for display, update rows,
 * and build a combo-box query of shifts still waiting for a count. The public methods share
 * DBConnect's static connection and command, and most of them close that connection in a finally
 * block, so their calls should not overlap. Each method catches its own exceptions, logs them,
 * shows them in a message box, and returns an empty result, an empty string or false instead of
 * throwing. Session supplies the company, POS and register filters for the seeding and combo
 * queries.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    public class InventoryAudits
    {
        /// <summary>
        /// The name is used in brackets when commands are built. FillInventoryAuditWithShiftSales
        /// and GetInventoryAuditComboSQL write scm_inventory_audit out in full, so a rename must
        /// change them as well.
        /// </summary>
        public static string table_name = "scm_inventory_audit";
        /// <summary>
        /// Only UpdateBatch reads this list. There, a listed property whose value converts to 0 is
        /// written as NULL, so a zero quantity or a zero user_id is stored as no value.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string> { "qtySold", "qtyCounter", "qoh", "user_id" };
        /// <summary>
        /// In both update methods, a listed property with an empty string is written as NULL.
        /// UpdateBatch also treats a whitespace-only string as empty.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string> { "qohDateTime" };

        /// <summary>
        /// Inserts one audit row per item moved in the given shift, holding the summed quantity.
        /// Only non-voided movement headers count, and they must match the session's company, POS
        /// warehouse and register. Returns the result of DBConnect.ExecuteQuery, or an empty
        /// dictionary on failure.
        /// </summary>
        public static Dictionary<string, long> FillInventoryAuditWithShiftSales(long shift_id)
        {
            try
            {
                // The 0.00001 offset pushes sums that sit just under a half-cent upward before
                // rounding: a sum stored as 1.0049999 becomes 1.0050099 and rounds to 1.01.
                // Because pos_shifts is LEFT JOINed, a missing shift row inserts NULL warehouse,
                // register and shiftNumber. The voided flag is compared as the text 'True'.
                string command = @"INSERT INTO scm_inventory_audit (company_id,posWarehouse_id,register,shift_id,item_id,qtySold,shiftNumber) " +
                                    "select stock_mvtheaders.company_id, pos_shifts.warehouse_id, pos_shifts.registerNumber, pos_shifts.id as 'shift_id', " +
                                    "stock_mvtdetails.item_id, ROUND(0.00001 + Sum(stock_mvtdetails.qty), 2) as 'qtySold', pos_shifts.shiftNumber " +
                                    "from stock_mvtheaders " +
                                    "Inner Join stock_mvtdetails on stock_mvtdetails.header_id = stock_mvtheaders.id " +
                                    "Inner Join items on items.id = stock_mvtdetails.item_id " +
                                    "LEFT JOIN pos_shifts ON pos_shifts.id = stock_mvtheaders.shift_id WHERE stock_mvtheaders.shift_id = @shift_id AND " +
                                    "stock_mvtheaders.company_id = @company_id AND stock_mvtheaders.posWarehouse_id = @pos_id AND " +
                                    "stock_mvtheaders.register_number = @register_number " +
                                    "AND stock_mvtheaders.voided <> 'True' " +
                                    "GROUP BY stock_mvtdetails.item_id " +
                                    "ORDER BY items.name";

                // All values are passed as strings, and the Session values are read at the moment
                // of the call.
                var parameters = new Dictionary<string, string>
                {
                    {"@shift_id", shift_id.ToString() },
                    {"@company_id", Session.company.id.ToString() },
                    {"@pos_id", Session.settings.pos_id.ToString() },
                    {"@register_number", Session.settings.register_number.ToString() },
                };

                return DBConnect.ExecuteQuery(command, parameters, "");
            }
            catch (Exception ex)
            {
                // The full exception text, stack included, is shown to the user before the empty
                // result is returned.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                // Runs after the return value has been computed, so the shared connection is
                // closed whether the call succeeds or fails.
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                // Only the table name is interpolated; the row id goes in as a parameter.
                string command = $"DELETE FROM [{table_name}] WHERE id = @id";

                var parameters = new Dictionary<string, string>
                {
                    {"@id", id.ToString() },
                };

                return DBConnect.ExecuteQuery(command, parameters, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecordByShift(long shift_id)
        {
            try
            {
                // Removes every audit row of the shift, whether or not it has been counted.
                string command = $"DELETE FROM [{table_name}] WHERE shift_id = @shift_id";

                var parameters = new Dictionary<string, string>
                {
                    {"@shift_id", shift_id.ToString() },
                };

                return DBConnect.ExecuteQuery(command, parameters, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the audit rows of one shift as display lines. The inner joins drop audit rows
        /// whose item, group or sub-group is missing. The left join keeps rows that have no user
        /// profile, and those give a UserName of a single space. An empty collection comes back
        /// when there are no rows or when an error occurs.
        /// </summary>
        public static ObservableCollection<InventoryAuditLine> LoadRecordsForShift(long shift_id)
        {
            ObservableCollection<InventoryAuditLine> objects = new ObservableCollection<InventoryAuditLine>();

            try
            {
                // The group and sub-group names get aliases so they can be read apart from the
                // item columns pulled in by SELECT *.
                string command = $"SELECT *, groups.name AS 'groupName', sub_groups.name AS 'subGroupName' FROM [{table_name}]" +
                                    $"INNER JOIN items ON items.id = [{table_name}].item_id INNER JOIN groups ON groups.id = items.group_id INNER JOIN " +
                                    $"sub_groups ON sub_groups.id = items.sub_group_id LEFT JOIN user_profiles ON user_profiles.user_id = [{table_name}].user_id WHERE shift_id = @shift_id";

                var parameters = new Dictionary<string, string>
                {
                    {"@shift_id", shift_id.ToString() },
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(command, parameters))
                {
                    // If there are no rows, control leaves the using block and reaches the empty
                    // collection returned at the end.
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // Every value goes through ToString, so a NULL column becomes an empty
                            // string. The count time is reformatted with the yyyy-MM-dd HH:mm:ss
                            // pattern.
                            InventoryAuditLine obj = new InventoryAuditLine()
                            {
                                ItemID = dataReader["item_id"].ToString(),
                                Description = dataReader["name"].ToString(),
                                SKU = dataReader["code"].ToString(),
                                UPC = dataReader["barCode"].ToString(),
                                QTYSold = dataReader["qtySold"].ToString(),
                                QOH = dataReader["qoh"].ToString(),
                                QTYCounted = dataReader["qtyCounted"].ToString(),
                                DATETIMECounted = UIDateTime.FormatStringDateTimeAsDateTimeString(dataReader["qohDateTime"].ToString(), "yyyy-MM-dd HH:mm:ss"),
                                ID = dataReader["id"].ToString(),
                                ShiftId = dataReader["shift_id"].ToString(),
                                ShiftNumber = dataReader["shiftNumber"].ToString(),
                                UserId = dataReader["user_id"].ToString(),
                                UserName = dataReader["firstName"].ToString() + " " + dataReader["lastName"].ToString(),
                                GroupName = dataReader["groupName"].ToString(),
                                SubGroupName = dataReader["subGroupName"].ToString()
                            };

                            objects.Add(obj);
                        }

                        // Returning here disposes the reader first, and then the finally block
                        // closes the connection.
                        return objects;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new ObservableCollection<InventoryAuditLine>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }

            return new ObservableCollection<InventoryAuditLine>();
        }

        private static string GetUpdateSQLCommand(object model, bool skipId, long id)
        {
            try
            {
                string command = $"UPDATE [{table_name}] SET ";

                foreach (var prop in model.GetType().GetProperties())
                {
                    if (skipId == true && prop.Name == "id")
                    {
                        continue;
                    }

                    command += $"[{prop.Name}] = @{prop.Name}, ";
                }

                // Removes the ", " left after the last assignment. A model with only an id
                // property would leave the SET list empty.
                command = command.TrimEnd(' ', ',');

                command += " WHERE id = '" + id.ToString() + "'";

                return command;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Updates each audit in its own transaction on one open connection. A failure stops the
        /// loop, while the rows already committed stay changed. Returns true only if every row is
        /// updated, and also returns true for an empty list, in which case nothing runs.
        /// </summary>
        public static bool UpdateBatch(List<InventoryAudit> inventoryAudits)
        {
            try
            {
                DBConnect.OpenDBConnection();

                foreach (var inventoryAudit in inventoryAudits)
                {
                    // Puts a new command in the shared DBConnect.sql_cmd for each row, so each row
                    // starts with an empty parameter list. The command is disposed when the using
                    // block ends.
                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

                        // The SQL text is rebuilt for each row because the WHERE id changes from
                        // row to row.
                        string command = GetUpdateSQLCommand(new InventoryAudit(), true, inventoryAudit.id);
                        DBConnect.sql_cmd.CommandText = command;

                        foreach (var prop in inventoryAudit.GetType().GetProperties())
                        {
                            if (prop.Name.ToString() != "id")
                            {
                                if ((numeric_fields_allowed_null.Contains(prop.Name) && Convert.ToDouble(prop.GetValue(inventoryAudit)) == 0) || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(inventoryAudit).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(inventoryAudit).ToString()))))
                                {
                                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                                }
                                else
                                {
                                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(inventoryAudit)));
                                }
                            }
                        }

                        var affectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                        var inserted_id = DBConnect.sql_con.LastInsertRowId;

                        // The commit comes after ExecuteNonQuery, so a row whose update throws is
                        // never committed.
                        transaction.Commit();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Updates a single row. It returns inserted_id, which is the connection's last insert
        /// rowid and is not changed by an UPDATE, and number_of_affected_rows, which is 0 when no
        /// row has the id. Unlike UpdateBatch, numeric zeros are written as 0, and only an empty
        /// string in string_fields_allowed_null becomes NULL.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, InventoryAudit InventoryAudit)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string command = GetUpdateSQLCommand(new InventoryAudit(), true, id);
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = command;

                    foreach (var prop in InventoryAudit.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            if (string_fields_allowed_null.Contains(prop.Name) && string.IsNullOrEmpty(prop.GetValue(InventoryAudit).ToString()))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(InventoryAudit)));
                            }
                        }
                    }

                    var affectedRows = DBConnect.sql_cmd.ExecuteNonQuery();
                    var inserted_id = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();

                    return new Dictionary<string, long>
                    {
                        {"inserted_id", inserted_id },
                        {"number_of_affected_rows", affectedRows }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns SQL text without running it. The query gives one row per shift that still has
        /// uncounted audit rows (qtyCounted IS NULL) for the session's company, POS and register,
        /// newest shift first, labelled "open - close - Shift Number n". The session ids are joined
        /// into the text rather than passed as parameters, so the text is fixed to the session at
        /// the time it is built.
        /// </summary>
        public static string GetInventoryAuditComboSQL()
        {
            try
            {
                // A time already ending in M, such as "02:15:00 PM", is used as it is. Other times
                // are read as 24-hour: hour 12 gets PM, hours above 12 lose 12 hours and get PM
                // (14:30:00 becomes 02:30:00 PM), and the rest get AM, so 00:10:00 shows as
                // 00:10:00 AM. A NULL shift number is shown as 0.
                string command = "select scm_inventory_audit.shift_id, " +
                        "CASE WHEN SUBSTR(openedOnTime, -1) = 'M' THEN openedOnDate || ' ' || openedOnTime " +
                        "WHEN CAST(strftime('%H', openedOnTime) AS INTEGER) = 12 THEN openedOnDate || ' ' || strftime('%H:%M:%S', openedOnTime) || ' PM' " +
                        "WHEN CAST(strftime('%H', openedOnTime) AS INTEGER) > 12 THEN openedOnDate || ' ' || strftime('%H:%M:%S', openedOnTime, '-12 Hours') || ' PM' " +
                        "ELSE openedOnDate || ' ' || strftime('%H:%M:%S', openedOnTime) || ' AM' END || ' - ' || " +
                        "CASE WHEN SUBSTR(closedOnTime,-1) = 'M' THEN closedOnDate || ' ' || closedOnTime " +
                        "WHEN CAST(strftime('%H', closedOnTime) AS INTEGER) = 12 THEN closedOnDate || ' ' || strftime('%H:%M:%S', closedOnTime) || ' PM' " +
                        "WHEN CAST(strftime('%H', closedOnTime) AS INTEGER) > 12 THEN closedOnDate || ' ' || strftime('%H:%M:%S', closedOnTime, '-12 Hours') || ' PM' " +
                        "ELSE closedOnDate || ' ' || strftime('%H:%M:%S', closedOnTime) || ' AM' END " +
                        "|| ' - Shift Number ' || Coalesce(scm_inventory_audit.shiftNumber,0) as 'Shift' " +
                        "from scm_inventory_audit " +
                        "inner join pos_shifts on pos_shifts.id = scm_inventory_audit.shift_id where scm_inventory_audit.company_id = " + Session.company.id.ToString() + " AND " +
                        "scm_inventory_audit.posWarehouse_id = " + Session.settings.pos_id.ToString() + " AND scm_inventory_audit.register = " + Session.settings.register_number.ToString() + " AND scm_inventory_audit.qtyCounted IS NULL " +
                        "GROUP BY scm_inventory_audit.shift_id ORDER BY scm_inventory_audit.shift_id DESC";

                return command;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                // Closes the shared connection, even though this method only builds text and opens
                // nothing.
                DBConnect.CloseDBConnection();
            }
        }
    }
}
