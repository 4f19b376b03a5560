// Stand-in for OS2Dll.ComPlus, the vendor driver of the ACS-15-JZ(S) serial scale, which is not on
// NuGet. It reads the scale's continuous weight output from a serial port (8 data bits, no parity,
// 1 stop bit), one frame per line such as "ST,GS,+0001.250kg" (status ST stable, US unstable,
// OL overload; gross/net field optional; sign; weight; unit), and answers GetWeight with
// "status,sign,weight,unit", e.g. "S, ,0001.250,kg" or "U,-,0.120,kg".
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;

namespace OS2Dll
{
    public class ComPlus
    {
        /// <summary>
        /// A reading older than this is no longer reported; GetWeight then answers a failure.
        /// </summary>
        private static readonly TimeSpan ReadingLifetime = TimeSpan.FromSeconds(1);

        private static readonly Regex Frame = new Regex(
            @"(?<status>ST|US|OL)\s*,\s*(?:(?:GS|NT|TR)\s*,?\s*)?(?<sign>[+-])?\s*(?<weight>\d+(?:\.\d+)?)\s*(?<unit>kg|lb|oz|g)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private SerialPort port;
        private readonly StringBuilder pending = new StringBuilder();
        private string lastReading;
        private DateTime lastReadingTime;
        private string lastUnit = "kg";

        /// <summary>
        /// Opens the serial port (e.g. "COM3") at the given speed. Returns 0 when open, -1 when
        /// the port cannot be opened.
        /// </summary>
        public int Open(string portName, int baud)
        {
            Close();
            try
            {
                port = new SerialPort(portName, baud, Parity.None, 8, StopBits.One);
                port.Open();
                return 0;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is InvalidOperationException)
            {
                port?.Dispose();
                port = null;
                return -1;
            }
        }

        /// <summary>
        /// Returns the latest weight frame the scale sent as "status,sign,weight,unit": status S
        /// (stable), U (unstable) or O (overload); sign " " or "-". When the port is not open or
        /// no frame came within the last second, it returns status F with weight 0.
        /// </summary>
        public string GetWeight()
        {
            if (port == null || !port.IsOpen)
            {
                return Failure();
            }

            try
            {
                pending.Append(port.ReadExisting());
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is TimeoutException)
            {
                return Failure();
            }

            // Only complete lines are parsed; an unfinished frame waits for the next call.
            string buffered = pending.ToString();
            int lastLineEnd = buffered.LastIndexOfAny(new[] { '\r', '\n' });
            if (lastLineEnd >= 0)
            {
                string[] lines = buffered.Substring(0, lastLineEnd).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                pending.Remove(0, lastLineEnd + 1);
                for (int i = lines.Length - 1; i >= 0; i--)
                {
                    Match match = Frame.Match(lines[i]);
                    if (match.Success)
                    {
                        lastUnit = match.Groups["unit"].Value.ToLowerInvariant();
                        lastReading = match.Groups["status"].Value.Substring(0, 1).ToUpperInvariant() + ","
                            + (match.Groups["sign"].Value == "-" ? "-" : " ") + ","
                            + match.Groups["weight"].Value + ","
                            + lastUnit;
                        lastReadingTime = DateTime.UtcNow;
                        break;
                    }
                }
            }
            else if (pending.Length > 4096)
            {
                // No line end in a long stretch: not this scale's output; drop it.
                pending.Clear();
            }

            if (lastReading != null && DateTime.UtcNow - lastReadingTime <= ReadingLifetime)
            {
                return lastReading;
            }
            return Failure();
        }

        /// <summary>
        /// Closes the port; does nothing when it is not open.
        /// </summary>
        public void Close()
        {
            if (port != null)
            {
                try
                {
                    port.Close();
                }
                catch (IOException)
                {
                }
                port.Dispose();
                port = null;
            }
            pending.Clear();
            lastReading = null;
        }

        private string Failure()
        {
            return "F, ,0," + lastUnit;
        }
    }
}
