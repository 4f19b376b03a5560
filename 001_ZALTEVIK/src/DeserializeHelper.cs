/*
 * Turns JSON text into model objects from POSSPRO_Models, with one static method per target type,
 * each a single call to Newtonsoft's JsonConvert.DeserializeObject. No method keeps state or
 * checks its input, so all behave alike. A JSON null literal yields null rather than an empty
 * list. Malformed text, or a shape that does not match the target type, throws a Newtonsoft JSON
 * exception to the caller. Properties in the text with no matching member are ignored under
 * default settings. Callers must therefore test the result for null before using it.
 */
using System.Collections.Generic;
using POSSPRO_Models;
using Newtonsoft.Json;

namespace ZALTEVIK {
    /// <summary>
    /// Declared without an access modifier, so the class is internal and reachable only from this
    /// assembly; it has no instance members and is used only through its static methods.
    /// </summary>
    class DeserializeHelper {

        /// <summary>
        /// Expects a JSON array at the top level; a single JSON object is not wrapped into a
        /// one-element list but makes the call throw.
        /// </summary>
        public static List<Company> CompaniesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Company>>(JSON_txt);
        }

        public static List<AccReference> ReferencesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<AccReference>>(JSON_txt);
        }

        /// <summary>
        /// The array elements are read as Client objects, so this list has the same element type as
        /// the single-object Client method further down.
        /// </summary>
        public static List<Client> CashGroupsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Client>>(JSON_txt);
        }

        public static List<Warehouse> WarehousesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Warehouse>>(JSON_txt);
        }

        public static List<Item> ListOfItems(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Item>>(JSON_txt);
        }

        /// <summary>
        /// Each snack category helper below targets one model type, and the caller's choice decides
        /// how the array text is mapped. Picking the wrong one leaves unmatched members at their
        /// defaults rather than raising an error.
        /// </summary>
        public static List<SnackItemCategoriesItemsQuickNote> SnackItemCategoriesItemsQuickNotesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<SnackItemCategoriesItemsQuickNote>>(JSON_txt);
        }

        public static List<SnackItemCategoriesItemsMajorSelection> SnackItemCategoriesItemsMajorSelectionsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<SnackItemCategoriesItemsMajorSelection>>(JSON_txt);
        }

        public static List<SnackItemCategoriesItemsDefaultIngredient> SnackItemCategoriesItemsDefaultIngredientsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<SnackItemCategoriesItemsDefaultIngredient>>(JSON_txt);
        }

        public static List<SnackItemCategoriesItem> SnackItemCategoriesItemsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<SnackItemCategoriesItem>>(JSON_txt);
        }

        public static List<SnackItemCategoriesAddOn> SnackItemCategoriesAddOnsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<SnackItemCategoriesAddOn>>(JSON_txt);
        }

        public static List<SnackItemCategory> SnackItemCategoriesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<SnackItemCategory>>(JSON_txt);
        }

        public static List<PrinterSetup> PrinterSetupsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<PrinterSetup>>(JSON_txt);
        }

        public static List<Zone> ZonesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Zone>>(JSON_txt);
        }

        public static List<Brand> BrandsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Brand>>(JSON_txt);
        }

        public static List<ScmCreditCardAccount> CreditCardAccountsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<ScmCreditCardAccount>>(JSON_txt);
        }

        public static List<Currency> CurrenciesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Currency>>(JSON_txt);
        }

        public static List<Group> GroupsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Group>>(JSON_txt);
        }

        /// <summary>
        /// Reads a whole array of discount matrix rows, whereas ClientDiscount below reads one
        /// matrix object of the same type.
        /// </summary>
        public static List<DiscSellpriceMatrix> DiscountsMatrixData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<DiscSellpriceMatrix>>(JSON_txt);
        }

        public static List<MixAndMatchItem> MixAndMatchData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<MixAndMatchItem>>(JSON_txt);
        }

        public static List<BundleItem> BundlesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<BundleItem>>(JSON_txt);
        }

        public static List<RewardPointsDefinition> RewardPointsDefinitionsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<RewardPointsDefinition>>(JSON_txt);
        }

        public static List<BuyItemGetItem> BuyItemGetItemData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<BuyItemGetItem>>(JSON_txt);
        }

        /// <summary>
        /// Returns a list of allocations, while LoyaltyCard below reads one allocation object from
        /// text of the same kind.
        /// </summary>
        public static List<LoyaltyCardAllocation> LoyaltyCardAllocation(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<LoyaltyCardAllocation>>(JSON_txt);
        }

        public static List<PosOtherPaymentOption> LocalPOSPaymentOptionsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<PosOtherPaymentOption>>(JSON_txt);
        }

        public static List<POSPaySetting> LocalPOSPaymentSettingsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<POSPaySetting>>(JSON_txt);
        }

        public static List<Salesman> SalesmenData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<Salesman>>(JSON_txt);
        }

        public static List<StockParameter> StockParametersData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<StockParameter>>(JSON_txt);
        }

        public static List<SubGroup> SubGroupsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<SubGroup>>(JSON_txt);
        }

        /// <summary>
        /// Gives the same result type through the same conversion as UserProfilesData below, so
        /// either one can be called for user profile arrays.
        /// </summary>
        public static List<UserProfile> UsersProfilesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<UserProfile>>(JSON_txt);
        }

        public static List<User> UsersData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<User>>(JSON_txt);
        }

        public static List<UserProfile> UserProfilesData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<UserProfile>>(JSON_txt);
        }

        public static List<UserPermission> LocalPOSPermissionsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<UserPermission>>(JSON_txt);
        }

        public static List<CashOutAccount> CashoutAccountsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<CashOutAccount>>(JSON_txt);
        }

        /// <summary>
        /// Expects a JSON array of whole numbers; for example, [3,17,42] becomes a three-element
        /// long array, and a JSON null returns a null array.
        /// </summary>
        public static long[] LongIntArray(string JSON_txt) {
            return JsonConvert.DeserializeObject<long[]>(JSON_txt);
        }

        /// <summary>
        /// Reads a flat JSON object into key/value pairs; for example, {"id":"5"} gives one entry
        /// with the key id. The dictionary uses the default case-sensitive ordinal string
        /// comparison.
        /// </summary>
        public static Dictionary<string,string> StringsDictionary(string JSON_txt) {
            return JsonConvert.DeserializeObject<Dictionary<string,string>>(JSON_txt);
        }

        /// <summary>
        /// This helper and the single-object helpers after it expect a JSON object at the top level
        /// rather than an array.
        /// </summary>
        public static GiftCard CardData(string JSON_txt) {
            return JsonConvert.DeserializeObject<GiftCard>(JSON_txt);
        }

        public static GiftCardPayment CardPayment(string JSON_txt) {
            return JsonConvert.DeserializeObject<GiftCardPayment>(JSON_txt);
        }

        /// <summary>
        /// Named like its return type; it reads one client object, while CashGroupsData reads an
        /// array of them.
        /// </summary>
        public static Client Client(string JSON_txt) {
            return JsonConvert.DeserializeObject<Client>(JSON_txt);
        }

        public static Setting Settings(string JSON_txt) {
            return JsonConvert.DeserializeObject<Setting>(JSON_txt);
        }

        public static DiscSellpriceMatrix ClientDiscount(string JSON_txt) {
            return JsonConvert.DeserializeObject<DiscSellpriceMatrix>(JSON_txt);
        }

        public static LoyaltyCardAllocation LoyaltyCard(string JSON_txt) {
            return JsonConvert.DeserializeObject<LoyaltyCardAllocation>(JSON_txt);
        }

        public static List<FattmerchantTerminal> TerminalsData(string JSON_txt) {
            return JsonConvert.DeserializeObject<List<FattmerchantTerminal>>(JSON_txt);
        }
    }
}
