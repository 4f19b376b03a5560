// Stand-in for Microsoft ReportViewer (Microsoft.Reporting.WinForms), which the NuGet mirror does
// not serve: the data handed to a report's datasets.
using System.Collections.ObjectModel;
using System.Data;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Data for the dataset of the same Name in the report definition. Value is a DataTable or
    /// any list of objects (their public properties are the columns).
    /// </summary>
    public class ReportDataSource
    {
        public ReportDataSource()
        {
        }

        public ReportDataSource(string name, DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
        internal ReportDataSourceCollection()
        {
        }
    }
}
