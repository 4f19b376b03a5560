using LorroNia;
using Microsoft.Reporting.WinForms;
using POSSPRO_Models;

namespace DrameTra.FormControllers.Transactions
{
    /// <summary>
    /// Order actions shared by the order screens.
    /// </summary>
    public static class Orders
    {
        /// <summary>
        /// Prints the order's Order.rdlc, filled as the OrderPrint preview fills it, on the
        /// default printer as the receipts are; the loader the caller opened tells what is going
        /// on meanwhile.
        /// </summary>
        public static void PrintOrder(OrderHeader header, dynamic loader)
        {
            loader.SetDescription("Printing Order ...");
            Session.SetFlashVariable("ReprintViewSalesNumber", header.mvtNumber.ToString());
            LocalReport report = new LocalReport();
            Forms.Transactions.OrderPrint.OrderPrint.FillOrderReport(report, loader);
            new SolleRia.PrintReport().PrintToPrinter(report, "");
        }
    }
}
