/*
 * Three data holders for a snack sale line. SnackSalesLine holds numeric quantity, price and cost
 * values and owns a sorted set of SnackExtraItem entries, each of which wraps one Item.
 * SnackItemCustomization groups a main Item with category add-ons, a category item, and lists of
 * major selections, default ingredients and quick notes. Each constructor creates its collections
 * and nested objects up front, so none of them is null on a new instance.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace POSSPRO_Models
{
    public class SnackSalesLine
    {
        public Int64 lineNbr { get; set; }
        public Int64 item_id { get; set; }
        public Int64 category_id { get; set; }
        public String UPC { get; set; }
        public String unit { get; set; }
        public String description { get; set; }
        public String giftCardNumber { get; set; }
        public Double qty { get; set; }
        public Double up { get; set; }
        public Boolean taxable { get; set; }
        public Double vatRate { get; set; }
        public Double avCostPriceFc { get; set; }
        public Double avCostPriceLc { get; set; }
        public Double avCostPriceSc { get; set; }
        public String hasChanges { get; set; }

        /// <summary>
        /// Because this is keyed by Int64 and sorted, enumeration returns extras in ascending key
        /// order; calling Add with a key that is already present throws ArgumentException.
        /// </summary>
        public SortedDictionary<Int64, SnackExtraItem> extraItems { get; set; }

        /// <summary>
        /// Only lineNbr, giftCardNumber and extraItems are set here, so UPC, unit, description and
        /// hasChanges start null.
        /// </summary>
        public SnackSalesLine()
        {
            this.lineNbr = 0;
            this.giftCardNumber = "";
            this.extraItems = new SortedDictionary<Int64, SnackExtraItem>();
        }
    }

    public class SnackExtraItem
    {
        public Int64 extraItemLineNbr { get; set; }
        public Int64 extraItemType { get; set; }
        public String extraItemDescription { get; set; }
        public Item extraItem { get; set; }

        public SnackExtraItem()
        {
            // A fresh Item, so extraItem is never null on a new instance.
            extraItem = new Item();
        }
    }

    public class SnackItemCustomization
    {
        public Item mainItem { get; set; }
        /// <summary>
        /// A plain Dictionary, so unlike extraItems the add-ons carry no guaranteed enumeration
        /// order.
        /// </summary>
        public Dictionary<Int64, Item> categoryAddOns { get; set; }
        public SnackItemCategoriesItem snackItemCategoriesItem { get; set; }
        public List<SnackItemCategoriesItemsMajorSelection> itemMajorSelections { get; set; }
        public List<SnackItemCategoriesItemsDefaultIngredient> itemDefaultIngredients { get; set; }
        public List<SnackItemCategoriesItemsQuickNote> itemQuickNotes { get; set; }

        public SnackItemCustomization()
        {
            this.mainItem = new Item();
            this.categoryAddOns = new Dictionary<Int64, Item>();
            this.snackItemCategoriesItem = new SnackItemCategoriesItem();
            this.itemMajorSelections = new List<SnackItemCategoriesItemsMajorSelection>();
            this.itemDefaultIngredients = new List<SnackItemCategoriesItemsDefaultIngredient>();
            this.itemQuickNotes = new List<SnackItemCategoriesItemsQuickNote>();
        }
    }
}
