/*
 * Checks static Session storage and the input helpers without touching the database. Flash values
 * disappear after one read, while session variables survive repeated reads. The three numeric
 * validators accept or reject the same text differently. Dates are parsed from picker text and
 * formatted the same way under any culture, and a client-discount form without an item is refused.
 */
using LorroNia;
using Xunit;

namespace POSSPRO.Tests
{
    /// <summary>
    /// How windows hand values to each other, and the input rules every form's validation uses.
    /// </summary>
    public class SessionTests
    {
        [Fact]
        public void FlashValuesAreReadOnceSessionValuesStay()
        {
            Session.SetFlashVariable("scaleCancel", "true");
            Session.SetFlashObject("selectedShift", new POSSPRO_Models.PosShift { id = 7 });
            Session.SetSessionVariable("UserLoggedOut", "yes");

            Assert.Equal("true", Session.GetFlashVariable("scaleCancel"));
            // A second read of a consumed flash key yields an empty string, while a consumed flash
            // object yields null below.
            Assert.Equal("", Session.GetFlashVariable("scaleCancel"));
            // GetFlashObject returns object, so the caller casts back to PosShift to read the id.
            Assert.Equal(7L, ((POSSPRO_Models.PosShift)Session.GetFlashObject("selectedShift")).id);
            Assert.Null(Session.GetFlashObject("selectedShift"));
            Assert.Equal("yes", Session.GetSessionVariable("UserLoggedOut"));
            Assert.Equal("yes", Session.GetSessionVariable("UserLoggedOut"));
        }

        /// <summary>
        /// Each row gives one text and the expected answers of the three validators. "101" passes
        /// both amount checks but fails the discount check, and "0" passes the discount check but
        /// not the larger-than-zero one. Negative, non-numeric and empty text fail all three.
        /// </summary>
        [Theory]
        [InlineData("12.50", true, true, true)]
        [InlineData("0", false, true, true)]
        [InlineData("-1", false, false, false)]
        [InlineData("101", true, true, false)]
        [InlineData("abc", false, false, false)]
        [InlineData("", false, false, false)]
        public void AmountsAndDiscountsAreValidatedAsTheFormsExpect(string text, bool largerThanZero, bool largerOrEqualZero, bool discount)
        {
            Assert.Equal(largerThanZero, Validation.StringIsNumericAndLargerThanZero(text));
            Assert.Equal(largerOrEqualZero, Validation.StringIsNumericAndLargerThanOrEqualsZero(text));
            Assert.Equal(discount, Validation.StringIsDiscount(text));
        }

        /// <summary>
        /// The format asks for two-digit month and day, yet "3/3/2024" must still parse to month 3,
        /// day 3.
        /// </summary>
        [Fact]
        public void DatesPickedWithOneDigitMonthAndDayAreRead()
        {
            // A DatePicker shows "3/3/2024" where the windows read "MM/dd/yyyy".
            Assert.Equal(new System.DateTime(2024, 3, 3), DateTimeHelper.ConvertStringDateToDateTime("3/3/2024", "MM/dd/yyyy"));
        }

        [Theory]
        [InlineData("th-TH")]
        [InlineData("fi-FI")]
        public void DatesAreWrittenToTheDatabaseAlikeInEveryRegionalSetting(string culture)
        {
            // The culture is saved here and restored in finally, so the change cannot reach the
            // tests that run after this one.
            var saved = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // th-TH formats with a Buddhist-era calendar by default, so culture-dependent
                // formatting would change the year these assertions expect.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(culture);
                var moment = new System.DateTime(2026, 12, 14, 13, 5, 7);
                // The output must be this fixed year-month-day, 24-hour layout whatever culture is
                // current.
                Assert.Equal("2026-12-14 13:05:07", ToDBDateTime.FormatDateTimeAsString(moment));
                Assert.Equal("2026-12-14", ToDBDateTime.FormatDateAsString(moment));
                Assert.Equal("13:05:07", ToDBDateTime.FormatTimeAsString(moment));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void AClientDiscountPriceNeedsASelectedItem()
        {
            // Item "0" with an empty item code means no item is chosen. A retail price is still
            // given, so ValidateForm must return an error keyed "retailPrice".
            var form = new System.Collections.Generic.Dictionary<string, string>
            {
                ["discount"] = "", ["retailPrice"] = "5", ["item"] = "0", ["itemCode"] = "", ["cashClientId"] = "1",
                ["group"] = "0", ["subgroup"] = "0", ["fromDate"] = "2026-12-14"
            };
            Assert.Contains(SolleRia.ClientDiscounts.ValidateForm(form), error => error.Key == "retailPrice");
        }
    }
}
