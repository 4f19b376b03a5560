/*
 * Shows the same weighing dialog for a scanner-scale owned by the Sales window that opened it.
 * Every 200 ms a tick asks the owner's mp7000ScannerScale to read a weight. It then takes status,
 * weight and unit from the flash variables "ZebraDecodedStatus", "ZebraDecodedWeight" and
 * "ZebraDecodedUnit". Live reading starts only when the session variable "MP7000EnableStatus" is
 * "0"; simulation yields random weights in "lb". No sign field is parsed. Confirm and cancel
 * report back through "scaleQty" and "scaleCancel" as flash variables. Each method catches its own
 * exceptions, logs them and shows them in a message box, so a failure inside a tick surfaces on
 * that tick.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;

using POSSPRO_Notifications;
using LorroNia;
using POSSPRO_Models;
using DrameTra.Forms.Transactions.Sales;

namespace DrameTra.Forms.Transactions.ScaleZebraMP7000
{
    /// <summary>
    /// Interaction logic for ScaleZebraMP7000.xaml
    /// </summary>
    public partial class ScaleZebraMP7000 : Window
    {
        /// <summary>
        /// Read from the flash object "scaleMP7000Item"; if that fails, this stays null and the
        /// later unit conversions throw inside their own catches.
        /// </summary>
        private Item item;
        /// <summary>
        /// Starts at "0.00", so confirm is rejected until a positive reading has arrived.
        /// </summary>
        private string registeredWeight = "0.00";
        private string registeredUnit = "";
        /// <summary>
        /// Set only by a successful confirm; Window_Closed uses it to choose between reporting a
        /// quantity and reporting a cancel.
        /// </summary>
        private bool confirmed = false;
        private Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();
        private DispatcherTimer getWeightTimer;
        /// <summary>
        /// Guards every Stop call, since the timer exists only after InitializeTimer runs, and also
        /// keeps InitializeTimer from starting a second timer.
        /// </summary>
        private bool timerStarted = false;
        private bool showItemUnit = false;
        private bool showScaleUnit = false;
        private bool simulateReading = false;
        public ScaleZebraMP7000()
        {
            try
            {
                InitializeComponent();

                // GET FROM DB
                List<string> preferenceList = new List<string>
                {
                    "ShowScaleReadingInItemUnit",
                    "ShowScaleReadingInScaleUnit",
                    "ScaleSerialPort",
                    "SimulateScaleReadingUsingRandomNumbers",
                };
                preferences = SystemPreferences.LoadRecordsByDescription(preferenceList);

                // Read in the constructor because Window_Loaded picks the reading source from it.
                simulateReading = preferences["SimulateScaleReadingUsingRandomNumbers"].preferenceValue == "yes";

                // Both panels stay hidden until the first reading decides which ones to show.
                weight_scale_unit_sp.Visibility = Visibility.Hidden;
                weight_item_unit_sp.Visibility = Visibility.Hidden;

                GetItemAndDisplayDescription();

                confirm_btn.Focus();
            }
            catch (Exception ex)
            {

                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void SetRegisteredWeight(double weight)
        {
            try
            {
                // Display and confirm both work from this two-decimal text.
                registeredWeight = StringManipulation.FormatNumericStringTwoDecimalPlaces(weight.ToString());
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void GetItemAndDisplayDescription()
        {
            try
            {
                dynamic tempItemObject;
                // The caller must set this flash object before the window is constructed.
                tempItemObject = Session.GetFlashObject("scaleMP7000Item");
                item = tempItemObject;

                item_description_lbl.Content = item.name;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (timerStarted)
                {
                    getWeightTimer.Stop();
                    // Resetting the flag stops Window_Closed, which runs after Close, from
                    // stopping the timer again.
                    timerStarted = false;
                }
                Close();
            }
            catch (Exception ex)
            {

                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Unlike the serial-port dialog there is no port to close here; the scale object
                // belongs to the owner.
                if (timerStarted)
                {
                    getWeightTimer.Stop();
                    timerStarted = false;
                }
                if (!confirmed)
                {
                    // Any close without confirm counts as a cancel, including the window's own
                    // close button.
                    Session.SetFlashVariable("scaleCancel", "true");
                }

                (Owner as Sales.Sales).Focus();
                (Owner as Sales.Sales).upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Read on load; every tick uses these two flags to show or hide each panel.
                showItemUnit = preferences["ShowScaleReadingInItemUnit"].preferenceValue == "yes";
                showScaleUnit = preferences["ShowScaleReadingInScaleUnit"].preferenceValue == "yes";

                if (simulateReading)
                {
                    // GET READING & KEEP READING
                    InitializeTimer();
                }
                else
                {
                    string enableStatus = Session.GetSessionVariable("MP7000EnableStatus");
                    // Only the exact text "0" starts reading; any other value, including a missing
                    // variable, takes the notice branch, and no timer runs.
                    if (enableStatus == "0")
                    {
                        // GET READING & KEEP READING
                        InitializeTimer();
                    }
                    else
                    {
                        // Without a timer, the weight stays "0.00" and confirm rejects it.
                        Message.Notify("Communication Error - Scanner NOT Enabled", "Error", ToastNotificationType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void InitializeTimer()
        {
            try
            {
                // Without this guard, a second call would create another timer with its own Tick
                // handler and read twice per interval.
                if (!timerStarted)
                {
                    // GET READING & KEEP READING EVERY 200 MILLISECONDS
                    getWeightTimer = new DispatcherTimer();
                    // A DispatcherTimer ticks on the UI thread, so the reading code can update
                    // controls directly.
                    getWeightTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                    getWeightTimer.Tick += new EventHandler(getWeightTimer_Tick);
                    getWeightTimer.Start();
                    timerStarted = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void getWeightTimer_Tick(object Sender, EventArgs e)
        {
            try
            {
                ReadFromScale();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DisplayScaleUnitWeight(string status)
        {
            try
            {
                if (showScaleUnit)
                {
                    weight_scale_unit_sp.Visibility = Visibility.Visible;
                    weight_txt.Text = registeredWeight;
                    // Status "S" turns the number green; any other status, including an empty one,
                    // turns it red.
                    weight_txt.Foreground = (status == "S") ? new SolidColorBrush(Color.FromRgb(16, 130, 64)) : new SolidColorBrush(Color.FromRgb(186, 20, 20));
                    weight_unit_lbl.Content = registeredUnit;
                }
                else
                {
                    weight_scale_unit_sp.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DisplayItemUnitWeight(string status)
        {
            try
            {
                if (showItemUnit)
                {
                    weight_item_unit_sp.Visibility = Visibility.Visible;
                    // The two-decimal text is parsed back, converted from the scale unit to the
                    // item's uomIsu, and formatted with N2.
                    string convertedWeight = WeightConverter.ConvertWeight(Convert.ToDouble(registeredWeight), registeredUnit, item.uomIsu).ToString("N2");
                    weight_item_unit_txt.Text = convertedWeight;
                    weight_item_unit_txt.Foreground = (status == "S") ? new SolidColorBrush(Color.FromRgb(16, 130, 64)) : new SolidColorBrush(Color.FromRgb(186, 20, 20));
                    weight_item_unit_unit_lbl.Content = item.uomIsu;
                }
                else
                {
                    weight_item_unit_sp.Visibility = Visibility.Hidden;
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void confirm_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double weightToString = StringManipulation.ConvertStringToDouble(registeredWeight);
                // Zero covers the cases where no reading ever arrived or the scale read nothing;
                // on rejection the timer keeps running.
                if (weightToString <= 0.00)
                {
                    Message.Notify("Zero OR Negative Number Not Allowed", "Error", ToastNotificationType.Error);
                }
                else
                {

                    double weightInItemUnit = WeightConverter.ConvertWeight(weightToString, registeredUnit, item.uomIsu);
                    // Set before Close so that Window_Closed does not flag a cancel.
                    confirmed = true;

                    // The sales window receives the quantity in the item's unit, not the scale's
                    // unit.
                    Session.SetFlashVariable("scaleQty", weightInItemUnit.ToString("N2"));

                    if (timerStarted)
                    {
                        getWeightTimer.Stop();
                        timerStarted = false;
                    }

                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ReadFromScale()
        {
            try
            {
                double weight;
                string status;
                string unit;
                if (simulateReading)
                {
                    status = GenerateRandomStatus();
                    weight = GenerateRandomNumber();
                    unit = "lb";
                }
                else
                {
                    // A direct cast: an owner of another type throws here, and a null owner throws
                    // on the next line; both are caught below.
                    Sales.Sales senderForm = (Sales.Sales) Owner;
                    if (senderForm.mp7000ScannerScale != null)
                    {
                        senderForm.mp7000ScannerScale.performReadWeight();
                    } else
                    {
                        // With no instance nothing can be read, so reading stops after one notice.
                        Message.Notify("No Scale Instance Received" , "Scale Instance Error", ToastNotificationType.Error);
                        if (timerStarted)
                        {
                            getWeightTimer.Stop();
                            timerStarted = false;
                        }
                        return;
                    }

                    // The three values are read right after performReadWeight returns, so each
                    // tick shows whatever these variables hold at that moment.
                    status = Session.GetFlashVariable("ZebraDecodedStatus");
                    // A missing or non-numeric weight text throws here, and that tick's reading is
                    // dropped.
                    weight = Convert.ToDouble(Session.GetFlashVariable("ZebraDecodedWeight"));
                    unit = Session.GetFlashVariable("ZebraDecodedUnit");

                    // Trims the unit and maps "English" to "lb"; for example " English " becomes
                    // "lb", and " Metric " becomes "Metric".
                    unit = unit.Trim() == "English" ? "lb" : unit.Trim();
                }

                SetRegisteredWeight(Convert.ToDouble(weight));
                registeredUnit = unit;

                // The status string decides the colour of both panels for this reading.
                DisplayScaleUnitWeight(status);
                DisplayItemUnitWeight(status);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static string GenerateRandomStatus()
        {
            try
            {
                // A new Random is built on every call.
                Random random = new Random();
                int randomNumber = random.Next(3); // Generates 0, 1, or 2
                string state = "";

                switch (randomNumber)
                {
                    case 0:
                        state = "S";
                        break;
                    case 1:
                        state = "U";
                        break;
                    default:
                        state = "F";
                        break;
                }

                return state;
            } catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // An empty status displays in red, like any status other than "S".
                return string.Empty;
            }
        }
        public static double GenerateRandomNumber()
        {
            try
            {
                Random random = new Random();
                // NextDouble can return 0, so a simulated reading of 0.00 is possible and would be
                // rejected at confirm.
                double randomNumber = random.NextDouble() * 2; // Generates a random decimal number between 0 and 2
                return randomNumber;
            } catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return 0;
            }
        }
    }
}
