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
    /// Static data access for pos_shifts. A shift is open while closedOnDate is empty, and belongs
    /// to an open day while dayClosedOnDate is empty; all shifts of one day share dayOpenedOnDate,
    /// dayOpenedOnTime and, once the day is closed, dayClosedOnDate and dayClosedOnTime. The
    /// "ForCurrentPOSandRegister" methods filter on company, POS warehouse (warehouse_id) and
    /// register. A shift that is not found comes back as an empty PosShift (id 0).
    /// </summary>
    public static class PosShifts
    {
        public static string table_name = "pos_shifts";

        private const string register_filter = "company_id = @company_id AND warehouse_id = @pos_id AND registerNumber = @register_number ";

        private static Dictionary<string, string> RegisterParameters(long company_id, long pos_id, long register_number)
        {
            return new Dictionary<string, string>
            {
                { "@company_id", company_id.ToString() },
                { "@pos_id", pos_id.ToString() },
                { "@register_number", register_number.ToString() }
            };
        }

        public static PosShift LoadRecordByID(long id)
        {
            try
            {
                return Records.LoadRecordByID<PosShift>(table_name, id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new PosShift();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The shift of this register that is not closed yet (the latest, if several).
        /// </summary>
        public static PosShift LoadUnclosedShiftForCurrentPOSandRegister(long company_id, long pos_id, long register_number)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE " + register_filter + "AND COALESCE(closedOnDate, '') = '' ORDER BY id DESC LIMIT 1";
                return Records.LoadFirst<PosShift>(sql, RegisterParameters(company_id, pos_id, register_number));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new PosShift();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The oldest shift of this register whose day is not closed; its day is the one new
        /// shifts join.
        /// </summary>
        public static PosShift LoadMinUnclosedDayForCurrentPOSandRegister(long company_id, long pos_id, long register_number)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE " + register_filter + "AND COALESCE(dayClosedOnDate, '') = '' ORDER BY openedOnDate, openedOnTime, id LIMIT 1";
                return Records.LoadFirst<PosShift>(sql, RegisterParameters(company_id, pos_id, register_number));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new PosShift();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Every shift of this register whose day is not closed, in opening order.
        /// </summary>
        public static List<PosShift> LoadUnclosedDayShiftsForCurrentPOSandRegister(long company_id, long pos_id, long register_number)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE " + register_filter + "AND COALESCE(dayClosedOnDate, '') = '' ORDER BY id";
                return Records.LoadList<PosShift>(sql, RegisterParameters(company_id, pos_id, register_number));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<PosShift>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The shifts of one day, named by the four day columns as the day combo returns them.
        /// </summary>
        public static List<PosShift> LoadDayShiftsForCurrentPOSandRegister(long company_id, long pos_id, long register_number, string dayOpenedOnDate, string dayOpenedOnTime, string dayClosedOnDate, string dayClosedOnTime)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE " + register_filter +
                    "AND COALESCE(dayOpenedOnDate, '') = @dayOpenedOnDate AND COALESCE(dayOpenedOnTime, '') = @dayOpenedOnTime " +
                    "AND COALESCE(dayClosedOnDate, '') = @dayClosedOnDate AND COALESCE(dayClosedOnTime, '') = @dayClosedOnTime ORDER BY id";
                var parameters = RegisterParameters(company_id, pos_id, register_number);
                parameters.Add("@dayOpenedOnDate", dayOpenedOnDate ?? "");
                parameters.Add("@dayOpenedOnTime", dayOpenedOnTime ?? "");
                parameters.Add("@dayClosedOnDate", dayClosedOnDate ?? "");
                parameters.Add("@dayClosedOnTime", dayClosedOnTime ?? "");
                return Records.LoadList<PosShift>(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<PosShift>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The shifts of every closed day opened from fromDate to toDate (database date text,
        /// both included).
        /// </summary>
        public static List<PosShift> LoadDayShiftsBetweenDatesForCurrentPOSandRegister(long company_id, long pos_id, long register_number, string fromDate, string toDate)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE " + register_filter +
                    "AND dayOpenedOnDate >= @fromDate AND dayOpenedOnDate <= @toDate AND COALESCE(dayClosedOnDate, '') <> '' ORDER BY id";
                var parameters = RegisterParameters(company_id, pos_id, register_number);
                parameters.Add("@fromDate", fromDate);
                parameters.Add("@toDate", toDate);
                return Records.LoadList<PosShift>(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new List<PosShift>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The number for a new shift of this register: one more than the highest number among the
        /// shifts of the day still open, so numbering starts at 1 each day.
        /// </summary>
        public static double GetNewShiftNumber()
        {
            try
            {
                string sql = "SELECT COALESCE(MAX(shiftNumber), 0) AS 'max_number' FROM [" + table_name + "] WHERE " + register_filter + "AND COALESCE(dayClosedOnDate, '') = ''";
                return Convert.ToDouble(Records.LoadValue(sql, RegisterParameters(Session.company.id, Session.settings.pos_id, Session.settings.register_number))) + 1;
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
        /// The id of the shift of the same register opened just before the given one, or 0.
        /// </summary>
        public static long GetPreviousShiftId(long shift_id)
        {
            try
            {
                string sql = "SELECT COALESCE(MAX(p.id), 0) AS 'previous_id' FROM [" + table_name + "] AS p INNER JOIN [" + table_name + "] AS s ON s.id = @shift_id " +
                    "WHERE p.id < s.id AND p.company_id = s.company_id AND p.warehouse_id = s.warehouse_id AND p.registerNumber = s.registerNumber";
                return Convert.ToInt64(Records.LoadValue(sql, new Dictionary<string, string> { { "@shift_id", shift_id.ToString() } }));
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
        /// Inserts the record without its id; SQLite assigns one, returned as inserted_id.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(PosShift record)
        {
            try
            {
                return Records.InsertRecord(table_name, record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Writes every column of the record to the row with the given id, marked to be sent to the
        /// server again (toSync = "1").
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, PosShift record)
        {
            try
            {
                record.toSync = "1";
                return Records.UpdateRecord(table_name, id, record);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns SQL only, with its parameters: the shifts of the company for the X-reading combo, newest first, as id
        /// and shift ("date time - Shift Number n").
        /// </summary>
        public static string GetShiftComboSQL(long company_id, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
            return "SELECT id, openedOnDate || ' ' || COALESCE(openedOnTime, '') || ' - Shift Number ' || CAST(COALESCE(shiftNumber, 0) AS INTEGER) AS 'shift' " +
                "FROM [" + table_name + "] WHERE company_id = @company_id ORDER BY id DESC";
        }

        /// <summary>
        /// Returns SQL only, with its parameters: one row per closed day of the company for the Z-reading combo, newest
        /// first, as id, day and the four day columns LoadDayShiftsForCurrentPOSandRegister takes.
        /// </summary>
        public static string GetDayComboSQL(long company_id, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
            return "SELECT MIN(id) AS 'id', dayOpenedOnDate || ' ' || COALESCE(dayOpenedOnTime, '') || ' - ' || dayClosedOnDate || ' ' || COALESCE(dayClosedOnTime, '') AS 'day', " +
                "dayOpenedOnDate, dayOpenedOnTime, dayClosedOnDate, dayClosedOnTime " +
                "FROM [" + table_name + "] WHERE company_id = @company_id AND COALESCE(dayClosedOnDate, '') <> '' " +
                "GROUP BY dayOpenedOnDate, dayOpenedOnTime, dayClosedOnDate, dayClosedOnTime ORDER BY MIN(id) DESC";
        }

        /// <summary>
        /// The shifts of the session company not yet confirmed by the server (toSync other than
        /// "0"), at most limit rows, for the data upload.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncShifts(string limit = "5000")
        {
            try
            {
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = "SELECT * FROM [" + table_name + "] WHERE '0' <> COALESCE(toSync, '1') AND company_id = @CompanyId LIMIT 0,@Limit;";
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
        /// Marks the shifts the server confirmed as sent (toSync = "0"). Returns how many ids were
        /// given, 0 on error.
        /// </summary>
        public static long UpdateBatchToSync(long[] ids)
        {
            try
            {
                if (ids == null || ids.Length == 0)
                {
                    return 0;
                }
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = "UPDATE [" + table_name + "] SET toSync = '0' WHERE id = @id";
                    foreach (long id in ids)
                    {
                        DBConnect.sql_cmd.Parameters.Clear();
                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@id", id));
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                return ids.Length;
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
