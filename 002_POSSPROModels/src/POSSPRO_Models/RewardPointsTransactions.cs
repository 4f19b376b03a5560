/*
 * Stores and reads reward point transaction rows in one SQLite table and maps each row to a
 * RewardPointsTransaction by matching column names to property names through reflection. For
 * writes, the private builders take column and @-parameter names from the model's public
 * properties, and the public methods bind each property's value under that same name on
 * DBConnect's shared connection and command inside a transaction. For reads, columns are copied
 * back onto new instances, and text is parsed into long properties where needed. Every public
 * method catches any exception, logs it with Log.LogError, shows an error message box, returns an
 * empty result, and calls DBConnect.CloseDBConnection in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using LorroNia;

namespace POSSPRO_Models
{
    public class RewardPointsTransactions
    {
        /// <summary>
        /// Bracketed and spliced into every statement built here except
        /// LoadAllToSyncRewardPointsTransactions, which spells the table name out, so changing this
        /// value alone leaves that query on the old name.
        /// </summary>
        public static string table_name = "scm_reward_points_transactions";

        /// <summary>
        /// Names of numeric properties that InsertRecord and UpdateRecord bind as DBNull when the
        /// value is 0 or null. For example, with "points" listed, a points value of 0 is stored as
        /// NULL, not 0; InsertBatch does not read this list.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>();

        /// <summary>
        /// Names of string properties that InsertRecord and UpdateRecord bind as DBNull when the
        /// text is empty or whitespace. For example, with "notes" listed, notes = "  " is stored as
        /// NULL.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>();

        //USED TO INSERT NEW RECORD INTO DATABASE
        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            // Builds a parameterised INSERT from the public property names of classname; values
            // are never read, so callers pass a fresh instance. For a type with properties id,
            // points and notes and skipId true, the result is "INSERT INTO
            // [scm_reward_points_transactions]([points], [notes]) VALUES (@points, @notes)". On an
            // exception it returns an empty string.
            try
            {
                var SQL = "INSERT INTO [" + table_name + "](";
                var Values = "";
                //WRITE INSERT COMMAND TO HANDLE A DYNAMIC TABLE WITH DICTIONARIES
                foreach (var i in classname.GetType().GetProperties())
                {
                    // InsertRecord also skips id when binding, so the parameter set matches the
                    // @-names written here.
                    if (skipId && i.Name.ToString() == "id") continue;
                    SQL += "[" + i.Name.ToString() + "], ";
                    Values += "@" + i.Name.ToString() + ", ";
                }
                // TrimEnd removes the trailing ", " that the last loop pass leaves on both the
                // column list and the value list.
                return SQL.TrimEnd(' ', ',') + ") VALUES (" + Values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return String.Empty;
            }
            finally
            {
               
            }
        }

        //PUBLIC METHODS TO RETREIVE RECORD BY ONE FIELD 
        public static string GetFieldbyId(string field_to_retreive, long id)
        {

            try
            {
                // Stays empty when no row matches the id, so a missing record and an empty value
                // both come back as "".
                string FieldValue = "";
                // field_to_retreive goes straight into the SELECT and is then used to index the
                // reader, so it must be one column that comes back under exactly that name.
                string SQL = "SELECT " + field_to_retreive + " FROM [" + table_name + "] WHERE id = " + id;

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(SQL))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // DBNull.ToString() yields an empty string, so a NULL column also
                            // gives ""; the break stops after the first row.
                            FieldValue = dr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                return FieldValue;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return String.Empty;
            }
            finally
            {
                // Runs after a normal return and after the catch, so the connection is handed back
                // to DBConnect on both paths.
                DBConnect.CloseDBConnection();
            }
        }


        //RETREIVE RECORD BY ID (PRIMARY KEY)
        public static RewardPointsTransaction LoadRecordByid(long id)
        {
            try
            {
                // The id is written into the SQL as a quoted literal, for example WHERE id = '42'.
                string Sqlstring = "SELECT * FROM [" + table_name + "] WHERE id = '" + id + "'";
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(Sqlstring))
                {
                    if (dr.HasRows)
                    {
                        RewardPointsTransaction row = new RewardPointsTransaction();
                        while (dr.Read())
                        {
                            // Each property is read from the column of the same name; a property
                            // with no matching column makes the reader indexer throw, which lands
                            // in the catch and returns an empty instance.
                            foreach (var i in row.GetType().GetProperties())
                            {
                                if (DBNull.Value != dr[i.Name.ToString()])
                                {
                                    dynamic value = dr[i.Name.ToString()];
                                    // Text read into a long property is parsed: "17" sets 17,
                                    // while "abc" fails TryParse and leaves the property at its
                                    // default.
                                    if (i.PropertyType == typeof(long) && value is string stringValue)
                                    {
                                        if (long.TryParse(stringValue, out long longValue))
                                        {
                                            i.SetValue(row, longValue);
                                        }
                                    }
                                    else
                                    {
                                        // Any other value is assigned as read; a type that doesn't
                                        // fit the property throws, and the catch handles it.
                                        i.SetValue(row, value);
                                    }
                                }
                            }
                            // Returning inside the loop means only the first matching row is
                            // mapped.
                            return row;
                        }
                    }
                }
                // When no row matches, callers get a new instance with default values rather than
                // null, so "not found" shows only through those defaults.
                return new RewardPointsTransaction();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new RewardPointsTransaction();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        //CLEAR ALL RECORD OF THIS TABLE
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                {
                    // With no WHERE clause, every row is removed, while the table itself remains.
                    var SQL = "DELETE FROM " + table_name;
                    // The dictionary from DBConnect.ExecuteQuery is returned unchanged.
                    return DBConnect.ExecuteQuery(SQL);
                }
            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        //PUBLIC METHODS TO DO THE MOST COMMON SQLITE OPERATIONS INSERT, UPDATE AND DELETES 
        public static Dictionary<string, long> InsertRecord(RewardPointsTransaction record)
        {
            try
            {
                // The connection is opened first because the command is created from
                // DBConnect.sql_con; the command is held in the shared static sql_cmd and disposed
                // when the using block ends.
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // A fresh instance is enough because only property names shape the SQL, and
                    // the values come from record below.
                    string SQL = GetInsertSQLCommand(new RewardPointsTransaction(), true);

                    // Commit comes only after execution and after the new id is read, so an
                    // exception in between skips Commit and the insert is not committed.
                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    //PASS THE SQL CODE TO THE RUNNING COMMAND
                    DBConnect.sql_cmd.CommandText = SQL;
                    //ADD PARAMETERS FOR THE WHERE CLAUSE IF ANY
                    foreach (var i in record.GetType().GetProperties())
                    {
                        // id is left unbound to match the INSERT, which has no @id.
                        if (i.Name.ToString() != "id")
                        {
                            if (
                                (numeric_fields_allowed_null.Contains(i.Name) && (Convert.ToDouble(i.GetValue(record)) == 0 || i.GetValue(record) == null)) 
                                ||
                                (string_fields_allowed_null.Contains(i.Name) && (string.IsNullOrEmpty(i.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(i.GetValue(record).ToString())))
                            )
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + i.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                // Parameters are bound by name, so the order of properties here
                                // need not match the column order in the SQL.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + i.Name.ToString(), i.GetValue(record)));
                            }
                        }
                    }

                    //RUN THE SQL COMMAND
                    long rowAffected = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read on the same connection right after the insert and
                    // before Commit, so it is the rowid that this insert assigned.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    sqlTransaction.Commit();
                    
                    // On failure the catch returns an empty dictionary, so a caller must check
                    // that "inserted_id" and "number_of_affected_rows" exist before reading them.
                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", rowAffected }
                    };
                }
            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new Dictionary<string, long>();
            }
            finally
            {
                // Runs on both the success path and the error path after the command has been
                // disposed.
                DBConnect.CloseDBConnection();
            }
        }

        //USED TO UPDATE AN EXISTING RECORD INTO DATABASE
        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                // For properties id, points and notes with skipId true, this produces "UPDATE
                // [scm_reward_points_transactions] SET [points] = @points, [notes] = @notes WHERE
                // id = '42'".
                var SQL = "UPDATE [" + table_name + "] SET ";
                //WRITE UPDATE COMMAND TO HANDLE A DYNAMIC TABLE WITH DICTIONARIES
                foreach (var i in model.GetType().GetProperties())
                {
                    if (skipId && i.Name.ToString() == "id") continue;
                    SQL += "[" + i.Name.ToString() + "] = @" + i.Name.ToString() + ", ";
                }
                // The key comes from the id argument as a quoted literal, not from a parameter, so
                // it is fixed when the text is built.
                return SQL.TrimEnd(' ', ',') + " WHERE id = '" + id + "'";
            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return String.Empty;
            }
            finally
            {
               
            }
        }

        public static Dictionary<string, long> UpdateRecord(RewardPointsTransaction record)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SET list comes from a fresh instance and the WHERE key from record.id;
                    // id is left out of SET so the key itself is never rewritten.
                    string SQL = GetUpdateSQLCommand(new RewardPointsTransaction(), true, record.id);

                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();

                    //PASS THE SQL CODE TO THE RUNNING COMMAND
                    DBConnect.sql_cmd.CommandText = SQL;
                    //ADD PARAMETERS FOR THE WHERE CLAUSE IF ANY
                    foreach (var i in record.GetType().GetProperties())
                    {
                        // Values are bound under the same rules as in InsertRecord, including the
                        // DBNull mapping for the two allowed-null lists.
                        if (i.Name.ToString() != "id")
                        {
                            if (
                                (numeric_fields_allowed_null.Contains(i.Name) && (Convert.ToDouble(i.GetValue(record)) == 0 || i.GetValue(record) == null)) 
                                ||
                                (string_fields_allowed_null.Contains(i.Name) && (string.IsNullOrEmpty(i.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(i.GetValue(record).ToString())))
                            )
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + i.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + i.Name.ToString(), i.GetValue(record)));
                            }
                        }
                    }

                    //RUN THE SQL COMMAND
                    long rowAffected = DBConnect.sql_cmd.ExecuteNonQuery();
                    // An UPDATE adds no row, so this holds whatever rowid the connection last
                    // recorded for an insert, not record.id; number_of_affected_rows is 0 when no
                    // row has that id.
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    sqlTransaction.Commit();

                    return new Dictionary<string, long>
                    {
                        { "inserted_id", inserted_id },
                        { "number_of_affected_rows", rowAffected }
                    };
                }
            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        public static Dictionary<string, long> InsertBatch(List<RewardPointsTransaction> list)
        {
            try
            {
                // An empty list skips the database and returns zeros, while the finally block
                // still calls CloseDBConnection.
                if (list.Count > 0)
                {
                    DBConnect.OpenDBConnection();
                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        // The INSERT text is built once and reused for every record, since every
                        // record has the same properties.
                        string SQL = GetInsertSQLCommand(new RewardPointsTransaction(), true);
                        // One transaction covers the whole list and is committed after the loop,
                        // so an exception on any record skips Commit for the entire batch.
                        SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();
                        // The same command object is reused for every record; a parameter added
                        // under a name already there replaces it, so each record binds its own
                        // values.
                        foreach (var record in list)
                        {
                            //PASS THE SQL CODE TO THE RUNNING COMMAND
                            DBConnect.sql_cmd.CommandText = SQL;
                            //ADD PARAMETERS FOR THE WHERE CLAUSE IF ANY
                            foreach (var i in record.GetType().GetProperties())
                            {
                                // Every property, id included, is bound as it is; the allowed-null
                                // lists are not consulted here, so 0 and empty text are stored as
                                // given.
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + i.Name.ToString(), i.GetValue(record)));
                            }
                            //RUN THE SQL COMMAND
                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }
                        sqlTransaction.Commit();
                    }
                }
                // Row counts and ids are not tracked, so both entries are 0 after a successful
                // batch and after an empty list alike; only the catch returns an empty dictionary.
                return new Dictionary<string, long>
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                };
                

            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                // The id is bound as the @id parameter rather than spliced into the text.
                string SQL = "DELETE FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> SqlWhereClauses = new Dictionary<string, string>
                {
                    {"@id", id.ToString()}
                };
                // The parameter map goes to DBConnect.ExecuteQuery, and its result is returned
                // unchanged.
                return DBConnect.ExecuteQuery(SQL, SqlWhereClauses);
            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        public static List<RewardPointsTransaction> LoadRecordsByStockMvtHeaderId(long stock_mvtheader_id, bool positiveBalanceOnly = true)
        {
            try
            {
                List<RewardPointsTransaction> records = new List<RewardPointsTransaction>();
                // The header id is spliced in as a quoted literal, for example stock_mvtheader_id
                // = '7'.
                string Sqlstring = "SELECT * FROM [" + table_name + "] WHERE stock_mvtheader_id = '" + stock_mvtheader_id + "'";
                if (positiveBalanceOnly)
                {
                    // COALESCE turns NULL points into 0, so with the default true, rows with
                    // points 5 are kept and rows with NULL, 0 or -3 are dropped.
                    Sqlstring += " AND COALESCE(points,0) > 0";
                }
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(Sqlstring))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // A new instance per row, filled with the same column-to-property
                            // mapping and long parsing as LoadRecordByid.
                            RewardPointsTransaction row = new RewardPointsTransaction();
                            foreach (var i in row.GetType().GetProperties())
                            {
                                if (DBNull.Value != dr[i.Name.ToString()])
                                {
                                    dynamic value = dr[i.Name.ToString()];
                                    if (i.PropertyType == typeof(long) && value is string stringValue)
                                    {
                                        if (long.TryParse(stringValue, out long longValue))
                                        {
                                            i.SetValue(row, longValue);
                                        }
                                    }
                                    else
                                    {
                                        i.SetValue(row, value);
                                    }
                                }
                            }
                            records.Add(row);
                        }
                    }
                }
                // No matching rows gives an empty list, which is the same result the catch returns
                // on failure.
                return records;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new List<RewardPointsTransaction>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecordsByHeaderId(long stock_mvtheader_id)
        {
            try
            {
                // Removes every transaction that belongs to the given movement header in one
                // statement.
                string SQL = "DELETE FROM [" + table_name + "] WHERE stock_mvtheader_id = @stock_mvtheader_id";
                Dictionary<string, string> SqlWhereClauses = new Dictionary<string, string>
                {
                    {"@stock_mvtheader_id", stock_mvtheader_id.ToString()}
                };
                return DBConnect.ExecuteQuery(SQL, SqlWhereClauses);
            }
            catch (Exception ex)
            {
                //SHOW ERROR IF THERE IS ANY
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        public static List<Dictionary<string, string>> LoadAllToSyncRewardPointsTransactions(long salesNumber = 0, string limit = "5000")
        {
            try
            {
                // Returns at most limit transactions for the session's company, joined to their
                // movement header. When salesNumber > 0, only headers with mvtNumber <=
                // salesNumber qualify. A header's toSync is mapped to '1' by COALESCE when NULL,
                // so such headers pass, and only those comparing equal to '0' are dropped. LIMIT
                // 0,@Limit starts at the first row, so the default returns up to 5000 rows.
                string SQL =
                    "SELECT " +
                    "[scm_reward_points_transactions].id, " +
                    "[scm_reward_points_transactions].company_id, " +
                    "[scm_reward_points_transactions].stock_mvtheader_id, " +
                    "[scm_reward_points_transactions].cashClientCode, " +
                    "[scm_reward_points_transactions].rewardDate, " +
                    "[scm_reward_points_transactions].valueDate, " + 
                    "[scm_reward_points_transactions].points, " +
                    "[scm_reward_points_transactions].notes " +
                    "FROM [scm_reward_points_transactions] " +
                    "INNER JOIN [stock_mvtheaders] on [stock_mvtheaders].id = [scm_reward_points_transactions].stock_mvtheader_id " +
                    "WHERE [scm_reward_points_transactions].[company_id] = @CompanyId " +
                    (salesNumber > 0 ? "AND [stock_mvtheaders].[mvtNumber] <= @MvtNumber " : "") +
                    "AND '0' <> COALESCE([stock_mvtheaders].[toSync], '1') LIMIT 0,@Limit;";

                // The shared DBConnect.sql_cmd is prepared first, and the text and parameters
                // below are set on it.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = SQL;
                // The company filter comes from Session.settings rather than from an argument, and
                // it is bound as text.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                // @MvtNumber is added only when the SQL above contains the mvtNumber clause,
                // keeping parameters and placeholders in step.
                if (salesNumber > 0)
                {
                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@MvtNumber", salesNumber));
                }
                // The limit is bound as the string passed in, "5000" unless the caller gives
                // another.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));
                // Rows come back as one string-keyed dictionary per row, as built by
                // DBConnect.ExecuteCommandToList.
                return DBConnect.ExecuteCommandToList();

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show
                (
                    null,
                    ex.ToString(),
                    "POSSPRO ERROR - " + MethodInfo.GetCurrentMethod()?.Name,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error,
                    "OK"
                );
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                // Called after the list is returned or after the catch, so each sync query ends
                // with CloseDBConnection.
                DBConnect.CloseDBConnection();
            }
        }
    }
}
