/*
 * Reads and writes rows of the order_mvtdetails_extra SQLite table, mapping columns to model
 * properties by name through reflection. Loads fill OrderDetailExtra objects (or SalesDetailExtra
 * in one loader) from DBConnect's data reader, assigning each non-null column to the property of
 * the same name. Inserts and updates build their SQL from the model's property list, bind one
 * parameter per property except id, and run in a transaction on DBConnect's shared connection and
 * command. Every public method closes that connection in its finally block. Errors are logged,
 * passed to Show, and returned as an empty string, object, list or dictionary rather than thrown.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using LorroNia;

using static POSSPRO_Notifications.Message;
using static LorroNia.Log;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using System.ComponentModel.Design;

namespace POSSPRO_Models
{ // order_mvtdetails_extra table model
    /// <summary>
    /// Purely static and holds no per-instance state, so all callers share the table name below and
    /// DBConnect's connection.
    /// </summary>
    public class OrderDetailsExtra
    {
        #region Table name
        /// <summary>
        /// Every query reads this field when it runs, so changing it redirects all methods. Only
        /// TruncateTable uses it without square brackets.
        /// </summary>
        public static string table_name = "order_mvtdetails_extra";
        #endregion

        #region Get field by id method
        /// <summary>
        /// Returns one column of the row with the given id as text, or an empty string when no row
        /// matches, the value is null, or the query fails.
        /// </summary>
        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            try
            {
                string field = "";
                // The column name goes into the SQL text as given and is also the reader's lookup
                // key, so it must be one column name exactly as the result names it.
                string qry = "select " + field_to_retreive + " from [" + table_name + "] where id = '" + id + "'";

                //open connection and execute command
                using (var reader = DBConnect.GetDatareaderFromQueryString(qry))
                {
                    //read results
                    if (reader.HasRows)
                    {
                        // The break after the first read means only the first matching row is
                        // used.
                        while (reader.Read())
                        {
                            // ToString turns a DBNull column into an empty string, so a null value
                            // looks the same as a missing row.
                            field = reader[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return field;
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
                // Runs on every path, including the early return inside the using block, so the
                // shared connection is left closed.
                DBConnect.CloseDBConnection();
            }
        }
        #endregion

        #region Load record by Id method
        /// <summary>
        /// Loads record from database by Id using reflection properties.
        /// </summary>
        public static OrderDetailExtra LoadRecordById(long id)
        {
            try
            {
                // Matches on id and uses only the first row returned.
                string qry = "select * from [" + table_name + "] where id = '" + id + "'";
                //open connection and execute command
                using (var reader = DBConnect.GetDatareaderFromQueryString(qry))
                {
                    //read results
                    if (reader.HasRows)
                    {
                        OrderDetailExtra orderDetailExtra = new OrderDetailExtra();

                        while (reader.Read())
                        {
                            // Every public property name is used as a column name. The table must
                            // have a column for each property, or the lookup fails and the catch
                            // returns a blank object.
                            foreach (PropertyInfo prop in orderDetailExtra.GetType().GetProperties())
                            {
                                // Null columns are skipped, so those properties keep whatever the
                                // OrderDetailExtra constructor set.
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    // The reader's value is assigned unconverted, so each
                                    // property's type must accept the type the reader returns for
                                    // that column, or SetValue throws into the catch.
                                    prop.SetValue(orderDetailExtra, (reader[prop.Name.ToString()]), null);
                                }

                            }

                            return orderDetailExtra;
                        }
                    }
                }
                // No matching row gives a new blank object, the same result as an error, so
                // callers cannot tell the two apart from the return value.
                return new OrderDetailExtra();
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new OrderDetailExtra();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion

        #region Load details by header id method
        /// <summary>
        /// Loads records from database by header Id using reflection properties.
        /// </summary>
        public static List<OrderDetailExtra> LoadDetailsByHeaderID(long header_id)
        {
            try
            {
                // Returns every row for the header, each mapped the same way as LoadRecordById. No
                // rows or an error give an empty list, never null.
                string qry = "select * from [" + table_name + "] where header_id = '" + header_id + "'";
                //open connection and execute command
                using (var reader = DBConnect.GetDatareaderFromQueryString(qry))
                {
                    //read results
                    if (reader.HasRows)
                    {
                        List<OrderDetailExtra> results = new List<OrderDetailExtra>();

                        while (reader.Read())
                        {
                            // A new object per row keeps earlier list entries from being
                            // overwritten by later rows.
                            OrderDetailExtra orderDetailExtra = new OrderDetailExtra();
                            foreach (PropertyInfo prop in orderDetailExtra.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(orderDetailExtra, (reader[prop.Name.ToString()]), null);
                                }

                            }

                            results.Add(orderDetailExtra);
                        }
                        return results;
                    }
                }

                return new List<OrderDetailExtra>();
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new List<OrderDetailExtra>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Reads the same table but fills SalesDetailExtra, so every public property of that type
        /// must also be a column of order_mvtdetails_extra.
        /// </summary>
        public static List<SalesDetailExtra> LoadDetailsByHeaderIDAsSales(long header_id)
        {
            try
            {
                string qry = "select * from [" + table_name + "] where header_id = '" + header_id + "'";
                //open connection and execute command
                using (var reader = DBConnect.GetDatareaderFromQueryString(qry))
                {
                    //read results
                    if (reader.HasRows)
                    {
                        List<SalesDetailExtra> results = new List<SalesDetailExtra>();

                        while (reader.Read())
                        {
                            SalesDetailExtra orderDetailExtra = new SalesDetailExtra();
                            foreach (PropertyInfo prop in orderDetailExtra.GetType().GetProperties())
                            {
                                if (DBNull.Value != reader[prop.Name.ToString()])
                                {
                                    prop.SetValue(orderDetailExtra, (reader[prop.Name.ToString()]), null);
                                }

                            }

                            results.Add(orderDetailExtra);
                        }
                        return results;
                    }
                }

                return new List<SalesDetailExtra>();
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new List<SalesDetailExtra>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion

        #region Truncate method
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                // Removes all rows but keeps the table. An empty dictionary on failure lets
                // callers tell it apart from a normal DBConnect.ExecuteQuery result.
                string qry = "delete from " + table_name;

                return DBConnect.ExecuteQuery(qry);
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);

                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion

        #region Get insert SQL command
        /// <summary>
        /// Gets SQL insert query string by reflecting the params of a class.
        /// </summary>
        static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            // Builds the column list and the parameter list in the same loop, so they always line
            // up by name. For a model with properties id, header_id and value, and skipId true,
            // the result is INSERT INTO [order_mvtdetails_extra]([header_id], [value]) VALUES
            // (@header_id, @value).
            try
            {
                var s = "INSERT INTO [" + table_name + "](";
                var t = "";
                // classname is dynamic, so GetType and GetProperties are bound at run time on
                // whatever object is passed.
                foreach (var prop in classname.GetType().GetProperties())
                {
                    if (skipId && (prop.Name.ToString() == "id"))
                    {
                        continue;
                    }
                    else
                    {
                        s += "[" + prop.Name.ToString() + "], ";
                        t += "@" + prop.Name.ToString() + ", ";
                    }
                }

                // TrimEnd strips the trailing comma and space left by the last property.
                var sql = s.TrimEnd(' ', ',') + ") VALUES (" + t.TrimEnd(' ', ',') + ")";
                return sql;

            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // No finally here: the helper never touches the connection, so an open connection
                // in the calling method stays open.
                return string.Empty;
            }
            finally
            {
            }
        }
        #endregion

        #region Insert batch (list) method
        /// <summary>
        /// Inserts a batch (list) of records in the database.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<OrderDetailExtra> list)
        {
            try
            {
                // An empty list skips opening the connection. It still returns the same zero
                // counts as a successful batch.
                if (list.Count > 0)
                {
                    DBConnect.OpenDBConnection();

                    // Assigns DBConnect's shared static command, which the using block disposes
                    // when it ends. The command is created from the connection opened just above.
                    using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                    {
                        // The SQL is built from a blank template of the same type as the list
                        // items, so its parameter names match the ones bound from each item.
                        var qry = GetInsertSQLCommand(new OrderDetailExtra(), true);

                        SQLiteTransaction sqlite_transaction;

                        // Every row in the batch is written in this one transaction. It is
                        // committed only after the loop, so an exception in any row skips the
                        // commit.
                        sqlite_transaction = DBConnect.sql_con.BeginTransaction();

                        foreach (OrderDetailExtra i in list)
                        {
                            DBConnect.sql_cmd.CommandText = qry;

                            foreach (PropertyInfo prop in i.GetType().GetProperties())
                            {
                                // id is left out because the insert SQL has no id column, leaving
                                // SQLite to assign it.
                                if (prop.Name.ToString() != "id")
                                {
                                    DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(i)));
                                }
                            }

                            DBConnect.sql_cmd.ExecuteNonQuery();
                        }

                        sqlite_transaction.Commit();
                    }

                    // Both counts are fixed at 0, so callers get neither the new ids nor the
                    // number of rows written.
                    return new Dictionary<string, long>
                    {
                        {"inserted_id", 0 },
                        {"number_of_affected_rows", 0 }
                    };
                }
                else
                {
                    return new Dictionary<string, long>
                    {
                        {"inserted_id", 0 },
                        {"number_of_affected_rows", 0 }
                    };
                }
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                // An empty dictionary, without the two keys, marks failure as distinct from the
                // zero-filled success result.
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion

        #region Insert record (single) method
        /// <summary>
        /// Inserts one record class to the database.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(OrderDetailExtra orderDetailExtra)
        {
            // Inserts one row and returns its new rowid under inserted_id and the affected count
            // under number_of_affected_rows. A normal insert yields a count of 1.
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    var qry = GetInsertSQLCommand(new OrderDetailExtra(), true);

                    SQLiteTransaction sqlite_transaction;

                    sqlite_transaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = qry;

                    foreach (PropertyInfo prop in orderDetailExtra.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(orderDetailExtra)));
                        }
                    }

                    // For a single-row INSERT, ExecuteNonQuery returns 1.
                    long rows_affected = DBConnect.sql_cmd.ExecuteNonQuery();

                    // Read on the same connection right after the insert and before commit, so it
                    // is the rowid SQLite just gave this row.
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    sqlite_transaction.Commit();

                    return new Dictionary<string, long>
                    {
                        {"inserted_id", last_inserted_id },
                        {"number_of_affected_rows", rows_affected }
                    };
                }
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion

        #region Update method
        /// <summary>
        /// Gets SQL update query string by reflecting the params of a class.
        /// </summary>
        static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            // Each non-id property becomes a [name] = @name pair. With id 5, the result is UPDATE
            // [order_mvtdetails_extra] SET [header_id] = @header_id, [value] = @value WHERE id =
            // '5'.
            try
            {
                var sql = "UPDATE [" + table_name + "] SET ";

                foreach (var prop in model.GetType().GetProperties())
                {
                    if (skipId && (prop.Name.ToString() == "id"))
                    {
                        continue;
                    }
                    else
                    {
                        sql += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                    }
                }
                // The id is quoted into the WHERE clause as a literal, not bound as a parameter.
                return sql.TrimEnd(' ', ',') + " WHERE id = '" + id + "'";
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
            finally
            {
            }
        }

        /// <summary>
        ///  Updates a record in the database (aka update) where id equals explicitly given argument.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, OrderDetailExtra orderDetailExtra)
        {
            // The row to change is chosen by the id argument. The object's own id property is not
            // bound, so it has no effect.
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    var qry = GetUpdateSQLCommand(new OrderDetailExtra(), true, id);

                    SQLiteTransaction sqlite_transaction;

                    sqlite_transaction = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = qry;

                    foreach (PropertyInfo prop in orderDetailExtra.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(orderDetailExtra)));
                        }
                    }

                    // number_of_affected_rows is 0 when no row has that id and 1 when it was found
                    // and updated.
                    long rows_affected = DBConnect.sql_cmd.ExecuteNonQuery();

                    // SQLite's last insert rowid changes only on INSERT, so after this UPDATE it
                    // is the connection's most recent insert, not the updated row's id.
                    long last_inserted_id = DBConnect.sql_con.LastInsertRowId;

                    sqlite_transaction.Commit();

                    return new Dictionary<string, long>
                    {
                        {"inserted_id", last_inserted_id },
                        {"number_of_affected_rows", rows_affected }
                    };
                }
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion

        #region Delete records by header id method
        /// <summary>
        /// Deletes all records where header id equals the given argument.
        /// </summary>
        public static Dictionary<string, long> DeleteRecordsByHeaderId(long header_id)
        {
            // Deletes every extra row for an order header. Returns DBConnect.ExecuteQuery's
            // result, or an empty dictionary on error.
            try
            {
                string sqlStr = "DELETE FROM [" + table_name + "] WHERE header_id = @header_id";
                // The header id is bound as a named parameter passed as a string, unlike the
                // loaders, which quote it into the SQL text.
                var parameters = new Dictionary<string, string>
                {
                    { "@header_id", header_id.ToString() },
                };

                return DBConnect.ExecuteQuery(sqlStr, parameters);
            }
            catch (Exception e)
            {
                LogError(e);
                Show(null, e.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error);

                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion
    }
}
