using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static data access for stock_parameters, one row per company, replaced by the sync. The
    /// load fills only the columns the table has, so it also works before the migrations that add
    /// the newer columns have run.
    /// </summary>
    public static class StockParameters
    {
        public static string table_name = "stock_parameters";

        /// <summary>
        /// The parameters of the company, or an empty StockParameter (id 0) when there are none.
        /// </summary>
        public static StockParameter LoadRecordByCompanyId(long company_id)
        {
            try
            {
                var parameters = new Dictionary<string, string> { { "@company_id", company_id.ToString() } };
                return Records.LoadFirst<StockParameter>("SELECT * FROM [" + table_name + "] WHERE company_id = @company_id LIMIT 1", parameters);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new StockParameter();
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
        public static Dictionary<string, long> InsertBatch(List<StockParameter> list)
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
