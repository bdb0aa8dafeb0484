/*
 * Draws a speech balloon whose triangular pointer is built in code and added to a Grid supplied by
 * the control template. After the template is applied, ResizePointer reads the control's own
 * HorizontalAlignment and VerticalAlignment to choose the side and end where the pointer goes. It
 * builds a PathGeometry sized by HeightPointer and WidthPointer and places it in a row and column
 * of that Grid. The pointer copies its stroke from BorderBrush and BorderThickness and its fill
 * from BackgroundPointer, and a negative margin pulls it over the balloon border so the two shapes
 * join.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VisualLibrary.Controls
{
      /// <summary>
      /// The template must contain a Grid with this name; without it no pointer is ever drawn.
      /// </summary>
      [TemplatePart(Name = BalloonContent, Type = typeof(Grid))]
    public class BalloonControl : ContentControl
    {
        private const string BalloonContent = "PART_BalloonContent";

        /// <summary>
        /// Default corner radius of 3; ResizePointer does not read this value.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius),
                typeof(BalloonControl), new UIPropertyMetadata(new CornerRadius(3)));

        /// <summary>
        /// Depth of the pointer, measured from its base to its tip, default 20. For left and right
        /// pointers it runs horizontally, because the figure is rotated rather than the meaning of
        /// the value.
        /// </summary>
        public static readonly DependencyProperty HeightPointerProperty =
          DependencyProperty.Register("HeightPointer", typeof(double),
              typeof(BalloonControl), new UIPropertyMetadata((double)(20)));

        /// <summary>
        /// Length of the pointer's base, default 20; for left and right pointers it runs
        /// vertically.
        /// </summary>
        public static readonly DependencyProperty WidthPointerProperty =
          DependencyProperty.Register("WidthPointer", typeof(double),
              typeof(BalloonControl), new UIPropertyMetadata((double)(20)));

        /// <summary>
        /// Distance of the pointer from the balloon's left edge for Left alignment, or from its
        /// right edge for Right alignment; Center and left/right pointers ignore it.
        /// </summary>
        public static readonly DependencyProperty OffsetPointerProperty =
          DependencyProperty.Register("OffsetPointer", typeof(double),
              typeof(BalloonControl), new UIPropertyMetadata((double)(20)));

        /// <summary>
        /// Fill of the pointer only, default white, so it can be set to match the balloon
        /// background.
        /// </summary>
        public static readonly DependencyProperty BackgroundPointerProperty =
          DependencyProperty.Register("BackgroundPointer", typeof(Brush),
              typeof(BalloonControl), new UIPropertyMetadata(Brushes.White));
      
       

        /// <summary>
        /// Grid found in the template under the part name; null until OnApplyTemplate runs or if
        /// the template lacks it.
        /// </summary>
        private Grid _balloonContent;
        /// <summary>
        /// Last pointer added to the grid, kept so the next rebuild can remove it before adding a
        /// new one.
        /// </summary>
        private Path _balloonPointer;

      
      
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public double HeightPointer
        {
            get { return (double)GetValue(HeightPointerProperty); }
            set { SetValue(HeightPointerProperty, value); }
        }

        public double WidthPointer
        {
            get { return (double)GetValue(WidthPointerProperty); }
            set { SetValue(WidthPointerProperty, value); }
        }

        public double OffsetPointer
        {
            get { return (double)GetValue(OffsetPointerProperty); }
            set { SetValue(OffsetPointerProperty, value); }
        }

        public Brush BackgroundPointer
        {
            get { return (Brush)GetValue(BackgroundPointerProperty); }
            set { SetValue(BackgroundPointerProperty, value); }
        }

        /// <summary>
        /// The parameterless constructor always registers BalloonControl as its own default style
        /// key.
        /// </summary>
        public BalloonControl() : this(true)
        {
        }

        /// <summary>
        /// With false, the default style key metadata is left untouched and the style lookup is
        /// whatever the metadata already holds.
        /// </summary>
        public BalloonControl(bool isInitBase)
        {
            if (isInitBase)
            {
                // Metadata can be overridden only once per type, so the current default is checked
                // first. Once the first instance has set it to typeof(BalloonControl), later
                // instances skip the override.
                PropertyMetadata propertyMetadata = DefaultStyleKeyProperty.GetMetadata(typeof(BalloonControl));
                if (propertyMetadata.DefaultValue == null || !propertyMetadata.DefaultValue.Equals(typeof(BalloonControl)))
                {
                    DefaultStyleKeyProperty.OverrideMetadata(typeof(BalloonControl), new FrameworkPropertyMetadata(typeof(BalloonControl)));
                }
            }
        }
      
        /// <summary>
        /// ResizePointer runs only from here, so changes to alignment, border or pointer properties
        /// after the template is applied do not reshape the pointer until the template is applied
        /// again.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The `as` cast leaves the field null if the part is missing or is not a Grid, and
            // ResizePointer then does nothing.
            _balloonContent = Template.FindName(BalloonContent, this) as Grid;
            ResizePointer();
        }

        private void ResizePointer()
        {
            if (_balloonContent != null)
            {
                // Removing the old pointer first keeps repeated template application from stacking
                // several pointers in the grid.
                if (_balloonPointer != null)
                {
                    _balloonContent.Children.Remove(_balloonPointer);
                }

                // A Stretch alignment on either axis gives no corner or side to point from, so no
                // pointer is created.
                if (HorizontalAlignment != HorizontalAlignment.Stretch
                    && VerticalAlignment != VerticalAlignment.Stretch)
                {
                    // Center on both axes would put the pointer inside the balloon, so that case
                    // is skipped too. The inner switches therefore never meet a centre-centre
                    // pair.
                    if (!((HorizontalAlignment == HorizontalAlignment.Center)
                       && (VerticalAlignment == VerticalAlignment.Center)))
                    {
                        // Stretch.Fill scales the figure to the space the Path gets. The Path
                        // shares the control's alignment, so within its grid cell it sits at the
                        // same end as the balloon.
                        _balloonPointer = new Path()
                        {
                            Stretch = Stretch.Fill,
                            Stroke = BorderBrush,    //Брать из баллуна
                            UseLayoutRounding = true,
                            Fill = BackgroundPointer
                        };


                        PathGeometry pathGeometry = new PathGeometry();
                        pathGeometry.Figures = new PathFigureCollection();
                        PathFigure pathFigure = new PathFigure();

                        _balloonPointer.HorizontalAlignment = HorizontalAlignment;
                        _balloonPointer.VerticalAlignment = VerticalAlignment;

                        // Each case draws the two slanted or upright edges from the tip stroked
                        // and the base unstroked. A filled strip one unit deep runs along the base
                        // and overlaps the balloon border, so the border is hidden where the
                        // pointer joins.
                        switch (VerticalAlignment)
                        {
                            case VerticalAlignment.Top:
                                _balloonPointer.StrokeThickness = BorderThickness.Top;    //Брать из баллуна
                                switch (HorizontalAlignment)
                                {
                                    case HorizontalAlignment.Left:
                                        // With the defaults W=20 and H=20 the points are (0,0)
                                        // tip, (0,20), (0,21), (20,21), (20,20), giving a right
                                        // triangle 20 wide and 21 tall with its upright edge on
                                        // the left.
                                        pathFigure.StartPoint = new Point(0, 0);
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, HeightPointer), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, HeightPointer + 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, HeightPointer + 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, HeightPointer), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 0), true));

                                        // Row 0, column 1 is the cell above the balloon's middle
                                        // column.
                                        Grid.SetRow(_balloonPointer, 0);
                                        Grid.SetColumn(_balloonPointer, 1);
                                        // The bottom margin is minus the top border thickness
                                        // minus one. With a 2-unit border this gives -3, so the
                                        // one-unit strip and the border line lie under the pointer
                                        // fill.
                                        _balloonPointer.Margin = new Thickness(OffsetPointer, 0, 0, BorderThickness.Top * (-1) - 1);
                                        break;
                                    case HorizontalAlignment.Center:
                                        // The tip sits halfway along the base, giving an isosceles
                                        // triangle; OffsetPointer is not applied.
                                        pathFigure.StartPoint = new Point(WidthPointer / 2, 0);
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, HeightPointer), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, HeightPointer + 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, HeightPointer + 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, HeightPointer), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer / 2, 0), true));

                                        Grid.SetRow(_balloonPointer, 0);
                                        Grid.SetColumn(_balloonPointer, 1);
                                        _balloonPointer.Margin = new Thickness(0, 0, 0, BorderThickness.Top * (-1) - 1);

                                        break;
                                    case HorizontalAlignment.Right:
                                        // This mirrors the Left case, with the tip at (W,0) and
                                        // the upright edge closing back to it on the right side.
                                        pathFigure.StartPoint = new Point(WidthPointer, 0);
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, HeightPointer), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, HeightPointer + 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, HeightPointer + 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, HeightPointer), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, 0), true));

                                        Grid.SetRow(_balloonPointer, 0);
                                        Grid.SetColumn(_balloonPointer, 1);
                                        // OffsetPointer goes into the right margin here, so it is
                                        // measured from the balloon's right edge.
                                        _balloonPointer.Margin = new Thickness(0, 0, OffsetPointer, BorderThickness.Top * (-1) - 1);
                                        break;
                                };
                                break;

                            // In these cases the stroke thickness is set inside each inner case,
                            // taken from the left or right border, because the pointer crosses a
                            // vertical border.
                            case VerticalAlignment.Center:
                                switch (HorizontalAlignment)
                                {
                                    case HorizontalAlignment.Left:
                                        // The tip (0, W/2) points left, and the base strip lies
                                        // between x=H and x=H+1. With the defaults the figure is
                                        // 21 wide and 20 tall.
                                        pathFigure.StartPoint = new Point(0, WidthPointer / 2);
                                        pathFigure.Segments.Add(new LineSegment(new Point(HeightPointer, WidthPointer), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(HeightPointer + 1, WidthPointer), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(HeightPointer + 1, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(HeightPointer, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, WidthPointer / 2), true));


                                        _balloonPointer.StrokeThickness = BorderThickness.Left;    //Брать из баллуна
                                        // Row 1, column 0 is the cell to the left of the balloon's
                                        // middle row.
                                        Grid.SetRow(_balloonPointer, 1);
                                        Grid.SetColumn(_balloonPointer, 0);
                                        _balloonPointer.Margin = new Thickness(0, 0, BorderThickness.Left * (-1) - 1, 0);
                                        break;
                                    case HorizontalAlignment.Right:

                                        // The strip now lies between x=0 and x=1 against the
                                        // balloon, and the tip is at (H+1, W/2).
                                        pathFigure.StartPoint = new Point(HeightPointer + 1, WidthPointer / 2);
                                        pathFigure.Segments.Add(new LineSegment(new Point(1, WidthPointer), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, WidthPointer), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(1, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(HeightPointer + 1, WidthPointer / 2), true));

                                        _balloonPointer.StrokeThickness = BorderThickness.Right;    //Брать из баллуна
                                        Grid.SetRow(_balloonPointer, 1);
                                        Grid.SetColumn(_balloonPointer, 2);
                                        // The left margin is negative so the strip lies under the
                                        // balloon's right border.
                                        _balloonPointer.Margin = new Thickness(BorderThickness.Right * (-1) - 1, 0, 0, 0);
                                        break;
                                };
                                break;

                            // For bottom pointers the strip runs along y=0 to 1 at the top of the
                            // figure, and the tip is at y=H+1, the same shape as the top cases
                            // flipped vertically.
                            case VerticalAlignment.Bottom:
                                _balloonPointer.StrokeThickness = BorderThickness.Bottom;    //Брать из баллуна
                                switch (HorizontalAlignment)
                                {
                                    case HorizontalAlignment.Left:
                                        pathFigure.StartPoint = new Point(0, HeightPointer + 1);
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 1), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, HeightPointer + 1), true));

                                        // Row 2, column 1 is the cell below the balloon's middle
                                        // column.
                                        Grid.SetRow(_balloonPointer, 2);
                                        Grid.SetColumn(_balloonPointer, 1);

                                        // The negative top margin pulls the pointer up over the
                                        // bottom border, and OffsetPointer shifts it in from the
                                        // left.
                                        _balloonPointer.Margin = new Thickness(OffsetPointer, BorderThickness.Bottom * (-1) - 1, 0, 0);
                                        break;
                                    case HorizontalAlignment.Center:
                                        pathFigure.StartPoint = new Point(WidthPointer / 2, HeightPointer + 1);
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 1), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer / 2, HeightPointer + 1), true));

                                        Grid.SetRow(_balloonPointer, 2);
                                        Grid.SetColumn(_balloonPointer, 1);
                                        _balloonPointer.Margin = new Thickness(0, BorderThickness.Bottom * (-1) - 1, 0, 0);
                                        break;

                                    case HorizontalAlignment.Right:
                                        pathFigure.StartPoint = new Point(WidthPointer, HeightPointer + 1);
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 1), true));
                                        pathFigure.Segments.Add(new LineSegment(new Point(0, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, 0), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, 1), false));
                                        pathFigure.Segments.Add(new LineSegment(new Point(WidthPointer, HeightPointer + 1), true));

                                        Grid.SetRow(_balloonPointer, 2);
                                        Grid.SetColumn(_balloonPointer, 1);
                                        _balloonPointer.Margin = new Thickness(0, BorderThickness.Bottom * (-1) - 1, OffsetPointer, 0);
                                        break;
                                };
                                break;
                        }
                        // All cases put their segments into this single figure, and the geometry
                        // is assigned only after the switch has filled it in.
                        pathGeometry.Figures.Add(pathFigure);
                        _balloonPointer.Data = pathGeometry;
                        // The new pointer is added last, so it sits above earlier grid children
                        // and covers the border under its base.
                        _balloonContent.Children.Add(_balloonPointer);
                    }
                }
            }
        }
    }
}
