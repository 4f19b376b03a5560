/*
 * Opens the cash drawer by printing a small report. Printing runs on a background task, so the
 * caller does not wait for the printer.
 */
using System.Threading.Tasks;
using Microsoft.Reporting.WinForms;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Reflection;

namespace SolleRia
{

    public static class Drawer
    {

        public static void OpenDrawer(bool printOpenDrawerLog)
        {

            try
            {
                LocalReport report = new LocalReport();
				// true selects OpenDrawer.rdlc, false selects OpenDrawer2.rdlc.
				report.ReportPath = @printOpenDrawerLog ? "Reports\\Transactions\\Sales\\OpenDrawer.rdlc" : "Reports\\Transactions\\Sales\\OpenDrawer2.rdlc";

                // An error inside the task is only logged. The outer catch covers setup failures
                // only, so a print failure shows no message box.
                Task.Run(() =>
                {
                    try
                    {
                        PrintReport printReport = new PrintReport();
                        printReport.PrintToPrinter(report, "");
                    }
                    catch (Exception w)
                    {
                        Log.LogError(w);
                    }
                });
            }
            catch (Exception w)
            {
                Log.LogError(w);
                Message.Show(null, w.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
            }
        }




    }
}
