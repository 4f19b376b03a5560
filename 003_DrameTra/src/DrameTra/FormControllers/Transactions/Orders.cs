using EVBEVEL;
using LorroNia;
using POSSPRO_Models;

namespace DrameTra.FormControllers.Transactions
{
    /// <summary>
    /// Order actions shared by the order screens.
    /// </summary>
    public static class Orders
    {
        /// <summary>
        /// Shows the order's print layout, from which it is printed; the loader the caller opened
        /// tells what is going on meanwhile.
        /// </summary>
        public static void PrintOrder(OrderHeader header, dynamic loader)
        {
            loader.SetDescription("Printing Order ...");
            Session.SetFlashVariable("ReprintViewSalesNumber", header.mvtNumber.ToString());
            UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.OrderPrint.OrderPrint", null, false, true);
        }
    }
}
