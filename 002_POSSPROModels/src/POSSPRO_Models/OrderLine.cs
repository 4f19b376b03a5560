/*
 * Represents one order line for data binding, with every value kept as a string. Each property
 * setter stores its value and then raises PropertyChanged for all of the line's bindable names,
 * not only the one that changed, so a bound view refreshes the whole line on any edit. The
 * constructor fills in text defaults without raising any events. Nothing here parses, validates or
 * derives a value, so whatever sets quantities, prices and totals must also format them and keep
 * them consistent with each other.
 */
using System.ComponentModel;

namespace POSSPRO_Models
{
    public class OrderLine : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the properties below. Fields the constructor does not assign
        /// (_description, _unit) start as null.
        /// </summary>
        private string _upc, _item_id, _description, _unit, _qty, _up, _taxable, _discount, _total,_warehouse_id, _zone_id,_giftCardNumber, _itemType,_relatedTo, _mainLineNbr, _avCostPriceFc,_avCostPriceSc,_avCostPriceLc, _vatRate,_negativeQtyReason,_imageurl,_upingrid;

        /// <summary>
        /// Every setter follows this pattern: it stores the raw string with no parsing, trimming or
        /// equality check, then calls RaiseProperties. Assigning the value a property already holds
        /// therefore still raises the full set of notifications.
        /// </summary>
        public string UPC
        {
            set
            {
                _upc = value;
                this.RaiseProperties();
            }
            get { return _upc; }
        }

        public string ItemID
        {
            set
            {
                _item_id = value;
                this.RaiseProperties();
            }
            get { return _item_id; }
        }

        public string Description
        {
            set
            {
                _description = value;
                this.RaiseProperties();
            }
            get { return _description; }
        }

        public string Unit
        {
            set
            {
                _unit = value;
                this.RaiseProperties();
            }
            get { return _unit; }
        }

        /// <summary>
        /// Stored as text, with "1.00" as the constructor default. Setting QTY, UP or Discount does
        /// not recompute TOTAL, so the caller must set TOTAL itself.
        /// </summary>
        public string QTY
        {
            set
            {
                _qty = value;
                this.RaiseProperties();
            }
            get { return _qty; }
        }

        public string UP
        {
            set
            {
                _up = value;
                this.RaiseProperties();
            }
            get { return _up; }
        }

        /// <summary>
        /// Defaults to "Yes". The receipt query in OrderPrint yields 'T' or an empty string for its
        /// own Taxable column, so code that moves values between the two must map one form to the
        /// other.
        /// </summary>
        public string Taxable
        {
            set
            {
                _taxable = value;
                this.RaiseProperties();
            }
            get { return _taxable; }
        }


        public string Discount
        {
            set
            {
                _discount = value;
                this.RaiseProperties();
            }
            get { return _discount; }
        }

        public string TOTAL
        {
            set
            {
                _total = value;
                this.RaiseProperties();
            }
            get { return _total; }
        }

        public string WAREHOUSEID
        {
            set
            {
                _warehouse_id = value;
                this.RaiseProperties();
            }
            get { return _warehouse_id; }
        }

        public string ZONEID
        {
            set
            {
                _zone_id = value;
                this.RaiseProperties();
            }
            get { return _zone_id; }
        }

        public string GiftCardNumber
        {
            set
            {
                _giftCardNumber = value;
                this.RaiseProperties();
            }
            get { return _giftCardNumber; }
        }

        public string ITEMTYPE
        {
            set
            {
                _itemType = value;
                this.RaiseProperties();
            }
            get { return _itemType; }
        }

        public string RELATEDTO
        {
            set
            {
                _relatedTo = value;
                this.RaiseProperties();
            }
            get { return _relatedTo; }
        }

        /// <summary>
        /// This is the one field the constructor sets to null rather than to text, so readers of
        /// MainLineNbr must allow for null.
        /// </summary>
        public string MainLineNbr
        {
            set
            {
                _mainLineNbr = value;
                this.RaiseProperties();
            }
            get { return _mainLineNbr; }
        }

        public string AvCostPriceFc
        {
            set
            {
                _avCostPriceFc = value;
                this.RaiseProperties();
            }
            get { return _avCostPriceFc; }
        }

        public string AvCostPriceSc
        {
            set
            {
                _avCostPriceSc = value;
                this.RaiseProperties();
            }
            get { return _avCostPriceSc; }
        }

        public string AvCostPriceLc
        {
            set
            {
                _avCostPriceLc = value;
                this.RaiseProperties();
            }
            get { return _avCostPriceLc; }
        }

        public string VATRate
        {
            set
            {
                _vatRate = value;
                this.RaiseProperties();
            }
            get { return _vatRate; }
        }

        public string NegativeQtyReason
        {
            set
            {
                _negativeQtyReason = value;
                this.RaiseProperties();
            }
            get { return _negativeQtyReason; }
        }

        public string ImageUrl
        {
            set
            {
                _imageurl = value;
                this.RaiseProperties();
            }
            get { return _imageurl; }
        }

        public string UPInGrid
        {
            set
            {
                _upingrid = value;
                this.RaiseProperties();
            }
            get { return _upingrid; }
        }

        /// <summary>
        /// Writes to the fields directly instead of through the setters, so building a line raises
        /// no PropertyChanged events. Numeric fields start as formatted text, for example "1.00"
        /// for the quantity and "0" for the identifiers and costs.
        /// </summary>
        public OrderLine()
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
        }

        /// <summary>
        /// Has no subscribers until a binding or other listener attaches, and until then
        /// OnPropertyRaised does nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check makes a raise with no subscribers a no-op rather than an error. The
        /// sender is always this line, and the argument is the name passed in, unchecked.
        /// </summary>
        private void OnPropertyRaised(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        /// <summary>
        /// Names are plain strings and must match the property names exactly. A renamed property,
        /// or one not in this list, never refreshes its binding when it changes. Each set raises 22
        /// events.
        /// </summary>
        private void RaiseProperties()
        {
            // Events fire in this order, which differs from the declaration order. The setter has
            // already stored its value before this runs, so a handler reacting to any name sees
            // all fields up to date.
            this.OnPropertyRaised("UPC");
            this.OnPropertyRaised("Description");
            this.OnPropertyRaised("QTY");
            this.OnPropertyRaised("UP");
            this.OnPropertyRaised("TOTAL");
            this.OnPropertyRaised("WAREHOUSEID");
            this.OnPropertyRaised("ZONEID");
            this.OnPropertyRaised("Unit");
            this.OnPropertyRaised("Taxable");
            this.OnPropertyRaised("ItemID");
            this.OnPropertyRaised("Discount");
            this.OnPropertyRaised("GiftCardNumber");
            this.OnPropertyRaised("ITEMTYPE");
            this.OnPropertyRaised("RELATEDTO");
            this.OnPropertyRaised("MainLineNbr");
            this.OnPropertyRaised("AvCostPriceLc");
            this.OnPropertyRaised("AvCostPriceFc");
            this.OnPropertyRaised("AvCostPriceSc");
            this.OnPropertyRaised("VATRate");
            this.OnPropertyRaised("NegativeQtyReason");
            this.OnPropertyRaised("ImageUrl");
            this.OnPropertyRaised("UPInGrid");
        }
    }
}
