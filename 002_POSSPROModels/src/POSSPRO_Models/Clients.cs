using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static data access for the clients table, which holds the ERP clients, the cash groups
    /// (cashGrp "Yes") and the cash customers (client_id = their cash group). Its validation twin
    /// is SolleRia.Clients. A client that is not found comes back as an empty Client (id 0).
    /// </summary>
    public static class Clients
    {
        public static string table_name = "clients";

        public static Client LoadRecordByID(long id)
        {
            try
            {
                return Records.LoadRecordByID<Client>(table_name, id);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Client();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// One column of a client as text ("" when not found). field must be a column name.
        /// </summary>
        public static string GetFieldbyID(string field, long id)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@id", id.ToString() } };
                object value = Records.LoadValue("SELECT [" + field + "] FROM [" + table_name + "] WHERE id = @id", parameters);
                return value == null ? "" : value.ToString();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The code for a new cash customer: one more than the highest client code of the company.
        /// </summary>
        public static long GetNewCashCltCode(long company_id)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
                return Convert.ToInt64(Records.LoadValue("SELECT COALESCE(MAX(code), 0) AS 'max_code' FROM [" + table_name + "] WHERE company_id = @company_id", parameters)) + 1;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The cash customers of the session company for the customer search box, sorted by name.
        /// </summary>
        public static List<ClientCombo> LoadClientsList()
        {
            List<ClientCombo> list = new List<ClientCombo>();
            try
            {
                string sql = "SELECT id, code, name, phone1, phone2, email FROM [" + table_name + "] WHERE company_id = @company_id AND COALESCE(cashGrp, '') <> 'Yes' AND COALESCE(type, '') <> 'Cr' ORDER BY name";
                var parameters = new Dictionary<string, string> { { "@company_id", Session.company.id.ToString() } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    while (reader.Read())
                    {
                        ClientCombo client = Records.ReadRecord<ClientCombo>(reader);
                        client.name = client.name ?? "";
                        list.Add(client);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return list;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                return DBConnect.ExecuteQuery("DELETE FROM [" + table_name + "] WHERE id = @id", new Dictionary<string, string> { { "@id", id.ToString() } });
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>() { { "inserted_id", 0 }, { "number_of_affected_rows", 0 } };
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Inserts every record with its own id in one transaction (the sync downloads keep the
        /// server's ids). Both counts of the result are 0; an empty result marks an error.
        /// </summary>
        public static Dictionary<string, long> InsertBatch(List<Client> list)
        {
            try
            {
                return Records.InsertBatch(table_name, list);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// As InsertBatch, but a client whose id already exists is replaced as a whole.
        /// </summary>
        public static Dictionary<string, long> ReplaceIntoBatch(List<Client> list)
        {
            try
            {
                return Records.InsertBatch(table_name, list, replace: true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns SQL only, with its parameters: the cash groups of the company (id, name), sorted
        /// by name.
        /// </summary>
        public static string GetCashGroupsComboSQL(long company_id, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
            return "SELECT id, name FROM [" + table_name + "] WHERE company_id = @company_id AND cashGrp = 'Yes' ORDER BY name";
        }

        /// <summary>
        /// Returns SQL only, with its parameters: the cash customers of one cash group (id, name),
        /// sorted by name.
        /// </summary>
        public static string GetCashClientsRelatedToGroupComboSQL(long cash_group_id, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@cash_group_id", cash_group_id.ToString() } };
            return "SELECT id, name FROM [" + table_name + "] WHERE client_id = @cash_group_id AND COALESCE(cashGrp, '') <> 'Yes' ORDER BY name";
        }

        /// <summary>
        /// Returns SQL only, with its parameters: the cash customers of the session company as ID,
        /// Code, Name, Mobile, Phone, Email, those whose code, name, phones or email contain the
        /// search text.
        /// </summary>
        public static string GetDataGridSQL(string searchKey, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string> { { "@company_id", Session.company.id.ToString() }, { "@key", "%" + searchKey + "%" } };
            string sql = "SELECT id AS 'ID', code AS 'Code', name AS 'Name', phone1 AS 'Mobile', phone2 AS 'Phone', email AS 'Email' FROM [" + table_name + "] " +
                "WHERE company_id = @company_id AND COALESCE(cashGrp, '') <> 'Yes' AND COALESCE(type, '') <> 'Cr' ";

            if (!string.IsNullOrEmpty(searchKey))
            {
                sql += "AND (CAST(code AS TEXT) LIKE @key OR name LIKE @key OR phone1 LIKE @key OR phone2 LIKE @key OR email LIKE @key) ";
            }

            return sql + "ORDER BY name";
        }
    }
}
