using Microsoft.Reporting.WinForms;
using System.Threading.Tasks;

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
            // Printing runs on a thread-pool task, so this method returns before printing finishes
            // and any print exception stays inside the unobserved task.
            Task.Run(() =>
            {
                var o = new PrintReport();
                o.PrintToPrinter(report, "");
            });
        } 
    }
}
