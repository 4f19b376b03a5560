/*
 * A plain data record of settable properties for a held sale, with its lines kept as one
 * serialized string and every field given a default by the constructor.
 */
using System;

namespace POSSPRO_Models
{
    public class SnackSalesHold
    {
        public Int64 id { get; set; }
        public string description { get; set; }
        public string jsonSerializedSalesLines { get; set; }
        public string notes { get; set; }
        public string salesType { get; set; }
        public Int64 orderNumber { get; set; }
        public string status { get; set; }
        public string time { get; set; }
        public double total { get; set; }
        public double taxTotal { get; set; }
        public string modified { get; set; }
        
        /// <summary>
        /// Every string property starts empty rather than null; the numeric ones would be zero
        /// anyway by C# defaults.
        /// </summary>
        public SnackSalesHold() {
            id = 0;
            orderNumber = 0;
            total = 0.0;
            taxTotal = 0.0;
            description = "";
            jsonSerializedSalesLines = "";
            notes = "";
            salesType = "";
            status = "";
            time = "";
            modified = "";
        }
    }
}
