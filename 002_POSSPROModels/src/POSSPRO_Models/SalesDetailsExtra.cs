/*
 * Static data access for the stock_mvtdetails_extra table: reading one field or whole rows, bulk
 * and single inserts, updates and deletes, plus a joined read of extra items with their item
 * records. Rows are mapped to SalesDetailExtra objects by reflection, matching each public
 * property name to a column of the same name. Reads get a reader from DBConnect, while writes open
 * DBConnect's shared connection and use its shared static command inside a transaction. Every
 * public method closes the connection in its finally block. On any exception, each method logs it,
 * shows an error dialog and returns an empty value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using LorroNia;
using POSSPRO_Notifications;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace POSSPRO_Models
{
    /// <summary>
    /// Stateless helper; all members are static and operate through DBConnect's shared connection
    /// and command objects.
    /// </summary>
    public class SalesDetailsExtra
    {
        /// <summary>
        /// Used in every statement's text, so changing it redirects all queries in this class to
        /// another table.
        /// </summary>
        public static string table_name = "stock_mvtdetails_extra";

        /// <summary>
        /// Returns the named column of the row with the given id, converted to a string, or an
        /// empty string when no row matches or an error occurs.
        /// </summary>
        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            try
            {
                string ret_val = "";
                // The column name goes into the SQL text directly; only the id is bound as a
                // parameter.
                string sql_command_string = "SELECT " + field_to_retreive + " FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> dict_sql_params = new Dictionary<string, string>();
                dict_sql_params.Add("@id", id.ToString());
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql_command_string, dict_sql_params))
                {
                    if (true == dr.HasRows)
                    {
                        while (dr.Read())
                        {
                           
                            // Only the first row is read; the break stops the loop, so a duplicate
                            // id would still yield one value.
                            ret_val = dr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }

                return ret_val;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Builds a SalesDetailExtra from the first row with the given id; a missing row or an
        /// error both give a default-constructed object, so callers cannot tell them apart.
        /// </summary>
        public static SalesDetailExtra LoadRecordById(long id)
        {
            try
            {
                string sql_command_string = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> dict_sql_params = new Dictionary<string, string>();
                dict_sql_params.Add("@id", id.ToString());
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql_command_string, dict_sql_params))
                {
                    if (true == dr.HasRows)
                    {
                        SalesDetailExtra retval = new SalesDetailExtra();
                        while (dr.Read())
                        {
                            // Every property must have a matching column in SELECT *, otherwise
                            // the reader indexer throws and the catch returns an empty object.
                            foreach (PropertyInfo prop in retval.GetType().GetProperties())
                            {
                                // NULL columns are skipped so the property keeps its default
                                // value; non-null values must already match the property type or
                                // SetValue throws.
                                if (DBNull.Value != dr[prop.Name.ToString()])
                                {
                                    prop.SetValue(retval, dr[prop.Name.ToString()], null);
                                    
                                }
                            }

                            // Returning inside the loop means only the first matching row is
                            // mapped.
                            return retval;
                        }
                    }
                }

                return new SalesDetailExtra();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new SalesDetailExtra();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Same reflection mapping as LoadRecordById, but one object per row; no matching rows or
        /// an error both give an empty list.
        /// </summary>
        public static List<SalesDetailExtra> LoadDetailsByHeaderID(long header_id)
        {
            try
            {
                string sql_command_string = "SELECT * FROM [" + table_name + "] WHERE header_id = @header_id";
                Dictionary<string, string> dict_sql_params = new Dictionary<string, string>();
                dict_sql_params.Add("@header_id", header_id.ToString());
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql_command_string, dict_sql_params))
                {
                    if (true == dr.HasRows)
                    {
                        List<SalesDetailExtra> Rows = new List<SalesDetailExtra>();
                        while (dr.Read())
                        {
                            SalesDetailExtra retval = new SalesDetailExtra();
                            foreach (PropertyInfo prop in retval.GetType().GetProperties())
                            {
                                if (DBNull.Value != dr[prop.Name.ToString()])
                                {
                                    prop.SetValue(retval, dr[prop.Name.ToString()], null);

                                }
                            }
                            Rows.Add(retval);
                             
                        }
                        return Rows;
                    }
                }

                return new List<SalesDetailExtra>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new List<SalesDetailExtra>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Removes all rows from the table, not only those of one header; the result dictionary
        /// comes from DBConnect.ExecuteQuery.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                string sql_command_string = "delete from " + table_name;
                return DBConnect.ExecuteQuery(sql_command_string, null, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
         
        private static string GetInsertSQLCommand(dynamic classname, bool skipId)
        {
            try
            {
                string field_string = "INSERT INTO [" + table_name + "](";
                string value_string = "";
                // The model is dynamic, so GetProperties is resolved at run time on whatever
                // object is passed.
                foreach (dynamic prop in classname.GetType().GetProperties())
                {
                    if (true == skipId && "id" == prop.Name.ToString()) { continue; }
                    field_string += "[" + prop.Name.ToString() + "], ";
                    value_string += "@" + prop.Name.ToString() + ", ";
                }
                // TrimEnd strips the trailing ", " left after the last column in both lists.
                return field_string.TrimEnd(new char[] { ' ', ',' }) + ") VALUES (" + value_string.TrimEnd(new char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                ;
            }
        }
        /// <summary>
        /// Inserts all rows inside one transaction on the shared connection; an empty list returns
        /// early without opening the connection.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<SalesDetailExtra> list)
        {
            try
            {
                if (0 == list.Count)
                {
                    // Same zero-valued shape as the success result, so an empty list reads like a
                    // successful insert.
                    return new Dictionary<string, long>()
                    {
                        { "inserted_id", 0 },
                        { "number_of_affected_rows", 0 }
                    };
                }
                // The connection must be open before CreateCommand and BeginTransaction can use
                // sql_con.
                DBConnect.OpenDBConnection();
                // The command is stored in DBConnect's static sql_cmd field and disposed when this
                // block ends, so no other code should rely on that field meanwhile.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SQL text comes from a fresh instance; only the type's property names
                    // matter, not its values.
                    string sql_command_string = GetInsertSQLCommand(new SalesDetailExtra(), true); //skip the id for insert
                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();
                    foreach (SalesDetailExtra I in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql_command_string;
                        // Parameters are added by name, so their order need not match the column
                        // order in the SQL text.
                        foreach (PropertyInfo prop in I.GetType().GetProperties())
                        {
                            if ("id" != prop.Name.ToString())
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(I)));
                            }
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    // Commit runs only after every row executes; an exception before it skips the
                    // commit and goes to the catch.
                    sqlTransaction.Commit();
                }
                // Success reports 0 for both keys; only the empty dictionary from the catch
                // signals failure.
                return new Dictionary<string, long>()
                {
                    { "inserted_id", 0 },
                    { "number_of_affected_rows", 0 }
                };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Inserts one row without its id and returns the id SQLite assigned together with the
        /// affected-row count.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(SalesDetailExtra salesDetailExtra)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string sql_command_string = GetInsertSQLCommand(new SalesDetailExtra(), true); //skip the id for insert
                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql_command_string;
                    foreach (PropertyInfo prop in salesDetailExtra.GetType().GetProperties())
                    {
                        if ("id" != prop.Name.ToString())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(salesDetailExtra)));
                        }
                    }
                    long num_of_rows_affected = DBConnect.sql_cmd.ExecuteNonQuery();
                    // Read before Commit and while the connection is still open, so it is the
                    // rowid produced by this insert on this connection.
                    long last_inserted_row_id = DBConnect.sql_con.LastInsertRowId;
                    sqlTransaction.Commit();

                    return new Dictionary<string, long>()
                    {
                        { "inserted_id", last_inserted_row_id },
                        { "number_of_affected_rows", num_of_rows_affected }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Builds an UPDATE that sets every property as a named parameter; the id is appended as a
        /// quoted literal in the WHERE clause, not as a parameter.
        /// </summary>
        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string sql_command_string = "UPDATE [" + table_name + "] SET ";
                foreach (dynamic prop in model.GetType().GetProperties())
                {
                    if (true == skipId && "id" == prop.Name.ToString()) { continue; }
                    sql_command_string += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                }
                // For properties id, header_id and x with skipId true and id 7, the result is
                // "UPDATE [stock_mvtdetails_extra] SET [header_id] = @header_id, [x] = @x WHERE id
                // = '7'".
                return sql_command_string.TrimEnd(new char[] { ' ', ',' }) + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                ;
            }
        }
        /// <summary>
        /// Overwrites every column except id of the row with the given id with the object's values,
        /// including defaults for properties the caller did not set.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, SalesDetailExtra salesDetailExtra)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The id argument, not salesDetailExtra.id, selects the row to update.
                    string sql_command_string = GetUpdateSQLCommand(new SalesDetailExtra(), true, id); //skip the id for update
                    SQLiteTransaction sqlTransaction = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql_command_string;
                    foreach (PropertyInfo prop in salesDetailExtra.GetType().GetProperties())
                    {
                        if ("id" != prop.Name.ToString())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(salesDetailExtra)));
                        }
                    }
                    long num_of_rows_affected = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is not changed by an UPDATE, so "inserted_id" holds whatever
                    // the connection last inserted.
                    long last_inserted_row_id = DBConnect.sql_con.LastInsertRowId;
                    sqlTransaction.Commit();

                    return new Dictionary<string, long>()
                    {
                        { "inserted_id", last_inserted_row_id },
                        { "number_of_affected_rows", num_of_rows_affected }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Deletes every row that belongs to the given header; the header id is embedded in the SQL
        /// text as a quoted literal.
        /// </summary>
        public static Dictionary<string, long> DeleteRecordsByHeaderId(long header_id)
        {
            try
            {
                string sql_command_string = "delete from [" + table_name + "] where header_id = '" + header_id.ToString() + "'";
                return DBConnect.ExecuteQuery(sql_command_string, null, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        /// <summary>
        /// Loads the extra-item rows of a header from stock_mvtdetails_extra_items, joined to their
        /// items, and returns them under the keys "extraItems" and "items", each keyed by id; no
        /// rows or an error give an empty dictionary.
        /// </summary>
        public static Dictionary<string, dynamic> LoadExtraItemDetailsByHeaderIDSnackSales(long header_id)
        {
            try
            {
                // LEFT JOIN keeps extra-item rows whose item is missing; the item columns are then
                // NULL and are skipped during mapping.
                string sql_command_string =
                   "SELECT stock_mvtdetails_extra_items.*, items.* " +
                   "FROM stock_mvtdetails_extra_items " +
                   "LEFT JOIN items ON items.id = stock_mvtdetails_extra_items.item_id " +
                   "WHERE stock_mvtdetails_extra_items.header_id = '" + header_id.ToString() + "' ";
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sql_command_string, null))
                {
                    if (true == dr.HasRows)
                    {
                        // Column names are collected so that properties without a matching column
                        // are skipped instead of making the reader indexer throw.
                        List<string> ColNames = new List<string>();
                        Dictionary<long, SalesDetailExtraItem> extraItems = new Dictionary<long, SalesDetailExtraItem>();
                        Dictionary<long, Item> items = new Dictionary<long, Item>();

                        // This read only positions on the first row to read the column names; the
                        // break leaves that row current, so the do-while below maps it before
                        // reading the next.
                        while (dr.Read())
                        {
                            for (int i = 0; i < dr.FieldCount; i++)
                            {
                                ColNames.Add(dr.GetName(i));
                            }
                            break;
                        }
                        // A do-while is needed here: a plain while(dr.Read()) would skip the first
                        // row already consumed above.
                        do
                        {
                            SalesDetailExtraItem se_item = new SalesDetailExtraItem();
                            Item item = new Item();
                            foreach (PropertyInfo prop in se_item.GetType().GetProperties())
                            {
                                if (false == ColNames.Contains(prop.Name.ToString())) { continue; }

                                if (DBNull.Value != dr[prop.Name.ToString()])
                                {
                                    prop.SetValue(se_item, dr[prop.Name.ToString()], null);
                                }
                            }

                            foreach (PropertyInfo prop in item.GetType().GetProperties())
                            {
                                if (false == ColNames.Contains(prop.Name.ToString())) { continue; }

                                if (DBNull.Value != dr[prop.Name.ToString()])
                                {
                                    prop.SetValue(item, dr[prop.Name.ToString()], null);
                                    // Both tables contribute an id column, so the name lookup is
                                    // ambiguous; the item's id is therefore taken from item_id
                                    // instead.
                                    if ("id" == prop.Name.ToString())
                                    {
                                        item.id = Convert.ToInt64(dr["item_id"]);
                                    }
                                }
                            }
                            // Add throws on a repeated extra-item id, which sends the whole call
                            // to the catch and returns an empty dictionary.
                            extraItems.Add(se_item.id, se_item);
                            // Several extra items can point to the same item; only the first
                            // occurrence is kept, so each item appears once.
                            if (false == items.ContainsKey(item.id)) { items.Add(item.id, item); }


                        } while (dr.Read());

                        Dictionary<string, dynamic> allDataRetrieved = new Dictionary<string, dynamic>() { { "extraItems", extraItems }, { "items", items } };
                        return allDataRetrieved;
                    }
                }

                return new Dictionary<string, dynamic>();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, dynamic>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
    
}
