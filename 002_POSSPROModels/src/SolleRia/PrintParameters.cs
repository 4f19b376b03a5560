using System;
using System.Linq;
using Microsoft.Reporting.WinForms;

namespace SolleRia
{
    /// <summary>
    /// Report parameter helpers for the receipts printed from this library (the program's own
    /// copy is EVBEVEL.UIReportHelper, which this project cannot see).
    /// </summary>
    public static class PrintParameters
    {
        /// <summary>
        /// Sets the named parameter to one value. The name is not checked against the report.
        /// </summary>
        public static void SendParameterToReport(string name, string value, LocalReport report)
        {
            ReportParameter parameter = new ReportParameter();
            parameter.Name = name;
            parameter.Values.Add(value);

            report.SetParameters(parameter);
        }

        /// <summary>
        /// Replaces the value of a parameter the report defines; an unknown name throws
        /// ArgumentException.
        /// </summary>
        public static void EditParameterInReport(string name, string value, LocalReport report)
        {
            ReportParameterInfo parameterFound = report.GetParameters().FirstOrDefault(p => p.Name == name);

            if (parameterFound == null)
            {
                throw new ArgumentException("Parameter " + name + " not found in the report.");
            }

            report.SetParameters(new ReportParameter(parameterFound.Name, new string[] { value }));
        }
    }
}
