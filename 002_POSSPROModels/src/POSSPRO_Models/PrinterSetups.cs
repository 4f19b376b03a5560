/*
 * Reads and writes the printer_setup table as PrinterSetup records through the shared static
 * LorroNia.DBConnect connection and command. Reflection over PrinterSetup's public properties
 * drives both row-to-object mapping and the INSERT and UPDATE texts, so each property name must
 * match a column name. Writes open the connection, create the shared sql_cmd, run inside a
 * transaction and commit, while reads go through GetDatareaderFromQueryString. Every public method
 * calls CloseDBConnection in its finally block. On an exception, every method logs it, shows its
 * text in a message, and returns an empty or zero fallback (UpdateBatch returns nothing) instead
 * of throwing; three public methods only return SQL text for callers to run.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    public class PrinterSetups
    {
        /// <summary>
        /// Table name spliced into every statement below; because it is a public static field,
        /// assigning another value redirects the queries of every caller at once.
        /// </summary>
        public static string table_name = "printer_setup";

        /// <summary>
        /// Names of numeric properties that InsertRecord and UpdateRecord send as NULL when their
        /// value is 0. Matching uses string.Contains, so a property matches when its name appears
        /// anywhere in this text; while it is empty, no property matches.
        /// </summary>
        public static string numeric_fields_allowed_null = "";

        /// <summary>
        /// Names of string properties that InsertRecord and UpdateRecord send as NULL when blank,
        /// matched by substring in the same way; while it is empty, no property matches.
        /// </summary>
        public static string string_fields_allowed_null = "";

        public static string GetFieldById(string fieldToRetreive, long id)
        {
            try
            {
                string result = "";
                string cmdStr = "select " + fieldToRetreive + " from [" + table_name + "] where id = @id";
                var query_parametrs = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (var reader = LorroNia.DBConnect.GetDatareaderFromQueryString(cmdStr, query_parametrs))
                {
                    if (reader.HasRows)
                    {
                        // Only the first row is read; the break leaves the loop right after it.
                        while (reader.Read())
                        {
                            result = reader[fieldToRetreive].ToString();
                            break;
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Error path shared by every method here: log the exception, show its full text in
                // a message whose title ends with the current method's name, then return a
                // fallback so the caller never receives the exception.
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                // Runs on success, on no match and after an error, so each call ends by asking
                // DBConnect to close the shared connection.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static long GetIdByFieldValue(string fieldToFilter, string value)
        {
            try
            {
                long result = 0;
                string cmdStr = "select id from [" + table_name + "] where " + fieldToFilter + " = @value";
                var query_parametrs = new Dictionary<string, string>
                {
                    { "@value", value }
                };
                using (var reader = LorroNia.DBConnect.GetDatareaderFromQueryString(cmdStr, query_parametrs))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Convert.ToInt64 turns the boxed id value from the reader into a long
                            // whatever integer type it arrives as.
                            result = Convert.ToInt64(reader["id"]);
                            break;
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return 0;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads one PrinterSetup by id, copying every non-NULL column into the public property of
        /// the same name. A missing row and any error both yield a new, unfilled PrinterSetup
        /// rather than null, so callers must check a field such as id to detect a miss.
        /// </summary>
        public static PrinterSetup LoadRecordById(long id)
        {
            try
            {
                string cmdStr = "select * from [" + table_name + "] where id = @id";
                var query_parametrs = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (var reader = LorroNia.DBConnect.GetDatareaderFromQueryString(cmdStr, query_parametrs))
                {
                    if (reader.HasRows)
                    {
                        PrinterSetup record = new PrinterSetup();
                        while (reader.Read())
                        {
                            // Each public property is read from the column of its own name.
                            // SetValue does no type conversion, so the reader's value must be
                            // assignable to the property type; otherwise it throws and the method
                            // returns the empty fallback.
                            foreach (PropertyInfo prop in record.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so the property keeps whatever value
                                // the PrinterSetup constructor gave it.
                                if (!(DBNull.Value == reader[prop.Name.ToString()]))
                                    prop.SetValue(record, reader[prop.Name.ToString()], null);
                            }

                            // Returning inside the loop means only the first matching row is used.
                            return record;
                        }
                    }
                }

                return new PrinterSetup();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new PrinterSetup();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static PrinterSetup LoadRecordByStringValue(string stringFieldToFilter, string stringValue)
        {
            try
            {
                string cmdStr = "select * from [" + table_name + "] where " + stringFieldToFilter + " = @stringValue";
                var query_parametrs = new Dictionary<string, string>
                {
                    { "@stringValue", stringValue }
                };
                using (var reader = LorroNia.DBConnect.GetDatareaderFromQueryString(cmdStr, query_parametrs))
                {
                    if (reader.HasRows)
                    {
                        PrinterSetup record = new PrinterSetup();
                        while (reader.Read())
                        {
                            foreach (PropertyInfo prop in record.GetType().GetProperties())
                            {
                                if (!(DBNull.Value == reader[prop.Name.ToString()]))
                                    prop.SetValue(record, reader[prop.Name.ToString()], null);
                            }

                            return record;
                        }
                    }
                }
                return new PrinterSetup();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new PrinterSetup();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Removes every row of the table with an unfiltered delete and returns whatever
        /// ExecuteQuery reports; after an error an empty dictionary is returned.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                string cmdStr = "delete from " + table_name;

                Dictionary<string, long> result = LorroNia.DBConnect.ExecuteQuery(cmdStr, new Dictionary<string, string>(), "");

                return result;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(
            dynamic classname,
            bool skipId)
        {
            try
            {
                string firstStringBuilder = "INSERT INTO [" + table_name + "](";
                string lastStringBuilder = "";
                foreach (dynamic prop in classname.GetType().GetProperties())
                {
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }
                    else
                    {
                        firstStringBuilder += "[" + prop.Name.ToString() + "], ";
                        lastStringBuilder += "@" + prop.Name.ToString() + ", ";
                    }
                }
                // TrimEnd strips the trailing ", " that the last iteration leaves on each list
                // before the lists are joined.
                return firstStringBuilder.TrimEnd(' ', ',') + ") VALUES (" + lastStringBuilder.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Like GetInsertSQLCommand with id always included, but it uses SQLite's INSERT OR IGNORE.
        /// A row that would violate a uniqueness or primary-key constraint is therefore skipped
        /// instead of failing the statement.
        /// </summary>
        private static string GetInsertSQLCommandNotExistingIds(
            dynamic classname)
        {
            try
            {
                string firstStringBuilder = "INSERT OR IGNORE INTO [" + table_name + "] (";
                string lastStringBuilder = "";
                foreach (dynamic prop in classname.GetType().GetProperties())
                {
                    firstStringBuilder += "[" + prop.Name.ToString() + "], ";
                    lastStringBuilder += "@" + prop.Name.ToString() + ", ";
                }
                return firstStringBuilder.TrimEnd(' ', ',') + ") VALUES (" + lastStringBuilder.TrimEnd(' ', ',') + ") ";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Inserts each record with its own id kept (skipId false), using one reused command and
        /// one transaction on the shared connection, and commits only after every insert has run.
        /// An empty list returns zero counts without opening the connection. The counts returned on
        /// success are fixed at zero and are not taken from the inserts; after an error an empty
        /// dictionary is returned.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<PrinterSetup> list)
        {
            try
            {
                if (!(list.Count > 0))
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0L },
                        { "number_of_affected_rows", 0L }
                    };
                }


                // The connection is opened before sql_con.CreateCommand. The new command is stored
                // in the shared DBConnect.sql_cmd field and disposed when the using block ends.
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // The text is built once from a blank PrinterSetup and reused for every
                    // record, since all records share the same property set.
                    string cmdStr = GetInsertSQLCommand(new PrinterSetup(), skipId: false);

                    // All inserts run inside this transaction; an exception before Commit skips
                    // the commit and goes straight to the catch block.
                    SQLiteTransaction trans = LorroNia.DBConnect.sql_con.BeginTransaction();

                    foreach (PrinterSetup record in list)
                    {
                        LorroNia.DBConnect.sql_cmd.CommandText = cmdStr;
                        // Parameters are named after the properties, so they line up with the
                        // placeholders produced by GetInsertSQLCommand.
                        foreach (PropertyInfo prop in record.GetType().GetProperties())
                            LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));

                        LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                return new Dictionary<string, long>
                {
                    { "inserted_id", 0L },
                    { "number_of_affected_rows", 0L }
                };
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Same flow as InsertBatch, but with INSERT OR IGNORE text. Records whose rows would clash
        /// with an existing key are skipped, while the rest are inserted in the same transaction.
        /// As in InsertBatch, the counts returned on success are fixed at zero.
        /// </summary>
        public static Dictionary<string, long> InsertBatchNotExisting(List<PrinterSetup> list)
        {
            try
            {
                if (!(list.Count > 0))
                {
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", 0L },
                        { "number_of_affected_rows", 0L }
                    };
                }


                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // Here id is part of the column list, so each record keeps its id and clashes
                    // are caught by OR IGNORE.
                    string cmdStr = GetInsertSQLCommandNotExistingIds(new PrinterSetup());

                    SQLiteTransaction trans = LorroNia.DBConnect.sql_con.BeginTransaction();

                    foreach (PrinterSetup record in list)
                    {
                        LorroNia.DBConnect.sql_cmd.CommandText = cmdStr;
                        foreach (PropertyInfo prop in record.GetType().GetProperties())
                            LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));

                        LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                return new Dictionary<string, long>
                {
                    { "inserted_id", 0L },
                    { "number_of_affected_rows", 0L }
                };
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Rewrites printerType and description of each record's row, matched by the record's id,
        /// in one transaction; printerName, enabled and other columns stay unchanged. An empty list
        /// returns before the connection is opened. With no return value, errors are visible only
        /// through the log and the message.
        /// </summary>
        public static void UpdateBatch(List<PrinterSetup> records)
        {
            try
            {
                if (!(records.Count > 0))
                {
                    return;
                }


                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // This column list is written by hand, not built by reflection, so updating
                    // another column means adding it both here and to the parameters below.
                    string cmdStr = "UPDATE [" + table_name + "] " +
                        "SET " +
                        "printerType = @printerType, " +
                        "description = @description " +
                        "WHERE id = @id;";

                    SQLiteTransaction trans = LorroNia.DBConnect.sql_con.BeginTransaction();

                    foreach (PrinterSetup record in records)
                    {
                        LorroNia.DBConnect.sql_cmd.CommandText = cmdStr;

                        LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@printerType", record.printerType));
                        LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@description", record.description));
                        // A record whose id matches no row updates nothing and raises no error
                        // from SQLite.
                        LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@id", record.id));
                        LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns a WHERE fragment, not a query, matching searchKey anywhere in printerName or
        /// description. The key passes through EscapeSingleQuote and is then placed inside quoted
        /// LIKE patterns rather than bound. For "bar" the result is (printer_setup.printerName like
        /// '%bar%' OR printer_setup.description like '%bar%'); % and _ typed in the key act as LIKE
        /// wildcards.
        /// </summary>
        public static string GetSearchSQL(string searchKey)
        {
            try
            {
                searchKey = LorroNia.StringManipulation.EscapeSingleQuote(searchKey);
                string Command =
                " (" + table_name + ".printerName like '%" + searchKey + "%' OR " +
                    table_name + ".description like '%" + searchKey + "%')";
                return Command;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                // Nothing runs against the database here, yet the finally block still calls
                // CloseDBConnection.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds the grid query. A printerType of 1 is shown as 'Receipt Printer' and every other
        /// value as 'Kitchen Printer'; enabled is shown as 'Yes' only when it equals '1'. A
        /// non-empty searchKey appends GetSearchSQL's fragment after WHERE, and rows are ordered by
        /// id.
        /// </summary>
        public static string GetDataGridSQL(
            string searchKey)
        {
            try
            {
                string Command =
                "SELECT id, printerName, (CASE WHEN printerType = 1 THEN 'Receipt Printer' ELSE 'Kitchen Printer' END) AS Type, description, (CASE WHEN enabled = '1' THEN 'Yes' ELSE 'No' END) AS Enabled FROM " + table_name;

                // Only the empty string skips the filter here, whereas Count treats both empty and
                // null as no filter.
                if (searchKey != "")
                    Command += " WHERE " + GetSearchSQL(searchKey);

                Command += " ORDER BY " + table_name + ".id";

                return Command;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Counts the rows of the table, optionally narrowed by the same search fragment as the
        /// grid, so the number matches the rows GetDataGridSQL lists for the same key. Returns 0
        /// when there is no result row or after an error.
        /// </summary>
        public static long Count(string searchKey)
        {
            try
            {
                long result = 0;

                string cmdStr =
                    "SELECT count(" + table_name + ".id) AS 'count' FROM " + table_name;

                if (searchKey != "" && searchKey != null)
                    cmdStr += " WHERE " + GetSearchSQL(searchKey);


                using (var reader = LorroNia.DBConnect.GetDatareaderFromQueryString(cmdStr, new Dictionary<string, string>()))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // The count arrives under the alias 'count'; it is turned into text
                            // and then parsed back into a long.
                            result = Convert.ToInt64(reader["count"].ToString());
                            break;
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return 0;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds the source for a selection list: all rows, or only those of one printerType when
        /// the argument is non-zero, plus a constant row with id 0 added by UNION. printerType is
        /// written into the text as a number; for 2 the filter reads WHERE printerType = 2 before
        /// the UNION.
        /// </summary>
        public static string GetComboSQL(
            int printerType = 0)
        {
            try
            {
                // UNION needs the same column count on both sides, so the constant row's five
                // values must match the number of columns SELECT * returns; a new table column
                // needs a value added here too. UNION also drops duplicate rows, and ORDER BY id
                // puts the id 0 row ahead of any row with a larger id.
                string Command =
                @"SELECT * " +
                    @"FROM " + table_name +
                    (printerType != 0 ? @" WHERE printerType = " + printerType + @" " : "") +
                    " UNION SELECT 0, 'Print ONLY On Receipt',0,'Print ONLY On Receipt',1" +
                    @" ORDER BY " + table_name + ".id";

                return Command;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecord(
            long id)
        {
            try
            {
                string cmdStr =
                "delete from [" + table_name + "] where id = @id";
                var queryParameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                Dictionary<string, long> result = LorroNia.DBConnect.ExecuteQuery(cmdStr, queryParameters, "");

                return result;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Duplicate check: true when some row other than withoutRecordId has fieldName equal to
        /// fieldValue. For ("printerName", "Bar", 3) the result is true if any row except id 3 is
        /// named Bar, so passing the edited record's id keeps the record from matching itself. Only
        /// HasRows is checked, and false also comes back after an error.
        /// </summary>
        public static bool RecordHasFieldWithValue(string fieldName, string fieldValue, long withoutRecordId)
        {
            try
            {
                bool result = false;
                string cmdStr = "select " + fieldName + " from [" + table_name + "] where " + fieldName + "=@fieldValue and id <> @withoutRecordId";

                var query_parametrs = new Dictionary<string, string>
                {
                    { "@fieldValue", fieldValue },
                    { "@withoutRecordId", withoutRecordId.ToString() }
                };
                using (var reader = LorroNia.DBConnect.GetDatareaderFromQueryString(cmdStr, query_parametrs))
                {
                    if (reader.HasRows)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return false;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts one record and lets the database assign its id: the INSERT text omits id and the
        /// loop skips the id property, so placeholders and parameters match. Returns inserted_id
        /// from LastInsertRowId and the affected-row count, for example inserted_id 12 and
        /// number_of_affected_rows 1 after one insert. An empty dictionary means an error occurred.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(
            PrinterSetup record
        )
        {
            try
            {
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    string cmdStr = GetInsertSQLCommand(new PrinterSetup(), skipId: true);

                    SQLiteTransaction trans = LorroNia.DBConnect.sql_con.BeginTransaction();
                    LorroNia.DBConnect.sql_cmd.CommandText = cmdStr;
                    foreach (PropertyInfo prop in record.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            // A property named in an allowed-null list is sent as NULL when it is
                            // numeric and 0, or when it is a string that is empty or whitespace;
                            // every other value is sent as it is.
                            if ((numeric_fields_allowed_null.Contains(prop.Name) &&
                                Convert.ToDouble(prop.GetValue(record)) == 0.0)
                            || (
                                (string_fields_allowed_null.Contains(prop.Name)) &&
                                (String.IsNullOrEmpty(prop.GetValue(record).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))
                                )
                                )
                            {
                                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                            }
                        }
                    }
                    int rowsAffected = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read on the same connection right after the insert and before Commit, so it
                    // gives the rowid this command just created.
                    long inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;

                    trans.Commit();
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", rowsAffected }
                    };
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Overwrites every non-id column of the row with this id from record's properties, using
        /// the same NULL rules as InsertRecord; the id argument, not record.id, chooses the row.
        /// inserted_id comes from LastInsertRowId, which an UPDATE does not change in SQLite, so it
        /// reflects the last insert on this connection. number_of_affected_rows is 0 when no row
        /// has that id.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, PrinterSetup record)
        {
            try
            {
                LorroNia.DBConnect.OpenDBConnection();
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    string cmdStr = GetUpdateSQLCommand(new PrinterSetup(), skipId: true, id: id);

                    SQLiteTransaction trans = LorroNia.DBConnect.sql_con.BeginTransaction();
                    LorroNia.DBConnect.sql_cmd.CommandText = cmdStr;
                    foreach (PropertyInfo prop in record.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            if ((numeric_fields_allowed_null.Contains(prop.Name) &&
                                Convert.ToDouble(prop.GetValue(record)) == 0.0)
                            || (
                                (string_fields_allowed_null.Contains(prop.Name)) &&
                                (String.IsNullOrEmpty(prop.GetValue(record).ToString()) || String.IsNullOrWhiteSpace(prop.GetValue(record).ToString()))
                                )
                                )
                            {
                                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(record)));
                            }
                        }
                    }
                    int rowsAffected = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    long inserted_id = LorroNia.DBConnect.sql_con.LastInsertRowId;

                    trans.Commit();
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", rowsAffected }
                    };
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(
            dynamic model,
            bool skipId,
            long id)
        {
            try
            {
                string firstStringBuilder = "UPDATE [" + table_name + "] SET ";
                foreach (dynamic prop in model.GetType().GetProperties())
                {
                    if (skipId && prop.Name.ToString() == "id")
                    {
                        continue;
                    }
                    else
                    {
                        firstStringBuilder += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                    }
                }
                return firstStringBuilder.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
            finally
            {
                //Do nothing
            }
        }

        public static List<Dictionary<string, string>> LoadAllToSync(string limit = "5000")
        {
            try
            {
                string cmdStr =
                "SELECT id, printerName, printerType, description, enabled " +
                "FROM [" + table_name + "] " +
                "LIMIT 0,@Limit;";

                // The command text and the @Limit parameter are set on the shared
                // DBConnect.sql_cmd after CreateEmptySqlCmd and before ExecuteCommandToList, which
                // receives no command and so works from that shared field.
                LorroNia.DBConnect.CreateEmptySqlCmd();
                LorroNia.DBConnect.sql_cmd.CommandText = cmdStr;
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                return LorroNia.DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads printers as full PrinterSetup objects, one per row, with the same reflection
        /// mapping as LoadRecordById. The id &gt; 0 condition always applies, so rows with id 0 or
        /// below are left out; kitchenPrinters adds printerType = 2 and enabledOnly adds enabled =
        /// 1. With the defaults the text is SELECT * FROM printer_setup WHERE id &gt; 0 AND enabled
        /// = 1 ORDER BY id.
        /// </summary>
        public static List<PrinterSetup> LoadAllRecordsToList(
            bool enabledOnly = true, 
            bool kitchenPrinters = false)
        {
            try
            {
                string cmdStr =
                "SELECT * " +
                "FROM " + table_name +
                " WHERE id > 0 ";
                if (kitchenPrinters)
                {
                    cmdStr += " AND printerType = 2 ";
                }

                if (enabledOnly)
                {
                    cmdStr += "AND enabled = 1 ";
                }

                cmdStr += "ORDER BY id ";

                using (var reader = LorroNia.DBConnect.GetDatareaderFromQueryString(cmdStr, null))
                {
                    if (reader.HasRows)
                    {
                        List<PrinterSetup> records = new List<PrinterSetup>();
                        while (reader.Read())
                        {
                            // A new object is made for each row, so a NULL column leaves the
                            // constructor default rather than a value carried over from the
                            // previous row.
                            PrinterSetup record = new PrinterSetup();
                            foreach (PropertyInfo prop in record.GetType().GetProperties())
                            {
                                if (!(DBNull.Value == reader[prop.Name.ToString()]))
                                    prop.SetValue(record, reader[prop.Name.ToString()], null);
                            }
                            records.Add(record);
                        }
                        return records;
                    }
                }
                // No rows, like an error, give an empty list rather than null.
                return new List<PrinterSetup>();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return new List<PrinterSetup>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
    }
}
