// Stand-in for the Zebra CoreScanner SDK (COM scanner/scale driver, interop assembly
// Interop.CoreScanner), which is not on NuGet and cannot run here. The namespace is the one the
// project's files import (Interop.CoreScanner). No device is ever attached to this stand-in: the
// SDK opens and closes, but every command fails with status 1 and no event is ever raised.
namespace Interop.CoreScanner
{
    /// <summary>
    /// Raised for a decoded barcode: eventType, then the scan data as XML.
    /// </summary>
    public delegate void BarcodeEventHandler(short eventType, ref string scanData);

    public class CCoreScannerClass
    {
        private bool opened;

        // No scanner is attached, so no barcode is ever raised: a handler is not kept.
        public event BarcodeEventHandler BarcodeEvent { add { } remove { } }

        /// <summary>
        /// Opens the SDK for the given scanner types. status 0 = opened.
        /// </summary>
        public void Open(int appHandle, short[] scannerTypes, short numberOfScannerTypes, out int status)
        {
            if (scannerTypes == null || numberOfScannerTypes < 1 || numberOfScannerTypes > scannerTypes.Length)
            {
                status = 1;
                return;
            }
            opened = true;
            status = 0;
        }

        /// <summary>
        /// Closes the SDK. status 0 = closed, 1 = it was not open.
        /// </summary>
        public void Close(int appHandle, out int status)
        {
            status = opened ? 0 : 1;
            opened = false;
        }

        /// <summary>
        /// Lists the attached scanners (their ids in scannerIdList, details as XML). None is ever
        /// attached here: 0 scanners, status 0 when the SDK is open, 1 when it is not.
        /// </summary>
        public void GetScanners(out short numberOfScanners, int[] scannerIdList, out string outXml, out int status)
        {
            numberOfScanners = 0;
            outXml = "<scanners></scanners>";
            status = opened ? 0 : 1;
        }

        /// <summary>
        /// Runs a command (opcode) with its XML arguments. There is no scanner behind this
        /// stand-in, so every command fails: status 1 and an empty outXml.
        /// </summary>
        public void ExecCommand(int opcode, ref string inXml, out string outXml, out int status)
        {
            outXml = "";
            status = 1;
        }
    }
}
