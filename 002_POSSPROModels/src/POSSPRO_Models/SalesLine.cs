/*
 * Bindable model of one sale line for data-grid bindings. Every value except MMISkip,
 * MMIRemainingQTY and BundleNumber is held as text, so quantities, prices and ids keep whatever
 * format the caller writes. Each public property pairs a private field with a setter that stores
 * the value and then calls RaiseProperties. RaiseProperties sends PropertyChanged through
 * OnPropertyRaised once per property name. The constructor seeds the fields directly, so a new
 * line reads quantity 1.00, zero money and ids, and taxable Yes. Clone duplicates a line with all
 * its values.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace POSSPRO_Models
{
    public class SalesLine : INotifyPropertyChanged, ICloneable
    {

        /// <summary>
        /// Backing fields. Writing one directly, as the constructor does, sends no change
        /// notification, so any new code that changes a field outside its setter must call
        /// RaiseProperties itself.
        /// </summary>
        private String _upc;
        private String _item_id;
        private String _description;
        private String _unit;
        private String _qty;
        private String _up;
        private String _taxable;
        private String _discount;
        private String _total;
        private String _warehouse_id;
        private String _zone_id;
        private String _giftCardNumber;
        private String _itemType;
        private String _relatedTo;
        private String _mainLineNbr;
        private String _avCostPriceFc;
        private String _avCostPriceSc;
        private String _avCostPriceLc;
        private String _vatRate;
        private String _negativeQtyReason;
        private String _imageurl;
        private String _upingrid;

        // Enumerator used by Mix Match Inventory to process Qualifying and Required Items

        private String _mmirulecode;
        private String _mmirequiredqty;
        private String _mmiprice;
        private Boolean _mmiskip;
        /// <summary>
        /// Unlike _mmirequiredqty, which is text, the remaining quantity is a double, so code
        /// comparing the two must parse the text first.
        /// </summary>
        private Double _mmiRemainingQTY;
        private String _hasChanges;
        private String _isEbt;
        private Int64 _bundleNumber;
        private String _bundleName;

        /// <summary>
        /// MemberwiseClone gives a shallow copy. Every field here is a string, bool, double or
        /// long, so the copy's values change independently. The PropertyChanged handler list is
        /// copied as well, so handlers attached to the original also receive changes raised by the
        /// clone, with the clone as sender.
        /// </summary>
        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Each setter raises change for every property, not just its own, so a grid bound to any
        /// column refreshes the whole row; setting N properties in a row sends 31 events each, so 5
        /// setters send 155.
        /// </summary>
        public String UPC
        {
            get { return _upc; }
            // The setter does not compare old and new values, so assigning the same value again
            // still sends the full set of notifications.
            set { _upc = value; this.RaiseProperties(); }
        }
        public String ItemID
        {
            get { return _item_id; }
            set { _item_id = value; this.RaiseProperties(); }
        }
        /// <summary>
        /// The constructor never sets Description or Unit, so both read null until they are
        /// assigned.
        /// </summary>
        public String Description
        {
            get { return _description; }
            set { _description = value; this.RaiseProperties(); }
        }
        public String Unit
        {
            get { return _unit; }
            set { _unit = value; this.RaiseProperties(); }
        }
        /// <summary>
        /// Text that defaults to "1.00". The class never parses it and never recomputes TOTAL, so
        /// callers that change QTY, UP or Discount must also set TOTAL themselves.
        /// </summary>
        public String QTY
        {
            get { return _qty; }
            set { _qty = value; this.RaiseProperties(); }
        }
        public String UP
        {
            get { return _up; }
            set { _up = value; this.RaiseProperties(); }
        }
        /// <summary>
        /// Text flag that starts as "Yes". Any other spelling is stored exactly as given.
        /// </summary>
        public String Taxable
        {
            get { return _taxable; }
            set { _taxable = value; this.RaiseProperties(); }
        }
        public String Discount
        {
            get { return _discount; }
            set { _discount = value; this.RaiseProperties(); }
        }
        public String TOTAL
        {
            get { return _total; }
            set { _total = value; this.RaiseProperties(); }
        }
        public String WAREHOUSEID
        {
            get { return _warehouse_id; }
            set { _warehouse_id = value; this.RaiseProperties(); }
        }
        public String ZONEID
        {
            get { return _zone_id; }
            set { _zone_id = value; this.RaiseProperties(); }
        }
        public String GiftCardNumber
        {
            get { return _giftCardNumber; }
            set { _giftCardNumber = value; this.RaiseProperties(); }
        }
        public String ITEMTYPE
        {
            get { return _itemType; }
            set { _itemType = value; this.RaiseProperties(); }
        }
        public String RELATEDTO
        {
            get { return _relatedTo; }
            set { _relatedTo = value; this.RaiseProperties(); }
        }
        /// <summary>
        /// Starts null, unlike the id-like fields that start as "0", so readers of MainLineNbr must
        /// handle null.
        /// </summary>
        public String MainLineNbr
        {
            get { return _mainLineNbr; }
            set { _mainLineNbr = value; this.RaiseProperties(); }
        }
        public String AvCostPriceFc
        {
            get { return _avCostPriceFc; }
            set { _avCostPriceFc = value; this.RaiseProperties(); }
        }       
        public String AvCostPriceSc
        {
            get { return _avCostPriceSc; }
            set { _avCostPriceSc = value; this.RaiseProperties(); }
        }
        public String AvCostPriceLc
        {
            get { return _avCostPriceLc; }
            set { _avCostPriceLc = value; this.RaiseProperties(); }     
        }
        public String VATRate
        {
            get { return _vatRate; }
            set { _vatRate = value; this.RaiseProperties(); }     
        }
        public String NegativeQtyReason
        {
            get { return _negativeQtyReason; }
            set { _negativeQtyReason = value; this.RaiseProperties(); }     
        }
        public String ImageUrl
        {
            get { return _imageurl; }
            set { _imageurl = value; this.RaiseProperties(); }
        }
        public String UPInGrid
        {
            get { return _upingrid; }
            set { _upingrid = value; this.RaiseProperties(); }
        }
        public String MMIRuleCode
        {
            get { return _mmirulecode; }
            set { _mmirulecode = value; this.RaiseProperties(); }
        }

        public String MMIRequiredQTY
        {
            get { return _mmirequiredqty; }
            set { _mmirequiredqty = value; this.RaiseProperties(); }
        }
        public String MMIPrice
        {
            get { return _mmiprice; }
            set { _mmiprice = value; this.RaiseProperties(); }
        }
        public Boolean MMISkip
        {
            get { return _mmiskip; }
            set { _mmiskip = value; this.RaiseProperties(); }
        }
        public Double MMIRemainingQTY
        {
            get { return _mmiRemainingQTY; }
            set { _mmiRemainingQTY = value; this.RaiseProperties(); }
        }
        /// <summary>
        /// Defaults to "0". No setter touches it when other properties change, so it only changes
        /// when it is assigned directly.
        /// </summary>
        public String HASCHANGES
        {
            get { return _hasChanges; }
            set { _hasChanges = value; this.RaiseProperties(); }
        }
        /// <summary>
        /// Text flag defaulting to "0", in the same style as HASCHANGES, not a bool like MMISkip.
        /// </summary>
        public String IsEbt
        {
            get
            {
                return _isEbt;
            }
            set
            {
                _isEbt = value;
                this.RaiseProperties();
            }
        }

        /// <summary>
        /// Numeric, 0 on a new line; BundleName starts as "".
        /// </summary>
        public Int64 BundleNumber
        {
            get { return _bundleNumber; }
            set { _bundleNumber = value; this.RaiseProperties(); }
        }
        public String BundleName
        {
            get { return _bundleName; }
            set { _bundleName = value; this.RaiseProperties(); }
        }



        // These things are all here to make sure that we can update from one datagrid to another with bindings.
        // This will allow us to always seek refreshes from the datagrid and not havfe to always dig around with the code.
        // The only thing is that the fields must be exact matches.


        public SalesLine()
        {
            _upc = "";
            _qty = "1.00";
            _up = "0.00";
            _discount = "0.00";
            _total = "0.00";
            _warehouse_id = "0";
            _zone_id = "0";

            _taxable = "Yes";
            _item_id = "0";
            _giftCardNumber = "";
            _itemType = "";
            _relatedTo = "";
            _mainLineNbr = null;
            _avCostPriceLc = "0";
            _avCostPriceFc = "0";
            _avCostPriceSc = "0";
            _vatRate = "0";
            _negativeQtyReason = "";
            _imageurl = "";
            _upingrid = "";
            _mmirulecode = "";
            _mmirequiredqty = "0";
            _mmiprice = "0";
            _mmiskip = false;
            _mmiRemainingQTY = 0;
            _hasChanges = "0";
            _isEbt = "0";
            _bundleNumber = 0;
            _bundleName = "";
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Subscribers receive one event per property name on every set, with the line itself as
        /// sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there are no subscribers. Each call creates a new
        /// PropertyChangedEventArgs carrying the given name.
        /// </summary>
        private void OnPropertyRaised(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        /// <summary>
        /// Raises all 31 names on every change. A new property must be added to this list or
        /// bindings on it will not update after it is set.
        /// </summary>
        private void RaiseProperties()
        {
            // Events go out in this list's order, not in declaration order; for example, after QTY
            // is set, handlers see "UPC" before "QTY".
            OnPropertyRaised("UPC");
            OnPropertyRaised("QTY");
            OnPropertyRaised("UP");
            OnPropertyRaised("TOTAL");
            OnPropertyRaised("WAREHOUSEID"); 
            OnPropertyRaised("ZONEID");
            OnPropertyRaised("Unit");
            OnPropertyRaised("Taxable");
            OnPropertyRaised("ItemID");
            OnPropertyRaised("Description");
            OnPropertyRaised("Discount");
            OnPropertyRaised("GiftCardNumber");
            OnPropertyRaised("ITEMTYPE");
            OnPropertyRaised("RELATEDTO");
            OnPropertyRaised("MainLineNbr");
            OnPropertyRaised("AvCostPriceLc");
            OnPropertyRaised("AvCostPriceFc");
            OnPropertyRaised("AvCostPriceSc");
            OnPropertyRaised("VATRate");
            OnPropertyRaised("NegativeQtyReason");
            OnPropertyRaised("ImageUrl");
            OnPropertyRaised("UPInGrid");
            OnPropertyRaised("MMIRuleCode");
            OnPropertyRaised("MMIRequiredQTY");
            OnPropertyRaised("MMIPrice");
            OnPropertyRaised("MMISkip");
            OnPropertyRaised("MMIRemainingQTY");
            OnPropertyRaised("HASCHANGES");
            OnPropertyRaised("IsEbt");
            OnPropertyRaised("BundleNumber");
            OnPropertyRaised("BundleName");
        }
        #endregion

    }
}
