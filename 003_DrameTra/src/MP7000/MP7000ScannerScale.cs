using Interop.CoreScanner;
using LorroNia;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace MP7000
{
    /// <summary>
    /// The Zebra MP7000 scanner-scale, driven through the CoreScanner SDK. Scanned barcodes go to
    /// the open Sales window as if typed; the scale is read on request. Results are left in
    /// Session for the forms: session variable MP7000EnableStatus (the SDK status of the last
    /// enable, "0" = enabled) and, after each performReadWeight, the flash variables
    /// ZebraDecodedStatus ("S" stable, "U" unstable, "F" no usable reading), ZebraDecodedWeight
    /// and ZebraDecodedUnit ("English" for pounds, "kg" for metric).
    /// </summary>
    public class MP7000ScannerScale
    {
        // CoreScanner SDK values (from the SDK documentation).
        private const short ScannerTypeAll = 1;
        private const int StatusSuccess = 0;
        private const int RegisterForEvents = 1001;
        private const int DeviceScanDisable = 2013;
        private const int DeviceScanEnable = 2014;
        private const int ScaleReadWeight = 7000;
        private const int SubscribeBarcode = 1;
        private const int MaxScanners = 255;

        private readonly CCoreScannerClass coreScanner = new CCoreScannerClass();
        private string scannerId = "";

        /// <summary>
        /// Opens the SDK for every scanner type and subscribes to barcode events.
        /// </summary>
        public MP7000ScannerScale()
        {
            try
            {
                coreScanner.BarcodeEvent += OnBarcodeEvent;
                coreScanner.Open(0, new short[] { ScannerTypeAll }, 1, out int status);
                if (status != StatusSuccess)
                {
                    Log.LogWarning("CoreScanner could not be opened, status " + status);
                    return;
                }
                string inXml = "<inArgs><cmdArgs><arg-int>1</arg-int><arg-int>" + SubscribeBarcode + "</arg-int></cmdArgs></inArgs>";
                coreScanner.ExecCommand(RegisterForEvents, ref inXml, out string outXml, out status);
                if (status != StatusSuccess)
                    Log.LogWarning("CoreScanner barcode events not registered, status " + status);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Finds the attached scanners and keeps the first one's id for the later commands.
        /// </summary>
        public void performGetScanner()
        {
            try
            {
                coreScanner.GetScanners(out short count, new int[MaxScanners], out string outXml, out int status);
                scannerId = status == StatusSuccess && count > 0
                    ? XElement.Parse(outXml).Descendants("scannerID").Select(e => e.Value.Trim()).FirstOrDefault() ?? ""
                    : "";
                if (scannerId == "")
                    Log.LogWarning("No Zebra MP7000 scanner found, status " + status);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Enables scanning; the status is kept in the MP7000EnableStatus session variable, which
        /// the scale form needs at "0" before it reads weights.
        /// </summary>
        public void OnEnableScanner()
        {
            Session.SetSessionVariable("MP7000EnableStatus", Execute(DeviceScanEnable, out string outXml).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Stops barcodes reaching the sale (while an item is weighed); the scale still answers
        /// and MP7000EnableStatus is left as it is.
        /// </summary>
        public void OnDisableScanner()
        {
            Execute(DeviceScanDisable, out string outXml);
        }

        public void Disconnect()
        {
            try
            {
                coreScanner.BarcodeEvent -= OnBarcodeEvent;
                coreScanner.Close(0, out int status);
                scannerId = "";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Reads the scale once and leaves the reading in the ZebraDecoded* flash variables.
        /// </summary>
        public void performReadWeight()
        {
            string status = "F", weight = "0", unit = "";
            try
            {
                if (Execute(ScaleReadWeight, out string outXml) == StatusSuccess)
                {
                    XElement reading = XElement.Parse(outXml);
                    // Scale status 4 = weight moving, 5 = stable zero, 6 = stable weight; others
                    // (not ready, over limit, under zero) give no usable reading.
                    switch ((string)reading.Descendants("status").FirstOrDefault())
                    {
                        case "4": status = "U"; break;
                        case "5":
                        case "6": status = "S"; break;
                    }
                    if (double.TryParse((string)reading.Descendants("weight").FirstOrDefault(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                        weight = value.ToString(CultureInfo.CurrentCulture);
                    string mode = ((string)reading.Descendants("weight_mode").FirstOrDefault() ?? "").Trim();
                    unit = mode == "Metric" ? "kg" : mode;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                status = "F";
            }
            Session.SetFlashVariable("ZebraDecodedStatus", status);
            Session.SetFlashVariable("ZebraDecodedWeight", weight);
            Session.SetFlashVariable("ZebraDecodedUnit", unit);
        }

        private int Execute(int opcode, out string outXml)
        {
            outXml = "";
            try
            {
                string inXml = "<inArgs><scannerID>" + scannerId + "</scannerID></inArgs>";
                coreScanner.ExecCommand(opcode, ref inXml, out outXml, out int status);
                return status;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return -1;
            }
        }

        /// <summary>
        /// The label arrives as hex bytes ("0x30 0x31 ..."); the decoded text and its symbology
        /// (datatype) go to the open Sales window on the UI thread.
        /// </summary>
        private void OnBarcodeEvent(short eventType, ref string scanData)
        {
            try
            {
                XElement data = XElement.Parse(scanData);
                string symbology = ((string)data.Descendants("datatype").FirstOrDefault() ?? "").Trim();
                byte[] bytes = ((string)data.Descendants("datalabel").FirstOrDefault() ?? "")
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(b => Convert.ToByte(b, 16)).ToArray();
                string barcode = Encoding.ASCII.GetString(bytes).Trim();
                if (barcode == "" || Application.Current == null)
                    return;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DrameTra.Forms.Transactions.Sales.Sales sale = Application.Current.Windows.OfType<DrameTra.Forms.Transactions.Sales.Sales>().FirstOrDefault(w => w.IsVisible);
                    if (sale != null)
                        sale.SimulateScannerItemFilled(barcode, symbology);
                }));
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }
    }
}
