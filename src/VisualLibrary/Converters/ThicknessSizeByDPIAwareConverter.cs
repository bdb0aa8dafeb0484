using System;
using System.Windows.Data;
using System.Windows;
using ProductPathInfo;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Globalization;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Конвертер для соблюдения ватериально размерности с поддержкой прочитанного DPI
    /// </summary>
    public class ThicknessSizeByDPIAwareConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Turns device pixels into WPF units by multiplying by DawHelper.PixelSize (96 / DPI), so 1
        /// becomes one device pixel; a double and a Thickness keep their type, while any other value
        /// whose text parses as a number comes back as a double.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // A null value passes straight through unchanged, so a binding with no source yields
            // null rather than zero.
            if (value != null)
            {
                //Получаем помощника по получению DPI
                DawHelper dawHelper = new DawHelper();
                //Проверяем
                if (value is double)
                {
                    // Умножаем полученное числовое значение на размер пикселя
                    value = ((double)value) * dawHelper.PixelSize;
                    // At 120 DPI PixelSize is 0.8, so a width of 100 comes back as 80.
                    return value;
                }
                else if (value is System.Windows.Thickness)
                {
                    //Получаем данные со старой прямоугольной области
                    System.Windows.Thickness oldThickness = (System.Windows.Thickness)value;
                    //Возвращаем новую прямоугольную область скорректированную
                    return (new System.Windows.Thickness(oldThickness.Left * dawHelper.PixelSize, oldThickness.Top * dawHelper.PixelSize, oldThickness.Right * dawHelper.PixelSize, oldThickness.Bottom * dawHelper.PixelSize));
                }
                else //В остальныч случаях попробуем возвратить просто double
                {
                    //Будем пытаться разложить строку
                    double doubleValue = 0;
                    // Swapping "." for the current culture's decimal separator lets invariant text
                    // like "12.5" parse under a culture that uses a comma; a string that does not
                    // parse falls through and is returned unchanged.
                    if (double.TryParse(value.ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out doubleValue))
                    {
                        // A string "10" at PixelSize 0.5 becomes the double 5, not a string, so
                        // the target must accept a double.
                        doubleValue *= dawHelper.PixelSize;
                        return doubleValue;
                    }
                }
            }

            //В неопределенных случаях
            return value;
        }

        /// <summary>
        /// Undoes Convert by dividing by PixelSize, but always yields a double; a Thickness sent
        /// back does not parse as a number and is returned as it came.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Проверяем, есть ли пришедшее значение
            if (value != null)
            {

                //Проверяем 
                double tempValue = 0;
                // The same separator swap as in Convert, so text that went out as "12.5" reads
                // back under any culture. No thousands separators, so a Thickness's "1,2,3,4"
                // is not read as one number.
                if (double.TryParse(value.ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out tempValue))
                {
                    //Получаем помощника по получению DPI
                    DawHelper dawHelper = new DawHelper();
                    //Переводим единицы WPF обратно в пиксели устройства
                    tempValue /= dawHelper.PixelSize;
                    // At PixelSize 0.8 a value of 80 returns to 100 device pixels.
                    return tempValue;
                }
            }

            // Возвращаем значение
            return value;
        }

        #endregion
    }
}
