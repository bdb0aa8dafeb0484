/*
 * Colors items by item number, blending from ColorFrom toward ColorTo across
 * FirstItemNo..LastItemNo. The range and both colors are static, so every converter instance
 * shares them, and they must be set before bindings evaluate. Convert goes through
 * GetTransitionalColor2.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace VisualLibrary.Converters
{
	public class ItemNoToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// value is cast straight to int, so a non-int value throws InvalidCastException.
			return new SolidColorBrush(GetTransitionalColor2((int)value));
		}

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

		public static Color ColorFrom { get; set; }
		public static Color ColorTo { get; set; }
		public static int FirstItemNo { get; set; }
		public static int LastItemNo { get; set; }

		/// <summary>
		/// Starts each channel at the lower of the two colors and always adds, so it climbs from
		/// the lower value to the higher one whatever the direction. R from 200 to 100 at p = 0.25
		/// gives 100 + 25 = 125, where GetTransitionalColor2 gives 200 - 25 = 175.
		/// </summary>
		public static Color GetTransitionalColor(int nValue)
		{
			// The last item gives p = 1; the first gives 1 over the item count, already one step
			// past the start.
			double p = (double)(nValue - FirstItemNo + 1) / (LastItemNo - FirstItemNo + 1);

			Color color = Colors.Red;

			int diff_A = Math.Abs(ColorFrom.A - ColorTo.A);
			int diff_R = Math.Abs(ColorFrom.R - ColorTo.R);
			int diff_G = Math.Abs(ColorFrom.G - ColorTo.G);
			int diff_B = Math.Abs(ColorFrom.B - ColorTo.B);


			if (ColorFrom.A >= ColorTo.A)
				color.A = ColorTo.A;
			else
				color.A = ColorFrom.A;
			color.A += (byte)(diff_A * p);


			if (ColorFrom.R >= ColorTo.R)
				color.R = ColorTo.R;
			else
				color.R = ColorFrom.R;
			color.R += (byte)(diff_R * p);


			if (ColorFrom.G >= ColorTo.G)
				color.G = ColorTo.G;
			else
				color.G = ColorFrom.G;
			color.G += (byte)(diff_G * p);
			

			if (ColorFrom.B >= ColorTo.B)
				color.B = ColorTo.B;
			else
				color.B = ColorFrom.B;
			color.B += (byte)(diff_B * p);


			return color;
		}

		public static Color GetTransitionalColor2(int nValue)
		{
			// p is the position over the item count. With FirstItemNo 1 and LastItemNo 10, item 5
			// gives p = 5 / 10 = 0.5; with 11 and 20, item 15 gives the same.
			double p = (double)(nValue - FirstItemNo + 1) / (LastItemNo - FirstItemNo + 1);

			// Red is only a starting struct; all four channels are overwritten below.
			Color color = Colors.Red;

			int diff_A = Math.Abs(ColorFrom.A - ColorTo.A);
			int diff_R = Math.Abs(ColorFrom.R - ColorTo.R);
			int diff_G = Math.Abs(ColorFrom.G - ColorTo.G);
			int diff_B = Math.Abs(ColorFrom.B - ColorTo.B);


			// Every channel, alpha too, starts at ColorFrom and moves toward ColorTo.
			color.A = ColorFrom.A;
			// Results stay between the two colors while nValue lies within
			// FirstItemNo..LastItemNo, which keeps p within 0..1.
			if (ColorFrom.A <= ColorTo.A)
				color.A += (byte)(diff_A * p);
			else
				color.A -= (byte)(diff_A * p);


			// With R going from 200 to 100 and p = 0.5, the result is 200 - 50 = 150.
			color.R = ColorFrom.R;
			if (ColorFrom.R <= ColorTo.R)
				color.R += (byte)(diff_R * p);
			else
				color.R -= (byte)(diff_R * p);
			

			color.G = ColorFrom.G;
			if (ColorFrom.G <= ColorTo.G)
				color.G += (byte)(diff_G * p);
			else
				color.G -= (byte)(diff_G * p);
			

			color.B = ColorFrom.B;
			if (ColorFrom.B <= ColorTo.B)
				color.B += (byte)(diff_B * p);
			else
				color.B -= (byte)(diff_B * p);


			return color;
		}
	}
}
