/*
 * Holds one configuration record made of plain settable properties, whose constructor gives a new
 * instance empty text, zero numbers and a false barcode flag.
 */
namespace POSSPRO_Models
{

    public class Setting
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long pos_id { get; set; }
        public long register_number { get; set; }
        public long warehouse_id { get; set; }
        public long zone_id { get; set; }
        public long default_cash_group_id { get; set; }
        public long default_cash_client_id { get; set; }
        public long default_client_account_type_id { get; set; }
        public long cost_center_id { get; set; }
        /// <summary>
        /// The constructor never assigns this, so it stays null until set, unlike the other numeric
        /// fields, which start at zero.
        /// </summary>
        public long? default_client_limit { get; set; }
        public string footer_message { get; set; }
        public string address_on_receipt { get; set; }
        public string phone_number_on_receipt { get; set; }
        
        public long sales_number_starting { get; set; }
        public long receipt_logo_left_padding { get; set; }
        /// <summary>
        /// Nullable, but the constructor sets false, so it is null only if a caller assigns null
        /// later.
        /// </summary>
        public bool? show_barcode_on_receipt { get; set; }
        public long gasoline_warehouse_id { get; set; }

        public Setting()
        {
            // The receipt text fields start as empty strings rather than null, so a new instance
            // can be read without null checks on them.
            this.footer_message = "";
            this.address_on_receipt = "";
            this.phone_number_on_receipt  = "";

            this.id = 0;
            this.company_id = 0;
            this.pos_id = 0;
            this.register_number = 0;
            this.warehouse_id = 0;
            this.zone_id = 0;
            this.default_cash_group_id = 0;
            this.default_cash_client_id = 0;
            this.default_client_account_type_id = 0;

            this.sales_number_starting = 0;
            this.receipt_logo_left_padding = 0;
            this.cost_center_id = 0;
            this.gasoline_warehouse_id = 0;
            this.gasoline_warehouse_id = 0;
            this.show_barcode_on_receipt = false;
        }
    }
}
