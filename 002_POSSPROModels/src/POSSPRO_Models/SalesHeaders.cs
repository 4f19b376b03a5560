/*
 * Reads and writes sales headers in the stock_mvtheaders SQLite table for the current point of
 * sale. The number generators take the highest stored invoice or order number for the session's
 * company, POS warehouse and register and derive the next one from it. The aggregate queries total
 * tax, taxable and non-taxable amounts and end-of-invoice discounts per shift. Insert and update
 * build their SQL by reflecting over SalesHeader properties and bind values, turning some of them
 * into NULL according to the two allowed-null lists; the loaders map a row back onto a SalesHeader
 * by column name. Every public method calls DBConnect.CloseDBConnection in its finally block, and
 * the sync pair first lists unsynced headers and then marks a given list of them as synced in one
 * transaction.
 */
using System;
using System.Windows;
using LorroNia;
using System.Collections.Generic;
using POSSPRO_Notifications;
using System.Reflection;
using System.Linq;

namespace POSSPRO_Models
{
    /// <summary>
    /// Static helpers with no instance state. The only shared state is the static lists below and
    /// the connection and command held on DBConnect, which InsertRecord, UpdateRecord,
    /// LoadAllToSyncSCMHeaders and UpdateBatchToSync assign and use directly, so each of these
    /// calls expects to have that command to itself until it finishes.
    /// </summary>
    public class SalesHeaders
    {
        /// <summary>
        /// Table name spliced in brackets into GetInsertSQLCommand, GetUpdateSQLCommand and several
        /// SELECTs. The large totals and reprint queries spell out stock_mvtheaders directly, so
        /// renaming the table means changing both kinds.
        /// </summary>
        static public string table_name = "stock_mvtheaders";
        static public List<string> numeric_fields_allowed_null = new List<string>() { "stock_mvtheader_id", "currency_id", "client_id", "relatedMvtNumber", "localCurrencyRate", "secondaryCurrencyRate", "eoiDiscount", "stockMvtTransferId", "delProduction_id", "initialAmount", "expenses", "vat", "vatLc", "expensesAcc_id", "purchaseAcc_id", "supplier_id", "othercreditor_id", "discAmount", "jvId", "costcenter_id", "posWarehouse_id", "cashClient_id", "sub_client_id", "salesman_id", "technician_id", "salesAcc_id", "clientOverLimit", "clientBalanceRisk", "voided_shift_id", "voided_by_salesman_id" };
        /// <summary>
        /// Columns that InsertRecord and UpdateRecord store as NULL when the property's ToString()
        /// is empty or only white space; e.g. notes = "  " becomes NULL. Names must match
        /// SalesHeader property names exactly, because the check is a case-sensitive List.Contains
        /// on the property name.
        /// </summary>
        static public List<string> string_fields_allowed_null = new List<string>() { "tmpId", "toSync", "machine", "serialNumber", "localCurrencyOperator", "secondaryCurrencyOperator", "expToCreditSupp", "vatSuppNb", "modeOfPay", "export", "notes", "taxable", "obsProcessed", "posCashSales", "supplierInvoiceNumber", "purchaseRequestNumber", "allowLinkInReceivingFromProduction", "attachedDocument", "attachedDocumentName", "giftCardInfo" };

        /// Summary:
        ///     Get the next sales number
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the next sales number
        ///     if query fails, return 0

        public static long GetMaxSalesNumber()
        {
            // Returns the next invoice number, not the current maximum. It takes the highest
            // mvtNumber among type 'I' headers of this company, POS warehouse and register and
            // adds one. When there are none yet, it returns a seeded first number instead.
            try
            {
                long max_number = 0;

                // COALESCE turns the MAX over no rows (NULL) into 0, which is the signal below for
                // "no invoices yet on this register".
                string sql = "SELECT COALESCE(MAX(mvtNumber),0) AS 'max_number' FROM [" + table_name + "] WHERE company_id = @company_id AND posWarehouse_id = @pos_id AND register_number = @register_number AND type = 'I'";

                Dictionary<string, string> parms = new Dictionary<string, string>()
                {
                    {"@company_id", Session.company.id.ToString() },
                    {"@pos_id", Session.settings.pos_id.ToString() },
                    {"@register_number", Session.settings.register_number.ToString() },
                };

                // The aggregate yields a single row; the loop reads it and the break stops there.
                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            max_number = Convert.ToInt64(dt["max_number"]);
                            break;
                        }
                    }
                }

                // A zero maximum means this register has no type 'I' header yet, so the first
                // number has to be seeded rather than incremented.
                if(max_number == 0)
                {
                    // A positive sales_number_starting wins, e.g. 5000 makes the first invoice
                    // 5000. Otherwise the number is built as text: the warehouse code, then the
                    // register number left-padded to three digits, then 0000001. For example, code
                    // "12" and register 3 give "12" + "003" + "0000001" = 120030000001. A code
                    // that isn't all digits makes Convert.ToInt64 throw, which lands in the catch
                    // and returns 0.
                    if (!string.IsNullOrEmpty(Session.settings.sales_number_starting.ToString()) && Session.settings.sales_number_starting > 0)
                    {
                        // then take sales_number_starting from settings
                        max_number = Session.settings.sales_number_starting;
                    }
                    else
                    {
                        // get pos ID and register number
                        max_number = Convert.ToInt64(Warehouses.LoadRecordByID(Session.settings.pos_id).code + Session.settings.register_number.ToString().PadLeft(3,'0') + "0000001");
                    }
                }
                else
                {
                    // Existing sequence: a maximum of 120030000041 gives 120030000042.
                    max_number++;
                }

