/*
 * Holds one set of stock, accounting and invoice settings as plain auto-properties. The properties
 * fall into four groups: nullable numeric references, nullable double rates and amounts, free-text
 * strings, and string flags. The only behaviour is the parameterless constructor. It zeroes the
 * three non-nullable identifiers and seeds ten of the flag strings, so any caller reading another
 * property must handle null.
 */
namespace POSSPRO_Models
{
    public class StockParameter
    {
        /// <summary>
        /// These are the only non-nullable numeric properties, so a fresh instance carries 0 here
        /// rather than null, and 0 is indistinguishable from an assigned zero.
        /// </summary>
        public long id {get; set;}
        public long company_id { get; set; }
        public long currency_id { get; set; }                            
        /// <summary>
        /// Every long? below stays null after construction because the constructor never assigns
        /// it, so consumers must treat null as "not configured" before using any of these values.
        /// </summary>
        public long? purchaseAcc { get; set; }                           
        public long? purchaseReturnAcc { get; set; }                     
        public long? salesAcc { get; set; }                              
        public long? salesReturnAcc { get; set; }                        
        /// <summary>
        /// The first- and second-currency properties for cash and postdated checks come in pairs,
        /// each currency having its own slot. Setting one never fills the other.
        /// </summary>
        public long? cashFirstCurrAcc { get; set; }                      
        public long? cashSecondCurrAcc { get; set; }                     
        public long? receivedVatAcc { get; set; }                        
        public long? paidVatAcc { get; set; }                            
        public long? nonTaxablePurchaseAcc { get; set; }                 
        public long? nonTaxablePurchaseReturnAcc { get; set; }           
        public long? postdatedCheckFirstCurrAcc { get; set; }            
        public long? postdatedCheckSecondCurrAcc { get; set; }           
        public long? defaultWareh_id { get; set; }                       
        public long? defaultCashAcc_id { get; set; }                     
        public long? defaultSalesman_id { get; set; }                    
        public long? defaultCashAccountForCreditPaidInvoice { get; set; }
        public long? nonTaxableSalesAcc { get; set; }                    
        public long? nonTaxableReturnSaleAcc { get; set; }               
        /// <summary>
        /// The rounding properties come as positive and negative pairs under the lc and sc
        /// prefixes, giving four independent slots, and this class enforces no relation between
        /// them.
        /// </summary>
        public long? lc_rounding_positive_account_id { get; set; }       
        public long? lc_rounding_negative_account_id { get; set; }       
        public long? sc_rounding_positive_account_id { get; set; }       
        public long? sc_rounding_negative_account_id { get; set; }       
        public long? lc_checks_for_collection_account_id { get; set; }   
        public long? sc_checks_for_collection_account_id { get; set; }   
        public long? lc_reward_pts_as_discount_account_id { get; set; }  
        /// <summary>
        /// These two settings are typed long? like the account references, but their names are the
        /// only hint that they are counts or thresholds, and no range is checked here.
        /// </summary>
        public long? clientRewardPtsMaturityDays { get; set; }           
        public long? clientMinRewardPtsBalForPayment { get; set; }       
        public long? giftCardItem_id { get; set; }                       
        public long? lotteryItem_id { get; set; }                        
        public long? nonscannable_item_id { get; set; }                  
        public long? nonscannable_vat_item_id { get; set; }              
        public long? prepaidSalesAccForGiftCard { get; set; }            
        /// <summary>
        /// The double? rates and amounts are unbounded and start null; for example, vatRate is not
        /// clamped, so a negative or very large value is stored as given.
        /// </summary>
        public double? rewardPtValForSettlement { get; set; }            
        public double? salesAmountForRewardPt { get; set; }              
        public double? allowedDiffInDailyIncome { get; set; }            
        public double? vatRate { get; set; }                             
        public double? returnVATRate { get; set; }                       
        public double? posCashInvRoundingPrecision { get; set; }         
        /// <summary>
        /// The text properties are kept exactly as assigned, with no trimming, length or format
        /// check. This includes returnVATFrom and returnVATTill, which are strings rather than date
        /// types.
        /// </summary>
        public string vatRegNb { get; set; }                             
        public string returnVATFrom { get; set; }                        
        public string returnVATTill { get; set; }                        
        public string capital { get; set; }                              
        public string commRegistrationNb { get; set; }                   
        public string financeRegistrationNb { get; set; }                
        public string notes { get; set; }                                
        /// <summary>
        /// Flag-like properties are strings, so reading them needs a text comparison such as ==
        /// "1"; the constructor seeds some with "0" or "1" and leaves the rest null.
        /// </summary>
        public string rewardPoints { get; set; }                         
        public string invoiceNbByWarehouse { get; set; }                 
        public string showRewardPoints { get; set; }                     
        public string groupRelatedToBrands { get; set; }                 
        public string defaultItemBatch { get; set; }                     
        public string showTechnicianInInvoice { get; set; }              
        public string showClientBalanceInInvoice { get; set; }           
        public string showItemCostInInvoice { get; set; }                
        public string printNotesOnInvoice { get; set; }                  
        public string hideDiscountOnInvoiceCltCopy { get; set; }         
        public string defaultVatSellPrice { get; set; }                  
        public string posCashInvRounding { get; set; }                   
        public string posCashInvoiceFooterNotes { get; set; }            
        public string posGiftVoucherFooterNotes { get; set; }            
        public string mixMatchRules { get; set; }                        
        public string enableFuelSales { get; set; }                      
        /// <summary>
        /// It starts null like the other nullable numeric properties.
        /// </summary>
        public long? deletedSyncItem { get; set; }
        public string dualPricingMode { get; set; }
        /// <summary>
        /// It starts null, and dualPricingMode beside it is also left null by the constructor.
        /// </summary>
        public double? dualPricingNmbr { get; set; }
        public string ebtActive { get; set; }
        public string overrideEbtItemsToNonTaxable { get; set; }
        public string disableDualPricingEbtItems { get; set; }

        public StockParameter()
        {
            id = 0;
            company_id = 0;
            currency_id = 0;                             
            showTechnicianInInvoice = "0";              
            showClientBalanceInInvoice = "0";           
            showItemCostInInvoice = "0";                
            // This is the only flag the constructor seeds with "1"; every other seeded flag starts
            // as "0".
            printNotesOnInvoice = "1";
            hideDiscountOnInvoiceCltCopy = "0";
            mixMatchRules = "0";
            enableFuelSales = "0";
            ebtActive = "0";
            overrideEbtItemsToNonTaxable = "0";
            disableDualPricingEbtItems = "0";
        }
    }
}
