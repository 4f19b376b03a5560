using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace SolleRia
{
    /// <summary>
    /// The logic behind the snack restaurant sales window: how many category columns and item
    /// buttons fit on the screen and which page shows which, the sale's lines (SnackSalesLine, one
    /// per main item with its extras), the sale's metadata and its payment log.
    /// </summary>
    public static class SalesSnackResaurant
    {
        /// <summary>
        /// Widest a category column may be; a page holds as many columns as fit at this width.
        /// </summary>
        private const double maxCategoryWidth = 250;

        /// <summary>
        /// Smallest item button, margins (5) excluded.
        /// </summary>
        private const double minItemButtonHeight = 60;
        private const double minItemButtonWidth = 150;

        public static double GetMaxCategoryWidth()
        {
            return maxCategoryWidth;
        }

        /// <summary>
        /// Category columns on one page of the given width, each with a 5 margin. Example: 1000
        /// wide gives ceil(995 / 255) = 4 columns of 243.75.
        /// </summary>
        private static int GetCategoriesPerPage(double width)
        {
            return Math.Max(1, (int)Math.Ceiling((width - 5) / (maxCategoryWidth + 5)));
        }

        /// <summary>
        /// Rows of item buttons that fit in an items panel of this height (5 margin above each
        /// button). Example: 495 high gives floor(490 / 65) = 7 rows.
        /// </summary>
        public static int GetNumberOfItemsFittingOnScreen(double height)
        {
            return Math.Max(1, (int)Math.Floor((height - 5) / (minItemButtonHeight + 5)));
        }

        /// <summary>
        /// Columns of item buttons that fit across a zoomed-in category of this width.
        /// </summary>
        public static int GetNumberOfItemsFittingOnScreenWidth(double width)
        {
            return Math.Max(1, (int)Math.Floor((width - 15) / (minItemButtonWidth + 5)));
        }

        private static int PageCount(long records, int perPage)
        {
            return Math.Max(1, (int)Math.Ceiling(records / (double)perPage));
        }

        public static int GetTotalCategoriesPages(double width)
        {
            return PageCount(POSSPRO_Models.SnackItemCategories.Count(""), GetCategoriesPerPage(width));
        }

        /// <summary>
        /// The categories of one page (1 is the first), in on-screen order.
        /// </summary>
        public static List<SnackItemCategory> GetCategoriesByPage(double width, int page)
        {
            int perPage = GetCategoriesPerPage(width);
            return POSSPRO_Models.SnackItemCategories.LoadRecordsToListPaginated((Math.Max(page, 1) - 1) * perPage, perPage);
        }

        public static int GetTotalItemsPages(double height, int categoryId)
        {
            return PageCount(POSSPRO_Models.SnackItemCategoriesItems.Count(categoryId), GetNumberOfItemsFittingOnScreen(height));
        }

        /// <summary>
        /// The items of one page of a category column; each item's customizable holds its name,
        /// which the button shows.
        /// </summary>
        public static List<SnackItemCategoriesItem> GetItemsByPage(double height, int page, int categoryId)
        {
            int perPage = GetNumberOfItemsFittingOnScreen(height);
            return POSSPRO_Models.SnackItemCategoriesItems.LoadRecordsToListPaginated((Math.Max(page, 1) - 1) * perPage, perPage, categoryId);
        }

        public static int GetTotalItemsPagesZoomedIn(double height, double width, int categoryId)
        {
            return PageCount(POSSPRO_Models.SnackItemCategoriesItems.Count(categoryId), GetNumberOfItemsFittingOnScreen(height) * GetNumberOfItemsFittingOnScreenWidth(width));
        }

        /// <summary>
        /// As GetItemsByPage, for a category shown alone over the whole width: a page holds rows
        /// times columns items.
        /// </summary>
        public static List<SnackItemCategoriesItem> GetItemsByPageZoomedIn(double height, double width, int page, int categoryId)
        {
            int perPage = GetNumberOfItemsFittingOnScreen(height) * GetNumberOfItemsFittingOnScreenWidth(width);
            return POSSPRO_Models.SnackItemCategoriesItems.LoadRecordsToListPaginated((Math.Max(page, 1) - 1) * perPage, perPage, categoryId);
        }

        /// <summary>
        /// Every category by id, as "id", "description", "onScreenOrder" and "seqOrder" (its
        /// position on screen, 1 for the first, which picks its colour).
        /// </summary>
        public static Dictionary<long, Dictionary<string, string>> GetAllCategoriesArray()
        {
            Dictionary<long, Dictionary<string, string>> categories = new Dictionary<long, Dictionary<string, string>>();
            try
            {
                int seqOrder = 0;
                foreach (SnackItemCategory category in POSSPRO_Models.SnackItemCategories.LoadAllRecordsToList())
                {
                    seqOrder++;
                    categories[category.id] = new Dictionary<string, string>
                    {
                        { "id", category.id.ToString() },
                        { "description", category.description },
                        { "onScreenOrder", category.onScreenOrder.ToString() },
                        { "seqOrder", seqOrder.ToString() }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
            return categories;
        }

        /// <summary>
        /// What the customization panel of an item offers: the item, its category link, its major
        /// selections, default ingredients and quick notes, and the add-on items of the category.
        /// </summary>
        public static SnackItemCustomization LoadSnackItemCustomizationByMainItemId(long itemId, long categoryId)
        {
            SnackItemCustomization customization = new SnackItemCustomization();
            try
            {
                customization.mainItem = POSSPRO_Models.Items.LoadRecordByID(itemId);
                customization.snackItemCategoriesItem = POSSPRO_Models.SnackItemCategoriesItems.LoadRecordByItemIdAndCategory(itemId, categoryId);
                customization.itemMajorSelections = POSSPRO_Models.SnackItemCategoriesItemsMajorSelections.LoadAllRecordsToList(customization.snackItemCategoriesItem.id);
                customization.itemDefaultIngredients = POSSPRO_Models.SnackItemCategoriesItemsDefaultIngredients.LoadAllRecordsToList(customization.snackItemCategoriesItem.id);
                customization.itemQuickNotes = POSSPRO_Models.SnackItemCategoriesItemsQuickNotes.LoadAllRecordsToList(customization.snackItemCategoriesItem.id);
                customization.categoryAddOns = POSSPRO_Models.SnackItemCategoriesAddOns.LoadAllAddOnItemsToListByCategoryId(categoryId);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
            return customization;
        }

        private static bool IsTaxable(Item item)
        {
            return string.Equals(item.vat, "yes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A new line for the item, numbered after salesLineID (the highest line number so far),
        /// at the item's price, marked as changed so it goes to the kitchen.
        /// </summary>
        private static SnackSalesLine NewSalesLine(long salesLineID, Item item, long categoryId, double qty)
        {
            return new SnackSalesLine
            {
                lineNbr = salesLineID + 1,
                item_id = item.id,
                category_id = categoryId,
                UPC = item.barCode,
                unit = item.unit,
                description = item.name,
                qty = qty,
                up = item.sellingPriceSc,
                taxable = IsTaxable(item),
                vatRate = IsTaxable(item) ? item.vatRate.GetValueOrDefault() : 0,
                avCostPriceFc = item.avCostPriceFc.GetValueOrDefault(),
                avCostPriceLc = item.avCostPriceLc.GetValueOrDefault(),
                avCostPriceSc = item.avCostPriceSc.GetValueOrDefault(),
                hasChanges = "1"
            };
        }

        /// <summary>
        /// The line for a tapped or scanned item: item is loaded by itemId unless given, and
        /// extraItems are its extras (none when null). categoryId 0 means no category (scanned).
        /// </summary>
        public static SnackSalesLine FillSalesLine(long salesLineID, long itemId, long categoryId, double qty, SortedDictionary<long, SnackExtraItem> extraItems = null, Item item = null)
        {
            try
            {
                SnackSalesLine salesLine = NewSalesLine(salesLineID, item ?? POSSPRO_Models.Items.LoadRecordByID(itemId), categoryId, qty);
                if (extraItems != null)
                {
                    salesLine.extraItems = extraItems;
                }
                return salesLine;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new SnackSalesLine { lineNbr = salesLineID + 1 };
            }
        }

        /// <summary>
        /// One item at a price typed by the cashier (online sales).
        /// </summary>
        public static SnackSalesLine FillSalesLineWithItemAndAmount(long salesLineID, Item item, double amount)
        {
            SnackSalesLine salesLine = FillSalesLine(salesLineID, item.id, 0, 1, null, item);
            salesLine.up = amount;
            return salesLine;
        }

        /// <summary>
        /// One item at a typed price with the typed text as its description (miscellaneous sales,
        /// price changes).
        /// </summary>
        public static SnackSalesLine FillSalesLineWithItemAmountDescription(long salesLineID, Item item, double amount, string description)
        {
            SnackSalesLine salesLine = FillSalesLineWithItemAndAmount(salesLineID, item, amount);
            salesLine.description = description;
            return salesLine;
        }

        /// <summary>
        /// A gift card sold for cardAmount: the gift card item with the card number.
        /// </summary>
        public static SnackSalesLine FillSalesLineGiftCard(long salesLineID, string cardNumber, double cardAmount)
        {
            SnackSalesLine salesLine = FillSalesLineWithItemAndAmount(salesLineID, Session.gift_card_item, cardAmount);
            salesLine.description = "[" + cardNumber + "] " + Session.gift_card_item.name;
            salesLine.giftCardNumber = cardNumber;
            return salesLine;
        }

        /// <summary>
        /// A line rebuilt from a sold line (to return it): its number, quantity, price, tax and
        /// costs as sold, with the given extras.
        /// </summary>
        public static SnackSalesLine FillSalesLineFromHistory(SalesDetail detail, Item item, SortedDictionary<long, SnackExtraItem> extraItems)
        {
            SnackSalesLine salesLine = new SnackSalesLine
            {
                lineNbr = detail.mainLineNbr,
                item_id = detail.item_id,
                category_id = 0,
                UPC = item.barCode,
                unit = item.unit,
                description = string.IsNullOrEmpty(detail.giftCardNumber) ? item.name : "[" + detail.giftCardNumber + "] " + item.name,
                giftCardNumber = detail.giftCardNumber ?? "",
                qty = detail.qty,
                up = detail.unitPriceSC,
                taxable = detail.vatRate != 0,
                vatRate = detail.vatRate,
                avCostPriceFc = detail.costPriceFC,
                avCostPriceLc = detail.costPriceLC,
                avCostPriceSc = detail.costPriceSC,
                hasChanges = "1"
            };
            if (extraItems != null)
            {
                salesLine.extraItems = extraItems;
            }
            return salesLine;
        }

        private static SalesLine ToSalesLine(SnackSalesLine line, Item item, double qty, double price, bool taxable, double vatRate, string mainLineNbr)
        {
            return new SalesLine
            {
                ItemID = item.id.ToString(),
                UPC = item.barCode ?? "",
                Description = item.name ?? "",
                Unit = item.unit ?? "",
                QTY = qty.ToString("N2"),
                UP = price.ToString("N2"),
                UPInGrid = price.ToString("N2"),
                Taxable = taxable ? "Yes" : "No",
                Discount = "0.00",
                TOTAL = (qty * price).ToString("N2"),
                VATRate = taxable ? vatRate.ToString("N2") : "0",
                AvCostPriceFc = item.avCostPriceFc.GetValueOrDefault().ToString(),
                AvCostPriceLc = item.avCostPriceLc.GetValueOrDefault().ToString(),
                AvCostPriceSc = item.avCostPriceSc.GetValueOrDefault().ToString(),
                MainLineNbr = mainLineNbr,
                HASCHANGES = string.IsNullOrEmpty(line.hasChanges) ? "0" : line.hasChanges,
                IsEbt = string.IsNullOrEmpty(item.isEbt) ? "0" : item.isEbt
            };
        }

        /// <summary>
        /// Turns the snack lines into what payment and hold store: key 1 holds the sale lines
        /// (ObservableCollection of SalesLine) and key 2 the extras (List of SalesDetailExtraItem).
        /// Each main line keeps its number as MainLineNbr; each priced add-on also becomes an
        /// unnumbered sale line of its own item at the main line's quantity, so it is stocked and
        /// summed, while the receipt prints it under its main line from the extras.
        /// </summary>
        public static Dictionary<int, object> ConvertSnackSalesLinesToSalesLines(SortedDictionary<long, SnackSalesLine> snackSalesLines)
        {
            ObservableCollection<SalesLine> salesLines = new ObservableCollection<SalesLine>();
            List<SalesDetailExtraItem> extraItems = new List<SalesDetailExtraItem>();
            try
            {
                foreach (SnackSalesLine line in snackSalesLines.Values)
                {
                    Item item = new Item
                    {
                        id = line.item_id,
                        barCode = line.UPC,
                        name = line.description,
                        unit = line.unit,
                        avCostPriceFc = line.avCostPriceFc,
                        avCostPriceLc = line.avCostPriceLc,
                        avCostPriceSc = line.avCostPriceSc,
                        isEbt = "0"
                    };
                    double price = Math.Round(line.up, 2);
                    SalesLine salesLine = ToSalesLine(line, item, line.qty, price, line.taxable, line.vatRate, line.lineNbr.ToString());
                    salesLine.GiftCardNumber = line.giftCardNumber ?? "";
                    if (!string.IsNullOrEmpty(line.giftCardNumber))
                    {
                        salesLine.ITEMTYPE = "GiftCard";
                    }
                    salesLines.Add(salesLine);

                    foreach (SnackExtraItem extra in line.extraItems.Values)
                    {
                        bool isAddOn = extra.extraItemType == (long)ExtraItemType.AddOn;
                        Item extraItem = extra.extraItem ?? new Item();
                        double extraPrice = isAddOn ? Math.Round(extraItem.sellingPriceSc, 2) : 0;

                        extraItems.Add(new SalesDetailExtraItem
                        {
                            lineNbr = line.lineNbr,
                            type = extra.extraItemType,
                            description = extra.extraItemDescription ?? "",
                            item_id = extraItem.id,
                            qty = isAddOn ? line.qty : 0,
                            up = extraPrice
                        });

                        if (isAddOn && extraItem.id != 0)
                        {
                            salesLines.Add(ToSalesLine(line, extraItem, line.qty, extraPrice, IsTaxable(extraItem), extraItem.vatRate.GetValueOrDefault(), null));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
            return new Dictionary<int, object> { { 1, salesLines }, { 2, extraItems } };
        }

        /// <summary>
        /// The metadata of a new sale: register, next order and sales numbers, date and time, the
        /// default cash client, zero totals, no notes or sales type, not restored nor modified,
        /// not a return, and the gift card sales account.
        /// </summary>
        public static Dictionary<string, object> GetSalesMetaData()
        {
            Dictionary<string, object> salesMetaData = new Dictionary<string, object>
            {
                { "register", Session.settings.register_number.ToString().PadLeft(3, '0') },
                { "orderNumber", 0L },
                { "salesNumber", 0L },
                { "salesDate", UIDateTime.FormatDateAsString(DateTime.Now) },
                { "salesTime", UIDateTime.FormatTimeAsString(DateTime.Now) },
                { "salesClientName", "" },
                { "sales_payment_client_id", Session.settings.default_cash_client_id },
                { "salesTotal", "0.00" },
                { "salesDiscount", "0.00" },
                { "salesTips1", "0.00" },
                { "salesTotalAfterDiscount", "0.00" },
                { "salesTotalTax", "0.00" },
                { "salesGeneralTotal", "0.00" },
                { "notes", "" },
                { "holdDescription", "" },
                { "selectedSalesType", "" },
                { "salesRestored", false },
                { "salesModified", false },
                { "isReturnMode", false.ToString() },
                { "giftCardSalesAccNum", Session.stock_parameters.prepaidSalesAccForGiftCard.GetValueOrDefault() }
            };
            try
            {
                salesMetaData["orderNumber"] = SalesHeaders.GetMaxOrderNumberForUnclosedDay();
                salesMetaData["salesNumber"] = SalesHeaders.GetMaxSalesNumber();
                salesMetaData["salesClientName"] = POSSPRO_Models.Clients.LoadRecordByID(Session.settings.default_cash_client_id).name ?? "";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
            return salesMetaData;
        }

        /// <summary>
        /// The warnings shown above the sale, one per line: the shift or its day dated other than
        /// today, an older day still open, the shift opened by another user, and a safe drop due
        /// (cash in the drawer at or above NotifyUsersForSafeDropAfterSalesOf). Empty when none.
        /// </summary>
        public static string GetWarningsString()
        {
            List<string> warnings = new List<string>();
            try
            {
                string today = ToDBDateTime.FormatDateAsString(DateTime.Now);

                if (Session.current_shift.id != 0)
                {
                    if (today != ToDBDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.openedOnDate))
                    {
                        warnings.Add("Caution!!! Current shift has date " + UIDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.openedOnDate, "yyyy-MM-dd") + " which is Different than Current Date");
                    }
                    if (today != ToDBDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.dayOpenedOnDate))
                    {
                        warnings.Add("Caution!!! Current shift belongs to day with date " + UIDateTime.FormatStringDashSeperatedAsDateString(Session.current_shift.dayOpenedOnDate, "yyyy-MM-dd") + " which is Different than Current Date");
                    }
                }

                PosShift oldestOpenDay = PosShifts.LoadMinUnclosedDayForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);
                if (oldestOpenDay.id != 0 && today != ToDBDateTime.FormatStringDashSeperatedAsDateString(oldestOpenDay.openedOnDate))
                {
                    warnings.Add("Caution!!! A shift with date " + UIDateTime.FormatStringDashSeperatedAsDateString(oldestOpenDay.openedOnDate, "yyyy-MM-dd") + " exists without a day closing!");
                }

                if (Session.current_shift.id != 0 && Session.current_shift.user_o_id != Session.user_profile.user_id)
                {
                    UserProfile user = UserProfiles.LoadRecordByUserId(Session.current_shift.user_o_id);
                    warnings.Add("Current shift was Open by " + user.firstName + " " + user.lastName);
                }

                SystemPreference safeDrop = SystemPreferences.LoadRecordByDescription("NotifyUsersForSafeDropAfterSalesOf");
                double safeDropAmount;
                if (Session.current_shift.id != 0 && safeDrop.id != 0 && double.TryParse(safeDrop.preferenceValue, out safeDropAmount))
                {
                    double cashInDrawer = SalesPayments.GetTotalByTypeForShift(Session.current_shift.id, "Cash", Session.company.id)
                        + SalesPayments.GetTotalByTypeForShift(Session.current_shift.id, "Returned", Session.company.id)
                        + SalesPayments.GetTotalByTypeForShift(Session.current_shift.id, "Check", Session.company.id)
                        - CashOutHeaders.GetTotalCashoutsForShift(Session.current_shift.id, Session.company.id, Session.settings.register_number);
                    if (cashInDrawer >= safeDropAmount)
                    {
                        warnings.Add("Safe Drop is Required! Net Total Received is Greater than " + safeDropAmount.ToString() + " " + Session.primary_currency.nativeDescription);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
            }
            return string.Join(Environment.NewLine, warnings);
        }

        /// <summary>
        /// When LogSalesPayments is "yes", writes the sale's totals to a new payment log file and
        /// returns its path (named sales number + "_" + UTC seconds); otherwise returns "".
        /// </summary>
        public static string CreateLogPayment(Dictionary<string, object> salesMetaData)
        {
            try
            {
                if (SystemPreferences.LoadRecordByDescription("LogSalesPayments").preferenceValue != "yes")
                {
                    return "";
                }

                int seconds = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                string timeTag = ToDBDateTime.FormatDateTimeAsString(DateTime.Now, false) + " ";
                string barrier = "=================================";

                StringBuilder log = new StringBuilder();
                log.AppendLine(timeTag + "Sales Number:" + salesMetaData["salesNumber"]);
                log.AppendLine(timeTag + "Order Number:" + salesMetaData["orderNumber"]);
                log.AppendLine(timeTag + "Sales Date:" + salesMetaData["salesDate"]);
                log.AppendLine(timeTag + "Sales Time:" + salesMetaData["salesTime"]);
                log.AppendLine(timeTag + "Sales Client:" + salesMetaData["salesClientName"]);
                log.AppendLine(timeTag + "Sales Type:" + salesMetaData["selectedSalesType"]);
                log.AppendLine(timeTag + barrier);
                log.AppendLine(timeTag + "Payment Button Clicked");
                log.AppendLine(timeTag + "Sales Total:" + salesMetaData["salesTotal"]);
                log.AppendLine(timeTag + "Sales Discount:" + salesMetaData["salesDiscount"]);
                log.AppendLine(timeTag + "Sales Total After Discount:" + salesMetaData["salesTotalAfterDiscount"]);
                log.AppendLine(timeTag + "Sales Tax:" + salesMetaData["salesTotalTax"]);
                log.AppendLine(timeTag + "Sales Tips 1:" + salesMetaData["salesTips1"]);
                log.AppendLine(timeTag + "Sales General Total:" + salesMetaData["salesGeneralTotal"]);
                log.AppendLine(timeTag + barrier);

                string logFileName = FilesAndFolders.GetPaymentLogFilePath(salesMetaData["salesNumber"] + "_" + seconds.ToString() + ".log");
                File.WriteAllText(logFileName, log.ToString());
                return logFileName;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return "";
            }
        }
    }
}
