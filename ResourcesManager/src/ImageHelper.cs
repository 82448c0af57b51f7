namespace ResourcesManager
{
    using EventLoggerAndDebug;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public static class ImageHelper
    {
        public static System.Drawing.Icon doGetIcon(string psAssemblyName, string psResourceName) {
            System.Drawing.Icon ico = null;

            // The stream is only needed while the Icon constructor reads it, so the using block
            // disposes it once construction ends.
            using (Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, UriKind.RelativeOrAbsolute)).Stream) {
                ico = new System.Drawing.Icon(iconStream);
            }
            return ico;
        }

        public static ImageSource doGetImageSourceFromResource(string psAssemblyName, string psResourceName) {

            try {
                return BitmapFrame.Create(new Uri("pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, UriKind.RelativeOrAbsolute));
            } catch (Exception ex) {
                Logger.Log(ex, DebugLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Wraps the bitmap in a new Image control, so each call gives a separate element that can
        /// be placed in one parent.
        /// </summary>
        public static Image doGetImage(string psAssemblyName, string psResourceName) {
            try {
                Uri uri = new Uri("pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, UriKind.RelativeOrAbsolute);

                BitmapImage bit = new BitmapImage();
                bit.BeginInit();
                bit.UriSource = uri;
                bit.EndInit();
                Image img = new Image();
                img.Source = bit;
                return img;
            } catch (Exception ex) {
                Logger.Log(ex, DebugLevel.Error);
                return null;
            }
        }

        public static BitmapImage GetBitmapImageFromTexturesDir(string FileName) {
            string currAppDir = AppDomain.CurrentDomain.BaseDirectory + "Textures\\";
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            // Decodes only to a width of 100 pixels, and WPF keeps the aspect ratio, so a 400×200
            // file becomes 100×50.
            img.DecodePixelWidth = 100;
            // OnLoad reads the whole file during EndInit, so the file is not left open afterwards.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.UriSource = new Uri(currAppDir + FileName);
            img.EndInit();
            return img;
        }

        /// <summary>
        /// Each read builds a new ImageSource from the resource, and the value is null if loading
        /// fails.
        /// </summary>
        public static ImageSource Icon {
            get { return doGetImageSourceFromResource("WpfStyle", @"Images/lorvemex_av.ico"); }
        }

        /// <summary>
        /// The resource stream is disposed once its data is copied into memory; the Image reads
        /// from that memory copy, which stays open for the Image's lifetime.
        /// </summary>
        public static System.Drawing.Image doGetDrawingImage(string psAssemblyName, string psResourceName) {
            System.Drawing.Image img = null;

            using (Stream iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/" + psAssemblyName + ";component/" + psResourceName, UriKind.RelativeOrAbsolute)).Stream) {
                MemoryStream imageStream = new MemoryStream();
                // CopyTo leaves the position at the end, so it is reset before decoding; otherwise
                // FromStream would find no data.
                iconStream.CopyTo(imageStream);
                imageStream.Position = 0;
                img = System.Drawing.Image.FromStream(imageStream);
            }
            return img;
        }
    }
}