                return max_number;
            }
            catch (Exception ex)
            {
                // Every failure in this class follows the same pattern. The exception is logged
                // and its text is shown in a modal error box titled with the method name. The
                // method then returns its neutral value (0, an empty dictionary, a blank header or
                // an empty string), so a result of 0 can mean either no data or a failure.
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return 0;
            }
            finally
            {
                // Runs on every exit, including the return inside try, so
                // DBConnect.CloseDBConnection is called before the caller receives the number.
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get the order number for unclosed day
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the next order number
        ///     if query fails, return 0

        public static long GetMaxOrderNumberForUnclosedDay()
        {
            // Returns the next order number for the business day that is still open. It takes the
            // larger of the highest orderNumber on this register's type 'I' headers in shifts
            // without a closed day, and the configured starting number minus one, then adds one.
            try
            {
                long max_number = 0;
                long starting_order_number = 0;

                // The join to pos_shifts keeps only headers whose shift has dayClosedOnDate NULL
                // or empty. Once a day is closed, its orders no longer count, and numbering falls
                // back to the starting value.
                string sql = "SELECT COALESCE(MAX(["+table_name+"].orderNumber),0) AS 'max_number' FROM [" + table_name + "] INNER JOIN pos_shifts ON pos_shifts.id = ["+table_name+"].shift_id  WHERE ["+table_name+"].company_id = @company_id AND ["+table_name+"].posWarehouse_id = @pos_id AND ["+table_name+"].register_number = @register_number AND (pos_shifts.dayClosedOnDate IS NULL OR pos_shifts.dayClosedOnDate='') AND ["+table_name+"].type = 'I'";

                Dictionary<string, string> parms = new Dictionary<string, string>()
                {
                    {"@company_id", Session.company.id.ToString() },
                    {"@pos_id", Session.settings.pos_id.ToString() },
                    {"@register_number", Session.settings.register_number.ToString() },
                };

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            max_number = Convert.ToInt64(dt["max_number"]);
                            break;
                        }
                    }
                }

                // snackSalesStartingOrderNumber is read as a string session variable, and a
                // missing or empty value becomes "0". A non-numeric value makes Convert.ToInt64
                // throw, and the method returns 0.
                string variableVal = Session.GetSessionVariable("snackSalesStartingOrderNumber");
                variableVal = (string.IsNullOrEmpty(variableVal) ? "0" : variableVal);
                // One is subtracted so that, after the +1 below, the first order of a day equals
                // the configured start. With start 100 this gives 99, and with no open-day orders
                // (max 0) the result is 100.
                starting_order_number = (Convert.ToInt64(variableVal))-1;

                // Worked cases: start 100 and max 104 give 105; start 0 gives -1, so max 0 yields
                // 1 and max 7 yields 8.
                long new_order_number = max_number > starting_order_number ? max_number : starting_order_number;
                new_order_number = new_order_number+1;

                return new_order_number;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get the number of headers by date
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the number of headers
        ///     if query fails, return 0

        public static long CountHeadersByDate(long company_id, string sales_date)
        {
            // Counts headers of every type, since there is no type filter, for the company whose
            // movementDate equals sales_date exactly as text. The caller must therefore pass the
            // date in the same format that movementDate stores. Unlike the number generators, this
            // count isn't limited to one POS warehouse or register.
            try
            {
                long count = 0;

                string sql = "SELECT COUNT("+ table_name + ".id) AS 'count' FROM [" + table_name + "] " +
                            "WHERE "+ table_name + ".company_id = @company_id AND movementDate = @sales_date";

                Dictionary<string, string> parms = new Dictionary<string, string>()
                {
                    {"@company_id", company_id.ToString() },
                    {"@sales_date", sales_date },
                };

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            // COUNT always returns one row, holding 0 when nothing matches.
                            count = Convert.ToInt64(dt["count"].ToString());
                            break;
                        }
                    }
                }

                return count;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get Total Discounts For Shift
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the total of end of invoice discounts
        ///     if query fails, return 0
        public static double GetTotalDiscountsForShift(long shift_id)
        {
            // Sums the header-level eoiDiscount of type 'I' headers in one shift. SUM skips NULL
            // discounts, and COALESCE turns an empty shift into 0. No voided, register or
            // warehouse filter applies here, unlike GetTotalsForShift.
            try
            {
                double eoiDiscounts = 0;

                string sql = "SELECT COALESCE(SUM(eoiDiscount),0) AS 'eoiDiscounts' FROM [" + table_name + "] " +
                            "WHERE shift_id = @shift_id AND type = 'I'";

                Dictionary<string, string> parms = new Dictionary<string, string>()
                {
                    {"@shift_id", shift_id.ToString() },
                };

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            eoiDiscounts = Convert.ToDouble(dt["eoiDiscounts"]);
                            break;
                        }
                    }
                }
                return eoiDiscounts;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// Summary:
        ///     Get Totals For Shift
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return dictionary with totalTax, taxableTotal and nonTaxableTotal
        ///     if query fails, return empty dictionary
        public static Dictionary<string, double> GetTotalsForShift(long shift_id)
        {
            // Builds one row of shift totals from a two-level query. The inner SELECT groups this
            // shift's headers not marked voided for this company, POS warehouse and register, and
            // yields per-header tax, salesTotal, taxableTotal, nonTaxableTotal and eoiDiscount.
            // The outer SELECT sums those across headers, scaling each header's taxable and
            // non-taxable parts by (1 - eoiDiscount / salesTotal) to share the header discount in
            // proportion. For example, salesTotal 100, eoiDiscount 10, taxableTotal 60 and
            // nonTaxableTotal 40 give 54 and 36. Tax is not scaled.
            try
            {
                // On success the dictionary gets exactly the keys totalTax, taxableTotal and
                // nonTaxableTotal; on failure it stays empty, so callers should check Count or
                // ContainsKey before indexing.
                Dictionary<string, double> totals = new Dictionary<string, double>();

                // Per line, the net amount is qty × unitPriceSC × (1 − pct/100), rounded to 2
                // places. Here pct is disc1, unless the header has a non-zero eoiDiscount, in
                // which case disc1 counts only on lines with a non-zero disc2. For example, qty 2,
                // price 10 and disc1 10 give 18.00, or 20.00 under an eoiDiscount when disc2 is 0.
                // Lines with a vatRate go to taxableTotal and lines without one go to
                // nonTaxableTotal. Tax uses calculatedDisc as the multiplier: qty 1, price 100,
                // calculatedDisc 0.9 and vatRate 11 give 9.9.
                string sql = "select Coalesce(Sum(Round(0.00001 + tax,2)),0) as 'totalTax',"+
                    "Coalesce(Sum(Round(0.00001 + taxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(salesTotal,1)),2)),0) as 'taxableTotal',"+
                    "Coalesce(Sum(Round(0.00001 + nonTaxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(salesTotal,1)),2)),0) as 'nonTaxableTotal'"+
                    "from("+
                    "select "+
                    "ROUND(Sum(Round("+
                    "CASE when stock_mvtdetails.vatRate IS NOT NULL "+
                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * stock_mvtdetails.calculatedDisc, 2) * coalesce(stock_mvtdetails.vatRate, 0) / 100  "+
                    "ELSE 0 "+
                    "END, 20)), 20) as 'tax',   "+
                    "ROUND(0.00001 + Sum(Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100), 2)),2)       as 'salesTotal',"+
                    "ROUND(Sum(Round(0.00001 + "+
                    "CASE when stock_mvtdetails.vatRate IS NOT NULL "+
                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100), 2) "+
                    "ELSE 0 END,2)),20) as 'taxableTotal',"+
                    "ROUND(Sum(Round(0.00001 + "+
                    "CASE when stock_mvtdetails.vatRate IS NULL "+
                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100), 2) "+
                    "ELSE 0 END,2)),20) as 'nonTaxableTotal',"+
                    "stock_mvtheaders.eoiDiscount "+
                    "from stock_mvtheaders "+
                    "Inner Join  stock_mvtdetails on stock_mvtdetails.header_id = stock_mvtheaders.id "+
                    "Inner Join items on items.id = stock_mvtdetails.item_id "+
                    "where stock_mvtheaders.shift_id = "+ shift_id.ToString() +" "+
                    "and stock_mvtheaders.company_id = "+ Session.company.id.ToString() +" "+
                    "and stock_mvtheaders.posWarehouse_id = "+ Session.settings.pos_id.ToString() +" "+
                    "and stock_mvtheaders.register_number = "+ Session.settings.register_number.ToString() +" "+
                    "and stock_mvtheaders.voided <> 'True' "+
                    "group by stock_mvtheaders.id) as 'TMP'";

                // shift_id and the session ids are written into the SQL text, so no parameter
                // dictionary is passed. The INNER JOIN to items drops any line whose item_id has
                // no items row.
                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            // The outer query aggregates without GROUP BY, so it always returns
                            // one row; with no matching headers all three values come back as 0
                            // through COALESCE.
                            totals.Add("totalTax", Convert.ToDouble(dt["totalTax"]));
                            totals.Add("taxableTotal", Convert.ToDouble(dt["taxableTotal"]));
                            totals.Add("nonTaxableTotal", Convert.ToDouble(dt["nonTaxableTotal"]));
                            break;
                        }
                    }
                }
                return totals;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, double>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get Sales Total
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the sales total
        ///     if query fails, return 0
        public static double GetSalesTotal(long header_id)
        {
            // Returns one header's net line total after line discounts, using the same per-line
            // expression as salesTotal in GetTotalsForShift. The total is taken before tax and
            // before subtracting eoiDiscount. It is 0 for a header with no lines, for an unknown
            // id and for a header whose type isn't 'I'.
            try
            {
                double amount = 0;

                // Each line is rounded to 2 places before summing, so the result is the sum of the
                // rounded line amounts. The 0.00001 added before ROUND lifts amounts that binary
                // floating point keeps just below a half cent. For example, 2.675 stored as
                // 2.67499… then rounds to 2.68 rather than 2.67.
                string sql= "Select Coalesce(Sum(ROUND(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100),2)),0) as 'amount' from stock_mvtheaders inner join stock_mvtdetails on  stock_mvtdetails.header_id = stock_mvtheaders.id where header_id = '" + header_id + "' and type = 'I'";

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            amount = Convert.ToDouble(dt["amount"]);
                            break;
                        }
                    }
                }

                return amount;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get Sales end of invoice discount
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the end of invoice discount
        ///     if query fails, return 0
        public static double GetSalesEOIDiscount(long header_id)
        {
            try
            {
                double amount = 0;

                // A NULL eoiDiscount reads as 0. An unknown id or a header whose type isn't 'I'
                // returns no row, which also leaves the amount at 0.
                string sql = "select Coalesce(eoiDiscount,0) as 'EOIDisc' from stock_mvtheaders where id = '" + header_id + "' and type = 'I'";

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            amount = Convert.ToDouble(dt["EOIDisc"]);
                            break;
                        }
                    }
                }

                return amount;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// Summary:
        ///     Get Totals For Shifts
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return dictionary with totalTax, taxableTotal and nonTaxableTotal
        ///     if query fails, return empty dictionary
        public static Dictionary<string, double> GetTotalsForShifts(List<PosShift> shifts)
        {
            // Same query as GetTotalsForShift, but over several shifts at once through an IN list.
            // It returns totals for the headers not marked voided in all those shifts on this
            // register.
            try
            {
                string inString = "";
                foreach (PosShift shift in shifts)
                {
                    // Builds a comma-separated id list: shifts 3 and 7 give "3,7,", and TrimEnd
                    // then leaves "3,7".
                    inString += shift.id + ",";
                }
                inString = inString.TrimEnd(',');

                Dictionary<string, double> totals = new Dictionary<string, double>();

                // Only the WHERE clause differs from GetTotalsForShift (shift_id IN(...) instead
                // of a single id). The per-line discount, tax and proportional eoiDiscount rules
                // must stay identical in both copies for single-shift and multi-shift totals to
                // agree.
                string sql = "select Coalesce(Sum(Round(0.00001 + tax,2)),0) as 'totalTax',"+
                    "Coalesce(Sum(Round(0.00001 + taxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(salesTotal,1)),2)),0) as 'taxableTotal',"+
                    "Coalesce(Sum(Round(0.00001 + nonTaxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(salesTotal,1)),2)),0) as 'nonTaxableTotal'"+
                    "from("+
                    "select "+
                    "ROUND(Sum(Round("+
                    "CASE when stock_mvtdetails.vatRate IS NOT NULL "+
                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * stock_mvtdetails.calculatedDisc, 2) * coalesce(stock_mvtdetails.vatRate, 0) / 100  "+
                    "ELSE 0 "+
                    "END, 20)), 20) as 'tax',   "+
                    "ROUND(0.00001 + Sum(Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100), 2)),2)       as 'salesTotal',"+
                    "ROUND(Sum(Round(0.00001 + "+
                    "CASE when stock_mvtdetails.vatRate IS NOT NULL "+
                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100), 2) "+
                    "ELSE 0 END,2)),20) as 'taxableTotal',"+
                    "ROUND(Sum(Round(0.00001 + "+
                    "CASE when stock_mvtdetails.vatRate IS NULL "+
                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(stock_mvtdetails.disc1, 0) END)/100), 2) "+
                    "ELSE 0 END,2)),20) as 'nonTaxableTotal',"+
                    "stock_mvtheaders.eoiDiscount "+
                    "from stock_mvtheaders "+
                    "Inner Join  stock_mvtdetails on stock_mvtdetails.header_id = stock_mvtheaders.id "+
                    "Inner Join items on items.id = stock_mvtdetails.item_id "+
                    "where stock_mvtheaders.shift_id IN("+ inString +") "+
                    "and stock_mvtheaders.company_id = "+ Session.company.id.ToString() +" "+
                    "and stock_mvtheaders.posWarehouse_id = "+ Session.settings.pos_id.ToString() +" "+
                    "and stock_mvtheaders.register_number = "+ Session.settings.register_number.ToString() +" "+
                    "and stock_mvtheaders.voided <> 'True' "+
                    "group by stock_mvtheaders.id) as 'TMP'";

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            // As in GetTotalsForShift, the three keys are present only when the
                            // query succeeded.
                            totals.Add("totalTax", Convert.ToDouble(dt["totalTax"]));
                            totals.Add("taxableTotal", Convert.ToDouble(dt["taxableTotal"]));
                            totals.Add("nonTaxableTotal", Convert.ToDouble(dt["nonTaxableTotal"]));
                            break;
                        }
                    }
                }
                return totals;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, double>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get Total Discounts For Shifts
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the total of end of invoice discounts
        ///     if query fails, return 0
        public static double GetTotalDiscountsForShifts(List<PosShift> shifts)
        {
            // Multi-shift counterpart of GetTotalDiscountsForShift that builds the id list the
            // same way as GetTotalsForShifts. Like the single-shift version, it applies no voided,
            // register or warehouse filter, only shift membership and type 'I'.
            try
            {
                string inString = "";
                foreach (PosShift shift in shifts)
                {
                    inString += shift.id + ",";
                }
                inString = inString.TrimEnd(',');

                double eoiDiscounts = 0;

                string sql = "select Coalesce(sum(eoiDiscount),0) as 'eoiDiscounts' from [" + table_name + "] where shift_id IN(" + inString + ") and type = 'I'";

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, null))
                {
                    if (dt.HasRows)
                    {
                        while (dt.Read())
                        {
                            eoiDiscounts = Convert.ToDouble(dt["eoiDiscounts"]);
                            break;
                        }
                    }
                }
                return eoiDiscounts;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// Summary:
        ///     Get the insert SQL command
        /// 
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return insert SQL for SQLite
        ///     if query fails, return empty string
        private static string GetInsertSQLCommand(dynamic model, bool skipId)
        {
            // Builds the INSERT from the model's public properties in the order GetProperties
            // returns them, one column and one @parameter per property. With properties id, type
            // and notes and skipId set, it returns INSERT INTO [stock_mvtheaders]([type], [notes])
            // VALUES (@type, @notes). Column names must therefore equal SalesHeader property
            // names. TrimEnd drops the trailing ", " from both lists.
            try
            {
                string cols = "INSERT INTO [" + table_name + "](";
                string vals = "";

                foreach (dynamic col in model.GetType().GetProperties())
                {
                    if (skipId && col.Name == "id")
                        continue;

                    cols += "[" + col.Name + "], ";
                    vals += "@" + col.Name + ", ";
                }

                return cols.TrimEnd(' ', ',') + ") VALUES (" + vals.TrimEnd(' ', ',') + ")";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return string.Empty;
            }
            finally
            {

            }
        }

        /// Summary:
        ///     Insert Record
        /// 
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return dictionary containing inserted id and number of affected rows
        ///     if query fails, return empty dictionary

        public static Dictionary<string, long> InsertRecord(SalesHeader salesHeader)
        {
            // Inserts one header inside a transaction and returns inserted_id and
            // number_of_affected_rows. On any error it shows the dialog and returns an empty
            // dictionary, so callers should test for the inserted_id key before using it.
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The column list comes from a fresh SalesHeader and the parameters from
                    // salesHeader's own properties. Both skip "id", so every @name in the SQL gets
                    // exactly one matching parameter, and id is left for the database to fill.
                    string insertsql = GetInsertSQLCommand(new SalesHeader(), true);

                    var trans = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = insertsql;

                    // add salesHeader parameters to sql command
                    foreach (PropertyInfo col in salesHeader.GetType().GetProperties())
                    {
                        // id is skipped here as in the SQL, because an @id parameter would have no
                        // placeholder to bind to.
                        if (col.Name.ToString() == "id") { continue; }

                        // check if property is allowed to be null
                        if (

                                // check if property is flagged as allowing null
                                (POSSPRO_Models.SalesHeaders.numeric_fields_allowed_null.Contains(col.Name) && Convert.ToDouble(col.GetValue(salesHeader)) == 0)
                                ||
                                (   // check if property is flagged as allowing null
                                    POSSPRO_Models.SalesHeaders.string_fields_allowed_null.Contains(col.Name) &&
                                    (
                                        // is empty string
                                        string.IsNullOrEmpty(col.GetValue(salesHeader).ToString()) ||
                                        // is white space
                                        string.IsNullOrWhiteSpace(col.GetValue(salesHeader).ToString())
                                    )
                                )
                        )
                        {

                            // A listed numeric property equal to 0, or a listed string property
                            // that is empty or white space, is bound as DBNull. For example,
                            // client_id 0 is stored as NULL and notes "" as NULL. An unlisted
                            // field keeps its value, so an unlisted 0 is stored as 0.
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + col.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            // Every other property is bound with its value unchanged.
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + col.Name.ToString(), col.GetValue(salesHeader)));
                        }
                    }

                    Int64 row_count = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read right after ExecuteNonQuery on the same connection,
                    // so with one affected row it holds the id of the header just inserted.
                    Int64 last_id = DBConnect.sql_con.LastInsertRowId;
                    // Commit is reached only after both values are read. If anything above throws,
                    // the commit is skipped and the catch returns an empty dictionary.
                    trans.Commit();

                    Dictionary<string, long> result = new Dictionary<string, long>()
                    {
                        {"inserted_id", last_id},
                        {"number_of_affected_rows", row_count}
                    };
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get the update SQL command
        /// 
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return update SQL for SQLite
        ///     if query fails, return empty string
        private static string GetUpdateSQLCommand(dynamic model, bool skipId, long id)
        {
            try
            {
                string sql = "UPDATE ["+ table_name + "] SET ";
                foreach (dynamic col in model.GetType().GetProperties())
                {
                    if (skipId && col.Name == "id")
                        continue;

                    sql += "["+col.Name + "] = @"+col.Name+", ";
                }

                return sql.TrimEnd(' ', ',') + " WHERE id = '"+ id + "'";
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return string.Empty;
            }
            finally
            {

            }
        }

        /// Summary:
        ///     Update Record
        /// 
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return dictionary containing last inserted id and number of affected rows
        ///     if query fails, return empty dictionary

        public static Dictionary<string, long> UpdateRecord(SalesHeader salesHeader)
        {
            // Rewrites every column except id of the row whose id is salesHeader.id, using the
            // same NULL substitution as InsertRecord. number_of_affected_rows is 1 when that row
            // exists and 0 when no row has that id. inserted_id carries LastInsertRowId, which
            // SQLite doesn't change on an UPDATE, so it doesn't identify the updated row.
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The id is written into the WHERE text rather than bound, so the SQL has no
                    // @id placeholder, and the loop below skips id too. All other columns are
                    // written, so a property left at its default overwrites the stored value, or
                    // clears it to NULL if it is a listed field.
                    string updatesql = GetUpdateSQLCommand(new SalesHeader(), true, salesHeader.id);

                    var trans = DBConnect.sql_con.BeginTransaction();

                    DBConnect.sql_cmd.CommandText = updatesql;

                    // add salesHeader parameters to sql command
                    foreach (PropertyInfo col in salesHeader.GetType().GetProperties())
                    {
                        // Same id skip as in InsertRecord, keeping parameters and placeholders one
                        // to one.
                        if (col.Name.ToString() == "id") { continue; }

                        // check if property is allowed to be null
                        if (
                                // check if property is flagged as allowing null
                                (POSSPRO_Models.SalesHeaders.numeric_fields_allowed_null.Contains(col.Name) && Convert.ToDouble(col.GetValue(salesHeader)) == 0) 
                                || 
                                (   // check if property is flagged as allowing null
                                    POSSPRO_Models.SalesHeaders.string_fields_allowed_null.Contains(col.Name) && 
                                    (
                                        // is empty string
                                        string.IsNullOrEmpty(col.GetValue(salesHeader).ToString()) ||
                                        // is white space
                                        string.IsNullOrWhiteSpace(col.GetValue(salesHeader).ToString())
                                    )
                                )
                        )
                        {

                            // Same rule as InsertRecord: a listed numeric 0 or a listed blank
                            // string clears the column to NULL. For example, salesman_id 0 stores
                            // NULL in salesman_id.
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + col.Name.ToString(), DBNull.Value));
                        }
                        else
                        {
                            DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@" + col.Name.ToString(), col.GetValue(salesHeader)));
                        }
                    }

                    // row_count is the number of rows the UPDATE matched, either 0 or 1 for a
                    // given id.
                    Int64 row_count = DBConnect.sql_cmd.ExecuteNonQuery();
                    Int64 last_id = DBConnect.sql_con.LastInsertRowId;
                    trans.Commit();

                    Dictionary<string, long> result = new Dictionary<string, long>()
                    {
                        {"inserted_id", last_id},
                        {"number_of_affected_rows", row_count}
                    };
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// Summary:
        ///     Delete Record
        /// 
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return dictionary containing the query results
        ///     if query fails, return empty dictionary

        public static Dictionary<string, long> DeleteRecord(long id)
        {
            // Deletes by id through DBConnect.ExecuteQuery and returns that call's result
            // dictionary unchanged. This statement targets only the header row; it issues no
            // delete against stock_mvtdetails.
            try
            {
                string sql = "DELETE FROM [" + table_name + "] WHERE id = @id";

                Dictionary<string, string> parms = new Dictionary<string, string>()
                {
                    {"@id", id.ToString() }
                };

                Dictionary<string, long> results = DBConnect.ExecuteQuery(sql, parms);

                return results;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error,
                                    "OK");
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// Summary:
        ///     Get Sales data by sales number
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the sales header
        ///     if nothing is found or query fails, return a blank header

        public static SalesHeader LoadUnVoidedRecordBySalesNumber(long company_id, long pos_id, long register_number, long sales_number)
        {
            try
            {
                // Finds the type 'I' header with this mvtNumber for the given company, POS
                // warehouse and register. A header counts as not voided when voided is NULL, empty
                // or "False". Here the ids are arguments, while LoadRecordBySalesNumber takes them
                // from Session.
                string sql = "SELECT * FROM [" + table_name + "] WHERE company_id = @company_id AND posWarehouse_id = @pos_id AND register_number = @register_number AND mvtNumber = @sales_number AND type = 'I' AND (voided IS NULL OR voided = '' OR voided = 'False')";
                Dictionary<string, string> parms = new Dictionary<string, string>()
                {
                {"@company_id", company_id.ToString() },
                {"@pos_id", pos_id.ToString() },
                {"@register_number", register_number.ToString() },
                {"@sales_number", sales_number.ToString() },
                };

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (dt.HasRows)
                    {
                        // Each SalesHeader property is filled from the column of the same name,
                        // and NULL columns leave the property at its default. A property with no
                        // matching column, or a column value the property's type can't take,
                        // throws and ends in the catch with a blank header.
                        SalesHeader header = new SalesHeader();

                        while (dt.Read())
                        {
                            foreach (PropertyInfo col in header.GetType().GetProperties())
                            {
                                if (DBNull.Value != dt[col.Name.ToString()])
                                {
                                    col.SetValue(header, dt[col.Name.ToString()]);
                                }
                            }

                            // Returns after the first row read. If several headers share the
                            // number, only that first one is used.
                            return header;
                        }
                    }
                }

                // return blank header
                return new SalesHeader();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return new SalesHeader();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get Sales data by sales number
        ///     
        /// 
        /// Parameters:
        /// 
        /// Returns:
        ///     if query succeeds, return the sales header
        ///     if nothing is found or query fails, return a blank header

        public static SalesHeader LoadRecordBySalesNumber(long sales_number, bool searchByOrderNumber = false, string date = "")
        {
            try
            {
                // Looks up a type 'I' header for the session's company, POS warehouse and
                // register. It matches on mvtNumber or, when searchByOrderNumber is set, on
                // orderNumber together with movementDate. Voided headers are not excluded here.
                string sql = "SELECT * FROM [" + table_name + "] WHERE company_id = @company_id AND posWarehouse_id = @pos_id AND register_number = @register_number " + (searchByOrderNumber ? "AND orderNumber = @sales_number AND movementDate = @date" : "AND mvtNumber = @sales_number") +" AND type = 'I'";
                Dictionary<string, string> parms = new Dictionary<string, string>()
                {
                {"@company_id", Session.company.id.ToString() },
                {"@pos_id", Session.settings.pos_id.ToString() },
                {"@register_number", Session.settings.register_number.ToString() },
                {"@sales_number", sales_number.ToString() },
                };

                // @date is added only in the order-number branch, which is the only SQL form with
                // that placeholder. date must match the stored movementDate text exactly.
                if (searchByOrderNumber)
                {
                    parms.Add(
                        "@date",
                        date
                    );
                }

                using (System.Data.SQLite.SQLiteDataReader dt = DBConnect.GetDatareaderFromQueryString(sql, parms))
                {
                    if (dt.HasRows)
                    {
                        // Same by-name mapping and blank-header fallback as
                        // LoadUnVoidedRecordBySalesNumber.
                        SalesHeader header = new SalesHeader();

                        while (dt.Read())
                        {
                            foreach (PropertyInfo col in header.GetType().GetProperties())
                            {
                                if(DBNull.Value != dt[col.Name.ToString()])
                                {
                                    col.SetValue(header, dt[col.Name.ToString()]);
                                }
                            }

                            return header;
                        }
                    }
                }

                // return blank header
                return new SalesHeader();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return new SalesHeader();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }


        /// Summary:
        ///     Get the SQL statement to select all columns to be displayed
        /// 
        /// Parameters:
        ///     
        /// Returns:
        ///     returns SQL string

        public static string GetReprintDataGridSQL(long company_id, string sales_date, bool showSalesForAllUserShifts)
        {
            try
            {
                // Returns SQL text for a grid of one day's sales on this POS warehouse and
                // register, one row per header, newest id first; it doesn't run the query. The
                // Date column shows created unchanged if it already ends in "M". Otherwise it is
                // formatted month-day-year with a 12-hour suffix: hour 12 stays 12 with PM, hour
                // 15 is shifted back 12 hours and shown as 03 with PM, and earlier hours keep
                // their value with AM.
                string sql_string = "";
                // Sales Total is the net line total (as in GetSalesTotal) plus tax (as in
                // GetTotalsForShift), rounded to 2 places. From that it subtracts eoiDiscount and
                // any invoice_payments amountLC of type "Tips 1" or "Tips 2". For example, net
                // 100, tax 11, discount 5 and tips 3 give 103. The alias appends the primary
                // currency's nativeDescription with single quotes doubled. Item names are joined
                // with GROUP_CONCAT and cut to 100 characters, plus "..." when longer.
                sql_string = "SELECT stock_mvtheaders.id, CASE " +
                                "\tWHEN SUBSTR(stock_mvtheaders.created,-1) = 'M' " +
                                    "\t\tTHEN stock_mvtheaders.created " +
                                "\tWHEN CAST(strftime('%H', stock_mvtheaders.created) AS INTEGER) = 12 " +
                                    "\t\tTHEN strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders.created) || ' PM' " +
                                "\tWHEN CAST(strftime('%H', stock_mvtheaders.created) AS INTEGER) > 12 " +
                                    "\t\tTHEN strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders.created, '-12 Hours') || ' PM' " +
                                "\tELSE strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders.created) || ' AM' END AS 'Date', stock_mvtheaders.mvtNumber AS 'Number', clients.name AS 'Client', " +
                        "ROUND(0.00001 "+
                            "+ ROUND(0.00001 + Sum(Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1 - (CASE WHEN Coalesce(eoiDiscount, 0) <> 0 THEN " +
                                                "(CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) " +
                                            "ELSE Coalesce(stock_mvtdetails.disc1, 0) END) / 100), 2)),2) " +
                            "+ROUND(Sum(Round( " +
                                                "CASE when stock_mvtdetails.vatRate IS NOT NULL " +
                                                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * stock_mvtdetails.calculatedDisc, 2) " +
                                                "* coalesce(stock_mvtdetails.vatRate, 0) / 100 " +
                                                "ELSE 0 END, 20)), 20),2) " +
                            "-Coalesce(stock_mvtheaders.eoiDiscount,0) " +
                            "-(Select Coalesce(Sum(Coalesce(invoice_payments.amountLC,0)),0) from invoice_payments where invoice_payments.stock_mvtheader_id = stock_mvtheaders.id and invoice_payments.cltPaymentType IN('Tips 1','Tips 2')) " +
                        " AS 'Sales Total " + (Session.primary_currency.nativeDescription ?? "").Replace("'", "''") + "', "+
                        "(CASE WHEN LENGTH(GROUP_CONCAT(items.name)) > 100 " +
                            "THEN(SUBSTR(GROUP_CONCAT(items.name), 1, 100) || '...') " +
                            "ELSE SUBSTR(GROUP_CONCAT(items.name), 1, 100) END) as 'Items in Sales', users.username AS 'User', stock_mvtheaders.orderNumber AS 'Order Number' ";
                // The INNER JOINs leave out any header with no detail lines, no matching cash
                // client, shift or shift user, and any detail line whose item is missing.
                sql_string = sql_string + "FROM stock_mvtheaders " +
                            "INNER JOIN stock_mvtdetails on stock_mvtdetails.header_id = stock_mvtheaders.id " +
                            "INNER JOIN items on items.id = stock_mvtdetails.item_id " +
                            "INNER JOIN clients on clients.id = stock_mvtheaders.cashclient_id " +
                            "INNER JOIN pos_shifts on pos_shifts.id = stock_mvtheaders.shift_id " +
                            "INNER JOIN users on users.id = pos_shifts.user_o_id ";
                // sales_date is embedded as a quoted literal with quotes doubled and must match
                // the movementDate text. Company, warehouse and register are numbers written
                // straight into the SQL.
                sql_string = sql_string + "WHERE stock_mvtheaders.company_id = " + company_id + " AND stock_mvtheaders.movementDate = '" + (sales_date ?? "").Replace("'", "''") + "' AND stock_mvtheaders.posWarehouse_id = " + Session.settings.pos_id + " AND stock_mvtheaders.register_number = "+ Session.settings.register_number.ToString() + " ";
                // When false, the grid lists only headers from shifts whose user_o_id equals the
                // session user's id.
                if (!showSalesForAllUserShifts)
                {
                    sql_string = sql_string + "AND pos_shifts.user_o_id = "+ Session.user_profile.id +" ";
                }
                // GROUP BY id collapses each header's detail rows into one grid row, which is what
                // makes SUM and GROUP_CONCAT work per header.
                sql_string = sql_string + "GROUP BY stock_mvtheaders.id ";
                sql_string = sql_string + "ORDER BY stock_mvtheaders.id DESC";

                return sql_string;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return string.Empty;
            }
            finally
            {
                // No connection is opened in this method, but CloseDBConnection still runs on
                // every exit.
                DBConnect.CloseDBConnection();
            }
        }


        /// Summary:
        ///     Get the SQL statement to select all columns to be displayed
        /// 
        /// Parameters:
        ///     
        /// Returns:
        ///     returns SQL string

        public static string GetClientReprintDataGridSQL(long company_id, long cash_client_id)
        {
            // Same columns, joins and totals as GetReprintDataGridSQL, filtered by cash client
            // instead of by date and user. It lists that client's sales on this POS warehouse and
            // register across all days, newest first.
            try
            {
                string sql_string = "";
                sql_string = "SELECT stock_mvtheaders.id, CASE " +
                                "\tWHEN SUBSTR(stock_mvtheaders.created,-1) = 'M' " +
                                    "\t\tTHEN stock_mvtheaders.created " +
                                "\tWHEN CAST(strftime('%H', stock_mvtheaders.created) AS INTEGER) = 12 " +
                                    "\t\tTHEN strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders.created) || ' PM' " +
                                "\tWHEN CAST(strftime('%H', stock_mvtheaders.created) AS INTEGER) > 12 " +
                                    "\t\tTHEN strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders.created, '-12 Hours') || ' PM' " +
                                "\tELSE strftime('%m-%d-%Y %H:%M:%S', stock_mvtheaders.created) || ' AM' END AS 'Date', stock_mvtheaders.mvtNumber AS 'Number', clients.name AS 'Client', " +
                        "ROUND(0.00001 "+
                            "+ ROUND(0.00001 + Sum(Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * (1 - (CASE WHEN Coalesce(eoiDiscount, 0) <> 0 THEN " +
                                                "(CASE WHEN stock_mvtdetails.disc2 <> 0 THEN stock_mvtdetails.disc1 ELSE 0 END) " +
                                            "ELSE Coalesce(stock_mvtdetails.disc1, 0) END) / 100), 2)),2) " +
                            "+ROUND(Sum(Round( " +
                                                "CASE when stock_mvtdetails.vatRate IS NOT NULL " +
                                                    "THEN Round(0.00001 + stock_mvtdetails.qty * stock_mvtdetails.unitPriceSC * stock_mvtdetails.calculatedDisc, 2) " +
                                                "* coalesce(stock_mvtdetails.vatRate, 0) / 100 " +
                                                "ELSE 0 END, 20)), 20),2) " +
                            "-Coalesce(stock_mvtheaders.eoiDiscount,0) " +
                            "-(Select Coalesce(Sum(Coalesce(invoice_payments.amountLC,0)),0) from invoice_payments where invoice_payments.stock_mvtheader_id = stock_mvtheaders.id and invoice_payments.cltPaymentType IN('Tips 1','Tips 2')) " +
                        " AS 'Sales Total " + (Session.primary_currency.nativeDescription ?? "").Replace("'", "''") + "', "+
                        "(CASE WHEN LENGTH(GROUP_CONCAT(items.name)) > 100 " +
                            "THEN(SUBSTR(GROUP_CONCAT(items.name), 1, 100) || '...') " +
                            "ELSE SUBSTR(GROUP_CONCAT(items.name), 1, 100) END) as 'Items in Sales', users.username AS 'User', stock_mvtheaders.orderNumber AS 'Order Number' ";
                sql_string = sql_string + "FROM stock_mvtheaders " +
                            "INNER JOIN stock_mvtdetails on stock_mvtdetails.header_id = stock_mvtheaders.id " +
                            "INNER JOIN items on items.id = stock_mvtdetails.item_id " +
                            "INNER JOIN clients on clients.id = stock_mvtheaders.cashclient_id " +
                            "INNER JOIN pos_shifts on pos_shifts.id = stock_mvtheaders.shift_id " +
                            "INNER JOIN users on users.id = pos_shifts.user_o_id ";
                // Headers match only when cashClient_id equals cash_client_id. A header with NULL
                // cashClient_id is already dropped by the INNER JOIN to clients.
                sql_string = sql_string + "WHERE stock_mvtheaders.company_id = " + company_id +
                                          " AND stock_mvtheaders.cashClient_id = COALESCE(" + cash_client_id + ",0) " + 
                                          " AND stock_mvtheaders.posWarehouse_id = " + Session.settings.pos_id + " AND stock_mvtheaders.register_number = "+ Session.settings.register_number.ToString() +" ";
                sql_string = sql_string + "GROUP BY stock_mvtheaders.id ";
                sql_string = sql_string + "ORDER BY stock_mvtheaders.id DESC";

                return sql_string;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                                    , "OK");
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Get a list of all SCM headers that need to be synced
        ///
        /// Parameters:
        ///     
        /// Returns:
        ///     returns list of Dictionaries or empty list
        public static List<Dictionary<string, string>> LoadAllToSyncSCMHeaders(long salesNumber = 0, string limit ="5000")
        {
            try
            {
                // A NULL toSync is coalesced to "1", so headers that were never flagged count as
                // pending. Two LEFT JOINs attach reward point transactions: negative points appear
                // as paidPts, and zero or positive points as rewardPts with their valueDate and
                // notes. A header with neither still appears with NULLs, and one with several
                // matching rows appears once per combination.
                string sql = "SELECT " +
                                "s.id, " +
                                "s.company_id, " +
                                "s.currency_id, " +
                                "s.client_id, " +
                                "s.shift_id AS local_pos_shift_id, " +
                                "s.register_number AS registerNumber, " +
                                "s.user_id, " +
                                "s.created, " +
                                "s.toSync, " +
                                "s.type, " +
                                "s.machine, " +
                                "s.serialNumber, " +
                                "s.mvtNumber, " +
                                "s.relatedMvtNumber, " +
                                "s.movementDate, " +
                                "s.eoiDiscount, " +
                                "s.vat, " +
                                "s.modeOfPay, " +
                                "s.export, " +
                                "s.posWarehouse_id, " +
                                "s.cashClient_id, " +
                                "s.sub_client_id, " +
                                "s.salesman_id, " +
                                "s.technician_id, " +
                                "s.salesAcc_id, " +
                                "s.notes, " +
                                "s.taxable, " +
                                "s.posCashSales, " +
                                "s.voided, " +
                                "s.voided_by_salesman_id, " +
                                "s.voided_on_date, " +
                                "s.voided_shift_id, " +
                                "p.points AS paidPts, " +
                                "r.points AS rewardPts, " +
                                "r.valueDate AS rewardPtsVd, " +
                                "r.notes AS rewardPtsNotes " +
                                "FROM [stock_mvtheaders] AS s " +
                                "LEFT JOIN [scm_reward_points_transactions] AS p ON p.stock_mvtheader_id = s.id AND p.points < 0 " +
                                "LEFT JOIN [scm_reward_points_transactions] AS r ON r.stock_mvtheader_id = s.id AND r.points >= 0 " +
                                "WHERE '0' <> COALESCE([s].[toSync], '1') AND [s].[company_id] = @CompanyId " +
                                (salesNumber > 0 ? "AND [s].[mvtNumber] <= @MvtNumber " : "") +
                                "LIMIT 0,@Limit;";

                // CreateEmptySqlCmd prepares DBConnect.sql_cmd, which this method then fills. The
                // text and parameters must be set before ExecuteCommandToList runs the command.
                DBConnect.CreateEmptySqlCmd();

                // Specify the CommandText property of the SQLiteCommand object
                DBConnect.sql_cmd.CommandText = sql;

                // The company here comes from Session.settings.company_id, not from
                // Session.company.id as in the other queries of this class.
                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                // With salesNumber 500, only headers with mvtNumber up to 500 are returned. With
                // 0, both the bound in the SQL and this parameter are left out, so SQL and
                // parameters stay in step.
                if (salesNumber > 0) { DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@MvtNumber", salesNumber)); }
                // LIMIT 0,@Limit means offset 0 and at most limit rows; the default "5000" caps
                // one batch.
                DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@Limit", limit));

                // Return all rows
                return DBConnect.ExecuteCommandToList();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                             , "OK");
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// Summary:
        ///     Update these headers to toSync = 0
        ///
        /// Parameters:
        ///     
        /// Returns:
        ///     returns int 0 on error, otherwise number of records updated
        public static long UpdateBatchToSync(List<Dictionary<string, string>> hdrs)
        {
            // For each header dictionary, sets toSync to "0" and copies its mvtNumber into
            // relatedMvtNumber, matching rows on id, all in one transaction. Each dictionary needs
            // "id" and "mvtNumber" keys, as the rows from LoadAllToSyncSCMHeaders have. A missing
            // key throws before the commit, and 0 is returned.
            try
            {
                // An empty list returns 0 before any connection is opened.
                if (!(hdrs.Count > 0)) { return 0; }
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    string sql = "UPDATE [" + table_name + "] SET toSync = @toSync, relatedMvtNumber = @relatedMvtNumber WHERE id = @id;";
                    var trans = DBConnect.sql_con.BeginTransaction();
                    foreach (Dictionary<string, string> hdr in hdrs)
                    {
                        DBConnect.sql_cmd.CommandText = sql;

                        DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@toSync", "0"));
                        DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@relatedMvtNumber", hdr["mvtNumber"]));
                        DBConnect.sql_cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@id", hdr["id"]));

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }
                    // The commit runs only after every header's update has executed, so the batch
                    // is recorded as a whole or not at all.
                    trans.Commit();
                }
                // The count returned is the number of dictionaries passed, not a row count
                // reported by SQLite, so an id with no matching row still counts.
                return hdrs.Count;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error
                             , "OK");
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
