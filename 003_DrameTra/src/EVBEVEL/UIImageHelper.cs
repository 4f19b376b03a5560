using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using LorroNia;

namespace EVBEVEL
{
    /// <summary>
    /// Static helpers that put the shop logo or an item picture into a WPF Image control, falling
    /// back to a placeholder image bundled with the app.
    /// </summary>
    public class UIImageHelper
    {
        // ------------------------------
        // Use default logo or set COMPANY's logo in the image control
        // ------------------------------
        public static void SetLogo(Image image)
        {
            // A null or empty path, or a path to a file that does not exist, leaves the control
            // untouched, so the Source set in XAML stays visible.
            string LogoImageFilepath = FilesAndFolders.GetLogoImageFilePath();

            //Logo is not set
            if (LogoImageFilepath == null || LogoImageFilepath == "") 
            {
                //Not needed --> default logo is already set in XAML
            }

            //Show Logo only if its photo exists.
            else if (File.Exists(LogoImageFilepath))
            {
                image.Source = new BitmapImage(new Uri(LogoImageFilepath));
                // Stretch.None shows the logo at its own pixel size.
                image.Stretch = System.Windows.Media.Stretch.None;
            }

            //Logo photo doesn't exist. //Not needed --> default logo is already set in XAML
            else 
            {
            }
        }

        // ------------------------------
        // Use default logo or remove COMPANY's logo from the image control
        // ------------------------------
        public static void RemoveLogo(Image image)
        {
            // A relative pack URI to a resource compiled into the DrameTra assembly, so the
            // placeholder does not depend on any file on disk.
            image.Source = new BitmapImage(new Uri("/DrameTra;component/Public/Images/2_White/Image.png", UriKind.Relative));
            image.Stretch = System.Windows.Media.Stretch.None;
        }

        // ------------------------------
        // Set an item's image or the default image in the image control
        // ------------------------------
        public static void SetImage(Image image, string image_name)
        {
            if (image_name == null || image_name == "")
            {
                RemoveImage(image);
            }
            else
            {
                string ItemImageFilepath = Path.Combine(FilesAndFolders.GetItemImagesFolderPath(), image_name);

                //Show Image only if its photo exists.
                if (File.Exists(ItemImageFilepath))
                {
                    image.Source = new BitmapImage(new Uri(ItemImageFilepath));
                    // Uniform scales item pictures to fit the control and keeps their aspect
                    // ratio.
                    image.Stretch = System.Windows.Media.Stretch.Uniform;
                }

                //Image photo doesn't exist.
                else
                {
                    RemoveImage(image);
                }
            }
        }

        public static void RemoveImage(Image image)
        {
            image.Source = new BitmapImage(new Uri("/DrameTra;component/Public/Images/2_White/Image.png", UriKind.Relative));
            image.Stretch = System.Windows.Media.Stretch.None;
            // Only this method calls UILoader.DoEvents. SetImage reaches it for an empty name or a
            // missing file, but not when a picture loads.
            UILoader.DoEvents();
        }
    }
}
