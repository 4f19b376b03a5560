/*
 * Fifteen text fields sit behind properties whose setters all go through one Set helper, which
 * stores a new value and raises PropertyChanged with the calling property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace POSSPRO_Models
{
    /// <summary>
    /// One row of the inventory audit grid. Every value is text as shown in the grid; the window
    /// converts them back when saving. Changes are announced so the grid shows values set in code.
    /// </summary>
    public class InventoryAuditLine : INotifyPropertyChanged
    {
        /// <summary>
        /// Fields start as "" rather than null, so a new line shows blank cells, and assigning ""
        /// to it raises no event.
        /// </summary>
        private string _id = "";
        private string _itemId = "";
        private string _description = "";
        private string _sku = "";
        private string _upc = "";
        private string _qtySold = "";
        private string _qoh = "";
        private string _qtyCounted = "";
        private string _dateTimeCounted = "";
        private string _shiftId = "";
        private string _shiftNumber = "";
        private string _userId = "";
        private string _userName = "";
        private string _groupName = "";
        private string _subGroupName = "";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setting QOH raises the event
        /// with "QOH" and no name has to be written out.
        /// </summary>
        private void Set(ref string field, string value, [CallerMemberName] string propertyName = "")
        {
            // Strings compare by value, so assigning "5" over "5" raises nothing, while null over
            // "" counts as a change and is stored.
            if (field != value)
            {
                field = value;
                // The ?. skips raising the event when no handler is attached.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string ID { get { return _id; } set { Set(ref _id, value); } }
        public string ItemID { get { return _itemId; } set { Set(ref _itemId, value); } }
        public string Description { get { return _description; } set { Set(ref _description, value); } }
        public string SKU { get { return _sku; } set { Set(ref _sku, value); } }
        public string UPC { get { return _upc; } set { Set(ref _upc, value); } }
        public string QTYSold { get { return _qtySold; } set { Set(ref _qtySold, value); } }
        public string QOH { get { return _qoh; } set { Set(ref _qoh, value); } }
        public string QTYCounted { get { return _qtyCounted; } set { Set(ref _qtyCounted, value); } }
        public string DATETIMECounted { get { return _dateTimeCounted; } set { Set(ref _dateTimeCounted, value); } }
        public string ShiftId { get { return _shiftId; } set { Set(ref _shiftId, value); } }
        public string ShiftNumber { get { return _shiftNumber; } set { Set(ref _shiftNumber, value); } }
        public string UserId { get { return _userId; } set { Set(ref _userId, value); } }
        public string UserName { get { return _userName; } set { Set(ref _userName, value); } }
        public string GroupName { get { return _groupName; } set { Set(ref _groupName, value); } }
        public string SubGroupName { get { return _subGroupName; } set { Set(ref _subGroupName, value); } }
    }
}
