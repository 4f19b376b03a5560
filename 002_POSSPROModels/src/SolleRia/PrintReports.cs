/*
 * Prints two slips from RDLC reports: an EBT balance receipt and a login slip. Each builds a
 * LocalReport, sets its path and one parameter, then hands printing to a background task. Errors
 * inside that task are only logged. Setup errors are logged and shown in a message box. The login
 * slip prints only when the PrintLoginSlip system preference allows it.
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
    

    public static class PrintReports
    {

        public static void PrintEBTBalanceReceipt(string EbtBalanceString)
        {

            try
            {
                LocalReport report = new LocalReport();
                report.ReportPath = @"Reports\Transactions\Sales\EbtBalance.rdlc";
                // The report receives the balance text unchanged through its EbtBalanceString
                // parameter.
                PrintParameters.SendParameterToReport("EbtBalanceString", EbtBalanceString, report);

                // Running on Task.Run keeps the calling thread free while the printer works. The
                // report object is built fully before the task starts.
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




        public static void PrintLoginSlip()
        {

            try
            {

                // If this lookup yields null, reading preferenceValue throws and the outer catch
                // logs it and shows the error.
                SystemPreference systemPreference = SystemPreferences.LoadRecordByDescription("PrintLoginSlip");
                string printLoginSlipOnLoginPref = systemPreference.preferenceValue;


                // The comparison is exact and case-sensitive, so "Yes" or "YES" skips printing.
                if ("yes" == printLoginSlipOnLoginPref )
                {

                    // Session.user_profile must already be set, because the slip takes the user's
                    // first and last name from it. The date comes from
                    // UIDateTime.FormatDateAndTimeAsString.
                    string loginSlip = @"Login Slip" + Environment.NewLine + "-------------------" + Environment.NewLine + "Date: " + UIDateTime.FormatDateAndTimeAsString( System.DateTime.Now) + Environment.NewLine + "User: " +
                       Session.user_profile.firstName + " " + Session.user_profile.lastName;
                    

                    LocalReport report = new LocalReport();
                    report.ReportPath = @"Reports\Core\LoginSlip.rdlc";
                    PrintParameters.SendParameterToReport("message", loginSlip, report);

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
            }
            catch (Exception w)
            {
                Log.LogError(w);
                Message.Show(null, w.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
            }
        }



    }
}
