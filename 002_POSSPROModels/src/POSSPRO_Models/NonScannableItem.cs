/*
 * Plain data record for a non-scannable item with ids, code, description, unitPriceLC, vatRate,
 * notes and a toSync value.
 */
namespace POSSPRO_Models
{
     public class NonScannableItem
    {
        public long id { get; set; }
        public long company_id {get;set;}
        public long item_id { get; set; }
        public string itemCode { get; set; }
        public string description { get; set; }
        public double unitPriceLC { get; set; }
        public double vatRate { get; set; }
        public string notes { get; set; }
        public string toSync { get; set; }
        
        /// <summary>
        /// Sets ids and numbers to zero and every string to empty rather than null, so a new
        /// instance's string fields can be read without null checks.
        /// </summary>
        public NonScannableItem()
        {
            id = 0;
            company_id = 0;
            item_id = 0;
            unitPriceLC = 0d;
            vatRate = 0d;
            itemCode = "";
            description = "";
            notes = "";
            toSync = "";
        }
    }
} 
