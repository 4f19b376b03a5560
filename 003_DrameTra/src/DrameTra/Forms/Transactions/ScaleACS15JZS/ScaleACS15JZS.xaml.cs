/*
 * Shows a weighing dialog for one sale item. Every 200 ms it reads the scale and displays the
 * signed weight in the scale's unit, in the item's unit, or both. The constructor loads the
 * preferences and reads the item from the session. Window_Loaded picks the source: a serial port
 * opened at 9600 baud, or random values when simulation is on. Confirming stores the weight,
 * converted to the item's unit, in the session flash variable "scaleQty". Closing by any other
 * path sets "scaleCancel". Window_Closed stops the timer and closes the port.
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
using OS2Dll;

namespace DrameTra.Forms.Transactions.ScaleACS15JZS
{
    /// <summary>
    /// Interaction logic for ScaleACS15JZS.xaml
    /// </summary>
    public partial class ScaleACS15JZS : Window
    {
        /// <summary>
        /// Taken from the session on construction; its uomIsu is the target unit for every
        /// conversion below.
        /// </summary>
        private Item item;
        public ComPlus com = new ComPlus();
        /// <summary>
        /// Return value of com.Open; it stays -1 unless Window_Loaded opened the port, and any
        /// value above -1 counts as open.
        /// </summary>
        public int comOpen = -1;
        /// <summary>
        /// Latest signed reading as two-decimal text; starting at "0.00" means confirm is rejected
        /// until a positive reading arrives.
        /// </summary>
        private string registeredWeight = "0.00";
        /// <summary>
        /// Unit reported with the latest reading; empty until the first tick.
        /// </summary>
        private string registeredUnit = "";
        /// <summary>
        /// Set only by a successful confirm, so Window_Closed can tell a confirm from every other
        /// way of closing.
        /// </summary>
        private bool confirmed = false;
        /// <summary>
        /// Keyed by preference description; the dictionary indexer throws if a requested name is
        /// missing from what was loaded.
        /// </summary>
        private Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();
        private DispatcherTimer getWeightTimer;
        /// <summary>
        /// getWeightTimer stays null unless InitializeTimer ran (for example, when the port failed
        /// to open), so every Stop call is guarded by this flag.
        /// </summary>
        private bool timerStarted = false;
        private bool showItemUnit = false;
        private bool showScaleUnit = false;
        private bool simulateReading = false;
        public ScaleACS15JZS()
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

                // Read here rather than on Loaded because Window_Loaded needs it to choose the
                // reading source.
                simulateReading = preferences["SimulateScaleReadingUsingRandomNumbers"].preferenceValue == "yes";

                // Both panels stay hidden until the first reading decides which ones to show.
                weight_scale_unit_sp.Visibility = Visibility.Hidden;
                weight_item_unit_sp.Visibility = Visibility.Hidden;

                GetItemAndDisplayDescription();

                confirm_btn.Focus();
            }
            catch (Exception ex)
            {

                // A failure here leaves the window open with whatever state was set before the
                // exception.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void SetRegisteredWeight(double weight)
        {
            // Display and confirm both work from this rounded text, so the confirmed figure
            // matches what the user saw.
            registeredWeight = StringManipulation.FormatNumericStringTwoDecimalPlaces(weight.ToString());
        }

        public void GetItemAndDisplayDescription()
        {
            dynamic tempItemObject;
            // The flash object "scaleACS15JZItem" must be set before this window is built; if it
            // is absent or of the wrong type, the failure lands in the constructor's catch.
            tempItemObject = Session.GetFlashObject("scaleACS15JZItem");
            item = tempItemObject;

            item_description_lbl.Content = item.name;
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (timerStarted)
                {
                    // Resetting the flag stops Window_Closed, which runs after Close, from
                    // stopping the timer a second time.
                    getWeightTimer.Stop();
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
                if (timerStarted)
                {
                    getWeightTimer.Stop();
                    timerStarted = false;
                }
                // Called on every close, including in simulation mode and when the port never
                // opened.
                com.Close();

                // REGISTER CANCEL STAUS
                if (!confirmed)
                {
                    // This includes the window's own close button, not only the back button.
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
            // Read on load; every tick uses these two flags to show or hide each panel.
            showItemUnit = preferences["ShowScaleReadingInItemUnit"].preferenceValue == "yes";
            showScaleUnit = preferences["ShowScaleReadingInScaleUnit"].preferenceValue == "yes";

            if (simulateReading)
            {
                // GET READING & KEEP READING
                InitializeTimer();
            } else
            {
                SystemPreference scaleSM = preferences["ScaleSerialPort"];
                // The port name comes from the ScaleSerialPort preference.
                comOpen = com.Open(scaleSM.preferenceValue, 9600);
                if (comOpen > -1)
                {
                    // GET READING & KEEP READING
                    InitializeTimer();
                }
                else
                {
                    // No timer starts on this path, so registeredWeight stays "0.00" and confirm
                    // rejects it.
                    Message.Notify("Communication Error", "Error", ToastNotificationType.Error);
                }
            }
        }
        private void InitializeTimer()
        {
            // GET READING & KEEP READING EVERY 200 MILLISECONDS
            getWeightTimer = new DispatcherTimer();
            // A DispatcherTimer ticks on the UI thread, so the tick handler can write to controls
            // directly.
            getWeightTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            getWeightTimer.Tick += new EventHandler(getWeightTimer_Tick);
            getWeightTimer.Start();
            timerStarted = true;
        }

        private void getWeightTimer_Tick(object Sender, EventArgs e)
        {
            try
            {
                ReadFromScale();
            }
            catch (Exception ex)
            {
                // A bad reply skips this tick; the next tick reads again.
                Log.LogError(ex);
            }
        }

        private void DisplayScaleUnitWeight(string status)
        {
            // Status "S" turns the number green; "U", "F" or any other status turns it red.
            if (showScaleUnit)
            {
                weight_scale_unit_sp.Visibility = Visibility.Visible;
                weight_txt.Text = registeredWeight;
                weight_txt.Foreground = (status == "S") ? new SolidColorBrush(Color.FromRgb(16, 130, 64)) : new SolidColorBrush(Color.FromRgb(186, 20, 20));
                weight_unit_lbl.Content = registeredUnit;
            } else
            {
                weight_scale_unit_sp.Visibility = Visibility.Hidden;
            }
        }

        private void DisplayItemUnitWeight(string status)
        {
            if (showItemUnit)
            {
                weight_item_unit_sp.Visibility = Visibility.Visible;
                // The two-decimal text is parsed back, converted from the scale unit to the item
                // unit, and formatted with N2, which adds group separators above 999.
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

        private void confirm_btn_Click(object sender, RoutedEventArgs e)
        {
            double weightToString = StringManipulation.ConvertStringToDouble(registeredWeight);
            // Negative readings, which come from a "-" sign, are rejected here too; on rejection
            // the timer keeps running so the user can reweigh.
            if (weightToString <= 0.00)
            {
                Message.Notify("Zero OR Negative Number Not Allowed", "Error", ToastNotificationType.Error);
            } else
            {

                double weightInItemUnit = WeightConverter.ConvertWeight(weightToString,registeredUnit,item.uomIsu);
                // Set before Close so that Window_Closed does not flag a cancel.
                confirmed = true;

                // The sales window receives the quantity in the item's unit, not the scale's unit.
                Session.SetFlashVariable("scaleQty", weightInItemUnit.ToString("N2"));

                if (timerStarted)
                {
                    getWeightTimer.Stop();
                    timerStarted = false;
                }

                Close();
            }
        }

        private void ReadFromScale()
        {
            string status;
            string sign;
            double weight;
            string unit;
            if (simulateReading)
            {
                status = GenerateRandomStatus();
                sign = GenerateRandomSign();
                weight = GenerateRandomNumber();
                unit = "kg";

            } else
            {
                string readFromScale = com.GetWeight();
                // The reply is split by position into status, sign, weight and unit; for example
                // "S, ,1.25,kg" gives status "S", sign " ", weight 1.25 and unit "kg". A reply
                // with fewer than four fields throws.
                string[] split = readFromScale.Split(',');


                status = split[0];
                sign = split[1].ToString();
                weight = Convert.ToDouble(split[2]);
                unit = split[3];

            }

            // The sign is applied before rounding and storing, so "-" with 0.80 is stored as
            // "-0.80".
            SetRegisteredWeight(ConvertStringWeightToDouble(sign, weight));
            registeredUnit = unit;

            DisplayScaleUnitWeight(status);
            DisplayItemUnitWeight(status);
        }

        public static double ConvertStringWeightToDouble(string sign, double weight)
        {
            double signValue;

            // Only a single space (positive) and "-" are accepted; "+", an empty string or
            // anything else throws ArgumentException, and that tick's reading is dropped.
            if (sign == " ")
            {
                signValue = 1;
            }
            else if (sign == "-")
            {
                signValue = -1;
            }
            else
            {
                throw new ArgumentException("Invalid sign");
            }

            return signValue * weight;
        }

        public static string GenerateRandomStatus()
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
        }
        public static string GenerateRandomSign()
        {
            Random random = new Random();
            int randomNumber = random.Next(2); // Generates 0 or 1
            string sign = "";

            if (randomNumber == 0)
            {
                sign = " ";
            }
            else
            {
                sign = "-";
            }

            return sign;
        }

        public static double GenerateRandomNumber()
        {
            Random random = new Random();
            // Combined with a random sign, about half of the simulated readings are negative and
            // would be rejected at confirm.
            double randomNumber = random.NextDouble() * 2; // Generates a random decimal number between 0 and 2
            return randomNumber;
        }
    }
}
