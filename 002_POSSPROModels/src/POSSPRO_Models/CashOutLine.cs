/*
 * Holds one cash-out line (an account id, a free-text comment and an amount, all as strings) and
 * reports edits through INotifyPropertyChanged so bound views can refresh.
 */
using System.ComponentModel;

namespace POSSPRO_Models
{
    public class CashOutLine : INotifyPropertyChanged
    {
        private string _cashoutaccountid;
        private string _comments;
        private string _amount;

        public string CashOutAccountId
        {
            get { return _cashoutaccountid; }
            set { _cashoutaccountid = value; RaiseProperties(); }
        }

        public string Comments
        {
            get { return _comments; }
            set { _comments = value; RaiseProperties(); }
        }

        public string Amount
        {
            get { return _amount; }
            set { _amount = value; RaiseProperties(); }
        }

        public CashOutLine()
        {
            _cashoutaccountid = "";
            _comments = "";
            // The amount is kept as text, and a new line starts at "0.00" rather than blank.
            _amount = "0.00";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyRaised(string propertyname)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }

        /// <summary>
        /// Every setter calls this, so a change to any one field raises PropertyChanged for all
        /// three names and listeners re-read every value.
        /// </summary>
        private void RaiseProperties()
        {
            OnPropertyRaised("CashOutAccountId");
            OnPropertyRaised("Comments");
            OnPropertyRaised("Amount");
        }
    }
}
