/*
 * Sets a UniformGrid's row count from a button count and a number of buttons per row; errors are
 * logged and shown in a message rather than thrown.
 */
using LorroNia;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace EVBEVEL
{
    public static class UIUniformGridHelper
    {
        public static int DynamicallySetNumberOfRows(double buttonsCount, double buttonsRequiredPerLine, UniformGrid ug)
        {
            try
            {
                double numberOfbuttons = buttonsCount;
                double buttonsPerRow = buttonsRequiredPerLine;
                double tmpreps = numberOfbuttons / buttonsPerRow;
                // Rounds up so a partial row gets a row of its own: 10 buttons at 4 per row give
                // 2.5, hence 3 rows. A per-row value of 0 gives infinity or NaN, which
                // Convert.ToInt32 rejects, so the catch returns 0.
                int numbrows = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(tmpreps)));
                ug.Rows = numbrows;
                return numbrows;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return 0;
            }
        }

        public static void DynamicallySetSalesNumberOfRows(double buttonsCount,
            double buttonsRequiredPerLine, bool addTwoLinesInCompensationOfAddedButtons, UniformGrid ug)
        {
            try
            {
                double numberOfbuttons = buttonsCount;
                double buttonsPerRow = buttonsRequiredPerLine;
                double tmpreps = numberOfbuttons / buttonsPerRow;
                int numbrows = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(tmpreps)));
                // One row's worth of buttons or fewer, zero included, gives one row; the flag then
                // adds two rows, or one without it. For example, 10 buttons at 4 per row with the
                // flag give 3 + 2 = 5.
                if (buttonsCount <= buttonsRequiredPerLine)
                    numbrows = 1;
                if (addTwoLinesInCompensationOfAddedButtons == true)
                    numbrows = numbrows + 2;
                else
                    numbrows = numbrows + 1;
                ug.Rows = numbrows;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
