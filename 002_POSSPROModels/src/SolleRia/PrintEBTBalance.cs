using System;
using Microsoft.Reporting.WinForms;
using System.Threading.Tasks;
using LorroNia;
using POSSPRO_Notifications;

namespace SolleRia
{
    public static class PrintEBTBalance
    {
        public static void PrintReceipt(string EbtBalanceString)
        {
            // Relative report path resolves against the process working directory.
            var report = new LocalReport
            {
                ReportPath = @"Reports\Transactions\Sales\EbtBalance.rdlc"
            };

            PrintParameters.SendParameterToReport("EbtBalanceString", EbtBalanceString, report);
            // Printing runs on a thread-pool task, so this method returns before printing finishes;
            // a print exception is logged and shown by the continuation.
            Task.Run(() =>
            {
                var o = new PrintReport();
                o.PrintToPrinter(report, "");
            }).ContinueWith(t =>
            {
                Exception taskEx = t.Exception.InnerException ?? t.Exception;
                Log.LogError(taskEx);
                Message.Show(null, taskEx.ToString(), "TELBEVIO ERROR - " + nameof(PrintReceipt));
            }, TaskContinuationOptions.OnlyOnFaulted);
        } 
    }
}
