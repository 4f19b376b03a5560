/*
 * Maps rows of the scm_cashout_details SQLite table to CashOutDetail objects and back by
 * reflecting over the model's public properties, so property names must equal column names.
 * Loading copies each non-NULL column into the same-named property. Inserting builds the column
 * and @-parameter lists from those names, then binds values, turning listed blank fields into
 * NULL. A sync query returns detail rows whose parent cashout is not marked toSync "0" for the
 * session's company. Each public method logs and shows any exception, returns an empty result, and
 * closes the shared connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace POSSPRO_Models
{
    /// <summary>
    /// The model mapper for table_name
    /// </summary>
    public class CashOutDetails
    {

        /// <summary>
        /// The table name in the sqlite database
        /// </summary>
        public static string table_name = "scm_cashout_details";

        /// <summary>
        /// List of columns in the database that are numeric and are allowed to be NULL and their default value is 0, set to "" if list is numeric_fields_allowed_null = new List<string>(){""};
        /// </summary>
        public static List<string> numeric_fields_allowed_null = new List<string>() { "" };

        /// <summary>
        /// List of columns in the database that are string type and are allowed to be NULL, set to "" if list is string_fields_allowed_null = new List<string>(){""};
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>() { "userComments" };

        /// <summary>
        /// LoadRecordByID of CashOutDetail, loads 1 row of CashOutDetail by supplied id param as CashOutDetail object
        /// </summary>
        /// <param name="id">id of CashOutDetail</param>
        /// <returns>returns 1 row of CashOutDetail by supplied id param as CashOutDetail object</returns>
        public static CashOutDetail LoadRecordByID(Int64 id)
        {
            try
            {
                // Only the id is bound as a parameter; the table name is concatenated from the
                // static field.
                string sql = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                using (System.Data.SQLite.SQLiteDataReader dbDataReader = LorroNia.DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    // With no rows this block is skipped and a freshly constructed CashOutDetail
                    // is returned, the same result as the error path.
                    if (dbDataReader.HasRows)
                    {
                        CashOutDetail mappedObject = new CashOutDetail();
                        // Only the first row is mapped, because the return inside the loop ends
                        // the method after one Read.
                        while (dbDataReader.Read())
                        {
                            // Every public property must have a same-named column in the result,
                            // since indexing the reader by an unknown name throws and lands in the
                            // catch.
                            foreach (PropertyInfo prop in mappedObject.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so those properties keep whatever
                                // value the constructor gave them.
                                if (DBNull.Value != dbDataReader[prop.Name.ToString()])
                                {
                                    // SetValue needs the column's runtime type to match the
                                    // property type, e.g. an INTEGER column read as Int64 into an
                                    // Int64 property, or it throws.
                                    prop.SetValue(mappedObject, dbDataReader[prop.Name.ToString()], null);
                                }
                            }
                            return mappedObject;
                        }
                    }
                }
                return new CashOutDetail();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null,
                                                         ex.ToString(),
                                                         "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name,
                                                         System.Windows.MessageBoxButton.OK,
                                                         System.Windows.MessageBoxImage.Hand,
                                                         "OK");
                return new CashOutDetail();
            }
            finally
            {
                // Runs after either return, so the connection is closed even when a row was
                // mapped.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(dynamic model, bool skipId = true)
        {
            try
            {
                string InsertSQL = "INSERT INTO [" + table_name + "](";
                string InsertValues = "";

                // Columns and placeholders share the same names, so the order in which reflection
                // yields properties does not affect binding.
                foreach (var attr in model.GetType().GetProperties())
                {
                    if (skipId && (attr.Name == "id"))
                    {
                        continue;
                    }
                    InsertSQL += "[" + attr.Name + "], ";
                    InsertValues += "@" + attr.Name + ", ";
                }

                return InsertSQL.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + InsertValues.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null,
                                                         ex.ToString(),
                                                         "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name,
                                                         System.Windows.MessageBoxButton.OK,
                                                         System.Windows.MessageBoxImage.Hand,
                                                         "OK");
                return string.Empty;
            }
            finally { }
        }

        /// <summary>
        /// Inserts a new row in the table_name table, returns new inserted row id and number of rows inserted.
        /// </summary>
        /// <param name="cashoutDetail">The object to save</param>
        /// <returns>Returns number_of_rows_affected and inserted_id in a Dictionary<string,long> object</returns>
        public static Dictionary<string, Int64> InsertRecord(CashOutDetail cashoutDetail)
        {
            try
            {
                // Opened explicitly here, since the command is created directly on sql_con rather
                // than through a DBConnect query helper.
                LorroNia.DBConnect.OpenDBConnection();

                // The using assigns the shared static sql_cmd, which is disposed when the block
                // ends.
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {

                    // A fresh instance is used only for its property names; any CashOutDetail
                    // yields the same SQL.
                    string sql = GetInsertSQLCommand(new CashOutDetail());
                    // The transaction is committed only after LastInsertRowId has been read, so
                    // the id and row count come from the insert.
                    var transaction = LorroNia.DBConnect.sql_con.BeginTransaction();

                    LorroNia.DBConnect.sql_cmd.CommandText = sql;
                    foreach (PropertyInfo prop in cashoutDetail.GetType().GetProperties())
                    {
                        // id is left out to match GetInsertSQLCommand's default skipId, letting
                        // SQLite assign the row id.
                        if (prop.Name.ToString() != "id")
                        {
                            if (((numeric_fields_allowed_null.Contains(prop.Name)) && Convert.ToDouble(prop.GetValue(cashoutDetail)) == 0) || (string_fields_allowed_null.Contains(prop.Name) && (string.IsNullOrEmpty(prop.GetValue(cashoutDetail).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(cashoutDetail).ToString()))))
                            {
                                LorroNia.DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                LorroNia.DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(cashoutDetail)));
                            }
                        }
                    }

                    // Execute insert operation
                    Int64 inserted_rows = LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();

                    // Get the row ID of the last inserted row
                    var last_insert_rowid = LorroNia.DBConnect.sql_con.LastInsertRowId;
                    //commit the transaction
                    transaction.Commit();

                    // Callers read the results under the keys "inserted_id" and
                    // "number_of_affected_rows"; the error path returns a dictionary with neither
                    // key.
                    return new Dictionary<string, Int64>() {
                        { "inserted_id", last_insert_rowid },
                        { "number_of_affected_rows", inserted_rows }
                    };
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null,
                                                         ex.ToString(),
                                                         "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name,
                                                         System.Windows.MessageBoxButton.OK,
                                                         System.Windows.MessageBoxImage.Hand,
                                                         "OK");
                return new Dictionary<string, Int64>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Loads all rows in the table scm_cashout_details that can to be inserted ot updated the central DB 
        /// as List<Dictionary<string, string>>.
        /// </summary>
        /// <param name="limit">limit select</param>
        /// <returns>a List of CashOutDetail Dictionaries Dictionary<string,string></returns>
        public static List<Dictionary<string, string>> LoadAllToSyncSCMCashoutDetails(string limit = "5000")
        {
            try
            {
                // COALESCE treats a NULL toSync as "1", so parents with NULL or any value other
                // than "0" are included and only "0" is excluded. LIMIT 0,@Limit means offset 0
                // and at most limit rows, 5000 by default.
                string sql = "SELECT " +
                    "[scm_cashout_details].id, " +
                    "cashout_id, " +
                    "cashout_account_id, " +
                    "account_id, " +
                    "currency_id, " +
                    "description, " +
                    "userComments, " +
                    "amountFC, " +
                    "amountSC, " +
                    "amountLC " +
                    "FROM [scm_cashout_details] " +
                    "INNER JOIN [scm_cashouts] ON [scm_cashouts].[id] = [scm_cashout_details].[cashout_id]" +
                    "WHERE \"0\" <> COALESCE([scm_cashouts].[toSync], \"1\") " +
                    "AND [scm_cashouts].[company_id] = @CompanyId " +
                    "LIMIT 0,@Limit;";

                // A new command replaces the shared sql_cmd before parameters are added, so none
                // are left from an earlier query.
                LorroNia.DBConnect.CreateEmptySqlCmd();
                LorroNia.DBConnect.sql_cmd.CommandText = sql;
                // Filtering by the session's company_id means the result depends on the settings
                // loaded into LorroNia.Session.
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@CompanyId", LorroNia.Session.settings.company_id.ToString()));
                LorroNia.DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@Limit", limit));

                // Rows come back as the string dictionaries built by ExecuteCommandToList, keyed
                // by the selected column names.
                return LorroNia.DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null,
                                                         ex.ToString(),
                                                         "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod()?.Name,
                                                         System.Windows.MessageBoxButton.OK,
                                                         System.Windows.MessageBoxImage.Hand,
                                                         "OK");
                // An empty list on error looks the same to callers as "nothing to sync".
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
    }
}
