/*
 * Reads and writes rows of the SQLite "warehouses" table through the shared LorroNia.DBConnect
 * helper, mapping columns to Warehouse properties by matching names through reflection. Single
 * values and whole records come from parameterised SELECTs by id, and two methods only build
 * SELECT text for callers to run. InsertBatch writes many records in one transaction using an
 * INSERT built by GetInsertSQLCommand. Errors are logged and shown in a message box, and each
 * method then returns an empty result instead of throwing. Most methods close the shared
 * connection in their finally block.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    public class Warehouses
    {

        /// <summary>
        /// Used as a bracketed identifier by the id lookups and the INSERT builder; the two combo
        /// queries spell the table name out themselves, so changing this value does not affect
        /// them.
        /// </summary>
        public static string table_name = "warehouses";

        //======================================================================
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                var result = "";
                // check if record exists        
                string sql = " SELECT [" + field_to_retreive.Replace("]", "]]") + "] " +
                             " FROM [" + table_name + "] " +
                             " WHERE id = @id ";
                // Closing brackets in the requested field name are doubled so the name stays a
                // single bracketed identifier, for example "a]b" becomes [a]]b].
                var parameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (var dr_object = LorroNia.DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    if (dr_object.HasRows)
                    {
                        while (dr_object.Read())
                        {
                            // Only the first row is read, and the column is looked up by the same
                            // name that was requested; a NULL column yields "" because DBNull
                            // converts to an empty string.
                            result =  dr_object[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                // Stays "" when no row has the given id, the same value returned on error.
                return result;

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                   MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                // Runs after the reader's using block has disposed it, on both the success and the
                // error path.
                LorroNia.DBConnect.CloseDBConnection();
            }
        }
        //======================================================================
        public static Warehouse LoadRecordByID(long id)
        {
            try
            {
                // check if record exists        
                string sql = " SELECT * " +
                             " FROM [" + table_name + "] " +
                             " WHERE id = @id ";
                var parameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() }
                };
                using (var dr = LorroNia.DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    if (dr.HasRows)
                    {
                        var warehouse = new Warehouse();
                        while (dr.Read())
                        {
                            // Each public property of Warehouse must have a column with the same
                            // name; a missing column makes the reader indexer throw, and the catch
                            // then returns an empty Warehouse.
                            foreach (PropertyInfo info in warehouse.GetType().GetProperties())
                            {
                                // NULL columns are skipped so the property keeps its default value
                                // instead of receiving DBNull.
                                if (System.DBNull.Value != dr[info.Name.ToString()])
                                {
                                    // The column value is assigned as is, so its runtime type must
                                    // match the property type or SetValue throws.
                                    info.SetValue(warehouse, dr[info.Name.ToString()], null);
                                }
                            }
                           // Returns after mapping the first row, so at most one record is loaded.
                           return warehouse;
                        }
                    }
                }
                // When no row matches, callers get a default Warehouse rather than null.
                return new Warehouse();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                   MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Warehouse();
            }
            finally
            {
               LorroNia.DBConnect.CloseDBConnection();
            }
        }

        //======================================================================
        public static string GetPOSComboSQL(long company_id)
        {
            try
            {
                // Only text is returned and no query is run here; it selects active point-of-sale
                // warehouses (isPOS = '1') for the company, ordered by name.
                string sql = "Select * " +
                             "from warehouses " +
                             "where warehouses.company_id = '" + company_id.ToString() + "' " +
                             "and warehouses.inactive = '0' " +
                             "and warehouses.isPOS = '1' " +
                             "order by warehouses.name";
                return sql;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                   MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

        //======================================================================
        public static string GetWarehouseComboSQL(long company_id)
        {
            try
            {
                // Same query as GetPOSComboSQL except isPOS = '0', so the two lists split a
                // company's active warehouses between them.
                string sql = "Select * " +
                             "from warehouses " +
                             "where warehouses.company_id = '" + company_id.ToString() + "' " +
                             "and warehouses.inactive = '0' " +
                             "and warehouses.isPOS = '0' " +
                             "order by warehouses.name";
                return sql;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                   MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }

       //======================================================================
        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {

            try
            {
                //Parameter initialzie
                var sql = "INSERT INTO [" + table_name + "](";
                var sql_values = "";

                // Column names and parameter names are both taken from property names, so the
                // INSERT stays aligned with Warehouse whatever order GetProperties returns.
                foreach (dynamic propertyInfo in model.GetType().GetProperties())
                {
                    // With skipId true the id column is left out of both lists.
                    if (skipId && propertyInfo.Name == "id")
                    {
                        continue;
                    }
                    sql += "[" + propertyInfo.Name + "], ";
                    sql_values += "@" + propertyInfo.Name + ", ";
                }
                // TrimEnd then TrimEnd(',') removes the trailing ", "; for properties id and name
                // this gives INSERT INTO [warehouses]([id], [name]) VALUES (@id, @name).
                return sql.TrimEnd().TrimEnd(',') + ") VALUES (" + sql_values.TrimEnd().TrimEnd(',') + ")";
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                   MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {

            }
        }

        //======================================================================
        public static Dictionary<string, Int64> InsertBatch(List<Warehouse> list)
        {
            try
            {
                // An empty list returns at once with zero counts, without opening the connection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, Int64>
                    { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
                LorroNia.DBConnect.OpenDBConnection();
                // The command is stored in the shared static DBConnect.sql_cmd and disposed when
                // the using block ends.
                using (LorroNia.DBConnect.sql_cmd = LorroNia.DBConnect.sql_con.CreateCommand())
                {
                    // Built once with skipId false, so each item's own id value is written
                    // explicitly.
                    string strSQLCommand = GetInsertSQLCommand(new Warehouse(), false);
                    // All rows are committed together; if any insert throws, Commit is not reached
                    // and control jumps to the catch.
                    SQLiteTransaction transaction = LorroNia.DBConnect.sql_con.BeginTransaction();

                    foreach (var item in list)
                    {
                        LorroNia.DBConnect.sql_cmd.CommandText = strSQLCommand;
                        foreach (PropertyInfo propertyInfo in item.GetType().GetProperties())
                        {
                            // Parameter names are "@" plus the property name, matching the
                            // placeholders from GetInsertSQLCommand.
                            LorroNia.DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + propertyInfo.Name.ToString(), propertyInfo.GetValue(item)));
                        }
                        LorroNia.DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                // Success returns the same zero-valued dictionary as the empty-list case, so
                // callers can only tell failure apart by the empty dictionary returned from the
                // catch.
                return new Dictionary<string, Int64>
                { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name,
                   MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, Int64>();
            }
            finally
            {
                LorroNia.DBConnect.CloseDBConnection();
            }
        }


    }
}
