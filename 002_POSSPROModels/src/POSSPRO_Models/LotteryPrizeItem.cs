/*
 * Holds one lottery prize record that ties an item and an account to a company, with a text item
 * type.
 */
namespace POSSPRO_Models
{
    public class LotteryPrizeItem
    {
        public long id {  get; set; }
        public long company_id {  get; set; }
        public long item_id {  get; set; }
        public long account_id {  get; set; }
        public string itemType { get; set; }

        /// <summary>
        /// Starts every id at zero and itemType at an empty string rather than null.
        /// </summary>
        public LotteryPrizeItem()
        {
            id = 0 ;
            company_id = 0 ;
            item_id = 0 ;
            account_id = 0 ;
            itemType = "";
        }
    }
}
