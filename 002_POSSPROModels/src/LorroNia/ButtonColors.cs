using System;
using System.Windows.Media;

namespace LorroNia
{
    /// <summary>
    /// Background colours of the pinned-item category buttons: the n-th button takes the n-th
    /// colour of the palette, starting again after the last. Indian red is left out, because the
    /// screen uses it for buttons in remove mode.
    /// </summary>
    public static class ButtonColors
    {
        private static readonly Brush[] palette = CreatePalette(
            Color.FromRgb(0, 122, 204),
            Color.FromRgb(16, 130, 64),
            Color.FromRgb(204, 102, 0),
            Color.FromRgb(111, 66, 193),
            Color.FromRgb(0, 150, 136),
            Color.FromRgb(194, 24, 91),
            Color.FromRgb(85, 107, 47),
            Color.FromRgb(63, 81, 181),
            Color.FromRgb(121, 85, 72),
            Color.FromRgb(2, 136, 209),
            Color.FromRgb(158, 120, 0),
            Color.FromRgb(96, 125, 139));

        private static Brush[] CreatePalette(params Color[] colors)
        {
            Brush[] brushes = new Brush[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                SolidColorBrush brush = new SolidColorBrush(colors[i]);
                // Frozen brushes can be shared by buttons on any thread.
                brush.Freeze();
                brushes[i] = brush;
            }
            return brushes;
        }

        /// <summary>
        /// 1 gives the first colour; 0 and negative numbers are placed on the palette as well.
        /// </summary>
        public static Brush GetButtonBackgroundColor(long id)
        {
            try
            {
                long index = (id - 1) % palette.Length;
                if (index < 0)
                {
                    index += palette.Length;
                }
                return palette[index];
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return Brushes.SteelBlue;
            }
        }
    }
}
