/*
 * Reads, inserts and deletes rows of the held sales header table in SQLite, matching columns to
 * SalesHeaderHold properties by reflection. LoadRecordByID fills a new object from the first
 * matching row. InsertRecord gets its statement from GetInsertSQLCommand, binds each property as a
 * parameter, and stores zero numbers or blank strings named in the two field lists as NULL. Each
 * public method closes the shared DBConnect connection in finally. A failure is logged and shown
 * in a message box, and the method returns an empty result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Management;
using Microsoft.Reporting.WinForms; //install from NuGet
using System.Windows;
using System.Data.SQLite;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    public class SalesHeadersHold
    {
        /// <summary>
        /// Used by all three queries, wrapped in square brackets so it is quoted as an identifier.
        /// </summary>
        public static string table_name = "stock_mvtheaders_hold";
        public static SalesHeaderHold LoadRecordByID(long id)
        {
            try
            {
                // Only the id goes in as a parameter; the table name is joined into the text.
                string query = "SELECT * FROM [" + table_name + "] WHERE id = @id";

                // Parameter values travel as strings, so an id of 42 is passed as "42".
                Dictionary<string, string> conditions = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };

                using (SQLiteDataReader dataReader = DBConnect.GetDatareaderFromQueryString(query, conditions))
                {
                    if (dataReader.HasRows)
                    {
                        var objClass = new SalesHeaderHold();
                        while (dataReader.Read())
                        {
                            // Each property is read from the column with the same name, so every
                            // public property needs a matching column.
                            foreach (PropertyInfo propertyInfo in objClass.GetType().GetProperties())
                            {
                                // NULL columns are skipped, leaving the property at its default
                                // value.
                                if (DBNull.Value != dataReader[propertyInfo.Name.ToString()])
                                {
                                    // The reader value is assigned with no conversion, so its
                                    // runtime type must suit the property type.
                                    propertyInfo.SetValue(objClass, dataReader[propertyInfo.Name.ToString()], null);
                                }

                            }
                            // Returns inside the loop, so only the first matching row is used.
                            return objClass;
                        }
                    }
                }

                // No matching row gives a fresh default object, the same result as the error path.
                return new SalesHeaderHold();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new SalesHeaderHold();
            }
            finally
            {
                // Runs after either return, so the connection is closed even when a record was
                // found.
                DBConnect.CloseDBConnection();
            }
        }

        //get the insert sql command
        static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {

                //INSERT INTO table_name (column1,column2,…) VALUES (value1,value2,…);
                string insert_statement = "INSERT INTO [" + table_name + "](";
                string param_fields = "";
                // Column names and parameter names come from the same property loop, so the nth
                // column always pairs with the nth @ parameter.
                foreach (var p in model.GetType().GetProperties())
                {
                    // With skipId the id column is left out and the database assigns it.
                    if (p.Name.ToString() == "id" && skipId) { continue; }
                    insert_statement += "[" + p.Name.ToString() + "], ";
                    param_fields += "@" + p.Name.ToString() + ", ";
                }
                // For properties id, a and b with skipId, this yields INSERT INTO
                // [stock_mvtheaders_hold]([a], [b]) VALUES (@a, @b); TrimEnd strips the trailing
                // ", " from both lists.
                insert_statement = insert_statement.TrimEnd(' ', ',') + ") VALUES (" + param_fields.TrimEnd(' ', ',') + ")";

                return insert_statement;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // Callers get an empty statement when building fails.
                return string.Empty;
            }
            finally
            {
            }
        }

        //save a record
        public static Dictionary<string, Int64> InsertRecord(SalesHeaderHold salesHeaderHold)
        {
            try
            {

                // Opened here because the command is created directly on sql_con.
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Only property names matter for the statement, so a blank instance is enough.
                    string insert_query = GetInsertSQLCommand(new SalesHeaderHold(), true);

                    // The insert runs inside this transaction, and Commit is reached only if the
                    // insert succeeds.
                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = insert_query;

                    foreach (PropertyInfo propertyInfo in salesHeaderHold.GetType().GetProperties())
                    {
                        // Matches skipId = true above, so there is no @id parameter to bind.
                        if (propertyInfo.Name.ToString() == "id") { continue; }

                        // A listed numeric property equal to 0, such as client_id = 0, or a listed
                        // string that is empty or whitespace, such as notes = "  ", is bound as
                        // NULL instead of its value.
                        if ((numeric_fields_allowed_null.Contains(propertyInfo.Name) && Convert.ToDouble(propertyInfo.GetValue(salesHeaderHold)) == 0) || 
                            (string_fields_allowed_null.Contains(propertyInfo.Name) && (string.IsNullOrEmpty(propertyInfo.GetValue(salesHeaderHold).ToString()) || string.IsNullOrWhiteSpace(propertyInfo.GetValue(salesHeaderHold).ToString()) )))
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), DBNull.Value));
                            continue;
                        }

                        // Every other property is bound with its value as is.
                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), propertyInfo.GetValue(salesHeaderHold)));

                    }

                    //capture row changed count
                    long num_rows_changed = DBConnect.sql_cmd.ExecuteNonQuery();
                    //capture last inserted id
                    long last_record_id = DBConnect.sql_con.LastInsertRowId;
                    // LastInsertRowId is read before the commit, on the same connection that ran
                    // the insert.
                    sqlTransaction.Commit();

                    // On error the dictionary is empty, so callers should check that these two
                    // keys exist before reading them.
                    return new Dictionary<string, Int64> { { "inserted_id", last_record_id }, { "number_of_affected_rows", num_rows_changed } };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        //delete a record by id
        public static Dictionary<string, Int64> DeleteRecord(long id)
        {
            try
            {
                string query = "DELETE FROM [" + table_name + "] WHERE id = @id";

                Dictionary<string, string> conditions = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };

                // Returns the dictionary built by DBConnect.ExecuteQuery unchanged.
                return DBConnect.ExecuteQuery(query, conditions);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                // The connection is closed whether the delete succeeds or fails.
                DBConnect.CloseDBConnection();
            }
        }



        //numeric table fields stored as null when zero
        public static List<string> numeric_fields_allowed_null = new List<string>
        {
            "stock_mvtheader_id",
            "currency_id",
            "client_id",
            "relatedMvtNumber",
            "localCurrencyRate",
            "secondaryCurrencyRate",
            "eoiDiscount",
            "stockMvtTransferId",
            "delProduction_id",
            "initialAmount",
            "expenses",
            "vat",
            "vatLc",
            "expensesAcc_id",
            "purchaseAcc_id",
            "supplier_id",
            "othercreditor_id",
            "discAmount",
            "jvId",
            "costcenter_id",
            "posWarehouse_id",
            "cashClient_id",
            "sub_client_id",
            "salesman_id",
            "technician_id",
            "salesAcc_id",
            "clientLimit",
            "clientOverLimit",
            "clientBalanceRisk",
            "voided_shift_id",
            "voided_by_salesman_id"
        };

        //specifically string table fields
        public static List<string> string_fields_allowed_null = new List<string>
        {
            "tmpId",
            "toSync",
            "machine",
            "serialNumber",
            "localCurrencyOperator",
            "secondaryCurrencyOperator",
            "expToCreditSupp",
            "vatSuppNb",
            "modeOfPay",
            "export",
            "notes",
            "taxable",
            "obsProcessed",
            "posCashSales",
            "supplierInvoiceNumber",
            "purchaseRequestNumber",
            "allowLinkInReceivingFromProduction",
            "attachedDocument",
            "attachedDocumentName",
            "shift_id",
            "voided_by_salesman_id"
        };
    }
}
