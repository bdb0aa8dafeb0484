/*
 * Turns a bound path to an existing .exe file into a WPF image of its associated icon, and greys
 * the image when a second bound flag is false. The Win32 icon is extracted through System.Drawing,
 * copied into a BitmapSource and then disposed. A path that is empty, does not end in .exe, or is
 * not on disk gets a system warning image instead.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using BrineLia;

namespace VisualLibrary.Converters
{
    public class FileExeToIconMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length > 0)
            {
                var filename = values[0] != null ? values[0].ToString() : null;
                // The enabled flag defaults to true when it is missing or not a Boolean.
                var isEnabled = ((values.Length > 1) && (values[1] is Boolean)) ? (Boolean)values[1] : true;

                if (!string.IsNullOrWhiteSpace(filename) &&
                    filename.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase) &&
                    File.Exists(filename))
                {
                    BitmapSource icon = null;
                    try
                    {
                        using (var iIcon = System.Drawing.Icon.ExtractAssociatedIcon(filename))
                        {
                            // The bitmap is created inside the using block because disposing the
                            // Icon releases the handle it reads from.
                            icon = Imaging.CreateBitmapSourceFromHIcon(iIcon.Handle, Int32Rect.Empty,
                                                                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        }

                        if (!isEnabled && icon != null)
                            return ImageUtils.ToGrayscale(icon);
                    }
                    catch { }

                    // If extraction or conversion throws, the exception is swallowed and icon
                    // stays null, so the binding gets null rather than the warning image. If only
                    // the greyscale step throws, the colored icon is returned.
                    return icon;
                }
            }
            return (new DpiAwareImage() { SystemIconCode = SystemIconType.Warning }).Source;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
