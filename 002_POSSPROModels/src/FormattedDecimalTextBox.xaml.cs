/*
 * Keeps a decimal as editable text for data binding, with a numeric Decimal view derived from that
 * text on every read. Any write, through either property, goes through the DecimalAsString setter,
 * which raises change notices for both names. ApplyFormat reads the parsed value and writes it
 * back through the format, N2 unless another is given. Errors in formatting or notification are
 * logged and shown in an error box rather than thrown.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Threading;
using LorroNia;

public class FormattedDecimalViewModel : INotifyPropertyChanged
{
    private readonly string _format;

    private string _DecimalAsString;

    public FormattedDecimalViewModel() : this("N2") {
        
    }

    public FormattedDecimalViewModel(string format)
    {
        this._format = format;
    }

    public string DecimalAsString
    {
        get
        {
            return _DecimalAsString;
        }
        set
        {
             _DecimalAsString  = value;

            RaisePropertyChanged("DecimalAsString");
            // Decimal has no field of its own, so it must be announced whenever the text changes.
            RaisePropertyChanged("Decimal");

        }
    }

    public decimal Decimal
    {
        get
        {
            // Null, empty or non-numeric text reads as 0 instead of throwing.
            if (decimal.TryParse(_DecimalAsString, out _))
                return decimal.Parse(_DecimalAsString);
            else
                return decimal.Parse("0");
        }
        set
        {
            DecimalAsString = value.ToString(this._format);
        }
    }



    public void ApplyFormat()
    {
        try
        {
            // Text that does not parse becomes the formatted zero, for example "0.00" with N2.
            DecimalAsString = Decimal.ToString(_format);
        }
        catch (Exception _excep)
        {
            Log.LogError(_excep);
            POSSPRO_Notifications.Message.Show(null, _excep.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged(string propertyName)
    {
        try
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        catch (Exception _excep)
        {
            Log.LogError(_excep);
            POSSPRO_Notifications.Message.Show(null, _excep.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod()?.Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
        }
    }

}
