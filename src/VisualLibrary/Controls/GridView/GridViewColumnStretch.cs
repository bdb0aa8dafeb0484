using BrineLia.SyraRia;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace VisualLibrary.Controls.GridView
{
    /// <summary>
    /// A column that shares the leftover viewport width with the other columns of this type.
    /// </summary>
    public class GridViewColumnStretch : GridViewColumn
    {

        private bool isInit;
        private System.Windows.Controls.GridView _ownerGrid;
        private bool _isJobAutoSize;

        public ScrollViewer OwnerScroll
        {
            get { return (ScrollViewer)GetValue(OwnerScrollProperty); }
            set { SetValue(OwnerScrollProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OwnerScroll.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OwnerScrollProperty =
            DependencyProperty.Register("OwnerScroll", typeof(ScrollViewer), typeof(GridViewColumnStretch), new UIPropertyMetadata(null, new PropertyChangedCallback(OnOwnerScrollPropertyChanged)));

        private static void OnOwnerScrollPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumnStretch sender = d as GridViewColumnStretch;
            if (sender != null)
            {
                // The events move from the old viewer to the new one; with none, setup waits.
                if (sender.isInit && e.OldValue is ScrollViewer oldScroll)
                {
                    oldScroll.SizeChanged -= sender.Scroll_SizeChanged;
                    oldScroll.ScrollChanged -= sender.OwnerScroll_ScrollChanged;
                    sender.isInit = false;
                }
                sender.CheckAutoSize();
            }
        }

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MinWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinWidthProperty =
            DependencyProperty.Register("MinWidth", typeof(double), typeof(GridViewColumnStretch), new UIPropertyMetadata(0.0));

        public double WidthPadding
        {
            get { return (double)GetValue(WidthPaddingProperty); }
            set { SetValue(WidthPaddingProperty, value); }
        }

        // Using a DependencyProperty as the backing store for WidthPadding.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty WidthPaddingProperty =
            DependencyProperty.Register("WidthPadding", typeof(double), typeof(GridViewColumnStretch), new UIPropertyMetadata(0.0));

        public void CheckAutoSize()
        {
            // Guards against re-entry, since setting the width can raise scroll or size events
            // that call back in here.
            if (_isJobAutoSize)
            {
                return;
            }

            _isJobAutoSize = true;
            // The events are hooked once for each OwnerScroll. If the scroll viewer or grid is not
            // yet available, setup is retried on the next call.
            if (!isInit)
            {
                if (_ownerGrid == null)
                {
                    _ownerGrid = this.Ancestors<System.Windows.Controls.GridView>().FirstOrDefault();
                }

                if (OwnerScroll != null && _ownerGrid != null)
                {
                    isInit = true;
                    OwnerScroll.SizeChanged += Scroll_SizeChanged;
                    OwnerScroll.ScrollChanged += OwnerScroll_ScrollChanged;
                }
            }

            if (isInit)
            {
                double width = OwnerScroll.ViewportWidth;
                double count = 0;
                foreach (GridViewColumn item in _ownerGrid.Columns)
                {
                    if (item is GridViewColumnStretch)
                    {
                        count++;
                    }
                    else
                    {
                        // Fixed columns keep their rendered width, and only what remains is shared
                        // out.
                        width -= item.ActualWidth;
                    }
                }

                // The leftover space is split evenly among the stretch columns. For example, a
                // viewport of 500 with 200 used by fixed columns, padding 20 and two stretch
                // columns gives (500 - 200 - 20) / 2 = 140 each.
                width = (width - WidthPadding) / count;
                if (width < MinWidth)
                {
                    width = MinWidth;
                }

                // Resize only when the new width differs by more than one pixel, so rounding
                // cannot make each resize raise another scroll event and start a feedback loop. A
                // non-positive width only ever grows, never shrinks the column.
                if ((width > 0 && width < ActualWidth - 1) || (width > ActualWidth + 1))
                {
                    // SetCurrentValue changes the width without replacing any binding or local
                    // value set on it.
                    this.SetCurrentValue(WidthProperty, width);
                }
            }

            _isJobAutoSize = false;
        }

        private void OwnerScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CheckAutoSize();
        }

        private void Scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CheckAutoSize();
        }
    }
}
