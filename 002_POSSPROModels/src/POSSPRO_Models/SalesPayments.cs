/*
 * Reads and writes rows of the invoice_payments SQLite table through the shared DBConnect helper.
 * It sums payment amounts by type over one or several shifts, inserts one payment built by
 * reflection, deletes and loads the payments of a movement header, tests whether payments exist,
 * and selects rows for syncing. Every public method catches any exception, logs it, shows it in an
 * error message box and returns a neutral value (0.0, false, or an empty list or dictionary)
 * instead of throwing. Each public method also calls DBConnect.CloseDBConnection in its finally
 * block. The static field lists decide which blank values InsertRecord writes as NULL.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    /// <summary>
    /// All members are static and work through DBConnect's static sql_con and sql_cmd, so every
    /// call shares one connection and one command object.
    /// </summary>
    public class SalesPayments
    {
        /// <summary>
        /// Only the bracketed table names use this value; the join conditions in the sum queries
        /// and the whole sync query spell out invoice_payments directly, so changing it does not
        /// rename the table everywhere.
        /// </summary>
        public static string table_name = "invoice_payments";

        /// <summary>
        /// For these properties InsertRecord binds NULL instead of the value when the string is
        /// null, empty or whitespace; LoadPaymentsByHeaderID turns such NULLs back into empty
        /// strings.
        /// </summary>
        public static List<string> string_fields_allowed_null = new List<string>() { "cltPaymentType", "cltPaymentNumber", "cltBankName" };

        public static List<string> numeric_fields_allowed_null = new List<string>() { "" };

        /// <summary>
        /// Sums amountsc over payments of one type whose header is a non-voided invoice (type 'I')
        /// of the given shift and company. SQLite matches column names without regard to case, so
        /// amountsc reads the amountSC column. Example: cash payments of 10.5 and 4.5 on shift 7,
        /// one of them on a voided header, give 10.5.
        /// </summary>
        public static double GetTotalByTypeForShift(long shift_id, string payment_type, long company_id)
        {
            try
            {
                double posSummedTotal = 0.0;

                // COALESCE turns the SUM of an empty match into 0, so the query always returns
                // exactly one row.
                string query = "SELECT COALESCE(SUM(amountsc),0) AS 'total' FROM [" + table_name + "] INNER JOIN stock_mvtheaders"
                     + " ON stock_mvtheaders.id = invoice_payments.stock_mvtheader_id"
                     + " WHERE stock_mvtheaders.shift_id = @shift_id AND stock_mvtheaders.type = 'I' AND stock_mvtheaders.company_id = @company_id AND stock_mvtheaders.voided <> 'True'"
                     + " AND invoice_payments.cltPaymentType = @payment_type";

                Dictionary<string, string> param_dict = new Dictionary<string, string>()
                {
                    { "@shift_id", shift_id.ToString() },
                    { "@company_id", company_id.ToString() },
                    { "@payment_type", payment_type }
                };

                using (var dr = DBConnect.GetDatareaderFromQueryString(query, param_dict))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            if (dr["total"] == DBNull.Value)
                            {
                                posSummedTotal = 0.0;
                            }
                            else
                            {
                                posSummedTotal = Convert.ToDouble(dr["total"]);
                            }

                            // An aggregate without GROUP BY yields a single row, so the loop stops
                            // after the first read.
                            break;
                        }

                    }
                }


                return posSummedTotal;
            }
            catch (Exception exception)
            {
                // A failed query returns 0.0, the same value as a shift with no payments of this
                // type.
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                    "", "", "", true);

                return 0.0;
            }
            finally
            {
                // Runs after either return, so the connection is closed on success and on error
                // alike.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Same sum as GetTotalByTypeForShift, but over a set of shifts. The shift ids are written
        /// into an IN list in the query text rather than bound as parameters. A null list throws
        /// inside the try and yields 0.0.
        /// </summary>
        public static double GetTotalByTypeForShifts(List < PosShift > shifts, string payment_type, long company_id )
        {
            try
            {
                //make a comma separated list of ids for each shift
                string shift_ids_string = "";
                foreach(PosShift shift in shifts)
                {
                    // Example: shifts with ids 3, 5 and 8 build "3,5,8," and the trim below leaves
                    // "3,5,8". An empty list leaves an empty string, so the query reads IN().
                    shift_ids_string += shift.id.ToString() + ",";
                }
                shift_ids_string = shift_ids_string.TrimEnd(',');

                double posSummedTotal = 0.0;

                string query = "SELECT COALESCE(SUM(amountsc),0) AS 'result' FROM [" + table_name + "] INNER JOIN stock_mvtheaders"
                     + " ON stock_mvtheaders.id = invoice_payments.stock_mvtheader_id"
                     + " WHERE stock_mvtheaders.shift_id IN(" +shift_ids_string + ") AND stock_mvtheaders.type = 'I' AND stock_mvtheaders.company_id = @company_id AND stock_mvtheaders.voided <> 'True'"
                     + " AND invoice_payments.cltPaymentType = @payment_type";

                Dictionary<string, string> param_dict = new Dictionary<string, string>()
                {
                    { "@company_id", company_id.ToString() },
                    { "@payment_type", payment_type }
                };

                using (var dr = DBConnect.GetDatareaderFromQueryString(query, param_dict))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {

                            // No DBNull check is made here; the COALESCE in the query keeps the
                            // value from being NULL.
                            posSummedTotal = Convert.ToDouble(dr["result"]);
                            break;
                        }

                    }
                }


                return posSummedTotal;
            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                    "", "", "", true);

                return 0.0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(object model, bool skipId)
        {
            try
            {
                string SQLCommand = "INSERT INTO [" + table_name + "](";
                string values = "";

                foreach (PropertyInfo property in model.GetType().GetProperties())
                {
                    // When skipId is false the condition is always true, so every property, id
                    // included, becomes a column.
                    if (skipId ? property.Name != "id" : 1 == 1)
                    {
                        SQLCommand += "[" + property.Name + "], ";
                        values += "@" + property.Name + ", ";
                    }
                }

                // Trimming both spaces and commas removes the trailing ", " left by the loop on
                // each list.
                return SQLCommand.TrimEnd(' ', ',') + ") VALUES (" + values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                   "", "", "", true);

                return String.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Inserts one payment and returns a dictionary with inserted_id and
        /// number_of_affected_rows, for example 42 and 1. On any error it returns an empty
        /// dictionary, so callers must check for the keys before reading them.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SalesPayment salesPayment)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The column list comes from a fresh SalesPayment, so it depends only on the
                    // type. The loop below binds the same property names, without id, from
                    // salesPayment, which keeps placeholders and parameters matched.
                    string sqlCommandText = GetInsertSQLCommand(new SalesPayment(), true);

                    // The transaction is committed only after ExecuteNonQuery and the rowid read
                    // both succeed; an exception before that skips the Commit.
                    System.Data.SQLite.SQLiteTransaction mytransaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = sqlCommandText;

                    foreach (PropertyInfo property in salesPayment.GetType().GetProperties())
                    {
                        if (property.Name.ToString() != "id")
                        {
                            // A property is bound as NULL when it is listed in
                            // string_fields_allowed_null and its value is empty or whitespace, or
                            // when it is listed in numeric_fields_allowed_null and its value
                            // converts to 0.0. A null string in one of the listed fields counts as
                            // empty and is bound as NULL as well.
                            if (((numeric_fields_allowed_null.Contains(property.Name) && Convert.ToDouble(property.GetValue(salesPayment)) == 0.0)
                                || (string_fields_allowed_null.Contains(property.Name)
                                    && (string.IsNullOrEmpty(Convert.ToString(property.GetValue(salesPayment))) || string.IsNullOrWhiteSpace(Convert.ToString(property.GetValue(salesPayment)))))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), System.DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + property.Name.ToString(), property.GetValue(salesPayment)));
                            }
                        }
                    
                    }

                    int affectedRows = DBConnect.sql_cmd.ExecuteNonQuery();

                    // Read on the same connection right after the insert and before the commit, so
                    // it is the rowid SQLite assigned to this row.
                    long rowId = DBConnect.sql_con.LastInsertRowId;

                    mytransaction.Commit();

                    // affectedRows is an int and is widened to long to fit the dictionary's value
                    // type.
                    return new Dictionary<string, long>() { { "inserted_id", rowId }, { "number_of_affected_rows", affectedRows } };
                }
            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                   "", "", "", true);

                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        //delete salespayments by header
        public static Dictionary<string, long> DeleteRecordsByHeader(long header_id)
        {
            try
            {
                // Removes every payment row of the header. The result dictionary comes from
                // DBConnect.ExecuteQuery and is empty on error.
                string query = "delete from [" + table_name + "] where stock_mvtheader_id = '" + header_id + "'";

                return DBConnect.ExecuteQuery(query);
            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                   "", "", "", true);

                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Maps each row of the header to a SalesPayment and returns an empty list when there are
        /// no rows or on error. A NULL in any of the numeric columns makes Convert throw
        /// InvalidCastException, which discards the whole list. NULL string columns come back as
        /// empty strings because DBNull.ToString returns an empty string.
        /// </summary>
        public static List<SalesPayment> LoadPaymentsByHeaderID(long stock_mvtheader_id)
        {
            try
            {

                string query = "select * from [" + table_name + "] where stock_mvtheader_id = '" + stock_mvtheader_id + "'";

                using (var dr = DBConnect.GetDatareaderFromQueryString(query))
                {
                    if (dr.HasRows)
                    {
                        List<SalesPayment> model = new List<SalesPayment>();

                        while (dr.Read())
                        {
                            model.Add(new SalesPayment()
                            {
                                id = Convert.ToInt64(dr["id"]),
                                company_id = Convert.ToInt64(dr["company_id"]),
                                stock_mvtheader_id = Convert.ToInt64(dr["stock_mvtheader_id"]),
                                account_id = Convert.ToInt64(dr["account_id"]),
                                amountFC = Convert.ToDouble(dr["amountFC"]),
                                amountSC  = Convert.ToDouble(dr["amountSC"]),
                                amountLC = Convert.ToDouble(dr["amountLC"]),
                                cltPaymentType = dr["cltPaymentType"].ToString(),
                                cltPaymentNumber = dr["cltPaymentNumber"].ToString(),
                                cltBankName = dr["cltBankName"].ToString(),

                            });

                        }
                        return model;
                    }
                }

                return new List<SalesPayment>();
            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                    "", "", "", true);

                return new List<SalesPayment>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Returns true if any payment row has this number. A null argument is searched as an empty
        /// string. InsertRecord stores blank numbers as NULL, and NULL never equals '', so those
        /// rows do not match.
        /// </summary>
        public static bool cltPaymentNumberExists(string cltPaymentNumber)
        {
            try
            {

                string query = "select * from [" + table_name + "] where cltPaymentNumber = @cltPaymentNumber";

                Dictionary<string, string> param_dict = new Dictionary<string, string>()
                {
                    { "@cltPaymentNumber", cltPaymentNumber ?? "" }
                };

                bool response = false;

                using (var dr = DBConnect.GetDatareaderFromQueryString(query, param_dict))
                {
                    if (dr.HasRows)
                    {
                        response = true;

                    }
                }

                return response;
                
                    
            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                    "", "", "", true);

                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Checks the header with the highest id in stock_mvtheaders across all companies and
        /// types, not only invoices.
        /// </summary>
        public static bool PaymentsForLatestHeaderExist()
        {
            try
            {
                bool response = false;

                string query = "select * from [" + table_name + "] where stock_mvtheader_id IN (Select MAX(id) from stock_mvtheaders)";

                using (var dr = DBConnect.GetDatareaderFromQueryString(query))
                {
                    if (dr.HasRows)
                    {
                        response = true;

                    }
                }

                return response;


            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                    "", "", "", true);

                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static bool PaymentsForHeaderExist( long header_id)
        {
            try
            {
                bool response = false;

                // header_id is a long, so the text added to the query is always a plain integer.
                string query = "select * from [" + table_name + "] where stock_mvtheader_id = " + header_id ;

                using (var dr = DBConnect.GetDatareaderFromQueryString(query))
                {
                    if (dr.HasRows)
                    {
                        response = true;

                    }
                }

                return response;


            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                    "", "", "", true);

                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        
        /// <summary>
        /// Returns up to limit payment rows as column-to-string dictionaries for the company in
        /// Session.settings, not one passed in. A salesNumber above 0 also keeps only headers whose
        /// mvtNumber is at most that number; 0 or less applies no number filter. Rows whose header
        /// has toSync '0' are left out, and a NULL toSync counts as '1', so those rows are
        /// included.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncSCMPayments(long salesNumber = 0, string limit = "5000")
        {
            try
            {

                string SqlCmd = "SELECT " +
                                     "[invoice_payments].id, " +
                                     "[invoice_payments].company_id, " +
                                     "[invoice_payments].stock_mvtheader_id, " +
                                     "[invoice_payments].account_id, " +
                                     "[invoice_payments].credit_card_payment_id, " +
                                     " [invoice_payments].amountFC, " +
                                     "[invoice_payments].amountSC, " +
                                     "[invoice_payments].amountLC, " +
                                     "[invoice_payments].cltPaymentType, " +
                                     " [invoice_payments].cltPaymentNumber, " +
                                     "[invoice_payments].cltBankName " +

                                     " FROM [invoice_payments] " +

                                     " INNER JOIN [stock_mvtheaders] on [stock_mvtheaders].id = [invoice_payments].stock_mvtheader_id " +

                                     "WHERE [invoice_payments].[company_id] = @CompanyId " + (salesNumber > 0 ? "AND [stock_mvtheaders].[mvtNumber] <= @MvtNumber " : "") +
                                     "AND '0' <> COALESCE([stock_mvtheaders].[toSync], '1') " +
                                     "LIMIT 0,@Limit;";

                // The parameters below go on the command that this call leaves in
                // DBConnect.sql_cmd, so it has to run before CommandText and Parameters are set.
                DBConnect.CreateEmptySqlCmd();

                DBConnect.sql_cmd.CommandText = SqlCmd;

                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));

                // @MvtNumber is bound only when the query text above contains its placeholder,
                // under the same salesNumber > 0 test.
                if (salesNumber > 0)
                {
                    DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@MvtNumber", salesNumber));
                }

                // limit is bound as a string, with a default of "5000".
                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@Limit", limit));

                return DBConnect.ExecuteCommandToList();

            }
            catch (Exception exception)
            {
                Log.LogError(exception);

                Message.Show(null, exception.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK",
                   "", "", "", true);

                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
