using LorroNia;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace POSSPRO_Models
{
    public class Zones
    {

        public static string table_name = "zones";
        public static string GetFieldbyID(string field_to_retreive, long id)
        {
            try
            {
                string field = "";
                string query = "SELECT " + field_to_retreive + " FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> query_params = new Dictionary<string, string> { { "@id", id.ToString() } };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(query, query_params))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            field = dr[field_to_retreive].ToString();
                            break;
                        }
                    }
                }
                return field;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {

                DBConnect.CloseDBConnection();
            }
        }

        public static Zone LoadRecordByID(long id)
        {
            try
            {
                string query = "SELECT * FROM [" + table_name + "] WHERE id = @id";
                Dictionary<string, string> query_params = new Dictionary<string, string> { { "@id", id.ToString() } };
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(query, query_params))
                {
                    if (dr.HasRows)
                    {
                        Zone current_record = new Zone();
                        while (dr.Read())
                        {
                            foreach (var propertyInfo in current_record.GetType().GetProperties())
                            {
                                if (DBNull.Value != dr[propertyInfo.Name.ToString()])
                                {
                                    propertyInfo.SetValue(current_record, dr[propertyInfo.Name.ToString()], null);
                                }
                            }
                            return current_record;
                        }
                    }
                }

                return new Zone();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                return new Zone();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static string GetComboSQL(long company_id, long warehouse_id)
        {
            try
            {
                string combo_sql = "Select * from zones where zones.company_id = '" + company_id + "' and zones.warehouse_id = '" + warehouse_id + "' order by zones.name";
                return combo_sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            try
            {
                string query_leftSide = "INSERT INTO [" + table_name + "](";
                string query_rightSide = "";
                foreach (var p in model.GetType().GetProperties())
                {
                    if (skipId && p.Name == "id") //skip overwriting id
                        continue;
                    query_leftSide += "[" + p.Name + "], ";
                    query_rightSide += "@" + p.Name + ", ";
                }
                return query_leftSide.TrimEnd(new Char[] { ' ', ',' }) + ") VALUES (" + query_rightSide.TrimEnd(new Char[] { ' ', ',' }) + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
            }
        }

        public static Dictionary<string, long> InsertBatch(List<Zone> list)
        {
            try
            {
                if (list.Count <= 0)
                {
                    return new Dictionary<string, long> { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
                }
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string query = GetInsertSQLCommand(new Zone(), false);
                    //Define an transaction and start the transaction
                    SQLiteTransaction transaction = DBConnect.sql_con.BeginTransaction();
                    foreach (var b in list)
                    {
                        DBConnect.sql_cmd.CommandText = query;
                        foreach (var p in b.GetType().GetProperties())
                        {
                            DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + p.Name.ToString(), p.GetValue(b)));
                        }
                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }

                return new Dictionary<string, long> { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                return new Dictionary<string, long> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        #region custom Functions for each class

        public static List<Zone> LoadAllGasolineZones(Int64 company_id)
        {
            try
            {
                string gasoline_warehouse_id = Session.settings.gasoline_warehouse_id.ToString();
                string query = "SELECT id FROM [" + table_name + "] WHERE [" + table_name + "].company_id = @company_id AND warehouse_id = @warehouse_id ORDER BY [" + table_name + "].name ASC";
                Dictionary<string, string> query_params = new Dictionary<string, string>
                {   { "@company_id", company_id.ToString() },
                    { "@warehouse_id", gasoline_warehouse_id }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(query, query_params))
                {
                    if (dr.HasRows)
                    {
                        List<Zone> list = new List<Zone>();
                        while (dr.Read())
                        {
                            list.Add(LoadRecordByID(Convert.ToInt64(dr["id"])));
                        }
                        return list;
                    }
                }

                return new List<Zone> { };
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                return new List<Zone> { };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
        #endregion
    }
}
