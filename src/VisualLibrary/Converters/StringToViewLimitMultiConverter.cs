/*
 * Shortens a string until it fits the width left for a TextBlock and appends "..." once it has
 * been cut. values[0] is the text, values[1] the available width, and values[2] the TextBlock
 * whose font and margins are used. Any further values are sibling elements whose margins and
 * actual widths are subtracted. Text width is measured with FormattedText using the TextBlock's
 * typeface and font size.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class StringToViewLimitMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values.Length >= 3)
                {
                    var text = (string)values[0];
                    var availableWidth = (double)values[1];
                    var tb = (TextBlock)values[2];

                    double percentage = 0;
                    // The parameter is extra width to reserve; when it is missing or does not
                    // parse, it stays 0.
                    double.TryParse(parameter != null ? parameter.ToString() : null, out percentage);



                    // For example, a width of 200, a TextBlock margin of 5 on each side, a
                    // parameter of 10 and one 40-wide sibling with no margin leave 200 - 60 = 140
                    // for the text.
                    var offset = tb.Margin.Left + tb.Margin.Right + percentage;

                    for (int i = 3; i < values.Length; i++)
                    {
                        //Margin, ActualWidth
                        var element = (FrameworkElement)(values[i]);
                        offset += element.Margin.Left + element.Margin.Right + element.ActualWidth;
                    }

                    var spacer = "";

                    // Drops two characters per pass and appends "..." after the first cut. Once
                    // the text gets shorter than two characters, the cutting stops.
                    while (true)
                    {
                        // The measurement includes the "..." suffix once it is present, so the
                        // final text still fits with the suffix added.
                        var size = this.MeasureString(text + spacer, tb);

                        if (size.Width > availableWidth - offset && text.Length >= 2)
                            text = text.Substring(0, text.Length - 2);
                        else
                            break;

                        spacer = "...";
                    }

                    return text + spacer;
                }
            }
            catch (System.Exception)
            { }
            // Fewer than three values, a value of the wrong type that makes a cast throw, or any
            // exception while measuring give the fixed text "NoNe".
            return "NoNe";

        }
        private System.Windows.Size MeasureString(string candidate, TextBlock textBlock)
        {
            // The text is measured left-to-right in the current culture, not the binding's
            // culture.
            var formattedText = new System.Windows.Media.FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize,
                System.Windows.Media.Brushes.Black);

            return new System.Windows.Size(formattedText.Width, formattedText.Height);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
