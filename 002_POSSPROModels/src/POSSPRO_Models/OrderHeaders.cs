/*
 * Reads and writes rows of the order header table in SQLite through the shared DBConnect
 * connection and command, using Session for the current company, POS warehouse and register.
 * Lookups count unposted orders, compute the next order number and total sales, tax and discounts
 * per order or shift, and load a header into an OrderHeader by matching column names to property
 * names. Write methods build INSERT and UPDATE text by reflection over OrderHeader.
 * LoadAllToSyncSCMHeaders and UpdateBatchToSync work as a pair for syncing. Every method logs and
 * shows any exception and returns 0 or an empty value, and every public method closes the
 * connection afterwards.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace POSSPRO_Models
{
    public class OrderHeaders
    {
        /// <summary>
        /// Several queries below spell order_mvtheaders out instead of using this field, so
        /// changing this value alone does not move them.
        /// </summary>
        public static string table_name = "order_mvtheaders";

        public static List<string> numeric_fields_allowed_null  = new List<string>     { "stock_mvtheader_id", "currency_id", "client_id", "relatedMvtNumber", "localCurrencyRate", "secondaryCurrencyRate", "eoiDiscount", "stockMvtTransferId", "delProduction_id", "initialAmount", "expenses", "vat", "vatLc", "expensesAcc_id", "purchaseAcc_id", "supplier_id", "othercreditor_id", "discAmount", "jvId", "costcenter_id", "posWarehouse_id", "cashClient_id", "sub_client_id", "salesman_id", "technician_id", "salesAcc_id", "clientOverLimit", "clientBalanceRisk", "voided_shift_id", "voided_by_salesman_id", "sales_id" };
        /// <summary>
        /// String properties for which InsertRecord and UpdateRecord write NULL when the value is
        /// empty or only whitespace. Names must match OrderHeader property names exactly, because
        /// Contains compares them case-sensitively.
        /// </summary>
        public static List<string> string_fields_allowed_null   = new List<string>     { "tmpId", "toSync", "machine", "serialNumber", "localCurrencyOperator", "secondaryCurrencyOperator", "expToCreditSupp", "vatSuppNb", "modeOfPay", "export", "notes", "taxable", "obsProcessed", "posCashSales", "supplierInvoiceNumber", "purchaseRequestNumber", "allowLinkInReceivingFromProduction", "attachedDocument", "attachedDocumentName", "giftCardInfo", "user_notes" };



        /// <summary>
        /// Gives the next order number for the session's company, POS warehouse and register,
        /// counting only type 'I' headers. It returns 0 after any error.
        /// </summary>
        public static long GetMaxOrderNumber()
        {
            try
            {
                long ret = 0;
                // COALESCE makes the query yield one row holding 0 when no header matches, so the
                // empty case reaches the seeding branch below.
                string sqlString = "SELECT COALESCE(MAX(mvtNumber),0) AS 'max_number' FROM [" + table_name + "] WHERE " +
                                       "company_id = @company_id AND " +
                                       "posWarehouse_id = @pos_id AND " +
                                       "register_number = @register_number AND " +
                                       "type = 'I'";

                // All three values come from Session, so the result depends on the company and
                // register the session is set to.
                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@company_id",     Session.company.id.ToString() },
                    { "@pos_id",         Session.settings.pos_id.ToString() },
                    { "@register_number",Session.settings.register_number.ToString() }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // Only the first row is read; the aggregate returns exactly one.
                            ret = Convert.ToInt64(dr["max_number"]);
                            break;
                        }
                    }
                }

                // With no prior order, the first number is built as text from three parts: the
                // warehouse code, the register number padded to three digits, and 0000001. With
                // code 5 and register 2 this gives 5 + 002 + 0000001 = 50020000001. A code that is
                // not all digits, or a result beyond the long range, makes Convert.ToInt64 throw,
                // and the catch returns 0.
                if (ret == 0)
                {
                    ret = Convert.ToInt64(Warehouses.LoadRecordByID(Session.settings.pos_id).code.ToString() +
                                          Session.settings.register_number.ToString().PadLeft(3, '0') + "0000001");
                }
                else
                {
                    // Otherwise the existing sequence continues, e.g. a maximum of 50020000041
                    // gives 50020000042.
                    ret += 1;
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Failures are logged and shown in a message box, and 0 is returned, so callers
                // must treat 0 as "no number".
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                // Runs after the return in try as well, so the shared connection is closed after
                // each call.
                DBConnect.CloseDBConnection();
            }
        }



        /// <summary>
        /// Counts the headers of a company on one movementDate that are not yet posted. order_date
        /// is compared as text, so it must be in the same format as the stored value.
        /// </summary>
        public static long CountHeadersByDate(long company_id, string order_date)
        {
            try
            {
                long rows = 0;
                // posted <> 1 alone would drop rows whose posted is NULL, because a comparison
                // with NULL is not true in SQL; the IS NULL branch keeps those rows. Rows marked
                // by SetOrderAsPosted are excluded.
                string sqlString = "SELECT COUNT(" + table_name + ".id) AS 'count' FROM [" + table_name + "] WHERE " + table_name + ".company_id = @company_id AND movementDate = @order_date AND (order_mvtheaders.posted <> 1 OR order_mvtheaders.posted IS NULL)";

                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@company_id",     company_id.ToString() },
                    { "@order_date",     order_date }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // COUNT never returns NULL, so this yields 0 or more.
                            rows = Convert.ToInt64(dr["count"].ToString());
                            break;
                        }
                    }
                }
                return rows;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Counts the unposted headers of the session company whose cash client name contains
        /// client_name anywhere.
        /// </summary>
        public static long CountHeadersByClientName(string client_name)
        {
            try
            {
                long rows = 0;
                // The INNER JOIN drops headers whose cashClient_id has no clients row, so such
                // headers are never counted.
                string sqlString = "SELECT COUNT(" + table_name + ".id) AS 'count' FROM [" + table_name + "] INNER JOIN clients ON clients.id = " + table_name + ".cashClient_id WHERE " + table_name + ".company_id = @company_id AND clients.name LIKE @client_name_pattern AND (order_mvtheaders.posted <> 1 OR order_mvtheaders.posted IS NULL)";

                // The input is wrapped in %, so ann becomes %ann% and matches both Joanne and Anna
                // under SQLite's default case-insensitive LIKE. An empty name gives %%, which
                // matches every non-null name. The value is bound as a parameter, so any % or _
                // typed by the user still act as wildcards.
                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@company_id",         Session.company.id.ToString() },
                    { "@client_name_pattern", "%" + client_name + "%" }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            rows = Convert.ToInt64(dr["count"].ToString());
                            break;
                        }
                    }
                }
                return rows;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Sums eoiDiscount over the type 'I' headers of one shift. Unlike GetTotalsForShift, it
        /// has no filter on voided, company, POS or register, so the two methods can cover
        /// different sets of headers.
        /// </summary>
        public static double GetTotalDiscountsForShift(long shift_id)
        {
            try
            {
                double ret = 0;
                // COALESCE turns the SUM over no rows, which is NULL, into 0.
                string sqlString = "SELECT COALESCE(SUM(eoiDiscount),0) AS 'eoiDiscounts' FROM [" + table_name + "] WHERE shift_id = @shift_id AND type = 'I'";

                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@shift_id",         shift_id.ToString() }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            ret = Convert.ToDouble(dr["eoiDiscounts"]);
                            break;
                        }
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the tax, taxable sales and non-taxable sales of one shift for the session's
        /// company, POS and register, under the keys totalTax, taxableTotal and nonTaxableTotal. An
        /// error yields an empty dictionary, so a caller that indexes a key would then fail.
        /// </summary>
        public static Dictionary<string, double> GetTotalsForShift(long shift_id)
        {
            try
            {
                Dictionary<string, double> results = new Dictionary<string, double>();
                // The inner query builds one row per header; the outer query spreads each header's
                // eoiDiscount over its totals and sums them. Each share is multiplied by 1 -
                // eoiDiscount/orderTotal. For orderTotal 100, taxable 60, non-taxable 40 and
                // eoiDiscount 10, the factor is 0.9, giving 54 and 36. Tax is not scaled this way;
                // it comes from calculatedDisc on each line. The 0.00001 added before each Round
                // lifts a value like 2.345, stored a hair below, so it rounds to 2.35 rather than
                // 2.34.
                string sqlString = "select Coalesce(Sum(Round(0.00001 + tax,2)),0) as 'totalTax'" +
                                                  ",Coalesce(Sum(Round(0.00001 + taxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(orderTotal,1)),2)),0) as 'taxableTotal'" +
                                                  ",Coalesce(Sum(Round(0.00001 + nonTaxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(orderTotal,1)),2)),0) as 'nonTaxableTotal'" +
                                  "from(" +
                                  "	select " +
                                  "	ROUND(Sum(Round(" +
                                  "		CASE when order_mvtdetails.vatRate IS NOT NULL " +
                                  "		THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * order_mvtdetails.calculatedDisc, 2) * coalesce(order_mvtdetails.vatRate, 0) / 100  " +
                                  "		ELSE 0 " +
                                  "		END, 20)), 20) as 'tax', " +
                                  "  ROUND(0.00001 + Sum(Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END)/100), 2)),2)       as 'orderTotal'," +
                                  "	ROUND(Sum(Round(0.00001 + " +
                                  "		CASE when order_mvtdetails.vatRate IS NOT NULL " +
                                  "		THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END)/100), 2) " +
                                  "		ELSE 0 END,2)),20) as 'taxableTotal'," +
                                  "	ROUND(Sum(Round(0.00001 + " +
                                  "		CASE when order_mvtdetails.vatRate IS NULL " +
                                  "		THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END)/100), 2) " +
                                  "		ELSE 0 END,2)),20) as 'nonTaxableTotal'," +
                                  "	order_mvtheaders.eoiDiscount " +
                                  "	from order_mvtheaders " +
                                  "	Inner Join  order_mvtdetails on order_mvtdetails.header_id = order_mvtheaders.id " +
                                  "	Inner Join items on items.id = order_mvtdetails.item_id " +
                                  "	where order_mvtheaders.shift_id = " + shift_id.ToString() + " " +
                                  "	and order_mvtheaders.company_id = " + Session.company.id.ToString() + " " +
                                  "	and order_mvtheaders.posWarehouse_id = " + Session.settings.pos_id.ToString() + " " +
                                  "	and order_mvtheaders.register_number = " + Session.settings.register_number.ToString() + " " +
                                  "	and order_mvtheaders.voided <> 'True' " +
                                  "	group by order_mvtheaders.id) as 'TMP'";

                // A header whose voided is NULL fails voided <> 'True' just as a voided one does,
                // since a comparison with NULL is not true. Lines whose item_id has no items row
                // drop out through the INNER JOIN. All values are already in the query text, so no
                // parameters are passed.
                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, null))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // An aggregate over no rows still returns one row, so after a
                            // successful run all three keys are present, holding 0 when the shift
                            // has no sales.
                            results.Add("totalTax", Convert.ToDouble(dr["totalTax"]));
                            results.Add("taxableTotal", Convert.ToDouble(dr["taxableTotal"]));
                            results.Add("nonTaxableTotal", Convert.ToDouble(dr["nonTaxableTotal"]));
                            break;
                        }
                    }
                }


                return results;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, double>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Sums one header's line amounts after line discounts, without tax and without the
        /// header's eoiDiscount. A header that is missing or is not type 'I' gives 0.
        /// </summary>
        public static double GetOrderTotal (long header_id)
        {
            try
            {
                double ret = 0;
                // Each line is qty * unitPriceSC * (1 - d/100), rounded to 2 places. d is normally
                // disc1. When the header has a nonzero eoiDiscount, d is disc1 only on lines whose
                // disc2 is nonzero, and 0 on the rest. For qty 2, price 10.50 and disc1 10, the
                // line is 18.90 with no eoiDiscount; with an eoiDiscount and disc2 0 it is 21.00.
                // The same rule appears in the shift totals and reprint queries, so a change here
                // must be repeated there.
                string sqlString = "Select Coalesce(Sum(ROUND(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END)/100),2)),0) as 'amount' from order_mvtheaders INNER JOIN order_mvtdetails ON order_mvtdetails.header_id = order_mvtheaders.id WHERE header_id = @header_id AND type = 'I'";

                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@header_id",         header_id.ToString() }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            ret = Convert.ToDouble(dr["amount"]);
                            break;
                        }
                    }
                }

                return ret;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns the eoiDiscount of one type 'I' header.
        /// </summary>
        public static double GetOrderEOIDiscount(long header_id)
        {
            try
            {
                double ret = 0;
                // A missing header, a header of another type and a NULL discount all give 0: the
                // first two leave ret unset, and COALESCE handles the third.
                string sqlString = "select Coalesce(eoiDiscount,0) as 'EOIDisc' FROM order_mvtheaders WHERE id = @header_id AND type = 'I'";

                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@header_id",         header_id.ToString() }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            ret = Convert.ToDouble(dr["EOIDisc"]);
                            break;
                        }
                    }
                }

                return ret;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Computes the same totals as GetTotalsForShift, but over every shift in the list at once.
        /// </summary>
        public static Dictionary<string, double> GetTotalsForShifts(List<PosShift> shifts)
        {
            try
            {
                // The ids are joined into a comma list for IN(...), e.g. shifts 4, 7 and 9 give
                // 4,7,9,. TrimEnd then removes the last comma.
                string shiftIDs = "";

                foreach  (PosShift shift in shifts)
                {
                    shiftIDs += shift.id.ToString() + ",";
                }

                shiftIDs = shiftIDs.TrimEnd(',');

                Dictionary<string, double> results = new Dictionary<string, double>();
                // Only the shift filter differs from the query in GetTotalsForShift. The rest,
                // including how discounts are spread and rounded, must stay in step with it.
                string sqlString = "select Coalesce(Sum(Round(0.00001 + tax,2)),0) as 'totalTax'" +
                                                  ",Coalesce(Sum(Round(0.00001 + taxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(orderTotal,1)),2)),0) as 'taxableTotal'" +
                                                  ",Coalesce(Sum(Round(0.00001 + nonTaxableTotal * (1-Coalesce(eoiDiscount,0)/Coalesce(orderTotal,1)),2)),0) as 'nonTaxableTotal'" +
                                  "from(" +
                                  "	select " +
                                  "	ROUND(Sum(Round(" +
                                  "		CASE when order_mvtdetails.vatRate IS NOT NULL " +
                                  "		THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * order_mvtdetails.calculatedDisc, 2) * coalesce(order_mvtdetails.vatRate, 0) / 100  " +
                                  "		ELSE 0 " +
                                  "		END, 20)), 20) as 'tax', " +
                                  "  ROUND(0.00001 + Sum(Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END)/100), 2)),2)       as 'orderTotal'," +
                                  "	ROUND(Sum(Round(0.00001 + " +
                                  "		CASE when order_mvtdetails.vatRate IS NOT NULL " +
                                  "		THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END)/100), 2) " +
                                  "		ELSE 0 END,2)),20) as 'taxableTotal'," +
                                  "	ROUND(Sum(Round(0.00001 + " +
                                  "		CASE when order_mvtdetails.vatRate IS NULL " +
                                  "		THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1-(CASE WHEN Coalesce(eoiDiscount,0) <> 0 THEN (CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END)/100), 2) " +
                                  "		ELSE 0 END,2)),20) as 'nonTaxableTotal'," +
                                  "	order_mvtheaders.eoiDiscount " +
                                  "	from order_mvtheaders " +
                                  "	Inner Join  order_mvtdetails on order_mvtdetails.header_id = order_mvtheaders.id " +
                                  "	Inner Join items on items.id = order_mvtdetails.item_id " +
                                  "	where order_mvtheaders.shift_id IN(" + shiftIDs + ") " +
                                  "	and order_mvtheaders.company_id = " + Session.company.id.ToString() + " " +
                                  "	and order_mvtheaders.posWarehouse_id = " + Session.settings.pos_id.ToString() + " " +
                                  "	and order_mvtheaders.register_number = " + Session.settings.register_number.ToString() + " " +
                                  "	and order_mvtheaders.voided <> 'True' " +
                                  "	group by order_mvtheaders.id) as 'TMP'";

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, null))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            results.Add("totalTax", Convert.ToDouble(dr["totalTax"]));
                            results.Add("taxableTotal", Convert.ToDouble(dr["taxableTotal"]));
                            results.Add("nonTaxableTotal", Convert.ToDouble(dr["nonTaxableTotal"]));
                            break;
                        }
                    }
                }


                return results;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, double>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Sums eoiDiscount over the type 'I' headers of all listed shifts, with the same scope as
        /// GetTotalDiscountsForShift: no voided, company, POS or register filter.
        /// </summary>
        public static double GetTotalDiscountsForShifts(List<PosShift> shifts)
        {
            try
            {
                string shiftIDs = "";

                foreach (PosShift shift in shifts)
                {
                    shiftIDs += shift.id.ToString() + ",";
                }

                shiftIDs = shiftIDs.TrimEnd(',');

                double ret = 0;
                // The shift ids are written into the query text, so the query runs with no
                // parameters.
                string sqlString = "select Coalesce(sum(eoiDiscount),0) as 'eoiDiscounts' from [" + table_name + "] where shift_id IN(" + shiftIDs + ") and type = 'I'";

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, null))
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            ret = Convert.ToDouble(dr["eoiDiscounts"]);
                            break;
                        }
                    }
                }

                return ret;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetInsertSQLCommand(object model, bool skipId)
        {
            try
            {
                string sqlString = "INSERT INTO [" + table_name + "](";
                string sqlParameters = "";

                foreach (PropertyInfo prop in model.GetType().GetProperties())
                {
                    if (skipId)
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            sqlString += "[" + prop.Name.ToString() + "], ";
                            sqlParameters += "@" + prop.Name.ToString() + ", ";
                        }
                    }
                    else
                    {
                        sqlString += "[" + prop.Name.ToString() + "], ";
                        sqlParameters += "@" + prop.Name.ToString() + ", ";
                    }



                }

                // Each item was appended with a trailing comma and space; TrimEnd removes the last
                // pair before each list is closed.
                return sqlString.TrimEnd(' ', ',') + ") VALUES (" + sqlParameters.TrimEnd(' ', ',') + ")";
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Inserts one header inside a transaction and returns inserted_id, the new row's id,
        /// together with number_of_affected_rows. After an error it returns an empty dictionary.
        /// The id property is never written, so the database assigns the id.
        /// </summary>
        public static Dictionary<string, long> InsertRecord(OrderHeader orderHeader)
        {
            try
            {
                DBConnect.OpenDBConnection();
                // The command is stored in the shared DBConnect.sql_cmd and disposed at the end of
                // the using block. CreateCommand needs the connection opened on the line before.
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // A fresh OrderHeader is enough here, because only its property names are
                    // read, and they are the same as those of orderHeader.
                    string sql = GetInsertSQLCommand(new OrderHeader(), true);

                    SQLiteTransaction sql_transacion_tran = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;

                    // Parameters come from orderHeader itself, one per property except id, and
                    // match by name the placeholders GetInsertSQLCommand wrote.
                    foreach (PropertyInfo prop in orderHeader.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            // Listed numeric properties equal to 0, and listed string properties
                            // that are empty or whitespace, are bound as DBNull and stored as
                            // NULL. All other properties are bound with their value. A listed
                            // string property holding null makes ToString throw, which ends in the
                            // catch with an empty result.
                            if ((numeric_fields_allowed_null.Contains(prop.Name) && System.Convert.ToDouble(prop.GetValue(orderHeader)) == 0) ||
                                 (string_fields_allowed_null.Contains(prop.Name) &&
                                  (string.IsNullOrEmpty(prop.GetValue(orderHeader).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(orderHeader).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(orderHeader)));
                            }
                        }

                    }

                    long updateCount = DBConnect.sql_cmd.ExecuteNonQuery();
                    // LastInsertRowId is read right after the INSERT on the same connection, so it
                    // is the id of the row just added.
                    long lastInsertId = DBConnect.sql_con.LastInsertRowId;
                    sql_transacion_tran.Commit();

                    return new Dictionary<string, long>
                    {
                        {   "inserted_id",              lastInsertId },
                        {   "number_of_affected_rows",  updateCount }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        private static string GetUpdateSQLCommand(object model, bool skipId, long id)
        {
            try
            {
                string sqlString = "UPDATE [" + table_name + "] SET ";

                foreach (PropertyInfo prop in model.GetType().GetProperties())
                {
                    if (skipId)
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            sqlString += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                        }
                    }
                    else
                    {
                        sqlString += "[" + prop.Name.ToString() + "] = @" + prop.Name.ToString() + ", ";
                    }



                }

                // The id is written into the text inside single quotes rather than bound as a
                // parameter.
                return sqlString.TrimEnd(' ', ',') + " WHERE id = '" + id + "'";
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Writes every property except id of orderHeader to the row with its id, in one
        /// transaction, using the same NULL rules as InsertRecord. It returns an empty dictionary
        /// after an error.
        /// </summary>
        public static Dictionary<string, long> UpdateRecord(OrderHeader orderHeader)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // The WHERE clause uses orderHeader.id. A header whose id matches no row
                    // updates nothing, and number_of_affected_rows is then 0.
                    string sql = GetUpdateSQLCommand(new OrderHeader(), true, orderHeader.id);

                    SQLiteTransaction sql_transacion_tran = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;

                    foreach (PropertyInfo prop in orderHeader.GetType().GetProperties())
                    {
                        if (prop.Name.ToString() != "id")
                        {
                            if ((numeric_fields_allowed_null.Contains(prop.Name) && System.Convert.ToDouble(prop.GetValue(orderHeader)) == 0) ||
                                 (string_fields_allowed_null.Contains(prop.Name) &&
                                  (string.IsNullOrEmpty(prop.GetValue(orderHeader).ToString()) || string.IsNullOrWhiteSpace(prop.GetValue(orderHeader).ToString()))))
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), DBNull.Value));
                            }
                            else
                            {
                                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@" + prop.Name.ToString(), prop.GetValue(orderHeader)));
                            }
                        }

                    }

                    long updateCount = DBConnect.sql_cmd.ExecuteNonQuery();
                    // An UPDATE does not change LastInsertRowId, so the inserted_id entry holds
                    // the connection's last inserted row id, not the updated row. The updated row
                    // is orderHeader.id.
                    long lastInsertId = DBConnect.sql_con.LastInsertRowId;
                    sql_transacion_tran.Commit();

                    return new Dictionary<string, long>
                    {
                        {   "inserted_id",              lastInsertId },
                        {   "number_of_affected_rows",  updateCount }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Marks one header as posted and records sales_id on it. From then on, CountHeadersByDate,
        /// CountHeadersByClientName and both reprint queries leave it out, since they keep only
        /// rows whose posted is not 1.
        /// </summary>
        public static Dictionary<string, long> SetOrderAsPosted(long order_id, long sales_id)
        {
            try
            {
                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {
                    // Both ids are longs written directly into the text, so no parameters are
                    // bound.
                    string sql = "UPDATE [" + table_name + "] SET posted = 1, sales_id = " + sales_id.ToString() + " WHERE id = " + order_id.ToString();

                    SQLiteTransaction sql_transacion_tran = DBConnect.sql_con.BeginTransaction();
                    DBConnect.sql_cmd.CommandText = sql;

                    long updateCount = DBConnect.sql_cmd.ExecuteNonQuery();
                    // As in UpdateRecord, inserted_id is the connection's last insert id, not
                    // order_id.
                    long lastInsertId = DBConnect.sql_con.LastInsertRowId;
                    sql_transacion_tran.Commit();

                    return new Dictionary<string, long>
                    {
                        {   "inserted_id",              lastInsertId },
                        {   "number_of_affected_rows",  updateCount }
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Deletes the header row with this id through DBConnect.ExecuteQuery and returns the
        /// dictionary that call produces. An error yields an empty dictionary.
        /// </summary>
        public static Dictionary<string, long> DeleteRecord(long id)
        {
            try
            {
                string sqlString = "DELETE FROM [" + table_name + "] WHERE id = @id";

                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@id",         id.ToString() }
                };

                return DBConnect.ExecuteQuery(sqlString, sqlParameters, "");
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new Dictionary<string, long>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Loads the first non-voided type 'I' header with this order number for the given company,
        /// POS warehouse and register. voided counts as not voided when it is NULL, empty or
        /// 'False'.
        /// </summary>
        public static OrderHeader LoadUnVoidedRecordByOrderNumber(long company_id, long pos_id, long register_number, long order_number)
        {
            try
            {
                string sqlString = "SELECT * FROM [" + table_name + "] WHERE " +
                                       "company_id = @company_id AND " +
                                       "posWarehouse_id = @pos_id AND " +
                                       "register_number = @register_number AND " +
                                       "mvtNumber = @order_number AND " +
                                       "type = 'I' AND " +
                                       "(voided IS NULL OR voided = '' OR voided = 'False')";

                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@company_id",     company_id.ToString() },
                    { "@pos_id",         pos_id.ToString() },
                    { "@register_number", register_number.ToString() },
                    { "@order_number",    order_number.ToString() }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString, sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        // Each public property of OrderHeader is read from the column with the
                        // same name, so every property needs a matching column in the table.
                        OrderHeader tmpOrderHeader = new OrderHeader();

                        while (dr.Read())
                        {
                            foreach (PropertyInfo prop in tmpOrderHeader.GetType().GetProperties())
                            {
                                // NULL columns are skipped, leaving the property at the value new
                                // OrderHeader() gives it. SetValue does not convert types, so a
                                // column whose value type differs from the property type throws,
                                // and the catch then returns an empty header.
                                if (DBNull.Value != dr[prop.Name.ToString()])
                                {
                                    prop.SetValue(tmpOrderHeader, dr[prop.Name.ToString()]);
                                }
                            }

                            // Only the first matching row is used; further rows with the same
                            // order number are ignored.
                            return tmpOrderHeader;
                        }
                    }
                }

                // No match gives a new OrderHeader, so callers tell found from not found by its
                // fields, such as an id still at its default.
                return new OrderHeader();
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new OrderHeader();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Performs the same lookup as LoadUnVoidedRecordByOrderNumber but without the voided
        /// filter, so a voided header can be returned.
        /// </summary>
        public static OrderHeader LoadRecordByOrderNumber(long company_id, long pos_id, long register_number, long order_number)
        {
            try
            {
                string sqlString = "SELECT * FROM [" + table_name + "] WHERE " +
                                       "company_id = @company_id AND " +
                                       "posWarehouse_id = @pos_id AND " +
                                       "register_number = @register_number AND " +
                                       "mvtNumber = @order_number AND " +
                                       "type = 'I'";

                Dictionary<string, string> sqlParameters = new Dictionary<string, string> {
                    { "@company_id",     company_id.ToString() },
                    { "@pos_id",         pos_id.ToString() },
                    { "@register_number", register_number.ToString() },
                    { "@order_number",    order_number.ToString() }
                };

                using (SQLiteDataReader dr = DBConnect.GetDatareaderFromQueryString(sqlString,sqlParameters))
                {
                    if (dr.HasRows)
                    {
                        OrderHeader tmpOrderHeader = new OrderHeader();

                        while (dr.Read())
                        {
                            foreach (PropertyInfo prop in tmpOrderHeader.GetType().GetProperties())
                            {
                                if (DBNull.Value != dr[prop.Name.ToString()])
                                {
                                    prop.SetValue(tmpOrderHeader, dr[prop.Name.ToString()]);
                                }
                            }

                            return tmpOrderHeader;
                        }
                    }
                }

                return new OrderHeader();
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new OrderHeader();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Returns, without running it, the query for the reprint grid: one row per unposted header
        /// of the given company and movementDate at the session's POS and register, newest id
        /// first. When showOrdersForAllUserShifts is false, only orders from shifts opened by the
        /// session user are listed.
        /// </summary>
        public static string GetReprintDataGridSQL(long company_id, string order_date, bool showOrdersForAllUserShifts)
        {
            try
            {
                string sqlString = "";

                // created is shown in 12-hour form. A value already ending in M is kept as it is,
                // and hour 12 gets PM. Hours above 12 are moved back 12 hours and get PM, so
                // 15:30:00 shows as 03:30:00 PM. All other hours get AM, so 00:15:00 stays
                // 00:15:00 AM.
                sqlString = "SELECT order_mvtheaders.id, CASE " +
                            "	WHEN SUBSTR(order_mvtheaders.created,-1) = 'M' " +
                            "		THEN order_mvtheaders.created " +
                            "	WHEN CAST(strftime('%H', order_mvtheaders.created) AS INTEGER) = 12 " +
                            "		THEN strftime('%m-%d-%Y %H:%M:%S', order_mvtheaders.created) || ' PM' " +
                            "	WHEN CAST(strftime('%H', order_mvtheaders.created) AS INTEGER) > 12 " +
                            "		THEN strftime('%m-%d-%Y %H:%M:%S', order_mvtheaders.created, '-12 Hours') || ' PM' " +
                            "	ELSE strftime('%m-%d-%Y %H:%M:%S', order_mvtheaders.created) || ' AM' END as 'Date'" +
                            ", order_mvtheaders.mvtNumber as 'Number', clients.name as 'Client'" +
                            ", ROUND(0.00001  + " +
                            "ROUND(0.00001 + Sum(Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1 - (CASE WHEN Coalesce(eoiDiscount, 0) <> 0 " +
                            "THEN(CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END) / 100), 2)),2) +" +
                            "ROUND(Sum(Round( " +
                            "CASE when order_mvtdetails.vatRate IS NOT NULL " +
                            "THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * order_mvtdetails.calculatedDisc, 2) * coalesce(order_mvtdetails.vatRate, 0) / 100 " +
                            "ELSE 0 END, 20)), 20),2) " +
                            "-Coalesce(order_mvtheaders.eoiDiscount,0) as 'Order Total " + Session.primary_currency.nativeDescription + "', (CASE WHEN LENGTH(GROUP_CONCAT(items.name)) > 100 THEN(SUBSTR(GROUP_CONCAT(items.name), 1, 100) || '...') ELSE SUBSTR(GROUP_CONCAT(items.name), 1, 100) END) as 'Items in Order', users.username AS 'User' ";
                // In the columns above, Order Total is the discounted line sum (using the line
                // rule of GetOrderTotal) plus tax from calculatedDisc and vatRate, rounded to 2
                // places, minus the header eoiDiscount. Its heading carries the primary currency's
                // description. Items in Order joins the item names and cuts them at 100
                // characters, adding ... when longer. The joins below require a client, a shift
                // and a user for every header and an items row for every line; a header lacking
                // any of these does not appear.
                sqlString += "FROM order_mvtheaders INNER JOIN order_mvtdetails on order_mvtdetails.header_id = order_mvtheaders.id INNER JOIN items on items.id = order_mvtdetails.item_id INNER JOIN clients on clients.id = order_mvtheaders.cashclient_id INNER JOIN pos_shifts on pos_shifts.id = order_mvtheaders.shift_id INNER JOIN users on users.id = pos_shifts.user_o_id ";
                // order_date goes into a quoted literal with each ' doubled, so it stays one
                // literal. company_id and the session POS and register are written as plain
                // numbers.
                sqlString += "WHERE order_mvtheaders.company_id = " + company_id + " AND (order_mvtheaders.posted <> 1 OR order_mvtheaders.posted IS NULL) AND order_mvtheaders.movementDate = '" + order_date?.Replace("'", "''") + "' AND order_mvtheaders.posWarehouse_id = " + Session.settings.pos_id.ToString() + " AND order_mvtheaders.register_number = " + Session.settings.register_number.ToString() + " ";
                if (!showOrdersForAllUserShifts)
                {
                    // Restricts the list to shifts opened by the logged-in user, through
                    // pos_shifts.user_o_id.
                    sqlString += "AND pos_shifts.user_o_id = " + Session.user_profile.id.ToString() + " ";
                }
                // Grouping by header id collapses the joined detail rows into one row per order,
                // which the sums and GROUP_CONCAT need.
                sqlString += "GROUP BY order_mvtheaders.id ";
                sqlString += "ORDER BY order_mvtheaders.id DESC";

                return sqlString;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                // The connection is closed here even though this method only builds text and does
                // not touch the database.
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Builds the same grid query as GetReprintDataGridSQL for the session company, filtered by
        /// part of the client name instead of by date and user. It adds no ORDER BY, so SQLite
        /// decides the row order.
        /// </summary>
        public static string GetReprintDataGridSQLForClient(string clientNameIncluding)
        {
            try
            {
                string sqlString = "";

                sqlString = "SELECT order_mvtheaders.id, CASE " +
                            "	WHEN SUBSTR(order_mvtheaders.created,-1) = 'M' " +
                            "		THEN order_mvtheaders.created " +
                            "	WHEN CAST(strftime('%H', order_mvtheaders.created) AS INTEGER) = 12 " +
                            "		THEN strftime('%m-%d-%Y %H:%M:%S', order_mvtheaders.created) || ' PM' " +
                            "	WHEN CAST(strftime('%H', order_mvtheaders.created) AS INTEGER) > 12 " +
                            "		THEN strftime('%m-%d-%Y %H:%M:%S', order_mvtheaders.created, '-12 Hours') || ' PM' " +
                            "	ELSE strftime('%m-%d-%Y %H:%M:%S', order_mvtheaders.created) || ' AM' END as 'Date'" +
                            ", order_mvtheaders.mvtNumber as 'Number', clients.name as 'Client'" +
                            ", ROUND(0.00001  + " +
                            "ROUND(0.00001 + Sum(Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * (1 - (CASE WHEN Coalesce(eoiDiscount, 0) <> 0 " +
                            "THEN(CASE WHEN order_mvtdetails.disc2 <> 0 THEN order_mvtdetails.disc1 ELSE 0 END) ELSE Coalesce(order_mvtdetails.disc1, 0) END) / 100), 2)),2) +" +
                            "ROUND(Sum(Round( " +
                            "CASE when order_mvtdetails.vatRate IS NOT NULL " +
                            "THEN Round(0.00001 + order_mvtdetails.qty * order_mvtdetails.unitPriceSC * order_mvtdetails.calculatedDisc, 2) * coalesce(order_mvtdetails.vatRate, 0) / 100 " +
                            "ELSE 0 END, 20)), 20),2) " +
                            "-Coalesce(order_mvtheaders.eoiDiscount,0) as 'Order Total " + Session.primary_currency.nativeDescription + "', (CASE WHEN LENGTH(GROUP_CONCAT(items.name)) > 100 THEN(SUBSTR(GROUP_CONCAT(items.name), 1, 100) || '...') ELSE SUBSTR(GROUP_CONCAT(items.name), 1, 100) END) as 'Items in Order', users.username AS 'User' ";
                sqlString += "FROM order_mvtheaders INNER JOIN order_mvtdetails on order_mvtdetails.header_id = order_mvtheaders.id INNER JOIN items on items.id = order_mvtdetails.item_id INNER JOIN clients on clients.id = order_mvtheaders.cashclient_id INNER JOIN pos_shifts on pos_shifts.id = order_mvtheaders.shift_id INNER JOIN users on users.id = pos_shifts.user_o_id ";
                // The name is wrapped in %...% with each ' doubled. An empty input gives %%, which
                // lists every unposted order whose client has a name.
                sqlString += "WHERE order_mvtheaders.company_id = " + Session.company.id.ToString() + " AND (order_mvtheaders.posted <> 1 OR order_mvtheaders.posted IS NULL) AND clients.name LIKE '%" + clientNameIncluding?.Replace("'", "''") + "%' AND order_mvtheaders.posWarehouse_id = " + Session.settings.pos_id.ToString() + " AND order_mvtheaders.register_number = " + Session.settings.register_number.ToString() + " ";
                sqlString += "GROUP BY order_mvtheaders.id";

                return sqlString;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return string.Empty;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }



        /// <summary>
        /// Returns up to limit headers of the settings company that are still marked for sync, each
        /// as a dictionary from column name to string, in the shape UpdateBatchToSync reads back.
        /// An error gives an empty list.
        /// </summary>
        public static List<Dictionary<string, string>> LoadAllToSyncSCMHeaders(string limit = "5000")
        {
            try
            {
                // A NULL toSync is treated as '1', so only rows set to '0' are skipped, and
                // UpdateBatchToSync is what sets that value. shift_id and register_number are
                // renamed local_pos_shift_id and registerNumber in the output. LIMIT 0,@Limit
                // starts at the first row and returns at most limit rows, 5000 by default.
                string sql = "SELECT id, company_id, currency_id, client_id, shift_id AS local_pos_shift_id, register_number AS registerNumber, user_id, created, toSync, type, machine, serialNumber, mvtNumber, relatedMvtNumber, movementDate, eoiDiscount, vat, modeOfPay, export, posWarehouse_id, cashClient_id, sub_client_id, salesman_id, technician_id, salesAcc_id, notes, taxable, posCashSales, voided, voided_by_salesman_id, voided_on_date, voided_shift_id FROM [order_mvtheaders] WHERE '0' <> COALESCE([order_mvtheaders].[toSync], '1') AND [order_mvtheaders].[company_id] = @CompanyId LIMIT 0,@Limit;";
                // Parameters are added to the command that CreateEmptySqlCmd leaves in
                // DBConnect.sql_cmd, which ExecuteCommandToList then runs.
                DBConnect.CreateEmptySqlCmd();
                DBConnect.sql_cmd.CommandText = sql;
                // This uses Session.settings.company_id, while most other methods here use
                // Session.company.id.
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@CompanyId", Session.settings.company_id.ToString()));
                DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@Limit", limit));

                List<Dictionary<string, string>> rowsAffected = DBConnect.ExecuteCommandToList();

                return rowsAffected;
            }

            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return new List<Dictionary<string, string>>();
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }

        /// <summary>
        /// Marks the given headers as synced: on each one, toSync becomes '0' and relatedMvtNumber
        /// takes the header's own mvtNumber. Each dictionary must hold id and mvtNumber keys, as
        /// the rows from LoadAllToSyncSCMHeaders do; a missing key throws, and the catch returns 0.
        /// </summary>
        public static long UpdateBatchToSync(List<Dictionary<string, string>> hdrs)
        {
            try
            {
                long ret = 0;

                // An empty batch returns 0 before any connection is opened, though the finally
                // still calls CloseDBConnection.
                if (hdrs.Count <= 0)
                {
                    return ret;
                }

                DBConnect.OpenDBConnection();
                using (DBConnect.sql_cmd = DBConnect.sql_con.CreateCommand())
                {

                    string sql = "UPDATE [" + table_name + "] SET toSync = @toSync, relatedMvtNumber = @relatedMvtNumber WHERE id = @id;";

                    // All updates share one transaction, so they are committed together at the
                    // end.
                    SQLiteTransaction sql_transacion_tran = DBConnect.sql_con.BeginTransaction();

                    foreach (Dictionary<string, string> hdr in hdrs)
                    {
                        DBConnect.sql_cmd.CommandText = sql;

                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@toSync", "0"));
                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@relatedMvtNumber", hdr["mvtNumber"]));
                        DBConnect.sql_cmd.Parameters.Add(new SQLiteParameter("@id", hdr["id"]));

                        DBConnect.sql_cmd.ExecuteNonQuery();
                    }

                    sql_transacion_tran.Commit();

                }

                // The value returned is the number of dictionaries passed in, not a count of rows
                // the database changed.
                return hdrs.Count;



            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name);
                return 0;
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
