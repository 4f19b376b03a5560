/*
 * Builds the SQL text for a receipt's lines without running it. The query reads every detail row
 * of one order header, joined to items and sorted by detail id, and returns the quantity, price,
 * discount, line total and a tax flag for each.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    public class OrderPrint
    {
        public static string GetOrderReceiptSQL(long header_id,double eoiDisc)
        {
            try
            {
                string sSQL = "Select items.name, items.barCode UPC, Coalesce(order_mvtdetails.qty, 0) QTY, " +
                    "items.unit UOM, Coalesce(order_mvtdetails.unitPriceSC, 0) UP, order_mvtdetails.giftCardNumber, ";

                // With a nonzero eoiDisc, disc1 applies only where disc2 is nonzero, and a NULL
                // disc2 also falls to 0. For example, qty 2, price 10 and disc1 15 give a TOTAL of
                // 17 when disc2 <> 0, and 20 otherwise.
                if (eoiDisc != 0)
                    sSQL += "Round(0.00001+(CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END),2) Discount, " +
                    "(Coalesce(order_mvtdetails.qty, 0) * Coalesce(order_mvtdetails.unitPriceSC, 0) * (1-(CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END)/100)) TOTAL, ";
                else
                    sSQL += "Round(0.00001 + Coalesce(order_mvtdetails.disc1, 0),2) Discount, " +
                    "(Coalesce(order_mvtdetails.qty, 0) * Coalesce(order_mvtdetails.unitPriceSC, 0) * (1-(Coalesce(order_mvtdetails.disc1, 0)/100))) TOTAL, ";

                // The left join keeps detail rows that have no matching item, with NULL item
                // columns.
                sSQL = sSQL + "(case when order_mvtdetails.vatRate IS NOT NULL THEN 'T' ELSE '' END) " +
                    "Taxable from order_mvtdetails left join items on order_mvtdetails.item_id = items.id where header_id = " + header_id.ToString() +
                    " order by order_mvtdetails.id";

                return sSQL;

            }
            catch (Exception ex)
            {
                // On error, the exception goes to Log.LogError and Message.Show, and the method
                // returns an empty string. The finally block runs DBConnect.CloseDBConnection on
                // both the success and error paths.
                Log.LogError(ex);
                Message.Show((Window)null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK",
                       "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
