/*
 * Reads and writes rows of the mix_and_match_items table as MixAndMatchItem objects, matching each
 * public property to the column of the same name through reflection. Insert and update statements
 * are built from the property list of a blank MixAndMatchItem. Each property of the given record
 * is then bound as a parameter of the same name, so property names and column names must stay in
 * step. All database work goes through the shared static DBConnect connection and command, and
 * each public method closes that connection in its finally block. Failures are logged, shown in an
 * error box titled with the method name, and turned into an empty result rather than thrown.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    /// <summary>
    /// Holds no instance state; every member is static and acts on this one table.
    /// </summary>
    public class MixAndMatchItems
    {
        /// <summary>
        /// Bracket-quoted in every statement except TruncateTable's, which uses it bare.
        /// </summary>
        public static string table_name = "mix_and_match_items";
        /// <summary>
        /// Names of numeric properties that InsertRecord and UpdateRecord store as NULL when their
        /// value is 0. Both lists start empty here, so until names are added every value is bound
        /// as it is. For example, if item_id were listed, a record with item_id 0 would store NULL
        /// and one with 7 would store 7.
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>();
        /// <summary>
        /// Names of string properties that InsertRecord and UpdateRecord store as NULL when the
        /// value is empty or whitespace, e.g. "" or "  ". InsertBatch does not consult either list.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>();

        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                string sql = "INSERT INTO [" + table_name + "](";
                string values = "";

                foreach (var field in classname.GetType().GetProperties())
                {
                    if (skipId && field.Name.ToString() == "id")
                    {
                        continue;
                    }
                    sql += "[" + field.Name.ToString() + "], ";
                    values += "@" + field.Name.ToString() + ", ";
                }
                // TrimEnd drops the trailing ", " that the loop leaves on both lists.
                return sql.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Returns one column of the row with the given id as text, or an empty string when no row
        /// matches. A NULL column also gives an empty string, since DBNull converts to "", so
        /// callers cannot tell these cases, or an error, apart.
        /// </summary>
        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            try
            {
                string field_value = "";
                // A column name cannot be passed as a parameter, so it is bracket-quoted with any
                // ] doubled. The id is a long and is written into the text directly.
                string sql = "select [" + field_to_retreive.Replace("]", "]]") + "] from [" + table_name + "] where id = " + id.ToString();
                using (SQLiteDataReader result = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (result.HasRows)
                    {
                        // Only the first row is read; the break ends the loop after it.
                        while (result.Read())
                        {
                            field_value = result[field_to_retreive].ToString() ?? "";
                            break;
                        }
                    }
                    return field_value;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Fills a new MixAndMatchItem from the row with the given id, copying each column whose
        /// name matches a property. A missing id or an error gives a default-constructed item, so
        /// the result is never null.
        /// </summary>
        public static MixAndMatchItem LoadRecordByid(long id)
        {
            try
            {
                MixAndMatchItem record = new MixAndMatchItem();
                string sql = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> dictionary = new Dictionary<string, string>
                        {
                            {"@id", id.ToString() },

                        };

                using (SQLiteDataReader result = DBConnect.GetDatareaderFromQueryString(sql, dictionary))
                {
                    if (result.HasRows)
                    {
                        while (result.Read())
                        {
                            foreach (var field in record.GetType().GetProperties())
                            {
                                // NULL columns are skipped and leave the property at its default.
                                // A property with no matching column makes the indexer throw,
                                // which lands in the catch and returns an empty item.
                                if (result[field.Name.ToString()] != System.DBNull.Value)
                                {
                                    field.SetValue(record, result[field.Name.ToString()], null);
                                }
                            }
                            // Returns after the first row; only one row per id is read.
                            return record;
                        }
                    }
                    return new MixAndMatchItem();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new MixAndMatchItem();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns every item of one rule code ordered by item_id, each built by the same
        /// column-to-property copy as LoadRecordByid. No match or an error gives an empty list,
        /// never null.
        /// </summary>
        public static List<MixAndMatchItem> LoadRecordsByCode(string mmiRuleCode)
        {
            try
            {
                string sql = "select * from [" + table_name + "] where mmiRuleCode = @mmiRuleCode order by item_id";
                Dictionary<string, string> dictionary = new Dictionary<string, string>
                        {
                            {"@mmiRuleCode", mmiRuleCode },
                        };

                using (SQLiteDataReader result = DBConnect.GetDatareaderFromQueryString(sql, dictionary))
                {
                    if (result.HasRows)
                    {
                        List<MixAndMatchItem> results = new List<MixAndMatchItem>();

                        while (result.Read())
                        {
                            // A new object per row, so rows do not share property values.
                            MixAndMatchItem record = new MixAndMatchItem();

                            foreach (var field in record.GetType().GetProperties())
                            {
                                if (result[field.Name.ToString()] != System.DBNull.Value)
                                {
                                    field.SetValue(record, result[field.Name.ToString()], null);
                                }
                            }
                            results.Add(record);
                        }
                        return results;
                    }
                    return new List<MixAndMatchItem>();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new List<MixAndMatchItem>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Lists each rule code once, sorted; a NULL code would appear as an empty string. An error
        /// gives an empty list.
        /// </summary>
        public static List<String> GetListofDistinctCodes()
        {
            try
            {
                string sql = "select DISTINCT(mmiRuleCode) from [" + table_name + "] order by mmiRuleCode";

                using (SQLiteDataReader result = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (result.HasRows)
                    {
                        List<string> results = new List<string>();
                        while (result.Read())
                        {
                            results.Add(result["mmiRuleCode"].ToString() ?? "");
                        }
                        return results;
                    }
                    return new List<string>();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new List<string>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Tells whether any row of the rule code has item_id equal to itemId and also different
        /// from exceptId. Both tests use item_id, so passing exceptId equal to itemId always gives
        /// false: itemId 5 and exceptId 5 ask for item_id = 5 AND item_id &lt;&gt; 5. With the
        /// default 0, the second test only drops rows whose item_id is 0.
        /// </summary>
        public static bool ItemExistsInCode(string mmiRuleCode, long itemId, long exceptId = 0)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE mmiRuleCode = @mmiRuleCode AND item_id = @itemId AND item_id <> @exceptId ORDER BY mmiRuleCode";

                Dictionary<string, string> dictionary = new Dictionary<string, string>
                        {
                            {"@mmiRuleCode", mmiRuleCode },
                            {"@itemId", itemId.ToString() },
                            {"@exceptId", exceptId.ToString() },

                        };

                using (SQLiteDataReader result = DBConnect.GetDatareaderFromQueryString(sql, dictionary))
                {
                    // Only the presence of a row matters; the rows themselves are not read. An
                    // error also reports false.
                    if (result.HasRows)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes every row of the table and returns the status dictionary from
        /// DBConnect.ExecuteQuery, or an empty one on error.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                string sql = "delete from " + table_name;
                var status = DBConnect.ExecuteQuery(sql, null, "");
                return status;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Inserts one record with a generated id and returns inserted_id (the connection's last
        /// inserted rowid) and number_of_affected_rows. An error returns an empty dictionary, so
        /// callers should test for the keys.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(MixAndMatchItem record)
        {
            try
            {
                // The connection must be open before CreateCommand. The command is held in the
                // shared DBConnect.sql_cmd, so no other database call may run until this one
                // returns.
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The statement comes from a blank item, so only property names matter here;
                    // the values are bound from record below.
                    string sql = GetInsertSQLCommand(new MixAndMatchItem(), true);

                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
          
                    DBConnect.sql_cmd.CommandText = sql;

                    // Parameters are named after the properties to match the placeholders. id is
                    // left out because the statement has no @id.
                    foreach (var field in record.GetType().GetProperties())
                    {
                        if (field.Name.ToString() != "id")
                        {
                            // A listed numeric field equal to 0, or a listed string field that is
                            // empty or whitespace, is bound as NULL; every other value is bound as
                            // it is.
                            if (((numeric_fields_allowed_null.Contains(field.Name) && Convert.ToDouble(field.GetValue(record)) == 0)) ||
                                (string_fields_allowed_null.Contains(field.Name) && (string.IsNullOrEmpty(field.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(field.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + field.Name.ToString(), System.DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + field.Name.ToString(), field.GetValue(record)));
                            }
                        }
                    }

                    long rowCount = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read here, before the finally block closes the connection.
                    long insertedId = DBConnect.sql_con.LastInsertRowId;

                    // If ExecuteNonQuery throws, Commit is skipped and the error path returns an
                    // empty dictionary.
                    transaction.Commit();

                    return new Dictionary<string, long>
                    {
                        {"inserted_id",insertedId},
                        {"number_of_affected_rows",rowCount}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string sql = "UPDATE [" + table_name + "] SET ";

                foreach (var field in model.GetType().GetProperties())
                {
                    if (skipId && field.Name.ToString() == "id")
                    {
                        continue;
                    }
                    sql += "[" + field.Name.ToString() + "] = @" + field.Name.ToString() + ", ";
                }
                return sql.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return string.Empty;
            }
            finally
            {
                
            }
        }


        /// <summary>
        /// Overwrites every non-id column of the row whose id equals record.id, using the same NULL
        /// rules as InsertRecord. A record.id with no row updates nothing, and
        /// number_of_affected_rows is 0.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(MixAndMatchItem record)
        {

            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // record.id only selects the row; it is written into the WHERE clause, not
                    // bound.
                    string sql = GetUpdateSQLCommand(new MixAndMatchItem(), true, record.id);

                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sql;


                    foreach (var field in record.GetType().GetProperties())
                    {
                        if (field.Name.ToString() != "id")
                        {
                            if (((numeric_fields_allowed_null.Contains(field.Name) && Convert.ToDouble(field.GetValue(record)) == 0)) ||
                                (string_fields_allowed_null.Contains(field.Name) && (string.IsNullOrEmpty(field.GetValue(record).ToString()) || string.IsNullOrWhiteSpace(field.GetValue(record).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + field.Name.ToString(), System.DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + field.Name.ToString(), field.GetValue(record)));
                            }
                        }
                    }

                    long rowCount = DBConnect.sql_cmd.ExecuteNonQuery();
                    // inserted_id is the connection's LastInsertRowId, read the same way as in
                    // InsertRecord; the updated row's id is record.id.
                    long insertedId = DBConnect.sql_con.LastInsertRowId;

                    transaction.Commit();

                    return new Dictionary<string, long>
                    {
                        {"inserted_id",insertedId},
                        {"number_of_affected_rows",rowCount}
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts all records in one transaction and returns 0 for both counts whether rows were
        /// written or not. An empty list skips the database work, apart from the connection close
        /// in finally.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<MixAndMatchItem> list)
        {
            try
            {
                if (list.Count > 0)
                {
                    DBConnect.OpenDBConnection();

                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        string sql = GetInsertSQLCommand(new MixAndMatchItem(), true);

                        SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();

                        foreach (var record in list)
                        {
                            // The command text is the same on every pass; clearing the parameters
                            // keeps one record's values from being bound to the next.
                            DBConnect.sql_cmd.CommandText = sql;
                            DBConnect.sql_cmd.Parameters.Clear();

                            // Every property, id included, is bound with its raw value, and the
                            // null-field lists are not applied. The statement has no @id
                            // placeholder because skipId was true.
                            foreach (var field in record.GetType().GetProperties())
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + field.Name.ToString(), field.GetValue(record)));
                            }

                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }

                        // One commit after the loop. An exception partway through skips it, so the
                        // batch is not committed and an empty dictionary is returned.
                        transaction.Commit();

                    }
                }
                return new Dictionary<string, long>
                {
                    {"inserted_id",0},
                    {"number_of_affected_rows",0}
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Deletes the row with the given id through DBConnect.ExecuteQuery and returns its status
        /// dictionary, or an empty one on error.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                string sql = "DELETE FROM [" + table_name + "] WHERE id = @id";
                Dictionary<String, String> dict = new Dictionary<string, string>()
                {
                    {"@id", id.ToString()}
                };

                var results = DBConnect.ExecuteQuery(sql, dict, "");

                return results;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
