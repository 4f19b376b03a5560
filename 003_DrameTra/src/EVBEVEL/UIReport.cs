/*
 * Sets one named parameter with a single string value on a local report; each call passes one
 * parameter to SetParameters.
 */
using Microsoft.Reporting.WinForms;

namespace EVBEVEL
{
    public class UIReport
    {
        public static void SendParameterToReport(string parameter_name, string parameter_value, LocalReport report)
        {
            ReportParameter reportParameter = new ReportParameter();
            reportParameter.Name = parameter_name;
            reportParameter.Values.Add(parameter_value);

            report.SetParameters(reportParameter);
        }
    }
}
