/*
 * Reads and writes payment-setting rows in the pos_pay_settings SQLite table through the shared
 * DBConnect helper. The two record loaders run a parameterized SELECT and use reflection to fill a
 * new POSPaySetting from the first returned row, one property per same-named column.
 * LoadBasicMethodsOfPayment maps five fixed payment descriptions to account ids for the current
 * session's company, POS and register. InsertBatch builds a single INSERT from POSPaySetting's
 * property names and runs it for each record inside one transaction. Each public method logs and
 * displays any exception, returns an empty or default result, and closes the shared connection in
 * finally.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Data;
using System.Data.SQLite;
using System.Windows;

namespace POSSPRO_Models
{
    public class POSPaySettings
    {
        /// <summary>
        /// The table name is concatenated into the SQL text because identifiers cannot be bound as
        /// parameters, so every statement here follows whatever value this field holds.
        /// </summary>
        public static string table_name = "pos_pay_settings";

        /// <summary>
        /// Returns a default POSPaySetting both when no row matches and when an error occurs, so
        /// callers cannot tell "not found" from "failed" by the result alone.
        /// </summary>
        public static POSPaySetting LoadRecordByID(Int64 id)
        {
            try
            {
                string sqlCmd = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>()
                {
                    { "@id", id.ToString() }
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlCmd, sqlParameters))
                {
                    if (dataReader.HasRows)
                    {
                        POSPaySetting record = new POSPaySetting();
                        // The return inside the loop means at most one row is read; any further
                        // matching rows are ignored.
                        while (dataReader.Read())
                        {
                            foreach (System.Reflection.PropertyInfo property in record.GetType().GetProperties())
                            {
                                // Each public property reads the column with the same name; NULL
                                // columns are skipped, so those properties keep their default
                                // values, and SetValue throws if a column's type does not fit its
                                // property.
                                if (dataReader[property.Name.ToString()] != DBNull.Value)
                                {
                                    property.SetValue(record, dataReader[property.Name.ToString()], null);
                                }
                            }

                            return record;
                        }
                    }
                }
                return new POSPaySetting();
            }
            catch (Exception ex)
            {
                // The full exception text is shown to the user in a dialog whose title carries the
                // method name, then a default value is returned instead of rethrowing.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR" + " - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new POSPaySetting();
            }
            finally
            {
                // The finally block runs after the return, so the reader is disposed by the using
                // block first and the shared connection is closed second.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The pos_id argument is matched against the warehouse_id column. With no ORDER BY, if
        /// several rows share the same company, warehouse, register and description, which one is
        /// returned is not defined.
        /// </summary>
        public static POSPaySetting LoadRecordByDescription(Int64 company_id, Int64 pos_id, Int64 register_number, String description)
        {
            try
            {
                string sqlCmd = "SELECT * FROM " + table_name + " WHERE company_id = @company_id AND warehouse_id = @pos_id AND registerNumber = @register_number AND description = @description";
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>()
                {
                    { "@company_id", company_id.ToString() },
                    { "@pos_id", pos_id.ToString() },
                    { "@register_number", register_number.ToString() },
                    { "@description", description },
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlCmd, sqlParameters))
                {
                    if (dataReader.HasRows)
                    {
                        POSPaySetting record = new POSPaySetting();
                        while (dataReader.Read())
                        {
                            foreach (System.Reflection.PropertyInfo property in record.GetType().GetProperties())
                            {
                                if (dataReader[property.Name.ToString()] != DBNull.Value)
                                {
                                    property.SetValue(record, dataReader[property.Name.ToString()], null);
                                }
                            }

                            return record;
                        }
                    }
                }
                return new POSPaySetting();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR" + " - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new POSPaySetting();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string,long> LoadBasicMethodsOfPayment()
        {
            try
            {
                // All five keys start at 0, so a description with no row in the table reports
                // account 0 rather than being absent.
                Dictionary<string, long> record = new Dictionary<string, long>()
                {
                    { "Cash", 0 },
                    { "Check", 0 },
                    { "Tips 1", 0 },
                    { "Tips 2", 0 },
                    { "Processing Fees", 0 }
                };

                string sqlCmd = "SELECT * FROM " + table_name + " WHERE company_id = @company_id AND warehouse_id = @pos_id AND registerNumber = @register_number AND description IN ('Cash','Check','Tips 1','Tips 2','Processing Fees')";
                // Reads company and register identity from the static Session, which must already
                // be populated; if it is not, the exception path returns an empty dictionary with
                // none of the five keys.
                Dictionary<string, string> sqlParameters = new Dictionary<string, string>()
                {
                    { "@company_id", LorroNia.Session.company.id.ToString() },
                    { "@pos_id", LorroNia.Session.settings.pos_id.ToString() },
                    { "@register_number", LorroNia.Session.settings.register_number.ToString() }
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(sqlCmd, sqlParameters))
                {
                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read())
                        {
                            // Each row overwrites the entry for its description; for example a row
                            // with description "Tips 1" and account_id 17 sets record["Tips 1"] to
                            // 17. A NULL account_id makes Convert.ToInt64 throw, sending the whole
                            // call to the error path.
                            record[dataReader["description"].ToString()] = Convert.ToInt64(dataReader["account_id"]);
                        }
                    }
                }
                return record; ;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR" + " - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        static string GetInsertSQLCommand(Object model, bool skipId)
        {
            try
            {
                string sqlCommand = "INSERT INTO [" + table_name + "](";
                string sqlValues = "";

                foreach (dynamic field in model.GetType().GetProperties())
                {
                    if (!skipId || field.Name.ToString() != "id")
                    {
                        sqlCommand += "[" + field.Name + "], ";
                        sqlValues += "@" + field.Name + ", ";
                    }
                }
                // TrimEnd strips the trailing ", " left by the loop from both the column list and
                // the values list.
                return sqlCommand.TrimEnd(' ', ',') + ") VALUES (" + sqlValues.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR" + " - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// An empty list skips the database work entirely yet still returns the same zero-filled
        /// result as a successful insert.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<POSPaySetting> list)
        {
            try
            {
                if (list.Count > 0)
                {
                    DBConnect.OpenDBConnection();
                    // The command is stored in the shared static DBConnect.sql_cmd and disposed
                    // when the using block ends.
                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        // skipId is false, so each record's own id value is written rather than
                        // left to the database.
                        string sqlCommand = GetInsertSQLCommand(new POSPaySetting(), false);
                        // Rows are committed together; if any ExecuteNonQuery throws, Commit is
                        // never reached and the catch path runs.
                        SQLiteTransaction trans = DBConnect.sql_con.BeginTransaction();
                        foreach (POSPaySetting record in list)
                        {
                            DBConnect.sql_cmd.CommandText = sqlCommand;
                            foreach (System.Reflection.PropertyInfo field in record.GetType().GetProperties())
                            {
                                // Each property value is bound to the placeholder of the same name
                                // produced by GetInsertSQLCommand.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + field.Name.ToString(), field.GetValue(record)));
                            }
                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                }
                // Both values are always 0 here, whatever number of rows was actually written.
                return new Dictionary<string, long>()
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                }; ;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR" + " - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // The error result is an empty dictionary, not one with the two keys the success
                // path returns.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
