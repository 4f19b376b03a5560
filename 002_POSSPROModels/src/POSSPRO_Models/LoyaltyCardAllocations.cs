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
    /// Static data access for loyalty_card_allocations: which card number (cardNbr) a client
    /// holds; isActive 1 marks the card in use. An allocation that is not found comes back as an
    /// empty LoyaltyCardAllocation (id 0, client_id 0).
    /// </summary>
    public static class LoyaltyCardAllocations
    {
        public static string table_name = "loyalty_card_allocations";

        private static LoyaltyCardAllocation LoadFirst(string sql, Dictionary<string, string> parameters)
        {
            try
            {
                return Records.LoadFirst<LoyaltyCardAllocation>(sql, parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new LoyaltyCardAllocation();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// The active card of the client (the latest allocated, if several).
        /// </summary>
        public static LoyaltyCardAllocation LoadActiveLoyaltyCardAllocationByClient(long client_id)
        {
            return LoadFirst("SELECT * FROM [" + table_name + "] WHERE client_id = @client_id AND isActive = 1 ORDER BY id DESC LIMIT 1",
                new Dictionary<string, string> { { "@client_id", client_id.ToString() } });
        }

        /// <summary>
        /// The active allocation of this card number.
        /// </summary>
        public static LoyaltyCardAllocation LoadActiveRecordByLoyaltyCardNumber(string cardNbr)
        {
            return LoadFirst("SELECT * FROM [" + table_name + "] WHERE cardNbr = @cardNbr AND isActive = 1 ORDER BY id DESC LIMIT 1",
                new Dictionary<string, string> { { "@cardNbr", cardNbr ?? "" } });
        }

        /// <summary>
        /// True when an allocation other than without_record_id has this value in field; with
        /// activeOnly only active allocations count. Used to refuse a card number already given.
        /// </summary>
        public static bool RecordHasFieldWithValue(string field, string value, long without_record_id, bool activeOnly)
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "@value", value },
                    { "@without_record_id", without_record_id.ToString() }
                };
                string sql = "SELECT id FROM [" + table_name + "] WHERE [" + field + "] = @value AND id <> @without_record_id" + (activeOnly ? " AND isActive = 1" : "");
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    return reader.HasRows;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Removes the allocation with this id and any other allocation of the same card to the
        /// same client, before the server's copy of it is inserted.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id, long client_id, string cardNbr)
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    { "@id", id.ToString() },
                    { "@client_id", client_id.ToString() },
                    { "@cardNbr", cardNbr ?? "" }
                };
                return DBConnect.ExecuteQuery("DELETE FROM [" + table_name + "] WHERE id = @id OR (client_id = @client_id AND cardNbr = @cardNbr)", parameters);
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
        /// Inserts the allocation; with skipId false its own id (the server's) is kept, otherwise
        /// SQLite assigns one.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(LoyaltyCardAllocation record, bool skipId)
        {
            try
            {
                return Records.InsertRecord(table_name, record, skipId);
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
        public static Dictionary<string, long> InsertBatch(List<LoyaltyCardAllocation> list)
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
    }
}
