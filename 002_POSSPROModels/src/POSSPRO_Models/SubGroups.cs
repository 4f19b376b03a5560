/*
 * Static data-access helpers for the sub_groups table: they read one field or a whole row by id,
 * build the SQL text for a combo listing, and insert a list of SubGroup records in one
 * transaction. Reads pass the id as an @id parameter to DBConnect.GetDatareaderFromQueryString.
 * Row loading and inserts both walk SubGroup's properties by reflection, so property names must
 * match column names. Every public method logs and shows any exception, returns an empty value
 * instead of throwing, and calls DBConnect.CloseDBConnection in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.SQLite;
using LorroNia;
using POSSPRO_Notifications;
using System.Windows;

namespace POSSPRO_Models
{
    public class SubGroups
    {
        /// <summary>
        /// Spliced straight into every query built below, so changing it retargets all of them.
        /// </summary>
        public static string table_name = "sub_groups";

        public static string GetFieldbyid(string field_to_retreive, long id)

        {
            try
            {
                string ReturnValue = "";
                // The column name is bracketed and any ']' is doubled, so "na]me" becomes
                // [na]]me]; only the id is bound as a parameter.
                string query = "SELECT [" + field_to_retreive.Replace("]", "]]") + "] FROM [" + table_name + "] WHERE id = @id";
                var parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                using (var result = DBConnect.GetDatareaderFromQueryString(query, parameters))
                {

                    if (result.HasRows)
                    {
                        // Only the first matching row is read; with no row the method returns "",
                        // and a NULL column also yields "" through DBNull's ToString.
                        while (result.Read())
                        {
                            ReturnValue = result[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return ReturnValue;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// <summary>
        /// Returns a blank SubGroup both when no row matches and when an error occurs.
        /// </summary>
        public static SubGroup LoadRecordByid(long id)
        {
            try
            {
                string query = "SELECT * FROM [" + table_name + "] WHERE id = @id";

                var parameters = new Dictionary<string, string>() { { "@id", id.ToString() } };
                using (var result = DBConnect.GetDatareaderFromQueryString(query, parameters))
                {

                    if (result.HasRows)
                    {
                        SubGroup classToReturn = new SubGroup();

                        while (result.Read())
                        {
                            // Each SubGroup property needs a column of the same name, or the
                            // reader indexer throws and the catch returns a blank SubGroup.
                            foreach (PropertyInfo prop in classToReturn.GetType().GetProperties())
                            {
                                // NULL columns are skipped, so those properties keep their
                                // defaults; other values are assigned exactly as the reader
                                // returns them, so each property type must accept that value
                                // without conversion.
                                if (DBNull.Value != result[prop.Name.ToString()])
                                {
                                    prop.SetValue(classToReturn, result[prop.Name.ToString()], null);
                                }
                            }
                            return classToReturn; ;
                        }
                    }
                }
                return new SubGroup();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new SubGroup();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }


        }


        /// <summary>
        /// Builds SQL text only and runs nothing. For example, company 3 with group 0 lists every
        /// sub group of company 3 by name, while group 5 adds "and sub_groups.group_id = 5".
        /// </summary>
        public static string GetComboSQL( long company_id, long group_id)

        {
            try
            {
                string sql = "";
                if (group_id == 0)
                {
                    sql = "Select * from sub_groups where sub_groups.company_id = " + company_id.ToString() +
                                             " order by sub_groups.name";
                }
                else
                {
                    sql = "Select * from sub_groups where sub_groups.company_id = " + company_id.ToString()+" and sub_groups.group_id = " + group_id.ToString() +
                                             " order by sub_groups.name";
                }
                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string sqlOfColumns = "INSERT INTO [" + table_name + "](";
                string sqlOfValues = ""; 
                foreach (var prop in model.GetType().GetProperties())
                {
                    if (skipId && prop.Name == "id") { } else { 
                        sqlOfColumns += "[" + prop.Name.ToString() + "], ";
                        sqlOfValues += "@" + prop.Name.ToString() + ", ";
                    }
                }
                return sqlOfColumns.TrimEnd(' ', ',') + ") VALUES (" + sqlOfValues.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {

            }
        }
        public static Dictionary<string, long> InsertBatch(List<SubGroup> list)
        {
            try
            {
                // An empty list returns zero counts without opening a connection.
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long>() {
                                { "inserted_id", 0},
                                { "number_of_affected_rows", 0 } };
                }
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // skipId is false, so each item's own id value is written as well.
                    string sql = GetInsertSQLCommand(new SubGroup(), false);

                    // All inserts share this transaction, and Commit runs only after every item's
                    // ExecuteNonQuery has succeeded; an exception jumps to the catch first.
                    SQLiteTransaction mytransaction = DBConnect.sql_con.BeginTransaction();

                    foreach (SubGroup item in list)
                    {
                        DBConnect.sql_cmd.CommandText = sql;
                        foreach (PropertyInfo prop in item.GetType().GetProperties())
                        {
                            // Parameter names are built from the same property names as the
                            // placeholders in sql, which is how each value reaches its column.
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(item)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    mytransaction.Commit();
                }
                // On success both entries are 0 whatever the number of rows written; on failure
                // the dictionary is empty, with neither key present.
                return new Dictionary<string, long>() {
                                { "inserted_id", 0},
                                { "number_of_affected_rows", 0 } };

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

    }
}
