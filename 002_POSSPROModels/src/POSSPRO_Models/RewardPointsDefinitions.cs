/*
 * Stores and reads reward-points definition rows in one SQLite table by mapping each public
 * property of RewardPointsDefinition to a column of the same name through reflection. Two private
 * builders turn the type's property names into bracketed columns and @-parameters. The public
 * write methods then bind each property's value to those parameters on DBConnect's shared command
 * and connection inside a transaction. Reads fill a new record one property at a time and leave
 * defaults where a column is NULL. Every public method closes the shared connection in its finally
 * block, and failures are logged and returned as an empty string, an empty dictionary, a blank
 * record or false rather than thrown, most of them after an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Microsoft.Reporting.WinForms;
using System.Windows;
using System.Windows.Documents;
using System.Deployment.Application;
using LorroNia;
using POSSPRO_Notifications;
using POSSPRO_Models;

namespace POSSPRO_Models
{
    /// <summary>
    /// All members are static, so the state the methods share is table_name, the two null lists and
    /// DBConnect's static connection and command.
    /// </summary>
    public class RewardPointsDefinitions
    {
        /*================================================================================*/
        public static string table_name = "scm_reward_points_definition";
        /// <summary>
        /// Numeric properties named here would be sent as NULL when their value converts to 0; the
        /// list is empty, so InsertRecord and UpdateRecord bind every numeric value as it is.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string> {
        };
        /// <summary>
        /// String properties named here are sent as NULL when blank or whitespace-only, so an empty
        /// date bound reaches the table as NULL, which GetRewardPointsDefinition treats as open on
        /// that side.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string> {
            "fromDate","tillDate","notes",
        };

        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                /* SQLFormat:
                INSERT INTO table_name (column1, column2, column3, ...)
                VALUES (value1, value2, value3, ...);
                */

                string sql = "INSERT INTO [" + table_name + "](";
                string sql_values = "";

                foreach (var property in model.GetType().GetProperties())
                {
                    // Only the exact, case-sensitive name id is skipped; any other casing would be
                    // listed as a column.
                    if (skipId == true && property.Name.ToString() == "id")
                        continue;

                    sql += "[" + property.Name.ToString() + "], ";
                    sql_values += "@" + property.Name.ToString() + ", ";
                }

                // TrimEnd strips the trailing comma and space left by the last property in both
                // lists.
                return sql.TrimEnd(new Char[] { ' ', ',' }) + ") VALUES (" + sql_values.TrimEnd(new Char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                // Callers get an empty string only after the error has been logged and shown.
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns one column of the row with the given id as text, or an empty string when no row
        /// matches, the value is NULL (DBNull's ToString is empty) or the query fails.
        /// </summary>
        public static string GetFieldbyId(string field_to_retreive, Int64 id)
        {
            try
            {
                string retValue = "";

                // Doubling ] keeps a column name that contains ] inside its bracket quoting; the
                // id is a long, so its text holds only digits and a sign.
                string sql = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM [" + table_name + "] " + 
                    "WHERE id = " + id.ToString();

                using (var reader = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // The reader is indexed by the unescaped name, which is the label
                            // SQLite gives the bracketed column.
                            retValue = reader[field_to_retreive].ToString();
                            break; // Exit loop...
                        }
                    }

                    return retValue;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                // Runs on success and failure alike, so the shared connection is closed after the
                // reader above has been disposed.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the record for the id, or a new blank record when none matches or reading fails,
        /// so callers tell a miss from a hit by the record's fields, not by null.
        /// </summary>
        public static RewardPointsDefinition LoadRecordByid(Int64 id)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE id = '" + id.ToString() + "'";

                using (var reader = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (reader.HasRows)
                    {
                        var return_record = new RewardPointsDefinition();
                        while (reader.Read())
                        {
                            foreach (var property in return_record.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so the property keeps the default it
                                // has on a new instance.
                                if (DBNull.Value == reader[property.Name.ToString()])
                                    continue;

                                // SetValue doesn't convert types, so each stored value must
                                // already match its property's type, and every property needs a
                                // same-named column; otherwise this throws and the catch returns a
                                // blank record.
                                property.SetValue(return_record, reader[property.Name.ToString()]);
                            }
                            // Only the first row is used, since the id is expected to pick at most
                            // one.
                            return return_record;
                        }
                    }
                    return new RewardPointsDefinition();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new RewardPointsDefinition();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// An unconditional DELETE removes every row but keeps the table; the counts come from
        /// DBConnect.ExecuteQuery, or an empty dictionary on failure.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                string sql = "DELETE FROM " + table_name;
                return DBConnect.ExecuteQuery(sql);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts one record without its id and reports the new rowid and row count under the keys
        /// inserted_id and number_of_affected_rows; on failure the dictionary is empty, so callers
        /// should check for the keys before reading them.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(RewardPointsDefinition record)
        {
            try
            {
                /* SQLFormat:
                INSERT INTO table_name (column1, column2, column3, ...)
                VALUES (value1, value2, value3, ...);
                */

                DBConnect.OpenDBConnection();

                // The command is stored in DBConnect's shared sql_cmd field and disposed when this
                // block ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // A fresh instance is enough because only property names go into the SQL; the
                    // values are bound below from record.
                    string sql = GetInsertSQLCommand(new RewardPointsDefinition(), true);

                    SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sql;

                    foreach (var property in record.GetType().GetProperties())
                    {
                        // id is left unbound to match the column list built with skipId true.
                        if (property.Name.ToString() == "id")
                            continue;

                        // To return null values, we have to check the field if it is amongst the numerics/strings/datetimes that needs
                        // to be set to null otherwise SQLite will throw an error.
                        // Since we are doing a SQLiteParameter to pass the value as a variable instead of a query string, we can't
                        // arbitrary enter string.Empty for the numeric fields...
                        if ((numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(record)) == 0) || // for numeric values
                            (string_fields_allowed_null.Contains(property.Name) &&
                             (string.IsNullOrEmpty(property.GetValue(record).ToString()) || 
                              string.IsNullOrWhiteSpace(property.GetValue(record).ToString()))))  // for string values
                        {
                            // With the numeric list empty, only blank fromDate, tillDate or notes
                            // values take this branch.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            continue;
                        }

                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));
                    }

                    Int64 number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read on the same connection right after the insert and before the commit, so
                    // it gives this row's rowid.
                    Int64 inserted_id = DBConnect.sql_con.LastInsertRowId;

                    // If the insert throws, control jumps to the catch and this commit never runs.
                    tr.Commit();

                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", number_of_affected_rows }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(dynamic model, bool skipId, Int64 id)
        {
            try
            {
                /* SQLFormat:
                UPDATE table_name SET column1 = value1, column2 = value2...., columnN = valueN WHERE [condition];
                */

                string sql = "UPDATE [" + table_name + "] SET ";

                foreach (var property in model.GetType().GetProperties())
                {
                    if (skipId == true && property.Name.ToString() == "id")
                        continue;

                    sql += "[" + property.Name.ToString() + "] = @" + property.Name.ToString() + ", ";
                }

                // The id goes into the WHERE text rather than a parameter, which is why
                // UpdateRecord binds no @id.
                return sql.TrimEnd(new Char[] { ' ', ',' }) + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Overwrites every column but id in the row whose id equals record.id, using the same
        /// blank-to-NULL rule as InsertRecord; number_of_affected_rows is 0 when no row has that
        /// id.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(RewardPointsDefinition record)
        {
            try
            {
                /* SQLFormat:
                UPDATE table_name SET column1 = value1, column2 = value2...., columnN = valueN WHERE [condition];
                */

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // record.id is used here only for the WHERE clause; the column list again
                    // comes from a fresh instance.
                    string sql = GetUpdateSQLCommand(new RewardPointsDefinition(), true, record.id);

                    SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sql;

                    foreach (var property in record.GetType().GetProperties())
                    {
                        if (property.Name.ToString() == "id")
                            continue;

                        // To return null values, we have to check the field if it is amongst the numerics/strings/datetimes that needs
                        // to be set to null otherwise SQLite will throw an error.
                        // Since we are doing a SQLiteParameter to pass the value as a variable instead of a query string, we can't
                        // arbitrary enter string.Empty for the numeric fields...
                        if ((numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(record)) == 0) || // for numeric values
                            (string_fields_allowed_null.Contains(property.Name) &&
                             (string.IsNullOrEmpty(property.GetValue(record).ToString()) ||
                              string.IsNullOrWhiteSpace(property.GetValue(record).ToString()))))  // for string values
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), DBNull.Value));
                            continue;
                        }

                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));
                    }

                    Int64 number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    // An UPDATE doesn't change the connection's last insert rowid, so callers
                    // should rely on record.id rather than this entry to identify the row.
                    Int64 inserted_id = DBConnect.sql_con.LastInsertRowId;

                    tr.Commit();

                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", number_of_affected_rows }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts all records in one transaction and commits only after each one has run; an empty
        /// list returns zero counts without opening the connection. Values are bound exactly as the
        /// properties hold them, without InsertRecord's blank-to-NULL rule, and both counts are 0
        /// on success.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<RewardPointsDefinition> list)
        {
            try
            {
                if (list.Count <= 0)
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0 },
                        { "number_of_affected_rows", 0 }
                    };

                /* SQLFormat:
                INSERT INTO table_name (column1, column2, column3, ...)
                VALUES (value1, value2, value3, ...);
                */

                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string sql = GetInsertSQLCommand(new RewardPointsDefinition(), true);

                    SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();

                    foreach (var record in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql;

                        foreach (var property in record.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + property.Name.ToString(), property.GetValue(record)));
                        }

                        // A record that fails throws out of the loop before the commit below, so
                        // none of the batch is committed.
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    tr.Commit();
                }

                return new Dictionary<string, long>
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes the row with the given id; the dictionary comes from DBConnect.ExecuteQuery, or
        /// is empty on failure.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                /* SQLFormat
                DELETE FROM table_name WHERE [condition]
                */

                string sql = "DELETE FROM [" + table_name + "] WHERE id = '" + id.ToString() + "'";
                return DBConnect.ExecuteQuery(sql);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Reports whether the table holds at least one row. Errors are only logged, with no
        /// dialog, so a failure reads the same as an empty table.
        /// </summary>
        public static bool RewardPointsDefinitionsExist()
        {
            try
            {
                // Create a query to check if any record exists in the table
                string sql = $"SELECT COUNT(*) as count FROM {table_name}";
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // COUNT(*) yields one row even for an empty table (value 0), so this
                            // returns on the first read.
                            return Convert.ToInt64(reader["count"]) > 0;
                        }
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /*================================================================================*/
        public static RewardPointsDefinition GetRewardPointsDefinition(string salesDate)
        {
            try
            {
                // salesDate is converted from UIDateTime.DateFormat to the stored form; a null
                // result becomes an empty string, and quotes are doubled because the value is
                // spliced into the SQL. With an empty value, dated rules fail the fromDate test
                // and only open-start rules can match.
                string formattedDate = (ToDBDateTime.FormatStringDateAsDateString(salesDate, UIDateTime.DateFormat) ?? "").Replace("'", "''");
                // Dates are compared as text, so stored fromDate and tillDate values must use the
                // same yyyy-MM-dd form as formattedDate for a text comparison to agree with date
                // order. A blank or
                // NULL bound counts as open on that side. DESC on fromDate picks the dated rule
                // with the latest start, and LIMIT 1 keeps only that one.
                string sql = $"SELECT * FROM {table_name} WHERE (fromDate IS NULL OR fromDate = '' OR fromDate <= '{formattedDate}') AND (tillDate IS NULL OR tillDate = '' OR tillDate >= '{formattedDate}') ORDER BY fromDate DESC LIMIT 1";

                // SQLite sorts NULL below any text and '' below other text, so under DESC the
                // open-start rules come after every dated one and are picked only when no dated
                // rule covers the date.
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var record = new RewardPointsDefinition();
                            foreach (var property in record.GetType().GetProperties())
                            {
                                // NULL columns leave the property at its default, as in
                                // LoadRecordByid.
                                if (DBNull.Value == reader[property.Name.ToString()])
                                    continue;

                                property.SetValue(record, reader[property.Name.ToString()]);
                            }
                            return record;
                        }
                    }
                }

                // Matches only rules with both bounds blank or NULL, and takes whichever row
                // SQLite returns first because there is no ORDER BY.
                sql = $"SELECT * FROM {table_name} WHERE (fromDate IS NULL OR fromDate = '') AND (tillDate IS NULL OR tillDate = '') LIMIT 1";
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var record = new RewardPointsDefinition();
                            foreach (var property in record.GetType().GetProperties())
                            {
                                if (DBNull.Value == reader[property.Name.ToString()])
                                    continue;

                                property.SetValue(record, reader[property.Name.ToString()]);
                            }
                            return record;
                        }
                    }
                }

                // When nothing matches, callers get a blank record rather than null and must read
                // its fields to see that no rule applied.
                return new RewardPointsDefinition();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // Errors are only logged, with no dialog, so to callers they look the same as
                // finding no matching rule.
                return new RewardPointsDefinition();
            }
            finally
            {
                // The connection is closed once, after both lookups have run.
                DBConnect.CloseDBConnection();
            }
        }
    }
}
