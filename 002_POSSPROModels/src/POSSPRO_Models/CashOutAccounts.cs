/*
 * Reads and writes rows of the cash-out accounts table for CashOutAccount records through the
 * shared DBConnect connection. The single-value and whole-record reads bind the id as a parameter,
 * read through a data reader, and close the connection in a finally block. The record loader
 * copies each column into the property of the same name by reflection. GetComboSQL only builds a
 * query string for the caller to run. InsertBatch builds one parameterised INSERT from
 * CashOutAccount's properties and runs it for each list item inside a transaction. Every method
 * logs an exception, shows it in an error dialog and returns a default value instead of
 * rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using LorroNia;
using POSSPRO_Notifications;
using System.Windows;
using System.Reflection;

namespace POSSPRO_Models
{
    public class CashOutAccounts
    {
        /// <summary>
        /// Table name spliced into the SQL of GetFieldbyID, LoadRecordByID and the INSERT builder;
        /// GetComboSQL spells the name out itself.
        /// </summary>
        public static string table_name = "scm_cashout_accounts";

        /// <summary>
        /// Returns one column of the row with the given id as a string, or an empty string when no
        /// row matches or an error occurs. The column name is placed in the SELECT text and also
        /// indexes the reader, so it must name an existing column.
        /// </summary>
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                var returned_value = "";
                var sql_stmt = "SELECT " + field_to_retreive + " FROM [" + table_name + "] WHERE id = @id";
                
                var dict = new Dictionary<string, string>
                {
                    {"@id",id.ToString()}
                };


                using (SQLiteDataReader myReader = DBConnect.GetDatareaderFromQueryString(sql_stmt,dict))
                { 
                    if (myReader.HasRows)
                    {
                        // Only the first row is read, because the break stops the loop. A NULL
                        // column also gives an empty string, since DBNull converts to an empty
                        // string.
                        while (myReader.Read())
                        {
                            returned_value = myReader[field_to_retreive].ToString();
                            break;
                        }
                    }

                }

                return returned_value;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(),"POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK,
                    MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally { DBConnect.CloseDBConnection(); }
        }

        /// <summary>
        /// Loads the row with the given id into a new CashOutAccount. With no match or on error, a
        /// default-constructed CashOutAccount comes back, so callers can't tell these cases apart
        /// by checking for null.
        /// </summary>
        public static CashOutAccount LoadRecordByID(long id)
        {
            try
            {
                var sql_stmt = "SELECT * FROM [" + table_name + "] WHERE id = @id";

                var dict = new Dictionary<string, string>
                {
                    {"@id",id.ToString()}
                };

                using (SQLiteDataReader myReader = DBConnect.GetDatareaderFromQueryString(sql_stmt,dict))
                {
                    if (myReader.HasRows)
                    {
                        var record = new CashOutAccount();

                        while (myReader.Read())
                        {
                            // Each public property is read from the column of the same name. NULL
                            // columns are skipped, so that property keeps its default. The
                            // reader's value is assigned as it is, so the property type must
                            // accept the object type returned for that column, or SetValue throws
                            // into the catch.
                            foreach (PropertyInfo p in record.GetType().GetProperties())
                            {
                                if (DBNull.Value != myReader[p.Name.ToString()])
                                {
                                    p.SetValue(record, myReader[p.Name.ToString()]);
                                }
                            }

                            return record;
                        }

                    }

                }

                return new CashOutAccount();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(),"POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK,
                    MessageBoxImage.Error, "OK", "", "", "", true);
                return new CashOutAccount();
            }
            finally { DBConnect.CloseDBConnection(); }
        }
        
        /// <summary>
        /// Builds, but does not run, the query listing one company's accounts for a POS and
        /// cash-out type, ordered by description. pos_id is compared with the warehouse_id column.
        /// Values are inlined as quoted literals: the ids are numbers, single quotes in
        /// cashout_type are doubled (it's becomes it''s), and a null type becomes an empty string.
        /// </summary>
        public static string GetComboSQL(long company_id, long pos_id, string cashout_type)
        {
            try
            {
                var sql_stmt = @"Select * from scm_cashout_accounts where scm_cashout_accounts.company_id = '" + company_id.ToString() + @"' and scm_cashout_accounts.warehouse_id = '" + pos_id.ToString() + @"' and scm_cashout_accounts.cashoutType = '" + (cashout_type ?? string.Empty).Replace("'", "''") + @"' order by scm_cashout_accounts.description";

                return sql_stmt;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(),"POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK,
                    MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally { DBConnect.CloseDBConnection(); }

        }

        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                string sql_stmt = "INSERT INTO [" + table_name + "](";
                string sql_stmt_value = "";
                foreach (var p in classname.GetType().GetProperties())
                {
                    if (skipId == true && p.Name.ToString() == "id")
                    { }
                    else
                    {
                        sql_stmt += "[" + p.Name.ToString() + "], ";
                        sql_stmt_value += "@" + p.Name.ToString() + ", ";
                    }
                    
                }

                return sql_stmt.TrimEnd(' ', ',') + ") VALUES (" + sql_stmt_value.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(),"POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK,
                    MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Inserts each CashOutAccount in the list with the same statement. An empty list returns
        /// zeros without opening the connection. After a successful run both dictionary values are
        /// still 0. On error an empty dictionary is returned.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<CashOutAccount> list)
        {
            try
            {
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>
                {
                    {"inserted_id",0},
                    {"number_of_affected_rows", 0}
                };
                }
                else
                {
                    DBConnect.OpenDBConnection();

                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        // Built with skipId false, so the id column is inserted too and each
                        // record supplies its own id.
                        string sql_stmt = GetInsertSQLCommand(new CashOutAccount(), false);


                        SQLiteTransaction dbTrans = DBConnect.sql_con.BeginTransaction();


                        foreach (var record in list)
                        {
                            DBConnect.sql_cmd.CommandText = sql_stmt;
                            // Cleared per record so the previous record's parameters don't pile up
                            // on the shared command. Then one parameter is added per property,
                            // matching the names in the statement.
                            DBConnect.sql_cmd.Parameters.Clear();

                            foreach (var p in record.GetType().GetProperties())
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + p.Name.ToString(), p.GetValue(record)));
                            }

                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }

                        // An exception on any row jumps to the catch before this Commit runs.
                        dbTrans.Commit();
                    }

                    return new Dictionary<string, long>
                {
                    {"inserted_id",0},
                    {"number_of_affected_rows", 0}
                };
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(),"POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK,
                    MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally { DBConnect.CloseDBConnection(); }
        }

    }
}
