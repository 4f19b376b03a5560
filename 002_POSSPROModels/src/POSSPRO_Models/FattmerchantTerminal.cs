/*
 * Holds one payment terminal's record as settable string fields plus a default flag, with each
 * string starting empty rather than null.
 */
namespace POSSPRO_Models
{
    public class FattmerchantTerminal
    {
        public string id { get; set; }
        public string nickname { get; set; }
        public string status_port { get; set; }
        public string serial { get; set; }
        public string type { get; set; }
        public string model { get; set; }
        public bool isDefault { get; set; }
        public string register_num { get; set; }

        public FattmerchantTerminal()
        {
            id = "";
            nickname = "";
            status_port = "";
            serial = "";
            type = "";
            model = "";
            register_num = "";
            // Every new instance counts as the default terminal until a caller sets this false.
            isDefault = true;
        }
    }
}
