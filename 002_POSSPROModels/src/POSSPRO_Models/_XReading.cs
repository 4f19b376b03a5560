/*
 * Builds the SQL text for a shift's X reading report without running it: sales per item or per
 * item group, non-cash payment totals, and cash-out entries of one type. The sales filters for
 * company, POS warehouse and register come from the current Session, while the shift id and
 * cash-out type are passed in. On an exception each builder logs it, shows it in a message box and
 * returns an empty string. Each builder also closes the shared DBConnect connection in its finally
 * block, whether or not it succeeded.
 */
using System;
using LorroNia;
using System.Reflection;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Controls;
using System.Linq;
using POSSPRO_Notifications;
using System.Management;
using System.Net.NetworkInformation;
using Microsoft.Reporting.WinForms;


namespace POSSPRO_Models
{
    public class XReading
    {
        public static string GetReportSQL( Int64 shift_id, bool detailed)
        {
            try
            { 
                // Each line amount is qty × unitPriceSC × (1 − discount/100), rounded to 2 places,
                // then summed. When eoiDiscount is nonzero, disc1 counts only if disc2 is nonzero;
                // otherwise disc1 applies, with null read as 0. Example: qty 2, price 10, disc1 10
                // and eoiDiscount 0 give 18.00, while eoiDiscount 5 with disc2 0 gives 20.00. The
                // 0.00001 added before each ROUND lifts values sitting just under a .005 step.
                string sql = "select pos_shifts.openedOnDate, pos_shifts.openedOnTime, pos_shifts.closedOnDate, pos_shifts.closedOnTime, pos_shifts.registerNumber, warehouses.name as 'warehouse', groups.name as 'group', items.name, items.code, items.barCode, items.vat as 'taxable', stock_mvtdetails.vatRate as 'taxRate', ROUND(0.00001 + Sum(stock_mvtdetails.qty),2) as 'qty', ROUND(0.00001 + Sum(Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100),2)),2) as 'amount', ROUND(Sum(stock_mvtdetails.disc1),10) as 'lineDiscount'  from stock_mvtheaders Inner Join stock_mvtdetails on stock_mvtdetails.header_id = stock_mvtheaders.id Inner Join items on items.id = stock_mvtdetails.item_id Inner Join groups on groups.id = items.group_id Left Join pos_shifts on pos_shifts.id = stock_mvtheaders.shift_id Left Join warehouses on warehouses.id = pos_shifts.warehouse_id where stock_mvtheaders.shift_id = " + shift_id.ToString() + " and stock_mvtheaders.company_id = " + Session.company.id.ToString() + " and stock_mvtheaders.posWarehouse_id = " + Session.settings.pos_id.ToString() + " and stock_mvtheaders.register_number = " + Session.settings.register_number.ToString() + " and stock_mvtheaders.voided <> 'True'";

                if (detailed == true)
                {
                    sql = sql + "group by stock_mvtdetails.item_id order by items.name";
                }
                else
                {
                    // Summary mode gives one row per item group, ordered by group name; the item
                    // columns then come from a single row of each group, as SQLite allows for
                    // ungrouped columns.
                    sql = sql + "group by items.group_id order by groups.name";
                }


                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        public static string GetReportPaymentsSQL(Int64 shift_id)
        {
            try
            {
                // Card and other-payment rows are labelled by bank name and the rest by payment
                // type, and amounts are summed per label. Only invoice headers of type 'I' count,
                // and tips, cash and returned payments are left out; unlike the sales query, there
                // is no warehouse or register filter.
                string sql = "select sum(amountsc) as 'result', (Case when invoice_payments.cltPaymentType in ('Credit Card','Other Payment Type') then invoice_payments.cltBankName else invoice_payments.cltPaymentType end ) as cltPaymentType from [invoice_payments] Inner Join stock_mvtheaders on stock_mvtheaders.id = invoice_payments.stock_mvtheader_id where stock_mvtheaders.shift_id = " + shift_id.ToString() + " and stock_mvtheaders.type = 'I' and stock_mvtheaders.company_id = " + Session.company.id.ToString() + " and stock_mvtheaders.voided <> 'True' and invoice_payments.cltPaymentType not in('Tips 1','Tips 2','Cash','Returned') Group by (Case when invoice_payments.cltPaymentType in ('Credit Card', 'Other Payment Type') then invoice_payments.cltBankName else invoice_payments.cltPaymentType end )" ;

                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }



        public static string GetReportCashOutSQL(Int64 shift_id , string cash_out_type)
        {
            try
            {
                // A null type is treated as empty, and single quotes are doubled for the SQL
                // literal, so Owner's draw becomes 'Owner''s draw'; rows come back in cash-out id
                // order.
                string sql = "select scm_cashouts.mvtNumber, scm_cashouts.mvtDate, scm_cashouts.cashoutType, scm_cashout_details.description, scm_cashout_details.userComments, scm_cashout_details.amountFC, scm_cashout_details.amountSC, scm_cashout_details.amountLC from scm_cashouts Inner Join scm_cashout_details on scm_cashouts.id = scm_cashout_details.cashout_id where scm_cashouts.shift_id = " + shift_id.ToString() + " and scm_cashouts.cashoutType = '"+ (cash_out_type ?? "").Replace("'", "''") + "' order by scm_cashouts.id ";
                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
