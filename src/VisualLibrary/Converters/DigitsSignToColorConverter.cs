/*
 * Supplies Color values for the sign-based base converter: green for positive and red for negative
 * by default, replaced in the constructor from resource strings.
 */
using System;
using System.Windows.Media;
using BrineLia;
using VisualLibrary.Properties;

namespace VisualLibrary.Converters
{
    public class DigitsSignToColorConverter : DigitsSignToTConverter<Color>
    {
        private Color _positive = Color.FromArgb(255, 0, 200, 0);

        public override Color Positive
        {
            get { return _positive; }
            set { _positive = value; }
        }

        private Color _negative = Color.FromArgb(255, 200, 0, 0);

        public override Color Negative 
        {
            get { return _negative; }
            set { _negative = value; }
        }
        public DigitsSignToColorConverter()
        {
            // Each resource string is split on ';', and the fields are passed by ref so
            // ColorHelper can replace the defaults with the parsed ARGB parts.
            ColorHelper.GetColorByStringArray(ResourcesOverall.ForegroundPositiveARGB.Split(';'), ref _positive, AlphaType.Alpha, ARGBScheme.ARGB);
            ColorHelper.GetColorByStringArray(ResourcesOverall.ForegroundNegativeARGB.Split(';'), ref _negative, AlphaType.Alpha, ARGBScheme.ARGB);
        }
    }
}
