/*
 * Holds a company's identity, contact, registration, VAT and currency settings as a plain settable
 * object whose constructor fills every string with empty text and every number with zero.
 */
namespace POSSPRO_Models
{
    public class Company
    {
        public long id { get; set; }
        public string name { get; set; }
        public string visibility { get; set; }
        public string address { get; set; }
        public string telephone { get; set; }
        public string fax { get; set; }
        public string email { get; set; }
        public string activity { get; set; }
        public string capital { get; set; }
        public string commercialRegistrationNum { get; set; }
        public string vatRegistrationNum { get; set; }
        public double vatRate { get; set; }
        /// <summary>
        /// Nullable, so a rate can be absent, yet the constructor starts it at 0 rather than null.
        /// </summary>
        public double? creditNoteVATRate { get; set; }
        /// <summary>
        /// These from and till bounds are plain strings; nothing here parses or checks them.
        /// </summary>
        public string creditNoteVATFrom { get; set; }
        public string creditNoteVATTill { get; set; }
        public long localCurrency { get; set; }
        public long secondaryCurrency { get; set; }

        /// <summary>
        /// Empty strings keep a new instance free of null text until a caller assigns null.
        /// </summary>
        public Company()
        {
            name = "";
            visibility = "";
            address = "";
            telephone = "";
            fax = "";
            email = "";
            activity = "";
            capital = "";
            commercialRegistrationNum = "";
            vatRegistrationNum = "";
            creditNoteVATFrom = "";
            creditNoteVATTill = "";
            localCurrency = 0;
            secondaryCurrency = 0;

            id = 0;
            vatRate = 0;
            creditNoteVATRate = 0;
        }
    }
}
