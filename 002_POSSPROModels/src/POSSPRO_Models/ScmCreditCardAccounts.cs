/*
 * Reads and writes rows of the credit card accounts table, copying each column onto the
 * ScmCreditCardAccount property of the same name by reflection. The loaders run parameterised
 * queries through DBConnect and return the first matching row or all matching rows. The two combo
 * methods only build SQL text for a caller to run. InsertBatch uses GetInsertSQLCommand to build
 * one INSERT statement and runs it once per item inside a transaction. Every public method calls
 * DBConnect.CloseDBConnection in its finally block, and any exception is logged, shown in a
 * message box and turned into an empty result instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorroNia;
using System.Data.SqlClient;
using System.Data;
using System.Windows;
using System.Data.SQLite;
using POSSPRO_Notifications;


namespace POSSPRO_Models
{
    public class ScmCreditCardAccounts
    {
        /// <summary>
        /// Shared by every query in this class; because it is a public static field, changing it
        /// redirects all of them.
        /// </summary>
        public static string table_name = "pos_credit_card_accounts";


        /// <summary>
        /// Returns one column of the row with the given id as text, or "" when no row matches or an
        /// error occurs. Only id is a parameter; the column name is spliced into the SQL, and the
        /// same name is used to read the value back, so it must match the returned column name.
        /// </summary>
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string result = "";
                string sql = "SELECT " + field_to_retreive + " FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parms = new Dictionary<string, string>
                {
                                {"@id",id.ToString()},
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (reader.HasRows)
                    {
                        // The break means only the first row is read, even if several share the
                        // id.
                        while (reader.Read())
                        {
                            // A NULL column gives DBNull, whose ToString is "", so NULL and a
                            // missing row look the same to the caller.
                            result = reader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Builds an account from the first row with this id by looking up each public property's
        /// name as a column. If a property has no column of that name, the lookup throws and the
        /// catch path returns a blank account.
        /// </summary>
        public static ScmCreditCardAccount LoadRecordByID(long id)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parms = new Dictionary<string, string>
                {
                                {"@id",id.ToString()},
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (reader.HasRows)
                    {
                        ScmCreditCardAccount c = new ScmCreditCardAccount();
                        while (reader.Read())
                        {
                            foreach (var prop in c.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so those properties keep the value the
                                // constructor gave them. SetValue is given the raw database value,
                                // so the column type must fit the property type or it throws.
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(c, reader[prop.Name.ToString()], null);
                                }
                            }
                            // Returning inside the loop stops after the first row.
                            return c;
                        }
                    }
                }
                // No match gives a fresh blank account, never null, so callers must inspect its
                // fields to tell a miss from a hit.
                return new ScmCreditCardAccount();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new ScmCreditCardAccount();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Same mapping as LoadRecordByID, keyed on provider; if several rows share a provider,
        /// whichever row the reader returns first is used.
        /// </summary>
        public static ScmCreditCardAccount LoadRecordByProvider(string provider)
        {
            try
            {
                string sql = "SELECT * FROM [" + table_name + "] WHERE provider = @provider";
                Dictionary<string, string> parms = new Dictionary<string, string>
                {
                                {"@provider",provider},
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (reader.HasRows)
                    {
                        ScmCreditCardAccount c = new ScmCreditCardAccount();
                        while (reader.Read())
                        {
                            foreach (var prop in c.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(c, reader[prop.Name.ToString()], null);
                                }
                            }
                            return c;
                        }
                    }
                }
                return new ScmCreditCardAccount();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new ScmCreditCardAccount();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Lists accounts without a provider; COALESCE makes NULL and '' both count as none. When
        /// SkipManualEbtAccounts is true, rows whose cardType is one of the two given values are
        /// left out as well.
        /// </summary>
        public static List<ScmCreditCardAccount> LoadAllManualCreditCards(bool SkipManualEbtAccounts, string mEbtCashValue, string mEbtSnapValue)
        {
            try
            {
                string sql = "SELECT * FROM " + table_name + " WHERE COALESCE(provider,'')='' ";
                // Stays null when nothing is skipped, and is passed on as null.
                Dictionary<string, string> parms = null;
                if (SkipManualEbtAccounts)
                {
                    // Under SQL NOT IN rules, rows with a NULL cardType are also excluded whenever
                    // this filter is added. A null argument becomes "", so for example
                    // mEbtSnapValue = null also drops rows whose cardType is ''.
                    sql = sql + " AND cardType NOT IN(@mEbtCashValue,@mEbtSnapValue) ";
                    parms = new Dictionary<string, string>
                    {
                                {"@mEbtCashValue",mEbtCashValue ?? ""},
                                {"@mEbtSnapValue",mEbtSnapValue ?? ""},
                    };
                }
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (reader.HasRows)
                    {
                        List<ScmCreditCardAccount> cs = new List<ScmCreditCardAccount>();
                        while (reader.Read())
                        {
                            // A new instance per row, so list entries never share state.
                            ScmCreditCardAccount c = new ScmCreditCardAccount();
                            foreach (var prop in c.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(c, reader[prop.Name.ToString()], null);
                                }
                            }
                            cs.Add(c);
                        }
                        return cs;
                    }
                }
                // Reached when the query returns no rows; the caller gets an empty list, not null.
                return new List<ScmCreditCardAccount>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new List<ScmCreditCardAccount>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Lists every account whose cardType equals the given value.
        /// </summary>
        public static List<ScmCreditCardAccount> LoadManualEbtCreditCard(string mEbtValue)
        {
            try
            {
                // A null or empty value returns an empty list without querying; the finally block
                // still closes the connection.
                if (string.IsNullOrEmpty(mEbtValue)) return new List<ScmCreditCardAccount>();
                string sql = "SELECT * FROM " + table_name + " WHERE cardType = @cardType ";
                Dictionary<string, string> parms = new Dictionary<string, string>
                {
                                {"@cardType",mEbtValue},
                };
                using (var reader = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (reader.HasRows)
                    {
                        List<ScmCreditCardAccount> cs = new List<ScmCreditCardAccount>();
                        while (reader.Read())
                        {
                            ScmCreditCardAccount c = new ScmCreditCardAccount();
                            foreach (var prop in c.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(c, reader[prop.Name.ToString()], null);
                                }
                            }
                            cs.Add(c);
                        }
                        return cs;
                    }
                }
                return new List<ScmCreditCardAccount>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return new List<ScmCreditCardAccount>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        public static string GetComboSQL()
        {
            try
            {
		      // Only builds the query text, with the current session's company id placed inside
		      // quotes and rows ordered by cardType; the caller runs it.
		      string query = "Select * from [" + table_name + "] where " + table_name + ".company_id = '" + Session.company.id + "' order by " + table_name + ".cardType";
		      return query;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static string GetComboSQLVerifoneOnly(long company_id)
        {
            try
            {
		        // Like GetComboSQL, but the company id comes from the argument and rows are
		        // limited to provider 'Verifone'.
		        string query = "Select * from [" + table_name + "] where " + table_name + ".company_id = '" + company_id + "' AND provider = 'Verifone'" + "order by " + table_name + ".cardType";
		        return query;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                string sql = "INSERT INTO [" + table_name + "](";
                string paramSql = "";
                foreach (var prop in classname.GetType().GetProperties())
                {
                    if (skipId && prop.Name.ToString() == "id") continue;
                    sql += "[" + prop.Name.ToString() + "], ";

                    paramSql += "@" + prop.Name.ToString() + ", ";
                }
                // TrimEnd strips the trailing ", " left by the loop from both lists.
                return sql.TrimEnd(' ', ',') + ") VALUES (" + paramSql.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Inserts every account in one SQLite transaction. Ids are included, since skipId is
        /// false. An empty list returns both keys as 0 without opening a connection. The success
        /// path also returns 0 for both keys, so the values carry no ids or counts.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<ScmCreditCardAccount> list)
        {
            try
            {
                if (!(list.Count > 0))
                {
                    return new Dictionary<string, long>
                    {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                    };
                }
                // Opened explicitly because the command is created directly from DBConnect.sql_con
                // rather than through a query helper.
                DBConnect.OpenDBConnection();
                // The command is stored in the shared DBConnect.sql_cmd field and disposed when
                // the using block ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The statement is built once from a blank instance; it matches every item
                    // because they share the same type and property list.
                    string sql = GetInsertSQLCommand(new ScmCreditCardAccount(), false);
                    SQLiteTransaction tr = DBConnect.sql_con.BeginTransaction();
                    foreach (var c in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql;
                        foreach (var prop in c.GetType().GetProperties())
                        {
                            // Each parameter name matches a placeholder produced by
                            // GetInsertSQLCommand, and its value is the item's current property
                            // value.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(c)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    // Commit happens only after every row has executed; an exception before this
                    // point skips the commit and goes to the catch block.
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
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodInfo.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                // On error the dictionary has no keys at all, unlike the zero-filled results
                // above, so callers reading "inserted_id" by key must allow for that.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
