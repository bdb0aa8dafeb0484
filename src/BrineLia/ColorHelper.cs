/*
 * Converts WPF Color values to and from four-byte arrays, 32-bit ints and string arrays, and
 * blends colors along gradients. The alphaType argument either fixes alpha at 0 or 255 or, for
 * other values, carries alpha through the data, while scheme chooses whether alpha comes first
 * (ARGB) or last (RGBA). The int conversions go through the byte-array methods with BitConverter,
 * so they follow the machine's byte order. The evenly spaced color overload of GetRelativeColor
 * builds a GradientStopCollection and hands it to the stop-based overload, which does the
 * interpolation.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Media;


namespace BrineLia
{
    public static class ColorHelper
    {
        /// <summary>
        /// Reads index 3 for ARGB, and for RGBA when alpha comes from the array, so those cases
        /// need at least four bytes; RGBA with a fixed alpha reads only indices 0 to 2.
        /// </summary>
        public static Color ByteArrayToMediaColor(byte[] bytes, AlphaType alphaType = AlphaType.Alpha255, ARGBScheme scheme = ARGBScheme.ARGB)
        {
            byte a = 255;
            uint aP = 0;
            uint rP = 1;
            uint gP = 2;
            uint bP = 3;
            if (scheme == ARGBScheme.RGBA)
            {
                rP = 0;
                gP = 1;
                bP = 2;
                aP = 3;
            }
            // Alpha0 and Alpha255 ignore the array's alpha byte; any other alphaType reads alpha
            // from position aP.
            switch (alphaType)
            {
                case AlphaType.Alpha0:
                    a = 0;
                    break;
                case AlphaType.Alpha255:
                    a = 255;
                    break;
                default:
                    a = bytes[aP];
                    break;
            }
            return Color.FromArgb(a, bytes[rP], bytes[gP], bytes[bP]);
        }

        /// <summary>
        /// Reverses ByteArrayToMediaColor for the same alphaType and scheme; a fixed alphaType
        /// replaces the color's own alpha, e.g. Alpha0 on opaque red in ARGB gives {0, 255, 0, 0}.
        /// </summary>
        public static byte[] MediaColorToByteArray(Color color, AlphaType alphaType = AlphaType.Alpha255, ARGBScheme scheme = ARGBScheme.ARGB)
        {
            byte[] ret = null;
            byte a = 255;

            switch (alphaType)
            {
                case AlphaType.Alpha0:
                    a = 0;
                    break;
                case AlphaType.Alpha255:
                    a = 255;
                    break;
                default:
                    a = color.A;
                    break;
            }

            if (scheme == ARGBScheme.RGBA)
            {
                ret = new byte[] { color.R, color.G, color.B, a };
            }
            else
            {
                ret = new byte[] { a, color.R, color.G, color.B };
            }

            return ret;
        }

        /// <summary>
        /// BitConverter.GetBytes uses machine byte order; on a little-endian machine 0x11223344
        /// becomes {0x44, 0x33, 0x22, 0x11}, so ARGB with Alpha255 yields R 0x33, G 0x22, B 0x11.
        /// </summary>
        public static Color IntToMediaColor(int color, AlphaType alphaType = AlphaType.Alpha255, ARGBScheme scheme = ARGBScheme.ARGB)
        {
            return ByteArrayToMediaColor(BitConverter.GetBytes(color), alphaType, scheme);
        }

        /// <summary>
        /// Packs the bytes with the same machine byte order that IntToMediaColor unpacks, so
        /// calling that method with matching arguments restores R, G and B.
        /// </summary>
        public static int MediaColorToInt(Color color, AlphaType alphaType = AlphaType.Alpha255, ARGBScheme scheme = ARGBScheme.ARGB)
        {
            var colorBytes = MediaColorToByteArray(color, alphaType, scheme);

            return BitConverter.ToInt32(colorBytes, 0);
        }

        public static System.Windows.Media.Color GetRelativeColor(double offset, System.Windows.Media.GradientStopCollection gsc)
        {
            // Needs at least one stop. Starts from the outermost stops, and the loop narrows them
            // to the nearest stop at or below offset and the nearest strictly above it.
            var lower = gsc.Where(w => w.Offset == gsc.Min(m => m.Offset)).First();
            var upper = gsc.Where(w => w.Offset == gsc.Max(m => m.Offset)).First();

            // For an offset below the first stop, that stop qualifies as upper while lower stays
            // on it, so the early return below gives the first stop's color.
            foreach (var curGsc in gsc)
            {
                if (curGsc.Offset <= offset && curGsc.Offset > lower.Offset)
                {
                    lower = curGsc;
                }
                if (curGsc.Offset > offset && curGsc.Offset < upper.Offset)
                {
                    upper = curGsc;
                }
            }

            // A single stop, or an offset at or past the last stop, has no span to blend over.
            if (upper.Offset == lower.Offset)
                return lower.Color;

            // Each channel is lower + (offset - lower.Offset) / span * difference; for stops Black
            // at 0 and White at 1, offset 0.25 gives ScR, ScG and ScB of 0.25 with ScA 1.
            var newColor = new System.Windows.Media.Color
            {
                ScA = (float)((offset - lower.Offset) * (upper.Color.ScA - lower.Color.ScA) / (upper.Offset - lower.Offset) + lower.Color.ScA),
                ScR = (float)((offset - lower.Offset) * (upper.Color.ScR - lower.Color.ScR) / (upper.Offset - lower.Offset) + lower.Color.ScR),
                ScG = (float)((offset - lower.Offset) * (upper.Color.ScG - lower.Color.ScG) / (upper.Offset - lower.Offset) + lower.Color.ScG),
                ScB = (float)((offset - lower.Offset) * (upper.Color.ScB - lower.Color.ScB) / (upper.Offset - lower.Offset) + lower.Color.ScB)
            };

            return newColor;
        }
        /// <summary>
        /// Finds an interpolated color at an arbitrary offset between the given colors, which are spaced evenly from 0 to 1.
        /// Returns Colors.Transparent when no colors are given.
        /// </summary>
        /// <param name="offset">An offset from 0 to 1</param>
        /// <param name="colors">An array of gradient stops/colors in the order of the start color to end color e.g Black, White</param>
        public static System.Windows.Media.Color GetRelativeColor(double offset, params System.Windows.Media.Color[] colors)
        {
            // A null or empty array returns Transparent.
            if (colors != null && colors.Length > 0)
            {
                var gsc = new System.Windows.Media.GradientStopCollection();

                // Places stops at i / (n - 1): three colors land at 0, 0.5 and 1, and a single
                // color is clamped to one division so it sits at 0 without a division by zero.
                var maxDivisions = colors.Length - 1;
                if (maxDivisions < 1)
                    maxDivisions = 1;
                for (int i = 0; i < colors.Length; i++)
                {
                    gsc.Add(new System.Windows.Media.GradientStop(colors[i], i / (double)maxDivisions));
                }

                return ColorHelper.GetRelativeColor(offset, gsc);
            }

            return System.Windows.Media.Colors.Transparent;
        }

        /// <summary>
        /// Uses the same even spacing as the color overload of GetRelativeColor; a null or empty
        /// array yields an empty collection.
        /// </summary>
        public static System.Windows.Media.GradientStopCollection GetGradientStopCollection(params System.Windows.Media.Color[] colors)
        {
            var gsc = new System.Windows.Media.GradientStopCollection();

            if (colors != null)
            {
                var maxDivisions = colors.Length - 1;
                if (maxDivisions < 1)
                    maxDivisions = 1;
                for (int i = 0; i < colors.Length; i++)
                {
                    gsc.Add(new System.Windows.Media.GradientStop(colors[i], i / (double)maxDivisions));
                }
            }
            return gsc;
        }

        public static System.Windows.Media.Color UpdateColorAlpha(System.Windows.Media.Color color, byte alpha)
        {
            return System.Windows.Media.Color.FromArgb(alpha, color.R, color.G, color.B);
        }

        /// <summary>
        /// Returns true and writes color only when every needed string parses as a byte; on false,
        /// color keeps its incoming value. Four strings are required when alphaType is Alpha and
        /// three otherwise, e.g. {"128","10","20","30"} with Alpha and ARGB gives A 128, R 10, G
        /// 20, B 30.
        /// </summary>
        public static bool GetColorByStringArray(string[] arr, ref System.Windows.Media.Color color, AlphaType alphaType = AlphaType.Alpha, ARGBScheme scheme = ARGBScheme.ARGB)
        {
            bool ret = true;
            if ((arr.Length == 4 && alphaType == AlphaType.Alpha) || (arr.Length == 3 && alphaType != AlphaType.Alpha))
            {
                byte a = 0;
                byte r = 0;
                byte g = 0;
                byte b = 0;
                uint aP = 0;
                uint rP = 1;
                uint gP = 2;
                uint bP = 3;

                // With three strings in ARGB there is no alpha slot, so R, G and B move to
                // positions 0 to 2; RGBA already puts them there, and other scheme values keep the
                // ARGB positions.
                switch (scheme)
                {
                    case ARGBScheme.ARGB:
                        if (arr.Length == 3)
                        {
                            rP = 0;
                            gP = 1;
                            bP = 2;
                        }
                        break;
                    case ARGBScheme.RGBA:
                        rP = 0;
                        gP = 1;
                        bP = 2;
                        aP = 3;
                        break;
                    default:
                        break;
                }

                // Without an alpha string, alpha is 255 for Alpha255 and stays 0 for every other
                // type, Alpha0 included.
                switch (alphaType)
                {
                    case AlphaType.Alpha255:
                        a = 255;
                        break;
                    default:
                        break;
                }
                // Alpha is parsed only when four strings were given; byte.TryParse rejects
                // anything outside 0 to 255, such as "256" or "-1".
                if (((arr.Length == 4 && !byte.TryParse(arr[aP], out a)) || !byte.TryParse(arr[rP], out r)
                    || !byte.TryParse(arr[gP], out g) || !byte.TryParse(arr[bP], out b)))
                    ret = false;
                if (ret)
                    color = Color.FromArgb(a, r, g, b);
            }
            else
            {
                ret = false;
            }
            return ret;
        }
    }
}
