/*
 * Reads and writes rows of the pos_drawer SQLite table by matching the public properties of a
 * PosDrawer object to columns of the same name through reflection. Reads build a query, take a
 * data reader from DBConnect and copy column values into properties. Writes open DBConnect's
 * shared connection, assign its static command, generate INSERT or UPDATE text from the property
 * list, bind one parameter per property except id, and run inside a transaction. Every method
 * catches exceptions, logs them, shows a message titled with the method name, and returns a
 * default value. Each public method closes the shared connection in its finally block.
 */
using Microsoft.CSharp.RuntimeBinder;
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    public class PosDrawers
    {
        /// <summary>
        /// Every query in this class is built from this public, non-readonly field, so assigning it
        /// redirects all methods to another table.
        /// </summary>
        public static string table_name = "pos_drawer";

        // Static Methods

        public static string GetFieldbyid(string field_to_retreive, long id)
        {
            // The column name is spliced into the SQL text and also used as the reader index, so
            // it must match a column name exactly. For id 5 and "reason" the query is select
            // reason from [pos_drawer] where id = '5'. The result is "" when no row matches, and
            // also when the value is NULL, since DBNull converts to an empty string.
            try
            {
                string res = "";
                string query = "select " + field_to_retreive + " from [" + table_name + "] where id = '" + id.ToString() + "'";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(query, null))
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            res = rdr[field_to_retreive].ToString();
                            // Only the first matching row is read.
                            break;
                        }
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally { DBConnect.CloseDBConnection(); }
        }

        /// <summary>
        /// Each public property of PosDrawer is filled from the column with the same name, so every
        /// property needs a column in the select * result or the reader lookup throws into the
        /// catch. SetValue does not convert types: SQLite integers arrive as Int64, so a property
        /// with a narrower type makes the assignment throw.
        /// </summary>
        public static PosDrawer LoadRecordById(long id)
        {
            try
            {
                string query = "select * from [" + table_name + "] where id = '" + id.ToString() + "'";
                using (SQLiteDataReader rdr = DBConnect.GetDatareaderFromQueryString(query, null))
                {
                    if (rdr.HasRows)
                    {
                        PosDrawer posDrawer = new PosDrawer();
                        while (rdr.Read())
                        {
                            var subfields = posDrawer.GetType().GetProperties();
                            foreach (var f in subfields)
                            {
                                // NULL columns are skipped, so those properties keep the values
                                // set by the PosDrawer constructor.
                                if (System.DBNull.Value != rdr[f.Name.ToString()])
                                    f.SetValue(posDrawer, rdr[f.Name.ToString()]);
                            }
                            return posDrawer;
                        }
                    }
                }
                // A missing id yields a default PosDrawer rather than null.
                return new PosDrawer();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new PosDrawer();
            }
            finally { DBConnect.CloseDBConnection(); }
        }

        /// <summary>
        /// The delete has no WHERE clause, so every row is removed. The result dictionary is passed
        /// back unchanged from DBConnect.ExecuteQuery.
        /// </summary>
        public static Dictionary<string, long> TruncateTable()
        {
            try
            {
                string query = "delete from "+ table_name;
                return DBConnect.ExecuteQuery(query, null, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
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
                string sql = "INSERT INTO [" + table_name + "](";
                string sql_values = "";

                foreach (var f in classname.GetType().GetProperties())
                {
                    if (f.Name.ToString() == "id" && skipId == true)
                        continue;
                    sql += "[" + f.Name.ToString() + "], ";
                    sql_values += "@" + f.Name.ToString() + ", ";
                }
                return sql.TrimEnd(' ', ',') + ") VALUES (" + sql_values.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally { }
        }

        /// <summary>
        /// An empty list returns zero counts without opening the connection. Otherwise all rows are
        /// inserted in one transaction, committed after the loop. On success both keys hold zero,
        /// because neither the ids nor the row counts are collected.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<PosDrawer> list)
        {
            try
            {
                if (list.Count <= 0)
                    return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                DBConnect.OpenDBConnection();

                // The new command is stored in DBConnect's static sql_cmd field and disposed when
                // this block ends.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The SQL is generated once from a fresh PosDrawer. This works because every
                    // item has the same property list, and parameters are matched by name, not by
                    // position.
                    string sql = GetInsertSQLCommand(new PosDrawer(), true);

                    SQLiteTransaction T = DBConnect.sql_con.BeginTransaction();

                    foreach (var item in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql;
                        // Parameters are cleared for each item. Otherwise each Add would stack a
                        // second value under the same name.
                        DBConnect.sql_cmd.Parameters.Clear();
                        foreach (var f in item.GetType().GetProperties())
                        {
                            if (f.Name.ToString() != "id")
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + f.Name.ToString(), f.GetValue(item)));
                            }
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    T.Commit();
                }
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The id is left out, so SQLite assigns the row id. LastInsertRowId is read on the same
        /// connection right after the insert and before the commit, then returned with the
        /// affected-row count.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(PosDrawer posDrawer)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string sql = GetInsertSQLCommand(new PosDrawer(), true);

                    SQLiteTransaction T = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;

                    foreach (var f in posDrawer.GetType().GetProperties())
                    {
                        if (f.Name.ToString() != "id")
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + f.Name.ToString(), f.GetValue(posDrawer)));
                        }
                    }

                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    T.Commit();

                    return new Dictionary<string, long>() { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally { DBConnect.CloseDBConnection(); }
        }

        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string sql = "UPDATE [" + table_name + "] SET ";
                foreach (var f in model.GetType().GetProperties())
                {
                    if (f.Name.ToString() == "id" && skipId == true)
                        continue;
                    sql += "[" + f.Name.ToString() + "] = @" + f.Name.ToString() + ", ";
                }
                return sql.TrimEnd(' ', ',') + " WHERE id = '" + id.ToString() + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally { }
        }

        /// <summary>
        /// Every property except id is written. A field left at its default therefore overwrites
        /// the stored value, so to change one field, load the record with LoadRecordById, edit it,
        /// then pass it here. The target row comes from the id argument, not from posDrawer.id.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(long id, PosDrawer posDrawer)
        {
            try
            {
                DBConnect.OpenDBConnection();

                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string sql = GetUpdateSQLCommand(new PosDrawer(), true, id);

                    SQLiteTransaction T = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;

                    foreach (var f in posDrawer.GetType().GetProperties())
                    {
                        if (f.Name.ToString() != "id")
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + f.Name.ToString(), f.GetValue(posDrawer)));
                        }
                    }

                    // This is 0 when no row has the given id.
                    long number_of_affected_rows = DBConnect.sql_cmd.ExecuteNonQuery();
                    long inserted_id = DBConnect.sql_con.LastInsertRowId;

                    T.Commit();

                    return new Dictionary<string, long>() { { "inserted_id", inserted_id }, { "number_of_affected_rows", number_of_affected_rows } };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally { DBConnect.CloseDBConnection(); }
        }

        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                string query = "DELETE FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                return DBConnect.ExecuteQuery(query, parameters, "");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally { DBConnect.CloseDBConnection(); }
        }

        /// <summary>
        /// Builds and returns report SQL without running it. Each drawer log is joined to its user
        /// profile and shift, so logs without both matches are dropped. Dates are compared as text,
        /// both bounds inclusive, so the arguments must use the same sortable text format as
        /// logDateTime. In SQLite, concatenation with NULL gives NULL, so a missing first or last
        /// name makes the whole name NULL. A shift with no shiftNumber is labelled with its
        /// openedOnDate followed by " - Shift Number 0".
        /// </summary>
        public static string GetOpenCashDrawerLogsReportSQL(string fromDate, string toDate) {
            try
            {
                // A null argument becomes empty, and each single quote is doubled so the value
                // stays inside its quoted SQL literal, turning O'x into O''x.
                string safeFromDate = (fromDate ?? "").Replace("'", "''");
                string safeToDate = (toDate ?? "").Replace("'", "''");
                return
                    "SELECT " +
                        "user_profiles.firstName || ' ' || user_profiles.lastName AS name, " +
                        "pos_shifts.openedOnDate || ' - Shift Number ' || Coalesce(shiftNumber,0) as 'shift', " +
                        table_name + ".reason, " +
                        table_name + ".logDateTime " +
                        "FROM " + table_name + " " +
                        "INNER JOIN user_profiles on user_profiles.user_id = " + table_name + ".user_id " +
                        "INNER JOIN pos_shifts on pos_shifts.id = " + table_name + ".shift_id " +
                        "WHERE " + table_name + ".logDateTime >= '" + safeFromDate + "' "+
                        "AND " + table_name + ".logDateTime <= '" + safeToDate + "' ORDER BY " +
                        table_name + ".logDateTime ASC";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally { DBConnect.CloseDBConnection(); }
        }
    }
}
