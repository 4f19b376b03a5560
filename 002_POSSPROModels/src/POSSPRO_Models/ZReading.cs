using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    /// <summary>
    /// Builds SQL text for the day (Z) report: the same sections as XReading, over all the shifts
    /// of the day instead of one. Nothing here runs a query.
    /// </summary>
    public static class ZReading
    {
        /// <summary>
        /// "(@shift0, @shift1, ...)" with the ids of the shifts as new parameters; "(0)" when there
        /// are none, so the report is empty.
        /// </summary>
        private static string ShiftIdList(List<PosShift> shifts, out Dictionary<string, string> parameters)
        {
            parameters = new Dictionary<string, string>();
            if (shifts == null || shifts.Count == 0)
            {
                return "(0)";
            }
            for (int i = 0; i < shifts.Count; i++)
            {
                parameters.Add("@shift" + i, shifts[i].id.ToString());
            }
            return "(" + string.Join(", ", parameters.Keys) + ")";
        }

        /// <summary>
        /// The items sold in the shifts of this company, POS and register, voided sales left out:
        /// one row per item when detailed, otherwise one row per group. Each line is rounded
        /// before it is summed, as in XReading.
        /// </summary>
        public static string GetReportSQL(List<PosShift> shifts, bool detailed, out Dictionary<string, string> parameters)
        {
            string shiftIds = ShiftIdList(shifts, out parameters);
            try
            {
                parameters.Add("@company_id", Session.company.id.ToString());
                parameters.Add("@pos_id", Session.settings.pos_id.ToString());
                parameters.Add("@register_number", Session.settings.register_number.ToString());
                string sql = "select MIN(pos_shifts.dayOpenedOnDate) as 'openedOnDate', MIN(pos_shifts.dayOpenedOnTime) as 'openedOnTime', MAX(pos_shifts.dayClosedOnDate) as 'closedOnDate', MAX(pos_shifts.dayClosedOnTime) as 'closedOnTime', " +
                    "pos_shifts.registerNumber, warehouses.name as 'warehouse', groups.name as 'group', items.name, items.code, items.barCode, items.vat as 'taxable', stock_mvtdetails.vatRate as 'taxRate', " +
                    "ROUND(0.00001 + Sum(stock_mvtdetails.qty),2) as 'qty', " +
                    "ROUND(0.00001 + Sum(Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100),2)),2) as 'amount', " +
                    "ROUND(Sum(stock_mvtdetails.disc1),10) as 'lineDiscount' " +
                    "from stock_mvtheaders Inner Join stock_mvtdetails on stock_mvtdetails.header_id = stock_mvtheaders.id Inner Join items on items.id = stock_mvtdetails.item_id Inner Join groups on groups.id = items.group_id " +
                    "Left Join pos_shifts on pos_shifts.id = stock_mvtheaders.shift_id Left Join warehouses on warehouses.id = pos_shifts.warehouse_id " +
                    "where stock_mvtheaders.shift_id in " + shiftIds + " and stock_mvtheaders.company_id = @company_id" +
                    " and stock_mvtheaders.posWarehouse_id = @pos_id and stock_mvtheaders.register_number = @register_number" +
                    " and stock_mvtheaders.voided <> 'True' ";

                if (detailed)
                {
                    sql += "group by stock_mvtdetails.item_id order by items.name";
                }
                else
                {
                    sql += "group by items.group_id order by groups.name";
                }

                return sql;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// The non-cash payments of the invoices of the shifts, summed per payment type (credit
        /// cards and other types per bank name); tips, cash and returned are left out.
        /// </summary>
        public static string GetReportPaymentsSQL(List<PosShift> shifts, out Dictionary<string, string> parameters)
        {
            string shiftIds = ShiftIdList(shifts, out parameters);
            try
            {
                parameters.Add("@company_id", Session.company.id.ToString());
                return "select sum(amountsc) as 'result', (Case when invoice_payments.cltPaymentType in ('Credit Card','Other Payment Type') then invoice_payments.cltBankName else invoice_payments.cltPaymentType end ) as cltPaymentType " +
                    "from [invoice_payments] Inner Join stock_mvtheaders on stock_mvtheaders.id = invoice_payments.stock_mvtheader_id " +
                    "where stock_mvtheaders.shift_id in " + shiftIds + " and stock_mvtheaders.type = 'I' and stock_mvtheaders.company_id = @company_id" +
                    " and stock_mvtheaders.voided <> 'True' and invoice_payments.cltPaymentType not in('Tips 1','Tips 2','Cash','Returned') " +
                    "Group by (Case when invoice_payments.cltPaymentType in ('Credit Card', 'Other Payment Type') then invoice_payments.cltBankName else invoice_payments.cltPaymentType end )";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// The cash-out lines of one type ("Cash Out", "Cash Delivery") of the shifts, in entry
        /// order.
        /// </summary>
        public static string GetReportCashOutSQL(List<PosShift> shifts, string cash_out_type, out Dictionary<string, string> parameters)
        {
            string shiftIds = ShiftIdList(shifts, out parameters);
            try
            {
                parameters.Add("@cash_out_type", cash_out_type);
                return "select scm_cashouts.mvtNumber, scm_cashouts.mvtDate, scm_cashouts.cashoutType, scm_cashout_details.description, scm_cashout_details.userComments, scm_cashout_details.amountFC, scm_cashout_details.amountSC, scm_cashout_details.amountLC " +
                    "from scm_cashouts Inner Join scm_cashout_details on scm_cashouts.id = scm_cashout_details.cashout_id " +
                    "where scm_cashouts.shift_id in " + shiftIds + " and scm_cashouts.cashoutType = @cash_out_type order by scm_cashouts.id ";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Hand, "OK", "", "", "", true);
                return string.Empty;
            }
        }
    }
}
