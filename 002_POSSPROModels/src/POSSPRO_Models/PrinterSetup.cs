/*
 * Holds one printer's setup as plain settable properties; the constructor starts strings as empty
 * text rather than null, and numbers at zero.
 */
namespace POSSPRO_Models
{
    public class PrinterSetup
    {
        public long id { get; set; }
        public string printerName { get; set; }
        public long printerType { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Kept as a string, not a bool, so it starts empty.
        /// </summary>
        public string enabled { get; set; }

        public PrinterSetup()
        {
            id = 0;
            printerName = "";
            printerType = 0;
            description = "";
            enabled = "";
        }
    }
}
