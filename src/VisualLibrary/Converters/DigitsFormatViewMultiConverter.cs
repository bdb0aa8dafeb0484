/*
 * Formats the first bound value as a number or currency string for the current culture and can
 * return just some of its parts, so separate elements can show, for example, the whole digits and
 * the fraction. The semicolon-separated parameter selects currency mode and the wanted parts.
 * Convert formats with "$" as a marker symbol, splits the text around that marker or around the
 * decimal separator, and joins only the chosen pieces. A second bound value can stand in for the
 * currency symbol.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Shows multiple digits formats.
    /// Parameter allow to show, based on language culture:
    /// Currency
    /// CurrencyLeft, CurrencySymbol, CurrencyRight
    /// NumberWhole, NumberSymbol, NumberFractional
    /// </summary>
    public class DigitsFormatViewMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Bit flags for the pieces of a currency string: the text before the symbol, the symbol,
        /// and the text after it.
        /// </summary>
        [Flags]
        public enum CurrencyPart
        {
            Left = 1,
            Symbol = 2,
            Right = 4
        }

        /// <summary>
        /// Bit flags for the pieces of a number: the text before the decimal separator, the
        /// separator, and the text after it.
        /// </summary>
        [Flags]
        public enum NumberPart
        {
            Whole = 1,
            Symbol = 2,
            Fractional = 4
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return "";

            // Cloned so that changing the symbols below does not touch the thread's shared culture
            // settings. The binding's culture argument is not used; the current culture supplies
            // the separators.
            var fi = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            fi.CurrencySymbol = "";

            // Defaults are the "N" number format with every currency part and every number part
            // shown.
            var format = "N";
            var currency = CurrencyPart.Left | CurrencyPart.Symbol | CurrencyPart.Right;
            var number = NumberPart.Whole | NumberPart.Symbol | NumberPart.Fractional;

            if (parameter != null)
            {
                // Tokens match case-insensitively and in any order, and unknown tokens are
                // ignored. For example, "Currency;CurrencyRight" selects the "C" format and keeps
                // only the text after the symbol.
                var param = parameter.ToString().Split(';');
                if (param.Any(p => p.Equals("currency", StringComparison.InvariantCultureIgnoreCase)))
                {
                    format = "C";
                    // Part tokens work as a whitelist: once any of them is named, each part not
                    // named is cleared. If none is named, all three parts stay.
                    if (param.Any(p => p.Equals("currencyleft", StringComparison.InvariantCultureIgnoreCase) ||
                                       p.Equals("currencyright", StringComparison.InvariantCultureIgnoreCase) ||
                                       p.Equals("currencysymbol", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        if (!param.Any(p => p.Equals("currencyleft", StringComparison.InvariantCultureIgnoreCase)))
                            currency &= ~CurrencyPart.Left;

                        if (!param.Any(p => p.Equals("currencysymbol", StringComparison.InvariantCultureIgnoreCase)))
                            currency &= ~CurrencyPart.Symbol;

                        if (!param.Any(p => p.Equals("currencyright", StringComparison.InvariantCultureIgnoreCase)))
                            currency &= ~CurrencyPart.Right;
                    }
                }

                // Number part tokens are read even in currency mode, but these flags only take
                // effect on the number path below.
                if (param.Any(p => p.Equals("numberwhole", StringComparison.InvariantCultureIgnoreCase) ||
                                   p.Equals("numbersymbol", StringComparison.InvariantCultureIgnoreCase) ||
                                   p.Equals("numberfractional", StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (!param.Any(p => p.Equals("numberwhole", StringComparison.InvariantCultureIgnoreCase)))
                        number &= ~NumberPart.Whole;

                    if (!param.Any(p => p.Equals("numbersymbol", StringComparison.InvariantCultureIgnoreCase)))
                        number &= ~NumberPart.Symbol;

                    if (!param.Any(p => p.Equals("numberfractional", StringComparison.InvariantCultureIgnoreCase)))
                        number &= ~NumberPart.Fractional;
                }
            }
            var currencySymbol = fi.CurrencySymbol;
            // Formatting with "$" as a marker lets the split below find the symbol's position
            // whatever the culture's real symbol or currency pattern is.
            fi.CurrencySymbol = "$";

            // Only values[0] is formatted. Float, double, decimal and int are converted, a string
            // passes through unchanged, and any other type leaves text empty, so the original
            // object is returned.
            var value = values[0];
            string text = "";
            if (value is float)
            {
                var floatValue = (float)value;
                // NaN is shown as "-" instead of being formatted.
                if (float.IsNaN(floatValue))
                {
                    text = "-";
                }
                else
                    text = floatValue.ToString(format, fi);
            }
            else if (value is double)
            {
                var doubleValue = (double)value;
                if (double.IsNaN(doubleValue))
                {
                    text = "-";
                }
                else
                    text = doubleValue.ToString(format, fi);
            }
            else if (value is decimal)
            {
                text = ((decimal)value).ToString(format, fi);
            }
            else if (value is int)
            {
                text = ((int)value).ToString(format, fi);
            }
            else if (value is string)
            {
                text = (string)value;
            }

            if (!String.IsNullOrWhiteSpace(text))
            {
                var result = new StringBuilder();
                if (format.Equals("c", StringComparison.InvariantCultureIgnoreCase))
                {
                    // In en-US, 12.5 gives "$12.50": index is 0, so the empty left part is skipped
                    // and the right part is "12.50". When a passed-through string has no marker,
                    // index is -1, so the right part is the whole text.
                    var index = text.IndexOf("$");
                    if ((currency & CurrencyPart.Left) == CurrencyPart.Left && index > 0)
                        result.Append(text.Substring(0, index));
                    if ((currency & CurrencyPart.Symbol) == CurrencyPart.Symbol)
                        result.Append("$");
                    if ((currency & CurrencyPart.Right) == CurrencyPart.Right && index + 1 < text.Length)
                        result.Append(text.Substring(index + 1));

                    text = result.ToString();
                    // A second bound value, when not null, replaces the marker as the symbol. For
                    // example, 12.5 with "EUR" and all parts in an en-US culture gives "EUR12.50".
                    if (values.Length > 1 && values[1] != null)
                        text = text.Replace("$", values[1].ToString());
                    else
                        text = text.Replace("$", currencySymbol);
                }
                else
                {
                    // e.g. 1234.5 with "N" in en-US gives "1,234.50"; a parameter of
                    // "NumberFractional" alone returns "50".
                    var index = text.IndexOf(fi.NumberDecimalSeparator);
                    if (index > -1)
                    {
                        if ((number & NumberPart.Whole) == NumberPart.Whole && index > 0)
                            result.Append(text.Substring(0, index));
                        if ((number & NumberPart.Symbol) == NumberPart.Symbol)
                            result.Append(fi.NumberDecimalSeparator);
                        if ((number & NumberPart.Fractional) == NumberPart.Fractional && index + 1 < text.Length)
                            result.Append(text.Substring(index + 1));
                    }
                    else
                    {
                        // With no decimal separator, a string such as "3 1/2" splits into the
                        // whole part "3" and the fraction "1/2".
                        var fractionPattern = new Regex("(.+?) (\\d+/\\d+)");
                        var match = fractionPattern.Match(text);
                        if (match.Success)
                        {
                            if ((number & NumberPart.Whole) == NumberPart.Whole)
                                result.Append(match.Groups[1].Value.Trim());
                            if ((number & NumberPart.Symbol) == NumberPart.Symbol)
                                result.Append(" ");
                            if ((number & NumberPart.Fractional) == NumberPart.Fractional)
                                result.Append(match.Groups[2].Value.Trim());
                        }
                        else
                        {
                            // Text that fits neither form is kept whole. The Symbol flag adds a
                            // trailing space, and the fractional part has nothing to add.
                            if ((number & NumberPart.Whole) == NumberPart.Whole)
                                result.Append(text);
                            if ((number & NumberPart.Symbol) == NumberPart.Symbol)
                                result.Append(" ");
                        }
                    }

                    text = result.ToString();
                }


                return text;
            }
            // Empty or whitespace text, which includes unsupported types, returns the original
            // value instead of a string.
            return value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The conversion only goes one way, so any call to convert back throws.
            throw new ArgumentException();
        }

        #endregion
    }
}
