// Stand-in for Microsoft ReportViewer (Microsoft.Reporting.WinForms), which the NuGet mirror does
// not serve: report parameters as the callers set and query them.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A value (or values) for a parameter declared in the report definition.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter()
        {
            Values = new List<string>();
        }

        public ReportParameter(string name, string[] values)
            : this()
        {
            Name = name;
            if (values != null)
            {
                Values.AddRange(values);
            }
        }

        public string Name { get; set; }

        public List<string> Values { get; private set; }
    }

    /// <summary>
    /// A parameter declared in the report definition.
    /// </summary>
    public class ReportParameterInfo
    {
        internal ReportParameterInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class ReportParameterInfoCollection : ReadOnlyCollection<ReportParameterInfo>
    {
        internal ReportParameterInfoCollection(IList<ReportParameterInfo> parameters)
            : base(parameters)
        {
        }
    }
}
