/*
 * Loads the company logo or an item image from disk into a WPF Image control, falling back to a
 * placeholder embedded as a resource. Files on disk are loaded from their absolute path; the
 * placeholder uses a pack URI into the DrameTra assembly.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System;
using System.Windows.Media;

namespace EVBEVEL
{
    public  class UIImage
    {
        public static void SetLogo(System.Windows.Controls.Image image)
        {
            string logoFilePath = LorroNia.FilesAndFolders.GetLogoImageFilePath();

            // An empty path or a missing file leaves the image's current source unchanged; only
            // RemoveLogo sets the placeholder.
            if (logoFilePath == null || logoFilePath == "")
            {
                return;
            }

            if (File.Exists(logoFilePath))
            {
                image.Source = new BitmapImage(new Uri(logoFilePath));
                image.Stretch = Stretch.None;
                return;
            }
        }

        public static void RemoveLogo(System.Windows.Controls.Image image)
        {
            image.Source = new BitmapImage(new Uri("/DrameTra;component/Public/Images/2_White/Image.png", UriKind.Relative));
            image.Stretch = Stretch.None;
        }

        public static void SetImage(System.Windows.Controls.Image image, string image_name)
        {
            if(image_name == null || image_name == "")
            {
                RemoveImage(image);
                return;
            }

            // Item images are looked up by file name in the item images folder and stretched
            // Uniform to fit, while the placeholder keeps its natural size.
            string imagePath =  Path.Combine(LorroNia.FilesAndFolders.GetItemImagesFolderPath(), image_name);

            if (File.Exists(imagePath))
            {
                image.Source = new BitmapImage(new Uri(imagePath));
                image.Stretch = Stretch.Uniform;
                return;
            }
            else
            {
                RemoveImage(image);
            }
        }

        public static void RemoveImage(System.Windows.Controls.Image image)
        {
            image.Source = new BitmapImage(new Uri("/DrameTra;component/Public/Images/2_White/Image.png", UriKind.Relative));
            image.Stretch = Stretch.None;
            // Processes pending UI work so the placeholder is drawn before the caller continues.
            EVBEVEL.UILoader.DoEvents();
        }
    }
}
