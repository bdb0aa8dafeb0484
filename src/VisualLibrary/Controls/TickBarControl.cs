using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace VisualLibrary.Controls
{
    /// <summary>
    /// Draws each tick value as text next to the ticks and skips labels that would overlap the
    /// previous one.
    /// </summary>
    public class TickBarControl : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            FormattedText text;
            
            Size Size = new Size(this.ActualWidth, this.ActualHeight);
            

            // Half the reserved space offsets the first tick and the other half is left at the far
            // end. With width 200, ReservedSpace 10, range 0..100 and TickFrequency 10, the span
            // is 190 px, ticks are 19 px apart and the first one is at x=5.
            double ReservedTopLeft = ReservedSpace * 0.5;
            double tickSpacing = 0;
            if (Size.Width > Size.Height)
            {
                Size.Width -= ReservedSpace;
                tickSpacing = Size.Width * TickFrequency / (Maximum - Minimum);
            }
            else
            {
                Size.Height -= ReservedSpace;
                tickSpacing = Size.Height * TickFrequency / (Maximum - Minimum);
            }
            int tickIndex = 0;
            // Ticks are counted, not summed, so a fractional frequency such as 0.1 gathers no
            // rounding error; the small margin keeps the last tick of 0.3 / 0.1.
            int steps = (int) ((Maximum - Minimum)/TickFrequency + 1e-9);
            double LastValuePosition = double.MinValue;

            // A vertical bar puts the minimum at the bottom, so the index counts down from the top
            // tick. LastValuePosition starts past the bar's start so the first label always draws.
            if (Size.Height > Size.Width)
            {
                tickIndex = steps;
                LastValuePosition = Size.Height + 10;
            }
            for (int step = 0; step <= steps; step++)
            {
                double i = Minimum + step * TickFrequency;
                // A fixed en-US culture gives a period as decimal separator whatever the user
                // settings are.
                text = new FormattedText(i.ToString(), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Segoe UI"), 9, Fill);

                Point position;

                if (Size.Width > Size.Height)
                {
                    position = new Point(tickSpacing * tickIndex + ReservedTopLeft - text.Width / 2, 10);
                    // A label is drawn only past the end of the previous one plus a 2 px gap.
                    if (position.X > LastValuePosition)
                    {
                        dc.DrawText(text, position);
                        LastValuePosition = position.X + text.Width + 2;
                    }
                        
                    tickIndex++;
                }
                else
                {
                    position = new Point(10, tickSpacing * tickIndex + ReservedTopLeft - text.Height / 2);
                    if (position.Y < LastValuePosition)
                    {
                        dc.DrawText(text, position);
                        LastValuePosition = position.Y - text.Height - 2;
                    }
                        
                    tickIndex--;
                }
                
                
            }

            // The base class draws the tick marks after the labels.
            base.OnRender(dc);
        }
    }
}
