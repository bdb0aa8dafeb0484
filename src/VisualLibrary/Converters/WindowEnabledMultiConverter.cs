/*
 * Passes a bound Boolean through and, as a side effect, sets a window's cursor: the wait cursor
 * when the flag is false and the arrow when it is true. The cursor changes each time the binding
 * re-evaluates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace VisualLibrary.Converters
{
    public class WindowEnabledMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // SingleOrDefault throws when two Booleans or two Windows are bound, and the catch
                // then returns true. With no Boolean, null is returned and the cursor is left
                // unchanged.
                var isenabled = values.SingleOrDefault(v => v is Boolean) as Boolean?;
                var window = values.SingleOrDefault(v => v is Window) as Window;
                if (isenabled.HasValue && window != null)
                {
                    window.Cursor = isenabled.Value ? Cursors.Arrow : Cursors.Wait;
                }
                return isenabled;
            }
            catch (Exception) { }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
