using System;
using System.Linq;
using Microsoft.Reporting.WinForms;

namespace EVBEVEL
{
    public class UIReportHelper
    {
        /// <summary>
        /// Passes exactly one value for the named parameter. The name is not checked against the
        /// report first.
        /// </summary>
        public static void SendParameterToReport(string name, string value, LocalReport report)
        {
            ReportParameter param = new ReportParameter();
            param.Name = name;
            param.Values.Add(value);

            report.SetParameters(param);
        }


        /// <summary>
        /// Unlike SendParameterToReport, this checks that the report defines the parameter. The
        /// name match is case-sensitive, and an unknown name throws ArgumentException.
        /// </summary>
        public static void EditParameterInReport(string parameter_name, string new_parameter_value, LocalReport report)
        {
            // Find the parameter by its name
            ReportParameterInfo parameter_found = report.GetParameters().FirstOrDefault(p => p.Name == parameter_name);

            // Check if the parameter was found
            if (parameter_found != null)
            {
                // Set a new value for the parameter
                ReportParameter parameter_updated = new ReportParameter(parameter_found.Name, new string[] { new_parameter_value });

                // Update the local report parameter
                report.SetParameters(parameter_updated);
            }
            else
            {
                // Handle the case where the parameter is not found
                throw new ArgumentException("Parameter " + parameter_name + " not found in the report.");
            }
        }
    }
}
