/*
 * Keeps the column stretched to fill the grid while it fits, and fixes it at MinWidthStretch
 * pixels otherwise, switching the grid's horizontal scroll bar between Hidden and Auto to match.
 * OnPropertyChanged looks up the grid's first ScrollViewer, then subscribes to the grid's size,
 * layout, visibility and unload events and to the column's ActualWidth, and each of these leads to
 * CheckAutoSize. Unloading removes these subscriptions and clears the flags, so the next property
 * change wires them again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrineLia.SyraRia;

namespace VisualLibrary.Controls.DataGridWPF
{
    /// <summary>
    /// Stretch column, when ScrollBar hide
    /// </summary>
    public class DataGridTemplateStretchAutoColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// Width in pixels the column must reach before it stretches, and the fixed width it falls
        /// back to when it no longer fits; defaults to 0.
        /// </summary>
        public static readonly DependencyProperty MinWidthStretchProperty = DependencyProperty.Register("MinWidthStretch", typeof(double), typeof(DataGridTemplateStretchAutoColumn), new UIPropertyMetadata(0.0));

        public double MinWidthStretch
        {
            get { return (double)GetValue(MinWidthStretchProperty); }
            set { SetValue(MinWidthStretchProperty, value); }
        }

        /// <summary>
        /// isInit marks the events as wired; isLayoutInit lets only the first LayoutUpdated after
        /// wiring run a check.
        /// </summary>
        bool isInit;
        bool isLayoutInit;
        ScrollViewer scroll;

        /// <summary>
        /// Set while CheckAutoSize runs, because its own Width and scroll bar changes raise the
        /// same events and would call it again.
        /// </summary>
        bool _isJobAutoSize;

        public DataGridTemplateStretchAutoColumn()
        {
        }

        /// <summary>
        /// Relies on scroll being set, which holds because every caller is a handler wired only
        /// after a ScrollViewer was found.
        /// </summary>
        public void CheckAutoSize()
        {
            if (_isJobAutoSize)
            {
                return;
            }

            _isJobAutoSize = true;

            // Example with MinWidthStretch 200: an ActualWidth of 250 with no visible scroll bar
            // makes the column star-sized; an ActualWidth of 150 sets a star column to 200 pixels
            // and turns the scroll bar to Auto; an ActualWidth of 20 or less changes nothing.
            if (this.ActualWidth >= MinWidthStretch && scroll.ComputedHorizontalScrollBarVisibility != Visibility.Visible)
            {
                if (!this.Width.IsStar)
                {
                    this.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
                scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            else if (this.ActualWidth > 20)
            {
                if (this.Width.IsStar)
                {
                    this.Width = new DataGridLength(MinWidthStretch, DataGridLengthUnitType.Pixel);
                }
                scroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
             }

            _isJobAutoSize = false;
        }

        /// <summary>
        /// Wires the events once, on the first property change after the column has a DataGrid
        /// owner whose template already holds a ScrollViewer; until then the check runs again on
        /// every change. An unloaded grid releases them, and they are wired again the same way.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!isInit && DataGridOwner != null)
            {
                scroll = DataGridOwner.Descendants<ScrollViewer>().FirstOrDefault();
                if (scroll != null)
                {
                    isInit = true;
                    DataGridOwner.SizeChanged += new SizeChangedEventHandler(DataGridOwner_SizeChanged);
                    DataGridOwner.LayoutUpdated += new EventHandler(DataGridOwner_LayoutUpdated);
                    DataGridOwner.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DataGridOwner_IsVisibleChanged);
                    DataGridOwner.Unloaded += DataGridOwner_Unloaded;

                    var dpd = DependencyPropertyDescriptor.FromProperty(DataGridTemplateColumn.ActualWidthProperty, typeof(DataGridTemplateColumn));                    
                    dpd.AddValueChanged(this, OnChangeActualWidthProperty);
                }
            }
            base.OnPropertyChanged(e);
            
        }

        /// <summary>
        /// The layout manager and the static descriptor table would otherwise keep a closed grid
        /// and this column alive.
        /// </summary>
        void DataGridOwner_Unloaded(object sender, RoutedEventArgs e)
        {
            var grid = (DataGrid)sender;
            grid.SizeChanged -= DataGridOwner_SizeChanged;
            grid.LayoutUpdated -= DataGridOwner_LayoutUpdated;
            grid.IsVisibleChanged -= DataGridOwner_IsVisibleChanged;
            grid.Unloaded -= DataGridOwner_Unloaded;
            DependencyPropertyDescriptor.FromProperty(DataGridTemplateColumn.ActualWidthProperty, typeof(DataGridTemplateColumn)).RemoveValueChanged(this, OnChangeActualWidthProperty);
            isInit = false;
            isLayoutInit = false;
        }

        void DataGridOwner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataGridOwner.IsVisible)
            {
                CheckAutoSize();
            }
        }

        void OnChangeActualWidthProperty(object sender, EventArgs e)
        {
            CheckAutoSize();
        }

        void DataGridOwner_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires after every layout pass, so only the first one after wiring is
            // used, to size the column once it has been laid out.
            if (!isLayoutInit)
            {
                isLayoutInit = true;
                CheckAutoSize();
            }
        }

        void DataGridOwner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CheckAutoSize();
        }
    }
}
