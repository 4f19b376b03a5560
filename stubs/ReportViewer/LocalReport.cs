// Stand-in for Microsoft ReportViewer (Microsoft.Reporting.WinForms), which the NuGet mirror does
// not serve: a local report. It is not a report renderer: it loads the .rdlc definition (file or
// embedded resource) to know the declared parameters, datasets, page size and external images, and
// renders plain pages listing the parameter values and the data rows, as EMF or raster images.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Gives the stream that one rendered page is written to.
    /// </summary>
    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    /// <summary>
    /// Something the report could not do as the definition asks, reported by Render.
    /// </summary>
    public class Warning
    {
    }

    public class LocalReport
    {
        private string reportPath;
        private string reportEmbeddedResource;
        private Assembly resourceAssembly;
        private XElement definition;

        /// <summary>
        /// Values set so far, in the order they were first set.
        /// </summary>
        private readonly List<ReportParameter> parameterValues = new List<ReportParameter>();

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public ReportDataSourceCollection DataSources { get; private set; }

        /// <summary>
        /// Images whose source is External in the definition (logo and footer file URIs) are drawn
        /// only when this is true.
        /// </summary>
        public bool EnableExternalImages { get; set; }

        /// <summary>
        /// File of the .rdlc definition; a relative path is taken from the current directory.
        /// Backslashes are accepted on any system.
        /// </summary>
        public string ReportPath
        {
            get { return reportPath; }
            set
            {
                reportPath = value;
                reportEmbeddedResource = null;
                resourceAssembly = null;
                definition = null;
            }
        }

        /// <summary>
        /// Manifest resource name of the .rdlc definition, looked up in the assembly that sets it.
        /// </summary>
        public string ReportEmbeddedResource
        {
            get { return reportEmbeddedResource; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                reportEmbeddedResource = value;
                resourceAssembly = Assembly.GetCallingAssembly();
                reportPath = null;
                definition = null;
            }
        }

        public void SetParameters(ReportParameter parameter)
        {
            SetParameters(new[] { parameter });
        }

        /// <summary>
        /// Stores the values. Every name must be declared in the definition, otherwise an
        /// ArgumentException is thrown and none of the values is stored.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            List<ReportParameter> list = parameters.ToList();
            HashSet<string> declared = new HashSet<string>(DeclaredParameters().Select(p => (string)p.Attribute("Name")));
            foreach (ReportParameter parameter in list)
            {
                if (parameter == null || parameter.Name == null || !declared.Contains(parameter.Name))
                {
                    throw new ArgumentException("An attempt was made to set a report parameter '" + (parameter == null ? null : parameter.Name) + "' that is not defined in this report.");
                }
            }

            foreach (ReportParameter parameter in list)
            {
                ReportParameter copy = new ReportParameter(parameter.Name, parameter.Values.ToArray());
                int index = parameterValues.FindIndex(p => p.Name == parameter.Name);
                if (index >= 0)
                {
                    parameterValues[index] = copy;
                }
                else
                {
                    parameterValues.Add(copy);
                }
            }
        }

        /// <summary>
        /// The parameters declared in the definition, in their declared order.
        /// </summary>
        public ReportParameterInfoCollection GetParameters()
        {
            return new ReportParameterInfoCollection(DeclaredParameters().Select(p => new ReportParameterInfo((string)p.Attribute("Name"))).ToList());
        }

        /// <summary>
        /// Renders every page into a stream got from createStream. format "Image" takes the page
        /// format from deviceInfo's OutputFormat (EMF, the default, or PNG, BMP, JPEG, GIF, TIFF);
        /// format "EMF" is the same as Image with EMF. deviceInfo may also give PageWidth,
        /// PageHeight, MarginTop/Left/Right/Bottom (e.g. "3in") and DpiX/DpiY for raster pages.
        /// Streams are left open and positioned at their end.
        /// </summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            if (createStream == null)
            {
                throw new ArgumentNullException("createStream");
            }

            XElement device = string.IsNullOrWhiteSpace(deviceInfo) ? new XElement("DeviceInfo") : XElement.Parse(deviceInfo);
            string outputFormat;
            if (string.Equals(format, "Image", StringComparison.OrdinalIgnoreCase))
            {
                outputFormat = ((string)Child(device, "OutputFormat") ?? "EMF").Trim().ToUpperInvariant();
            }
            else if (string.Equals(format, "EMF", StringComparison.OrdinalIgnoreCase))
            {
                outputFormat = "EMF";
            }
            else
            {
                throw new ArgumentException("Rendering format '" + format + "' is not supported; use Image or EMF.");
            }

            List<Warning> warningList = new List<Warning>();
            using (ReportLayout layout = CreateLayout(device, warningList))
            {
                float dpiX = ParseFloat((string)Child(device, "DpiX"), 96f);
                float dpiY = ParseFloat((string)Child(device, "DpiY"), 96f);
                for (int page = 0; page < layout.PageCount; page++)
                {
                    string name = ReportName() + (page == 0 ? "" : "_" + (page + 1).ToString(CultureInfo.InvariantCulture));
                    layout.WritePage(page, outputFormat, dpiX, dpiY, (extension, mimeType) => createStream(name, extension, null, mimeType, true));
                }
            }
            warnings = warningList.ToArray();
        }

        /// <summary>
        /// Lays out the report: checks the definition against the values and data given, then
        /// builds the pages. deviceInfo may override the page size and margins.
        /// </summary>
        internal ReportLayout CreateLayout(XElement deviceInfo, List<Warning> warnings)
        {
            XElement report = Definition();

            List<XElement> dataSets = report.Descendants().Where(e => e.Name.LocalName == "DataSet" && e.Attribute("Name") != null).ToList();
            foreach (XElement dataSet in dataSets)
            {
                string dataSetName = (string)dataSet.Attribute("Name");
                if (!DataSources.Any(ds => ds != null && ds.Name == dataSetName))
                {
                    throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + dataSetName + "'.");
                }
            }

            // Values set before a different definition was chosen must still be declared.
            HashSet<string> declaredNames = new HashSet<string>(DeclaredParameters().Select(p => (string)p.Attribute("Name")));
            foreach (ReportParameter value in parameterValues)
            {
                if (!declaredNames.Contains(value.Name))
                {
                    throw new ArgumentException("An attempt was made to set a report parameter '" + value.Name + "' that is not defined in this report.");
                }
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (XElement declared in DeclaredParameters())
            {
                string parameterName = (string)declared.Attribute("Name");
                ReportParameter set = parameterValues.FirstOrDefault(p => p.Name == parameterName);
                if (set != null)
                {
                    values[parameterName] = string.Join(", ", set.Values);
                }
                else
                {
                    XElement defaultValue = declared.Elements().FirstOrDefault(e => e.Name.LocalName == "DefaultValue");
                    values[parameterName] = defaultValue == null ? "" : string.Join(", ", defaultValue.Descendants().Where(e => e.Name.LocalName == "Value").Select(e => e.Value));
                    if (defaultValue == null)
                    {
                        warnings.Add(new Warning()); // the parameter has no value
                    }
                }
            }

            ReportLayout layout = new ReportLayout(
                PageSize(report, deviceInfo, "PageWidth", 8.5f * 72f),
                PageSize(report, deviceInfo, "PageHeight", 11f * 72f),
                PageSize(report, deviceInfo, "LeftMargin", "MarginLeft", 0f),
                PageSize(report, deviceInfo, "TopMargin", "MarginTop", 0f),
                PageSize(report, deviceInfo, "RightMargin", "MarginRight", 0f),
                PageSize(report, deviceInfo, "BottomMargin", "MarginBottom", 0f));

            try
            {
                foreach (string imagePath in ExternalImages(report, values, warnings))
                {
                    layout.AddImage(imagePath, warnings);
                }

                layout.AddText(ReportName(), true);
                layout.AddText("", false);
                foreach (XElement declared in DeclaredParameters())
                {
                    string parameterName = (string)declared.Attribute("Name");
                    layout.AddText(parameterName + ": " + values[parameterName], false);
                }

                foreach (XElement dataSet in dataSets)
                {
                    string dataSetName = (string)dataSet.Attribute("Name");
                    ReportDataSource source = DataSources.Last(ds => ds != null && ds.Name == dataSetName);
                    string[] columns;
                    List<string[]> rows = DataRows.Read(source.Value, out columns);

                    layout.AddText("", false);
                    layout.AddText(dataSetName, true);
                    layout.AddText(string.Join(" | ", columns), true);
                    foreach (string[] row in rows)
                    {
                        layout.AddText(string.Join(" | ", row), false);
                    }
                    if (rows.Count == 0)
                    {
                        layout.AddText("(no rows)", false);
                    }
                }
            }
            catch
            {
                layout.Dispose();
                throw;
            }
            return layout;
        }

        /// <summary>
        /// Files of the images whose Source is External: their Value is a literal path/URI or
        /// "=Parameters!name.Value". They are listed only when EnableExternalImages is true.
        /// </summary>
        private IEnumerable<string> ExternalImages(XElement report, Dictionary<string, string> values, List<Warning> warnings)
        {
            List<string> paths = new List<string>();
            foreach (XElement image in report.Descendants().Where(e => e.Name.LocalName == "Image"))
            {
                XElement source = image.Elements().FirstOrDefault(e => e.Name.LocalName == "Source");
                XElement value = image.Elements().FirstOrDefault(e => e.Name.LocalName == "Value");
                if (source == null || value == null || source.Value.Trim() != "External")
                {
                    continue;
                }

                if (!EnableExternalImages)
                {
                    warnings.Add(new Warning()); // external images are not enabled: the image is not shown
                    continue;
                }

                string expression = value.Value.Trim();
                string location = expression;
                if (expression.StartsWith("=Parameters!", StringComparison.Ordinal) && expression.EndsWith(".Value", StringComparison.Ordinal))
                {
                    string parameterName = expression.Substring("=Parameters!".Length, expression.Length - "=Parameters!".Length - ".Value".Length);
                    if (!values.TryGetValue(parameterName, out location))
                    {
                        warnings.Add(new Warning()); // the image names a report parameter that is not declared
                        continue;
                    }
                }
                else if (expression.StartsWith("=", StringComparison.Ordinal))
                {
                    warnings.Add(new Warning()); // an image expression this report processor does not evaluate
                    continue;
                }
                paths.Add(location);
            }
            return paths;
        }

        private IEnumerable<XElement> DeclaredParameters()
        {
            return Definition().Descendants().Where(e => e.Name.LocalName == "ReportParameter" && e.Attribute("Name") != null);
        }

        /// <summary>
        /// Loads the definition once per ReportPath/ReportEmbeddedResource.
        /// </summary>
        private XElement Definition()
        {
            if (definition != null)
            {
                return definition;
            }

            if (!string.IsNullOrEmpty(reportPath))
            {
                string path = Path.GetFullPath(reportPath.Replace('\\', Path.DirectorySeparatorChar));
                definition = XDocument.Load(path).Root;
            }
            else if (!string.IsNullOrEmpty(reportEmbeddedResource))
            {
                using (Stream stream = resourceAssembly.GetManifestResourceStream(reportEmbeddedResource))
                {
                    if (stream == null)
                    {
                        throw new InvalidOperationException("The report definition '" + reportEmbeddedResource + "' is not an embedded resource of " + resourceAssembly.GetName().Name + ".");
                    }
                    definition = XDocument.Load(stream).Root;
                }
            }
            else
            {
                throw new InvalidOperationException("The report definition for report '' has not been specified.");
            }
            return definition;
        }

        private string ReportName()
        {
            if (!string.IsNullOrEmpty(reportPath))
            {
                return Path.GetFileNameWithoutExtension(reportPath.Replace('\\', Path.DirectorySeparatorChar));
            }
            if (!string.IsNullOrEmpty(reportEmbeddedResource))
            {
                string withoutExtension = reportEmbeddedResource.EndsWith(".rdlc", StringComparison.OrdinalIgnoreCase)
                    ? reportEmbeddedResource.Substring(0, reportEmbeddedResource.Length - ".rdlc".Length)
                    : reportEmbeddedResource;
                return withoutExtension.Substring(withoutExtension.LastIndexOf('.') + 1);
            }
            return "";
        }

        private static float PageSize(XElement report, XElement deviceInfo, string name, float fallback)
        {
            return PageSize(report, deviceInfo, name, name, fallback);
        }

        /// <summary>
        /// A size in points: deviceInfo's element deviceName first, then the definition's
        /// element rdlName, then fallback.
        /// </summary>
        private static float PageSize(XElement report, XElement deviceInfo, string rdlName, string deviceName, float fallback)
        {
            string text = (string)Child(deviceInfo, deviceName);
            if (text == null)
            {
                XElement element = report.Descendants().FirstOrDefault(e => e.Name.LocalName == rdlName);
                text = element == null ? null : element.Value;
            }
            float points;
            return TryParseSize(text, out points) ? points : fallback;
        }

        /// <summary>
        /// Reads an RDL size such as "8.5in", "2.54cm", "80mm", "12pt" or "1pc" as points.
        /// </summary>
        private static bool TryParseSize(string text, out float points)
        {
            points = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim().ToLowerInvariant();
            string[] units = { "in", "cm", "mm", "pt", "pc" };
            float[] pointsPerUnit = { 72f, 72f / 2.54f, 72f / 25.4f, 1f, 12f };
            for (int i = 0; i < units.Length; i++)
            {
                float number;
                if (text.EndsWith(units[i], StringComparison.Ordinal)
                    && float.TryParse(text.Substring(0, text.Length - units[i].Length).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    points = number * pointsPerUnit[i];
                    return true;
                }
            }
            return false;
        }

        private static float ParseFloat(string text, float fallback)
        {
            float number;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number > 0 ? number : fallback;
        }

        private static XElement Child(XElement parent, string localName)
        {
            return parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
        }
    }
}
