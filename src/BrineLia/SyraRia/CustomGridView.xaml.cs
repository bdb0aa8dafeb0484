/*
 * Hosts a Windows Forms CustomDataGridView inside this WPF UserControl, mirrors dependency
 * properties into it and re-raises many of its events as this control's own. Two WPF scroll bars
 * drive scrolling. The vertical value is the first displayed row index, and the horizontal value
 * is the pixel offset divided by 100. ScrollsReinit recomputes their ranges whenever rows,
 * columns, size or data change. The *_Scroll handlers push bar values into the grid with
 * CustomDgv_Scroll detached, so the grid's own Scroll event does not echo back. A context menu
 * copies or exports the visible table and switches text size and theme, and SuspendLayout silences
 * several forwarded events until ResumeLayout.
 */
using BrineLia.MiveMex;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VisualLibrary.Controls.DataGridView;
using WinForms = System.Windows.Forms;

namespace BrineLia.SyraRia
{
    /// <summary>
    /// Логика взаимодействия для CustomGridView.xaml
    /// </summary>
    [ComVisible(false)]
    public partial class CustomGridView : UserControl, IDisposable
    {
        /// <summary>
        /// Set by CustomDgv_KeyDown for each key that is still unhandled after the Apps check. On
        /// the next vertical Scroll from the grid that disagrees with the bar, CustomDgv_Scroll
        /// moves the custom bar to the grid's first displayed row instead of pushing the bar's
        /// value back into the grid, and then clears this flag.
        /// </summary>
        private bool _isApplyVerticalScroll;
        /// <summary>
        /// Variable WFHost.
        /// </summary>
        public System.Windows.Forms.Integration.WindowsFormsHost WinFormHost { get; set; }
        /// <summary>
        /// Variable CustomGridView.
        /// </summary>
        public BrineLia.MiveMex.CustomDataGridView CustomDgv { get; set; }
        /// <summary>
        /// Event OccursLoadColumn.
        /// </summary>
        public new event WinForms.DataGridViewColumnEventHandler ColumnAdded;
        /// <summary>
        /// Event CellFormating.
        /// </summary>
        public new event WinForms.DataGridViewCellFormattingEventHandler CellFormatting;
        /// <summary>
        /// Event CellDoubleClick .
        /// </summary>
        public event WinForms.DataGridViewCellMouseEventHandler CellMouseDoubleClick;
        /// <summary>
        /// Event GridKeyDown.
        /// </summary>
        public new event WinForms.KeyEventHandler GridKeyDown;
        /// <summary>
        /// Event OccursHeaderClick .
        /// </summary>
        public event WinForms.DataGridViewCellMouseEventHandler ColumnHeaderMouseClick;
        /// <summary>
        /// Event OccursWidthColumnChange .
        /// </summary>
        public event WinForms.DataGridViewColumnEventHandler ColumnWidthChanged;
        /// <summary>
        /// Event OccursDisplayIndexColumnChange .
        /// </summary>
        public event WinForms.DataGridViewColumnEventHandler ColumnDisplayIndexChanged;
        /// <summary>
        /// Event OccursCellMouseEnter.
        /// </summary>
        public event WinForms.DataGridViewCellEventHandler CellMouseEnter;
        /// <summary>
        /// Event OccursCellMouseLeave.
        /// </summary>
        public event WinForms.DataGridViewCellEventHandler CellMouseLeave;
        /// <summary>
        /// Event OccursCellMouseClick.
        /// </summary>
        public new event ExtDataGridViewCellMouseEventHandler CellMouseClick;
        /// <summary>
        /// Event Mouse Click.
        /// </summary>
        public new event WinForms.MouseEventHandler GridMouseClick;
        /// <summary>
        /// Event HorizontalScrolling.
        /// </summary>
        public event System.Windows.Controls.Primitives.ScrollEventHandler HorizontalScrolling;
        /// <summary>
        /// Event VerticalScrolling.
        /// </summary>
        public event System.Windows.Controls.Primitives.ScrollEventHandler VerticalScrolling;
        /// <summary>
        /// Event IsHorizontalScrollingVisibleChanged.
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsHorizontalScrollingVisibleChanged;
        /// <summary>
        /// Event IsVerticalScrollingVisibleChanged.
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsVerticalScrollingVisibleChanged;
        /// <summary>
        /// If set during pausing layout it will save in memory changes, after call method ResumeLayout changes appeared on screen.
        /// </summary>
        public bool IsLayoutSuspended
        {
            // Only SuspendLayout and ResumeLayout set it in this class. While true, row and column
            // visibility changes, column width and display-index changes, cell mouse enter and
            // leave, and grid mouse clicks are neither forwarded nor acted on. It is a plain flag,
            // not a count, so one ResumeLayout ends a suspension however many SuspendLayout calls
            // came before.
            get; set;
        }
        /// <summary>
        /// Number of screen displayed column in center. 
        /// ReadOnly property. 
        /// </summary>
        public int DisplayedCellIndex
        {
            // Gives the Index of the middle column among those whose Displayed state is set, taken
            // in collection order, or -1 when no column is displayed. Home, End, the vertical keys
            // and a header click use it to choose the current cell of the newly selected row.
            get
            {
                int displayedCellIndex = -1;
                int colDispcount = CustomDgv.Columns.GetColumnCount(WinForms.DataGridViewElementStates.Displayed);
                if (CustomDgv != null && colDispcount > 0)
                {

                    // The same Displayed flag that produced the count above, so middleIndex always
                    // falls inside this sequence.
                    var displayedVisibleColumns = CustomDgv.Columns.Cast<WinForms.DataGridViewColumn>().Where(c => c.State.HasFlag(WinForms.DataGridViewElementStates.Displayed));

                    // With 5 displayed columns middleIndex is 2, the third one; with 4 it is also
                    // 2, which is again the third; with 1 it is 0.
                    int middleIndex = colDispcount / 2;
                    displayedCellIndex = displayedVisibleColumns.ElementAt(middleIndex).Index;
                }
                return displayedCellIndex;
            }
        }
        /// <summary>
        /// ResetScrollVertical.
        /// </summary>
        public bool IsResetToFirstRowByClickColumnHeader
        {
            // Read by CustomDgv_ColumnHeaderMouseClick. When true, which is the default, a header
            // click sets the vertical bar to 0 and selects the first row.
            get { return (bool)GetValue(IsResetToFirstRowByClickColumnHeaderProperty); }
            set { SetValue(IsResetToFirstRowByClickColumnHeaderProperty, value); }
        }
        /// <summary>
        /// Resert Scroll Vertical.
        /// </summary>
        public static readonly DependencyProperty IsResetToFirstRowByClickColumnHeaderProperty = DependencyProperty.Register("IsResetToFirstRowByClickColumnHeader", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true));
        /// <summary>
        /// ResetScrollVertical.
        /// </summary>
        public bool IsResetVerticalScrollByDataSourceChange
        {
            // Default true. CustomDgv_DataSourceChanged then sets the vertical bar to 0, so new
            // data shows from its first row. When false, the bar's current value is reapplied as
            // the first displayed row.
            get { return (bool)GetValue(IsResetVerticalScrollByDataSourceChangeProperty); }
            set { SetValue(IsResetVerticalScrollByDataSourceChangeProperty, value); }
        }
        /// <summary>
        /// ResetScrollVertical.
        /// </summary>
        public static readonly DependencyProperty IsResetVerticalScrollByDataSourceChangeProperty = DependencyProperty.Register("IsResetVerticalScrollByDataSourceChange", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true));
        /// <summary>
        /// ResetScrollHorizontal.
        /// </summary>
        public bool IsResetHorizontalScrollByDataSourceChange
        {
            // Default false. After a data source change the horizontal bar keeps its value, which
            // ScrollsReinit has just clamped to the new maximum, and that value is reapplied as
            // the grid's offset.
            get { return (bool)GetValue(IsResetHorizontalScrollByDataSourceChangeProperty); }
            set { SetValue(IsResetHorizontalScrollByDataSourceChangeProperty, value); }
        }
        /// <summary>
        /// IsResetScrollHorizontal.
        /// </summary>
        public static readonly DependencyProperty IsResetHorizontalScrollByDataSourceChangeProperty = DependencyProperty.Register("IsResetHorizontalScrollByDataSourceChange", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(false));
        /// <summary>
        /// DataSource.
        /// </summary>
        public object DataSource
        {
            // Kept as a dependency property so it can be bound. ChangingDataSource hands each new
            // value to CustomDgv.
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// DataSoure.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(object), typeof(CustomGridView), new UIPropertyMetadata(null, ChangingDataSource));
        /// <summary>
        /// Assigns the new source to CustomDgv, drops any selection and recomputes both bars for
        /// the new rows and columns. The assignment also raises the grid's DataSourceChanged, which
        /// CustomDgv_DataSourceChanged handles with its own scroll resets. Nothing happens once
        /// Dispose has set CustomDgv to null.
        /// </summary>
        private static void ChangingDataSource(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            CustomGridView customGridView = obj as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null)
            {
                customGridView.CustomDgv.DataSource = customGridView.DataSource;
                customGridView.CustomDgv.ClearSelection();
                customGridView.ScrollsReinit();
            }
        }
        /// <summary>
        /// RowHeadersVisible.
        /// </summary>
        public bool RowHeadersVisible
        {
            get { return (bool)GetValue(RowHeadersVisibleProperty); }
            set { SetValue(RowHeadersVisibleProperty, value); }
        }
        /// <summary>
        /// RowHeadersVisible.
        /// </summary>
        public static readonly DependencyProperty RowHeadersVisibleProperty = DependencyProperty.Register("RowHeadersVisible", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true, RowHeadersVisiblePropertyChanged));
        /// <summary>
        /// Copies the new value into CustomDgv. It is skipped when CustomDgv is null, as it is
        /// after Dispose.
        /// </summary>
        private static void RowHeadersVisiblePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = obj as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null)
            {
                customGridView.CustomDgv.RowHeadersVisible = customGridView.RowHeadersVisible;
            }
        }
        /// <summary>
        /// ColumnHeadersVisible.
        /// </summary>
        public bool ColumnHeadersVisible
        {
            get { return (bool)GetValue(ColumnHeadersVisibleProperty); }
            set { SetValue(ColumnHeadersVisibleProperty, value); }
        }
        /// <summary>
        /// ColumnHeadersVisible.
        /// </summary>
        public static readonly DependencyProperty ColumnHeadersVisibleProperty = DependencyProperty.Register("ColumnHeadersVisible", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true, ColumnHeadersVisiblePropertyChanged));
        /// <summary>
        /// Copies the new value into CustomDgv. Column visibility is not touched here, so the
        /// horizontal range stays as it was until the next ScrollsReinit.
        /// </summary>
        private static void ColumnHeadersVisiblePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = obj as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null)
            {
                customGridView.CustomDgv.ColumnHeadersVisible = customGridView.ColumnHeadersVisible;
            }
        }
        /// <summary>
        /// GridVisible.
        /// </summary>
        public bool GridVisible
        {
            get { return (bool)GetValue(GridVisibleProperty); }
            set { SetValue(GridVisibleProperty, value); }
        }
        /// <summary>
        /// GridVisibleProperty.
        /// </summary>
        public static readonly DependencyProperty GridVisibleProperty = DependencyProperty.Register("GridVisible", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true, GridVisiblePropertyChanged));
        /// <summary>
        /// Uses Hidden rather than Collapsed, so the layout space is kept. ToStringTable checks
        /// this visibility and returns an empty string while the grid is hidden, so Copy all and
        /// the export then do nothing.
        /// </summary>
        private static void GridVisiblePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = obj as CustomGridView;
            if (customGridView != null)
            {
                customGridView.mainGrid.Visibility = customGridView.GridVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }
        /// <summary>
        /// IsCellColored.
        /// </summary>
        public bool IsCellColored
        {
            get { return (bool)GetValue(IsCellColoredProperty); }
            set { SetValue(IsCellColoredProperty, value); }
        }
        /// <summary>
        /// IsCellColoredProperty.
        /// </summary>
        public static readonly DependencyProperty IsCellColoredProperty = DependencyProperty.Register("IsCellColored", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true, IsCellColoredPropertyChanged));
        /// <summary>
        /// Pushes the flag into CustomDgv. This control makes no other use of the flag and requests
        /// no repaint of its own.
        /// </summary>
        private static void IsCellColoredPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = obj as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null)
            {
                customGridView.CustomDgv.IsCellColored = customGridView.IsCellColored;
            }
        }
        /// <summary>
        /// IsRowHeaderTextVisible.
        /// </summary>
        public bool IsRowHeaderTextVisible
        {
            get { return (bool)GetValue(IsRowHeaderTextVisibleProperty); }
            set { SetValue(IsRowHeaderTextVisibleProperty, value); }
        }
        /// <summary>
        /// IsRowHeaderTextVisibleProperty.
        /// </summary>
        public static readonly DependencyProperty IsRowHeaderTextVisibleProperty = DependencyProperty.Register("IsRowHeaderTextVisible", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true, IsRowHeaderTextVisiblePropertyChanged));
        /// <summary>
        /// Pushes the flag into CustomDgv when the grid exists. The WPF property keeps its value
        /// either way.
        /// </summary>
        private static void IsRowHeaderTextVisiblePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = obj as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null)
            {
                customGridView.CustomDgv.IsRowHeaderTextVisible = customGridView.IsRowHeaderTextVisible;
            }
        }
        /// <summary>
        /// IsScrollsVisible .
        /// </summary>
        public bool IsScrollsVisible
        {
            // Master switch read only by ScrollsReinit. When false, both bars get their hidden
            // state, which is Hidden or Collapsed according to the ReserveViewSpace properties,
            // even when there is something to scroll. No change callback is registered, so a
            // change shows at the next ScrollsReinit, such as on a resize, a row change or
            // ResumeLayout.
            get { return (bool)GetValue(IsScrollsVisibleProperty); }
            set { SetValue(IsScrollsVisibleProperty, value); }
        }
        /// <summary>
        /// IsScrollsVisibleProperty.
        /// </summary>
        public static readonly DependencyProperty IsScrollsVisibleProperty = DependencyProperty.Register("IsScrollsVisible", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true));
        /// <summary>
        /// IsHorizontalScrollVisible.
        /// </summary>
        public bool IsHorizontalScrollVisible
        {
            // Works like IsScrollsVisible but for the horizontal bar alone. Both must be true and
            // the columns must overflow for the bar to show, and a change also waits for the next
            // ScrollsReinit.
            get { return (bool)GetValue(IsHorizontalScrollVisibleProperty); }
            set { SetValue(IsHorizontalScrollVisibleProperty, value); }
        }
        /// <summary>
        /// IsHorizontalScrollVisible.
        /// </summary>
        public static readonly DependencyProperty IsHorizontalScrollVisibleProperty = DependencyProperty.Register("IsHorizontalScrollVisible", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true));
        /// <summary>
        /// IsVerticalScrollVisible.
        /// </summary>
        public bool IsVerticalScrollVisible
        {
            // Works like IsScrollsVisible but for the vertical bar alone. Both must be true and
            // some rows must be off screen for the bar to be shown.
            get { return (bool)GetValue(IsVerticalScrollVisibleProperty); }
            set { SetValue(IsVerticalScrollVisibleProperty, value); }
        }
        /// <summary>
        /// IsVerticalScrollVisible.
        /// </summary>
        public static readonly DependencyProperty IsVerticalScrollVisibleProperty = DependencyProperty.Register("IsVerticalScrollVisible", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(true));
        /// <summary>
        /// IsVerticalScrollHiddenReserveViewSpace.
        /// </summary>
        public bool IsVerticalScrollHiddenReserveViewSpace
        {
            // When true, a vertical bar that is not needed or not wanted is set to Hidden and
            // keeps its layout space. When false, it is Collapsed and the space goes to the grid.
            // The change callback applies the new state at once.
            get { return (bool)GetValue(IsVerticalScrollHiddenReserveViewSpaceProperty); }
            set { SetValue(IsVerticalScrollHiddenReserveViewSpaceProperty, value); }
        }
        /// <summary>
        /// IsVerticalScrollHiddenReserveViewSpace.
        /// </summary>
        public static readonly DependencyProperty IsVerticalScrollHiddenReserveViewSpaceProperty = DependencyProperty.Register("IsVerticalScrollHiddenReserveViewSpace", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(false, IsScrollHiddenReserveViewSpacePropertyChanged));
        /// <summary>
        /// IsHorizontalScrollHiddenReserveViewSpace.
        /// </summary>
        public bool IsHorizontalScrollHiddenReserveViewSpace
        {
            get { return (bool)GetValue(IsHorizontalScrollHiddenReserveViewSpaceProperty); }
            set { SetValue(IsHorizontalScrollHiddenReserveViewSpaceProperty, value); }
        }
        /// <summary>
        /// IsHorizontalScrollHiddenReserveViewSpace.
        /// </summary>
        public static readonly DependencyProperty IsHorizontalScrollHiddenReserveViewSpaceProperty = DependencyProperty.Register("IsHorizontalScrollHiddenReserveViewSpace", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(false, IsScrollHiddenReserveViewSpacePropertyChanged));

        /// <summary>
        /// Registered for both ReserveViewSpace properties. It re-runs ScrollsReinit so the new
        /// Hidden or Collapsed choice from HiddenVerticalScrollState or HiddenHorizontalScrollState
        /// takes effect without waiting for another change.
        /// </summary>
        private static void IsScrollHiddenReserveViewSpacePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            CustomGridView customGridView = obj as CustomGridView;
            customGridView.ScrollsReinit();
        }
        /// <summary>
        /// DependentdCustomGridView .
        /// </summary>
        public object DependentCustomGrid
        {
            // Holds the grid this one follows, typed as object. ChangingDependentCustomGrid acts
            // only on a CustomGridView; any other value just unhooks the grid followed before.
            get { return GetValue(DependentCustomGridProperty); }
            set { SetValue(DependentCustomGridProperty, value); }
        }
        /// <summary>
        /// DependentCustomGrid.
        /// </summary>
        public static readonly DependencyProperty DependentCustomGridProperty =
            DependencyProperty.Register("DependentCustomGrid", typeof(object), typeof(CustomGridView), new UIPropertyMetadata(null, ChangingDependentCustomGrid));
        /// <summary>
        /// Runs on every change of DependentCustomGrid, including the reset to null that Dispose
        /// performs through ClearValue.
        /// </summary>
        private static void ChangingDependentCustomGrid(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            CustomGridView customGridView = obj as CustomGridView;
            CustomGridView dependentGrid = customGridView.DependentCustomGrid as CustomGridView;
            // The grid linked before stops driving this one.
            CustomGridView oldGrid = ev.OldValue as CustomGridView;
            if (oldGrid?.CustomDgv != null)
            {
                oldGrid.CustomDgv.Resize -= customGridView.DependentCustomDgv_Resize;
                oldGrid.CustomDgv.ColumnWidthChanged -= customGridView.DependentCustomDgv_Resize;
                oldGrid.CustomHorizontalScroll.ValueChanged -= customGridView.CustomHorizontalScroll_ValueChanged;
            }
            // These colors are applied on every change, including when the link is cleared. The
            // border lines brush is white, and selected cells and row headers get a white
            // background with black text.
            customGridView.CustomDgv.BorderLinesBrush = new BrineLia.MiveMex.Thickness<System.Drawing.Brush>(ColorConverters.ToBrush(System.Drawing.Color.White));
            customGridView.CustomDgv.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.Black;
            customGridView.CustomDgv.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.White;
            customGridView.CustomDgv.RowHeadersDefaultCellStyle.SelectionBackColor = System.Drawing.Color.White;
            // Expects DependentCustomGrid to be null or a CustomGridView with a live CustomDgv. After
            // this runs, resizing that grid or any of its columns copies its column widths here, and
            // moving its horizontal bar scrolls this grid.
            if (dependentGrid == null)
                return;
            dependentGrid.CustomDgv.Resize += customGridView.DependentCustomDgv_Resize;
            dependentGrid.CustomDgv.ColumnWidthChanged += customGridView.DependentCustomDgv_Resize;

            dependentGrid.CustomHorizontalScroll.ValueChanged += customGridView.CustomHorizontalScroll_ValueChanged;

        }
        /// <summary>
        /// Handles ValueChanged of the followed grid's horizontal bar. Its value times 100,
        /// rounded, is the pixel offset, so 2.5 gives 250. When this grid already sits at that
        /// offset nothing happens, which also ends the exchange when two grids follow each other.
        /// Exceptions raised while setting the offset are caught and dropped.
        /// </summary>
        void CustomHorizontalScroll_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if ((int)Math.Round(e.NewValue * 100d) != CustomDgv.HorizontalScrollingOffset)
                {
                    // Moves this grid's own bar as well, so its ValueChanged in turn reaches any
                    // grid that follows this one.
                    CustomHorizontalScroll.Value = e.NewValue;
                    CustomDgv.HorizontalScrollingOffset = (int)Math.Round(e.NewValue * 100d);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Subscribed both to the followed grid's Resize and to its ColumnWidthChanged, so the
        /// sender is that followed grid and each of its column widths is copied here.
        /// </summary>
        void DependentCustomDgv_Resize(object sender, EventArgs e)
        {
            foreach (WinForms.DataGridViewColumn dgvColumn in (sender as CustomDataGridView).Columns)
            {
                // Columns are matched by Name; a column of the sender that is absent here is skipped.
                if (CustomDgv.Columns.Contains(dgvColumn.Name))
                    CustomDgv.Columns[dgvColumn.Name].Width = dgvColumn.Width;
            }
        }
        /// <summary>
        /// Vertical Scroll object ScrollBar or Int32. 
        /// </summary>
        public object VerticalScroll
        {
            // Set once in the constructor to the CustomVerticalScroll bar. The private setter
            // keeps outside code from replacing it, while bindings can still read it.
            get { return GetValue(VerticalScrollProperty); }
            private set { SetValue(VerticalScrollProperty, value); }
        }
        /// <summary>
        /// VerticalScroll.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollProperty = DependencyProperty.Register("VerticalScroll", typeof(object), typeof(CustomGridView), new UIPropertyMetadata(null));
        /// <summary>
        /// IsReadOnly.
        /// </summary>
        public bool IsReadOnly
        {
            // Pushed to CustomDgv.ReadOnly by the change callback. The default false leaves the
            // grid editable as far as this control is concerned.
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        /// <summary>
        /// IsReadOnly.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(CustomGridView), new UIPropertyMetadata(false, IsReadOnlyPropertyChanged));
        private static void IsReadOnlyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = obj as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null)
            {
                customGridView.CustomDgv.ReadOnly = customGridView.IsReadOnly;
            }
        }
        /// <summary>
        /// Themes.
        /// </summary>
        public ObservableCollection<IThemeDataGridView> Themes
        {
            // Each grid gets its own copy in the constructor, because the metadata default is one
            // collection shared by every instance. Null entries are kept and become separators in
            // the Themes submenu.
            get { return (ObservableCollection<IThemeDataGridView>)GetValue(ThemesProperty); }
            set { SetValue(ThemesProperty, value); }
        }
        /// <summary>
        /// Themes.
        /// </summary>
        public static readonly DependencyProperty ThemesProperty = DependencyProperty.Register("Themes", typeof(ObservableCollection<IThemeDataGridView>), typeof(CustomGridView), new UIPropertyMetadata(new ObservableCollection<IThemeDataGridView> {
                  new CustomGridBlueGradientTheme(),
          new CustomGridBrownGradientTheme(),
          new CustomGridGreenGradientTheme(),
          new CustomGridTealGradientTheme(),
          new CustomGridWhiteGradientTheme(),
          null,
          new CustomGridBlackTheme() ,
          new CustomGridWhiteTheme(),
          new CustomGridBlueTheme(),
          new CustomGridGreenTheme(),
          new CustomGridBrownTheme(),
          null,
          new CustomGridWetAsphaltStripesTheme()}, ThemesPropertyChanged
          ));
        /// <summary>
        /// Moves the CollectionChanged subscription from the old list to the new one. It then
        /// clears the current Theme if the new list no longer contains it, and that clearing is
        /// passed on to CustomDgv through ThemePropertyChanged.
        /// </summary>
        private static void ThemesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = d as CustomGridView;
            if (customGridView != null)
            {
                if (e.OldValue is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= customGridView.Themes_CollectionChanged;
                }
                if (e.NewValue is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)e.NewValue).CollectionChanged += customGridView.Themes_CollectionChanged;
                }
                if (customGridView.Theme != null && !customGridView.Themes.Contains(customGridView.Theme))
                {
                    customGridView.Theme = null;
                }
            }
        }
        /// <summary>
        /// Theme.
        /// </summary>
        public IThemeDataGridView Theme
        {
            // The theme currently applied to CustomDgv, or null for none. The context menu checks
            // the entry whose instance equals this value.
            get { return (IThemeDataGridView)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }
        /// <summary>
        /// Theme.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(IThemeDataGridView), typeof(CustomGridView), new UIPropertyMetadata(null, ThemePropertyChanged)
          );
        /// <summary>
        /// Skips the assignment when CustomDgv already holds the same instance, so the grid is not
        /// given the theme it already uses.
        /// </summary>
        private static void ThemePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = d as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null && customGridView.CustomDgv.Theme != customGridView.Theme)
            {
                customGridView.CustomDgv.Theme = customGridView.Theme;

            }
        }
        /// <summary>
        /// TypeTextSize.
        /// </summary>
        public ETypeTextSize TypeTextSize
        {
            // Default Smaller. The context menu lists every ETypeTextSize value and sets this
            // property from the Tag of the chosen item.
            get { return (ETypeTextSize)GetValue(TypeTextSizeProperty); }
            set { SetValue(TypeTextSizeProperty, value); }
        }
        /// <summary>
        /// TypeTextSize.
        /// </summary>
        public static readonly DependencyProperty TypeTextSizeProperty = DependencyProperty.Register("TypeTextSize", typeof(ETypeTextSize), typeof(CustomGridView), new UIPropertyMetadata(ETypeTextSize.Smaller, TypeTextSizePropertyChanged)
          );
        /// <summary>
        /// Pushes the new size to CustomDgv only when it differs from the grid's current one.
        /// </summary>
        private static void TypeTextSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomGridView customGridView = d as CustomGridView;
            if (customGridView != null && customGridView.CustomDgv != null && customGridView.CustomDgv.TypeTextSize != customGridView.TypeTextSize)
            {
                customGridView.CustomDgv.TypeTextSize = customGridView.TypeTextSize;

            }
        }
        /// <summary>
        /// Конструктор.
        /// </summary>
        public CustomGridView()
        {
            // InitializeComponent must come first, because it creates mainGrid and the two scroll
            // bars that the following lines use.
            InitializeComponent();
            this.VerticalScroll = this.CustomVerticalScroll;
            this.DataContextChanged += CustomGridView_DataContextChanged;
            this.CustomVerticalScroll.IsVisibleChanged += CustomVerticalScroll_IsVisibleChanged;
            this.CustomHorizontalScroll.IsVisibleChanged += CustomHorizontalScroll_IsVisibleChanged;
            this.Themes.CollectionChanged += Themes_CollectionChanged;
            // The default list is one instance shared by every grid: each grid gets its own copy,
            // and ThemesPropertyChanged moves the subscription above to it.
            SetCurrentValue(ThemesProperty, new ObservableCollection<IThemeDataGridView>(this.Themes));

            // The grid receives this control and its current DataContext. Later DataContext and
            // Name changes are copied over by CustomGridView_DataContextChanged and OnNameChanged.
            CustomDgv = new CustomDataGridView(this, this.DataContext)
            {
                Name = this.Name
            };
            // Null decorations give neither underline nor strikeout, and the default WPF FontSize
            // of 12 gives a 9 pt font.
            CustomDgv.Font = ToFont(this.FontFamily, this.FontSize, this.FontStyle, this.FontWeight, null);
            // Tag points back to this wrapper, and Dispose clears it again.
            CustomDgv.Tag = this;
            this.WinFormHost = new System.Windows.Forms.Integration.WindowsFormsHost();
            this.WinFormHost.Child = this.CustomDgv;
            // Insert at index 0 places the host before any other children of mainGrid. Dispose
            // later clears all of these children.
            this.mainGrid.Children.Insert(0, this.WinFormHost);

            // Every subscription from here down to RowStateChanged has a matching removal in
            // Dispose. Removal with a new delegate instance works because delegates compare equal
            // when their target and method match.
            this.CustomDgv.ColumnAdded += this.CustomDgv_ColumnAdded;
            this.CustomDgv.CellFormatting += this.CustomDgv_CellFormatting;
            this.CustomDgv.CellMouseDoubleClick += this.CustomDgv_CellMouseDoubleClick;
            this.CustomDgv.KeyDown += this.CustomDgv_KeyDown;
            this.CustomDgv.ColumnHeaderMouseClick += this.CustomDgv_ColumnHeaderMouseClick;
            this.CustomDgv.DataSourceChanged += new EventHandler(CustomDgv_DataSourceChanged);
            this.CustomDgv.Resize += new EventHandler(CustomDgv_Resize);
            // Scroll is the one grid handler that CustomVerticalScroll_Scroll and
            // CustomHorizontalScroll_Scroll detach and reattach while they set the grid's
            // position.
            this.CustomDgv.Scroll += new WinForms.ScrollEventHandler(CustomDgv_Scroll);
            this.CustomDgv.MouseWheel += new WinForms.MouseEventHandler(CustomDgv_MouseWheel);
            this.CustomDgv.ColumnStateChanged += CustomDgv_ColumnStateChanged;
            this.CustomDgv.ColumnWidthChanged += CustomDgv_ColumnWidthChanged;
            this.CustomDgv.ColumnDisplayIndexChanged += CustomDgv_ColumnDisplayIndexChanged;
            this.CustomDgv.CellMouseEnter += CustomDgv_CellMouseEnter;
            this.CustomDgv.CellMouseLeave += CustomDgv_CellMouseLeave;
            this.CustomDgv.CellMouseClick += CustomDgv_CellMouseClick;
            this.CustomDgv.MouseClick += CustomDgv_MouseClick;

            // Row additions and removals recompute the bars even while the layout is suspended,
            // whereas row visibility changes are skipped then.
            this.CustomDgv.RowsAdded += CustomDgv_RowsAdded;
            this.CustomDgv.RowsRemoved += CustomDgv_RowsRemoved;
            this.CustomDgv.RowStateChanged += CustomDgv_RowStateChanged;
            this.RowHeadersVisible = this.RowHeadersVisible;
            // A descriptor watches the Name property and keeps the handler registered until
            // Dispose calls RemoveValueChanged.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(CustomGridView.NameProperty, typeof(CustomGridView));   
            dpd.AddValueChanged(this, OnNameChanged);
        }

        /// <summary>
        /// ToStyle.
        /// </summary>
        /// <param name="fStyle">FontStyle.</param>
        /// <param name="fWeight">FontWeight.</param>
        /// <param name="tDecorations">TextDecorationCollection.</param>
        /// <returns>DrawingFontStyle.</returns>
        public static System.Drawing.FontStyle ToStyle(System.Windows.FontStyle fStyle, System.Windows.FontWeight fWeight, TextDecorationCollection tDecorations)
        {
            // Only Italic maps to Italic, and both Normal and Oblique give Regular.
            System.Drawing.FontStyle drawingFontStyle = fStyle == System.Windows.FontStyles.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;

            // In WPF, DemiBold equals SemiBold and ExtraBold equals UltraBold, so this test covers
            // weights 600, 700 and 800. Medium, Black, Heavy and every lighter weight give no Bold
            // flag.
            if (fWeight == System.Windows.FontWeights.Bold || fWeight == System.Windows.FontWeights.DemiBold ||
                fWeight == System.Windows.FontWeights.ExtraBold || fWeight == System.Windows.FontWeights.SemiBold || fWeight == System.Windows.FontWeights.UltraBold)
            {
                drawingFontStyle |= System.Drawing.FontStyle.Bold;
            }
            // Underline and Strikeout are each added only when the argument equals the matching
            // predefined TextDecorations collection. A null argument adds neither.
            if (tDecorations != null && tDecorations == System.Windows.TextDecorations.Underline)
            {
                drawingFontStyle |= System.Drawing.FontStyle.Underline;
            }
            if (tDecorations != null && tDecorations == System.Windows.TextDecorations.Strikethrough)
            {
                drawingFontStyle |= System.Drawing.FontStyle.Strikeout;
            }
            return drawingFontStyle;
        }

        /// <summary>
        /// ToFont.
        /// </summary>
        /// <param name="fFamily">FontFamily.</param>
        /// <param name="fSize">FontSize.</param>
        /// <param name="fStyle">FontStyle.</param>
        /// <param name="fWeight">FontWeight.</param>
        /// <param name="tDecorations">TextDecorationCollection.</param>
        /// <returns></returns>
        public static System.Drawing.Font ToFont(System.Windows.Media.FontFamily fFamily, double fSize, System.Windows.FontStyle fStyle, System.Windows.FontWeight fWeight, TextDecorationCollection tDecorations)
        {
            // WPF sizes are in device-independent units of 1/96 inch, and this font is built in
            // points of 1/72 inch. FontSize 12 becomes 9 pt and 16 becomes 12 pt. The family is
            // named by its Source, such as "Segoe UI".
            return new System.Drawing.Font(fFamily.Source, (float)(fSize / 96d * 72), ToStyle(fStyle, fWeight, tDecorations), System.Drawing.GraphicsUnit.Point);
        }

        /// <summary>
        /// Recomputes range, step and visibility of both custom bars from the grid's current rows,
        /// columns and size. It also clamps a bar value that the new range leaves out of bounds.
        /// Its callers are the resize, row, column and data source handlers, ResumeLayout and
        /// several property callbacks.
        /// </summary>
        private void ScrollsReinit()
        {
            // The vertical range is counted in rows and covers the rows that do not fit fully.
            // With 100 rows and 20 fully displayed rows the maximum is 80, and a value of 90 is
            // pulled down to 80 so the last page stays full.
            int value = CustomDgv.Rows.Count - CustomDgv.DisplayedRowCount(false);
            if (value > 0)
            {
                Visibility localVerticalScrollState = this.IsScrollsVisible && this.IsVerticalScrollVisible ? Visibility.Visible : this.HiddenVerticalScrollState;
                if (CustomVerticalScroll.Visibility != localVerticalScrollState)
                {
                    CustomVerticalScroll.Visibility = localVerticalScrollState;
                }
                if (CustomVerticalScroll.Value > value)
                {
                    CustomVerticalScroll.Value = value;
                }
                CustomVerticalScroll.Maximum = value;
                CustomVerticalScroll.SmallChange = 1;
            }
            else
            {
                // Everything fits, so the bar takes the hidden state chosen by
                // IsVerticalScrollHiddenReserveViewSpace. Its Value and Maximum are left as they
                // were.
                CustomVerticalScroll.Visibility = this.HiddenVerticalScrollState;
            }

            // The horizontal overflow in pixels is row headers plus all visible columns minus the
            // grid's width. Headers of 40, columns of 1000 and a width of 600 give 440.
            double maximum = CustomDgv.RowHeadersWidth + CustomDgv.Columns.GetColumnsWidth(WinForms.DataGridViewElementStates.Visible) - CustomDgv.Width;

            if (maximum > 0)
            {

                // The bar works in hundreds of pixels, so 440 becomes a Maximum of 4.4. The scroll
                // handlers multiply by 100 again to get the offset.
                maximum /= 100d;
                Visibility localHorisontalScrollState = this.IsScrollsVisible && this.IsHorizontalScrollVisible ? Visibility.Visible : this.HiddenHorizontalScrollState;
                if (CustomHorizontalScroll.Visibility != localHorisontalScrollState)
                {
                    CustomHorizontalScroll.Visibility = localHorisontalScrollState;
                }
                if (CustomHorizontalScroll.Value > maximum)
                {
                    CustomHorizontalScroll.Value = maximum;
                }

                // One step is the average visible column width in hundreds of pixels, and never
                // below 1. Five columns totalling 1000 give 2, which is 200 px, while ten columns
                // totalling 1000 give 1. The Left and Right keys move by this step.
                double smallChange = (CustomDgv.Columns.GetColumnCount(WinForms.DataGridViewElementStates.Visible) > 0) ? ((double)CustomDgv.Columns.GetColumnsWidth(WinForms.DataGridViewElementStates.Visible) / CustomDgv.Columns.GetColumnCount(WinForms.DataGridViewElementStates.Visible) / 100d) : 0;
                CustomHorizontalScroll.SmallChange = smallChange > 1 ? smallChange : 1;
                CustomHorizontalScroll.Maximum = maximum;
            }
            else
            {
                CustomHorizontalScroll.Visibility = this.HiddenHorizontalScrollState;
            }
        }
        /// <summary>
        /// Hidden keeps the bar's layout space, while Collapsed gives that space to the grid.
        /// </summary>
        private Visibility HiddenVerticalScrollState => IsVerticalScrollHiddenReserveViewSpace ? Visibility.Hidden : Visibility.Collapsed;
        private Visibility HiddenHorizontalScrollState => IsHorizontalScrollHiddenReserveViewSpace ? Visibility.Hidden : Visibility.Collapsed;
        private int GetCorrectColumnNewValue(int newValue, bool inverse = false)
        {
            int fristVisibleNotHiddenColumn = -1;
            int count = !inverse ? CustomDgv.Columns.Count : newValue + 1;
            for (int i = 0; i < count; i++)
            {
                if (CustomDgv.Columns[i].Visible)
                {
                    if (newValue != CustomHorizontalScroll.Maximum || inverse)
                    {
                        fristVisibleNotHiddenColumn++;
                    }
                    else
                    {
                        fristVisibleNotHiddenColumn = i;
                    }
                }
                if (fristVisibleNotHiddenColumn == newValue && newValue != CustomHorizontalScroll.Maximum)
                {
                    if (inverse)
                    {
                        break;
                    }
                    else
                    {
                        fristVisibleNotHiddenColumn = i;
                        break;
                    }
                }
            }
            return fristVisibleNotHiddenColumn;
        }
        /// <summary>
        /// Suspends the layout of the grid.
        /// </summary>
        public void SuspendLayout()
        {
            // The WinForms SuspendLayout defers the grid's own layout, and the flag set next
            // silences this control's forwarding handlers.
            CustomDgv.SuspendLayout();
            IsLayoutSuspended = true;

        }
        /// <summary>
        /// Resumes usual layout logic.
        /// </summary>
        public void ResumeLayout()
        {
            // Invalidate repaints the whole grid. ScrollsReinit then catches up on the row and
            // column visibility changes that its handlers skipped while the layout was suspended.
            CustomDgv.ResumeLayout();
            CustomDgv.Invalidate();
            IsLayoutSuspended = false;
            ScrollsReinit();
        }
        /// <summary>
        /// Builds one header line of the visible columns' HeaderText, then one line per visible row
        /// holding each visible cell's FormattedValue. Columns are taken in display order and rows
        /// in index order. Two columns A and B with separator ";" and one row holding 1 and 2 give
        /// "A;B\r\n1;2". The result is empty when mainGrid is hidden or there is no visible row or
        /// column.
        /// </summary>
        private string ToStringTable(string separator)
        {
            StringBuilder stbTableString = new StringBuilder();
            // The table is read inside a layout suspension, and the ResumeLayout at the end also
            // recomputes the scroll bars.
            SuspendLayout();
            if (mainGrid.Visibility == Visibility.Visible && (CustomDgv.Rows.GetRowCount(WinForms.DataGridViewElementStates.Visible) > 0) && (CustomDgv.Columns.GetColumnCount(WinForms.DataGridViewElementStates.Visible) > 0))
            {
                int rowMarkIndex = CustomDgv.Rows.GetFirstRow(WinForms.DataGridViewElementStates.Visible);
                WinForms.DataGridViewColumn dgvColMark = CustomDgv.Columns.GetFirstColumn(WinForms.DataGridViewElementStates.Visible);
                // Set after the first value is written, so the separator goes only between values
                // and never before the first one.
                bool isFirstCicle = false;
                for (; dgvColMark != null; dgvColMark = CustomDgv.Columns.GetNextColumn(dgvColMark, WinForms.DataGridViewElementStates.Visible, WinForms.DataGridViewElementStates.None))
                {
                    if (isFirstCicle)
                    {
                        stbTableString.Append(separator);
                    }
                    else
                    {
                        isFirstCicle = true;
                    }
                    stbTableString.Append(dgvColMark.HeaderText);
                }
                for (; rowMarkIndex > -1; rowMarkIndex = CustomDgv.Rows.GetNextRow(rowMarkIndex, WinForms.DataGridViewElementStates.Visible))
                {
                    // Each row starts with a line break, so the text has no trailing newline.
                    stbTableString.Append("\r\n");
                    dgvColMark = CustomDgv.Columns.GetFirstColumn(WinForms.DataGridViewElementStates.Visible);
                    isFirstCicle = false;
                    for (; dgvColMark != null; dgvColMark = CustomDgv.Columns.GetNextColumn(dgvColMark, WinForms.DataGridViewElementStates.Visible, WinForms.DataGridViewElementStates.None))
                    {
                        if (isFirstCicle)
                        {
                            stbTableString.Append(separator);
                        }
                        else
                        {
                            isFirstCicle = true;
                        }
                        stbTableString.Append(CustomDgv.Rows[rowMarkIndex].Cells[dgvColMark.Index].FormattedValue);
                    }
                }
            }
            ResumeLayout();
            return stbTableString.ToString();
        }
        #region Context Menu
        private WinForms.ContextMenu _contextMenuCell;
        private void OpenContextMenu(bool isMouse)
        {
            // The menu is rebuilt every time it opens, so the check marks match the current
            // TypeTextSize and Theme. _contextMenuCell_Collapse later unhooks the items and disposes
            // it.
            _contextMenuCell = new WinForms.ContextMenu();
            // When opened by mouse, the menu appears at the cursor, converted to the grid's client
            // coordinates.
            var posMenu = CustomDgv.PointToClient(WinForms.Cursor.Position);

            // When opened by keyboard, the menu appears at the top-left corner of the first entry
            // of SelectedCells, or at the grid's center when nothing is selected. A selected cell
            // scrolled out of view gives an empty rectangle, so the menu then opens at the grid's
            // top-left corner.
            if (!isMouse)
            {
                if (CustomDgv.SelectedCells.Count > 0)
                {
                    var selectedRect = CustomDgv.GetCellDisplayRectangle(CustomDgv.SelectedCells[0].ColumnIndex, CustomDgv.SelectedCells[0].RowIndex, true);
                    posMenu = new System.Drawing.Point(selectedRect.X, selectedRect.Y);
                }
                else
                {
                    posMenu = new System.Drawing.Point(CustomDgv.Width / 2, CustomDgv.Height / 2);
                }
            }


            // Collapse fires when the menu closes, and _contextMenuCell_Collapse then unhooks the
            // items and disposes the menu.
            _contextMenuCell.Collapse += _contextMenuCell_Collapse;
            WinForms.MenuItem menuItem = new WinForms.MenuItem() { Text = VisualLibrary.Properties.ResourcesOverall.ExporttoExcel };
            menuItem.Click += this.ExportToExcel_Click;
            _contextMenuCell.MenuItems.Add(menuItem);

            menuItem = new WinForms.MenuItem() { Text = VisualLibrary.Properties.ResourcesOverall.Copy };
            menuItem.Click += this.Copy_Click;
            _contextMenuCell.MenuItems.Add(menuItem);

            menuItem = new WinForms.MenuItem() { Text = VisualLibrary.Properties.ResourcesOverall.CopyAll };
            menuItem.Click += this.CopyAll_Click;
            _contextMenuCell.MenuItems.Add(menuItem);


            _contextMenuCell.MenuItems.Add("-");
            WinForms.MenuItem menuItemTextSize = new WinForms.MenuItem() { Text = VisualLibrary.Properties.ResourcesOverall.TextSize };

            // Adds one item per ETypeTextSize value, checked for the current size. The value
            // travels in Tag to TypeTextSize_Click.
            foreach (ETypeTextSize eTextSize in Enum.GetValues(typeof(ETypeTextSize)))
            {
                menuItem = new WinForms.MenuItem() { Text = eTextSize.ToResourceName(), Checked = this.TypeTextSize == eTextSize, Tag = eTextSize };
                menuItem.Click += this.TypeTextSize_Click;
                menuItemTextSize.MenuItems.Add(menuItem);
            }
            _contextMenuCell.MenuItems.Add(menuItemTextSize);



            // The Themes submenu starts with a no-theme item whose Tag is null, followed by a
            // separator and one item per theme in list order. Null entries of Themes become
            // separators.
            if (this.Themes != null && this.Themes.Any())
            {
                _contextMenuCell.MenuItems.Add("-");
                WinForms.MenuItem menuThemes = new WinForms.MenuItem() { Text = VisualLibrary.Properties.ResourcesOverall.Themes };

                menuItem = new WinForms.MenuItem() { Text = VisualLibrary.Properties.ResourcesOverall.NoTheme, Checked = this.Theme == null, Tag = null };
                menuItem.Click += this.Theme_Click;
                menuThemes.MenuItems.Add(menuItem);
                menuThemes.MenuItems.Add("-");


                foreach (IThemeDataGridView objectTheme in this.Themes)
                {
                    if (objectTheme != null)
                    {
                        menuItem = new WinForms.MenuItem() { Text = objectTheme.Name, Checked = this.Theme == objectTheme, Tag = objectTheme };
                        menuItem.Click += this.Theme_Click;
                        menuThemes.MenuItems.Add(menuItem);
                    }
                    else
                    {
                        menuThemes.MenuItems.Add("-");
                    }
                }
                _contextMenuCell.MenuItems.Add(menuThemes);
            }

            _contextMenuCell.Show(CustomDgv, posMenu);
        }
        /// <summary>
        /// Seting value for NewValue for CustomHorizontalScroll include execute event Scroll CustomHorizontalScroll.
        /// </summary>
        /// <param name="e">System.Windows.Controls.Primitives.ScrollEventArgs .</param>
        public void SetHorisontalScrollValue(System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // Moves the bar first and then applies the same value to the grid, with CustomDgv as
            // the sender. HorizontalScrolling is raised only if the pixel offset actually changes.
            this.CustomHorizontalScroll.Value = e.NewValue;
            CustomHorizontalScroll_Scroll(CustomDgv, e);
        }
        private void _contextMenuCell_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
        }

        private void ClearEventContextMenu(WinForms.MenuItem item)
        {
            // Recurses into submenus first, then removes every handler that OpenContextMenu can
            // attach. Removing a handler that was never attached does nothing, so one list serves
            // all items.
            if (item.MenuItems != null && item.MenuItems.Count > 0)
            {
                foreach (WinForms.MenuItem containerMenuS in item.MenuItems)
                {
                    ClearEventContextMenu(containerMenuS);
                }
            }
            item.Click -= this.ExportToExcel_Click;
            item.Click -= this.Copy_Click;
            item.Click -= this.CopyAll_Click;


            item.Click -= this.TypeTextSize_Click;
            item.Click -= this.Theme_Click;
        }
        private void _contextMenuCell_Collapse(object sender, EventArgs e)
        {
            // Walks the top-level items, and ClearEventContextMenu reaches the submenu items from
            // there.
            foreach (WinForms.MenuItem menuItem in _contextMenuCell.MenuItems)
            {
                ClearEventContextMenu(menuItem);
            }
            _contextMenuCell.Collapse -= this._contextMenuCell_Collapse;
            _contextMenuCell.Dispose();
            // Setting the field to null lets the next OpenContextMenu start from a fresh menu.
            _contextMenuCell = null;
        }
        private void ExportToExcel_Click(object sender, EventArgs e)
        {
            // The current culture's list separator joins the values, so the file uses commas under
            // a comma culture and semicolons under a semicolon culture.
            string tableString = this.ToStringTable(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            if (!string.IsNullOrWhiteSpace(tableString))
            {
                var dt = DateTime.Now;
                // The file goes to the temp folder and is named from the current local time to the
                // second, without zero padding. Two exports within one second write the same path,
                // and the later one replaces the earlier.
                var file = Path.Combine(Path.GetTempPath(), String.Format("__scr_{0}_{1}_{2}_{3}_{4}_{5}.csv", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second));
                // Encoding.UTF8 writes a byte order mark before the text.
                File.WriteAllText(file, tableString, Encoding.UTF8);
                FileHelper.GrantAccess(file, true, false, false);
                // Process.Start on a file path opens the file with the program that the system
                // associates with its .csv extension.
                Process.Start(file);
            }
        }

        private void Copy_Click(object sender, EventArgs e)
        {
            SuspendLayout();
            if (CustomDgv.SelectedCells.Count > 0)
            {
                System.Text.StringBuilder stbSelection = new System.Text.StringBuilder();

                int rowMarkIndex = -1;
                int colMarkIndex = -1;
                // Cells are written in the order SelectedCells enumerates them. A line break
                // starts whenever a cell's row differs from the previous cell's row, and the list
                // separator goes between cells within one run. Cells (row 1, A), (row 1, B), (row
                // 2, A) with ";" give "A1;B1\r\nA2".
                foreach (WinForms.DataGridViewCell gridCell in CustomDgv.SelectedCells)
                {
                    if (rowMarkIndex != gridCell.RowIndex)
                    {
                        if (rowMarkIndex > -1)
                        {
                            stbSelection.Append("\r\n");
                        }
                        rowMarkIndex = gridCell.RowIndex;
                        colMarkIndex = -1;
                    }
                    if (colMarkIndex > -1)
                    {
                        stbSelection.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    }

                    colMarkIndex = gridCell.ColumnIndex;
                    stbSelection.Append(gridCell.FormattedValue);
                }
                ClipboardUtils.SetTextToClipboard(stbSelection.ToString());
            }
            ResumeLayout();
        }
        private void CopyAll_Click(object sender, EventArgs e)
        {
            string tableString = this.ToStringTable(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            if (!string.IsNullOrWhiteSpace(tableString))
            {
                ClipboardUtils.SetTextToClipboard(tableString);
            }
        }
        private void TypeTextSize_Click(object sender, EventArgs e)
        {
            // Tag holds the boxed ETypeTextSize set in OpenContextMenu. Setting the property
            // pushes it to CustomDgv through TypeTextSizePropertyChanged.
            this.TypeTextSize = (ETypeTextSize)((WinForms.MenuItem)sender).Tag;
        }
        private void Theme_Click(object sender, EventArgs e)
        {
            // Tag is null for the no-theme item, so choosing it clears the theme.
            this.Theme = (IThemeDataGridView)((WinForms.MenuItem)sender).Tag;
        }
        #endregion
        private void OnNameChanged(object sender, EventArgs e)
        {
            // Keeps the WinForms grid's Name the same as this control's Name.
            if (CustomDgv != null)
            {
                CustomDgv.Name = this.Name;
            }
        }
        private void CustomGridView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CustomDgv != null)
            {
                // Keeps the grid's DataContext the same as this control's after every change.
                CustomDgv.DataContext = this.DataContext;
            }
        }
        #region Events
        private void CustomDgv_RowStateChanged(object sender, WinForms.DataGridViewRowStateChangedEventArgs e)
        {
            // Reacts only to rows being shown or hidden. Other row state changes, such as
            // selection, do not alter the bar's range.
            if (e.StateChanged == WinForms.DataGridViewElementStates.Visible && !IsLayoutSuspended)
            {
                ScrollsReinit();
            }
        }

        private void CustomDgv_RowsRemoved(object sender, WinForms.DataGridViewRowsRemovedEventArgs e)
        {
            ScrollsReinit();
        }

        private void CustomDgv_RowsAdded(object sender, WinForms.DataGridViewRowsAddedEventArgs e)
        {
            ScrollsReinit();
        }

        private void CustomDgv_MouseClick(object sender, WinForms.MouseEventArgs e)
        {
            // While the layout is not suspended, it raises GridMouseClick and then a WPF MouseDown
            // on this control, so WPF handlers of this UserControl see clicks made inside the
            // hosted grid.
            if (!IsLayoutSuspended)
            {
                if (GridMouseClick != null)
                {
                    GridMouseClick(sender, e);
                }
                // The event gets timestamp 0, and ToMouseButton translates the button.
                MouseButtonEventArgs newEventargs = new MouseButtonEventArgs(Mouse.PrimaryDevice,0,ToMouseButton(e.Button)); 
                newEventargs.RoutedEvent = UserControl.MouseDownEvent;
                this.RaiseEvent(newEventargs);
            }
        }


        /// <summary>
        /// Maps a single WinForms button to its WPF counterpart. None, or any combination of
        /// buttons, falls back to Left.
        /// </summary>
        private MouseButton ToMouseButton(WinForms.MouseButtons button) {
            switch(button){
                case  WinForms.MouseButtons.Left:
                    return  MouseButton.Left;
                case  WinForms.MouseButtons.Right:
                    return  MouseButton.Right;
                case  WinForms.MouseButtons.Middle:
                    return  MouseButton.Middle;
                case  WinForms.MouseButtons.XButton1:
                    return  MouseButton.XButton1;
                case  WinForms.MouseButtons.XButton2:
                    return  MouseButton.XButton2;
                default:
                 return  MouseButton.Left;
            }
        }
        /// <summary>
        /// Subscribers get the click first through an ExtDataGridViewCellMouseEventArgs. If none of
        /// them sets Handled, a right-click on a data row selects a cell of that row and opens the
        /// context menu at the cursor. Clicks on the column header row have RowIndex -1 and are
        /// left alone.
        /// </summary>
        private void CustomDgv_CellMouseClick(object sender, WinForms.DataGridViewCellMouseEventArgs e)
        {
            ExtDataGridViewCellMouseEventArgs extDataGridViewCellMouseEventArgs = new ExtDataGridViewCellMouseEventArgs(e);
            if (CellMouseClick != null)
            {
                CellMouseClick(sender, extDataGridViewCellMouseEventArgs);
            }
            if (!extDataGridViewCellMouseEventArgs.Handled && e.RowIndex > -1 && e.Button == WinForms.MouseButtons.Right)
            {
                int colright = e.ColumnIndex;
                // ColumnIndex -1 means the row header was clicked, so the cell in the first
                // visible column is selected instead.
                if (colright < 0)
                {
                    colright = CustomDgv.Columns.GetFirstColumn(WinForms.DataGridViewElementStates.Visible).Index;
                }
                CustomDgv.Rows[e.RowIndex].Cells[colright].Selected = true;
                OpenContextMenu(true);
            }
        }

        private void CustomDgv_CellMouseLeave(object sender, WinForms.DataGridViewCellEventArgs e)
        {
            // Enter and leave are forwarded only while the layout is not suspended, unlike the
            // formatting and double-click events, which are always forwarded.
            if (!IsLayoutSuspended && CellMouseLeave != null)
            {
                CellMouseLeave(sender, e);
            }
        }

        private void CustomDgv_CellMouseEnter(object sender, WinForms.DataGridViewCellEventArgs e)
        {
            if (!IsLayoutSuspended && CellMouseEnter != null)
            {
                CellMouseEnter(sender, e);
            }
        }

        private void CustomDgv_ColumnDisplayIndexChanged(object sender, WinForms.DataGridViewColumnEventArgs e)
        {
            if (!IsLayoutSuspended && ColumnDisplayIndexChanged != null)
            {
                ColumnDisplayIndexChanged(sender, e);
            }
        }

        private void CustomDgv_ColumnWidthChanged(object sender, WinForms.DataGridViewColumnEventArgs e)
        {
            if (!IsLayoutSuspended)
            {
                // Recomputes the horizontal range before subscribers see the change, so they read
                // the new Maximum.
                ScrollsReinit();
                if (ColumnWidthChanged != null)
                {
                    ColumnWidthChanged(sender, e);
                }
            }
        }


        /// <summary>
        /// Subscribers run first. Then, when IsResetToFirstRowByClickColumnHeader is set and rows
        /// exist, the vertical bar goes to 0, the first row is selected and the current cell moves
        /// to row 0 in the middle displayed column.
        /// </summary>
        private void CustomDgv_ColumnHeaderMouseClick(object sender, WinForms.DataGridViewCellMouseEventArgs e)
        {
            CustomDataGridView dgv = sender as CustomDataGridView;
            if (this.ColumnHeaderMouseClick != null)
            {
                this.ColumnHeaderMouseClick(sender, e);
            }
            if (this.IsResetToFirstRowByClickColumnHeader)
            {
                if (dgv != null && dgv.Rows.Count > 0)
                {
                    this.CustomVerticalScroll.Value = 0;
                    dgv.Rows[0].Selected = true;
                    int dc = DisplayedCellIndex;
                    if (dc > -1) { dgv.CurrentCell = dgv.Rows[0].Cells[dc]; }
                }

            }
        }

        /// <summary>
        /// The Apps key opens the context menu at the selection. Other unhandled keys are used here
        /// for horizontal steps and row navigation, and anything still unhandled goes to
        /// GridKeyDown subscribers.
        /// </summary>
        private void CustomDgv_KeyDown(object sender, WinForms.KeyEventArgs e)
        {
            if (!e.Handled)
            {
                if (e.KeyCode == WinForms.Keys.Apps)
                {
                    OpenContextMenu(false);
                    e.Handled = true;
                }
            }
            if (!e.Handled)
            {
                // Lets the grid's own vertical scroll caused by this key update the custom bar;
                // see CustomDgv_Scroll.
                _isApplyVerticalScroll = true;
                // Left and Right scroll by one SmallChange within the range from 0 to Maximum
                // instead of moving the current cell. With Value 3, SmallChange 2 and Maximum 4.4,
                // Right gives 4.4, which is an offset of 440 px.
                if (e.KeyCode == WinForms.Keys.Left || e.KeyCode == WinForms.Keys.Right)
                {
                    double nValue = CustomHorizontalScroll.Value;
                    if (e.KeyCode == WinForms.Keys.Left)
                    {
                        if ((nValue - CustomHorizontalScroll.SmallChange) < 0)
                        {
                            nValue = 0;
                        }
                        else
                        {
                            nValue -= CustomHorizontalScroll.SmallChange;
                        }

                    }
                    else
                    {
                        if ((nValue + CustomHorizontalScroll.SmallChange) > CustomHorizontalScroll.Maximum)
                        {
                            nValue = CustomHorizontalScroll.Maximum;
                        }
                        else
                        {
                            nValue += CustomHorizontalScroll.SmallChange;
                        }

                    }
                    CustomHorizontalScroll.Value = nValue;
                    // Applies the new value to the grid and raises HorizontalScrolling, with the
                    // step reported as a large one.
                    CustomHorizontalScroll_Scroll(sender, new System.Windows.Controls.Primitives.ScrollEventArgs(e.KeyCode == WinForms.Keys.Left ? System.Windows.Controls.Primitives.ScrollEventType.LargeDecrement : System.Windows.Controls.Primitives.ScrollEventType.LargeIncrement, nValue));
                    e.Handled = true;
                }
                else
                {
                    WinForms.DataGridView dgv = sender as WinForms.DataGridView;
                    // Home, End and the vertical keys select a whole row and put the current cell
                    // in the middle displayed column, which is computed before the selection
                    // changes.
                    int dc = DisplayedCellIndex;
                    if (dgv != null && dgv.CurrentRow != null)
                    {
                        bool _isContinue = false;
                        if (e.KeyCode == WinForms.Keys.End || e.KeyCode == WinForms.Keys.Home)
                        {
                            dgv.ClearSelection();
                            // The old current row is invalidated so its cleared highlight is
                            // repainted.
                            dgv.InvalidateRow(dgv.CurrentRow.Index);
                            dgv.Rows[e.KeyCode == WinForms.Keys.End ? dgv.Rows.Count - 1 : 0].Selected = true;
                            if (dc > -1) { dgv.CurrentCell = dgv.Rows[e.KeyCode == WinForms.Keys.End ? dgv.Rows.Count - 1 : 0].Cells[dc]; }
                            _isContinue = true;
                            e.Handled = true;
                        }
                        if (e.KeyCode == WinForms.Keys.Up || e.KeyCode == WinForms.Keys.Down || e.KeyCode == WinForms.Keys.PageUp || e.KeyCode == WinForms.Keys.PageDown)
                        {
                            int rowIndex = dgv.CurrentRow.Index;
                            if (e.KeyCode == WinForms.Keys.Up || e.KeyCode == WinForms.Keys.PageUp)
                            {
                                // Up and Down move one row, while PageUp and PageDown move by the
                                // number of displayed rows. From row 10 with 15 rows displayed,
                                // PageUp gives -5, which is clamped to 0.
                                rowIndex -= e.KeyCode == WinForms.Keys.Up ? 1 : dgv.Rows.GetRowCount(WinForms.DataGridViewElementStates.Displayed);
                                if (rowIndex < 0)
                                {
                                    rowIndex = 0;
                                }
                            }
                            else if (e.KeyCode == WinForms.Keys.Down || e.KeyCode == WinForms.Keys.PageDown)
                            {
                                rowIndex += e.KeyCode == WinForms.Keys.Down ? 1 : dgv.Rows.GetRowCount(WinForms.DataGridViewElementStates.Displayed);
                                // The index is clamped to the last row. From row 95 of 100 rows,
                                // PageDown with 15 rows displayed gives 110, which becomes 99.
                                if (rowIndex > (dgv.Rows.Count - 1))
                                {
                                    rowIndex = dgv.Rows.Count - 1;
                                }
                            }

                            dgv.ClearSelection();
                            dgv.InvalidateRow(dgv.CurrentRow.Index);
                            dgv.Rows[rowIndex].Selected = true;
                            if (dc > -1) { dgv.CurrentCell = dgv.Rows[rowIndex].Cells[dc]; }
                            _isContinue = true;
                            e.Handled = true;
                        }
                        // Each selected row is invalidated so the new highlight is painted at
                        // once.
                        if (_isContinue && dgv.SelectedRows != null && dgv.SelectedRows.Count > 0)
                        {
                            for (int i = 0; i < dgv.SelectedRows.Count; i++)
                            {
                                dgv.InvalidateRow(dgv.SelectedRows[i].Index);
                            }
                        }
                    }
                }
            }
            // Keys still unhandled go to GridKeyDown. Tab without Ctrl is marked handled when
            // there are no subscribers or when an earlier step already handled the key.
            if (!e.Handled && this.GridKeyDown != null)
            {
                this.GridKeyDown(sender, e);
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Tab && !e.Control)
            {
                e.Handled = true;
            }
        }

        private void CustomDgv_ColumnStateChanged(object sender, WinForms.DataGridViewColumnStateChangedEventArgs e)
        {
            // Reacts only to columns being shown or hidden, since that changes the total visible
            // width used for the horizontal range.
            if (e.StateChanged == WinForms.DataGridViewElementStates.Visible && !IsLayoutSuspended)
            {
                ScrollsReinit();
            }
        }

        private void CustomDgv_CellMouseDoubleClick(object sender, WinForms.DataGridViewCellMouseEventArgs e)
        {
            // Forwarded even while the layout is suspended.
            if (this.CellMouseDoubleClick != null)
            {
                this.CellMouseDoubleClick(sender, e);
            }
        }

        private void CustomDgv_CellFormatting(object sender, WinForms.DataGridViewCellFormattingEventArgs e)
        {
            // Forwarded on every formatting call, even while the layout is suspended, so
            // subscribers can change the value or style of the cell being formatted.
            if (this.CellFormatting != null)
            {
                this.CellFormatting(sender, e);
            }
        }

        private void CustomDgv_ColumnAdded(object sender, WinForms.DataGridViewColumnEventArgs e)
        {
            // Forwarded even while the layout is suspended, including for columns generated from a
            // new data source.
            if (this.ColumnAdded != null)
            {
                this.ColumnAdded(sender, e);
            }
        }

        private void CustomDgv_MouseWheel(object sender, WinForms.MouseEventArgs e)
        {
            // One notch reports a Delta of 120, so with the common setting of 3 lines it moves the
            // bar 3 rows, up for a positive Delta and down for a negative one. The arithmetic is
            // integer, so a Delta of 60 with 3 lines gives 180 / 120 = 1 row.
            double newValue = this.CustomVerticalScroll.Value + (e.Delta * WinForms.SystemInformation.MouseWheelScrollLines / 120 * -1);
            if (newValue < 0)
            {
                newValue = 0;
            }
            if (newValue > this.CustomVerticalScroll.Maximum)
            {
                newValue = this.CustomVerticalScroll.Maximum;
            }
            this.CustomVerticalScroll.Value = newValue;
            // Applied through CustomVerticalScroll_Scroll, which rounds the value to a row index
            // and raises VerticalScrolling when the first row changes.
            CustomVerticalScroll_Scroll(sender, new System.Windows.Controls.Primitives.ScrollEventArgs(System.Windows.Controls.Primitives.ScrollEventType.SmallIncrement, (int)newValue));
        }

        private void CustomDgv_Resize(object sender, EventArgs e)
        {
            // A resize changes how many rows fit and how much width the columns have, so both
            // ranges are recomputed.
            ScrollsReinit();
        }


        private void CustomDgv_DataSourceChanged(object sender, EventArgs e)
        {
            // Runs inside a layout suspension, and ScrollsReinit goes first so the values below
            // are clamped to the new ranges. ResumeLayout at the end repaints and recomputes the
            // bars once more.
            this.SuspendLayout();
            ScrollsReinit();
            if (IsResetVerticalScrollByDataSourceChange)
            {
                this.CustomVerticalScroll.Value = 0;
            }
            // The bar value is reapplied whether or not it was reset, so the new rows start at the
            // bar's position, or at the top after a reset.
            this.CustomVerticalScroll_Scroll(this.CustomDgv, new System.Windows.Controls.Primitives.ScrollEventArgs(System.Windows.Controls.Primitives.ScrollEventType.ThumbTrack, this.CustomVerticalScroll.Value));
            if (IsResetHorizontalScrollByDataSourceChange)
            {
                this.CustomHorizontalScroll.Value = 0;
            }
            this.CustomHorizontalScroll_Scroll(this.CustomDgv, new System.Windows.Controls.Primitives.ScrollEventArgs(System.Windows.Controls.Primitives.ScrollEventType.ThumbTrack, this.CustomHorizontalScroll.Value));
            this.ResumeLayout();

        }
        /// <summary>
        /// Handles scrolling that the grid does by itself. Vertically, a row that disagrees with
        /// the bar is normally pushed back to the bar's value, which keeps the bar in charge. After
        /// a key press, _isApplyVerticalScroll makes the bar follow the grid instead, and the flag
        /// is cleared. Horizontally, a differing offset is reset to the bar's value.
        /// </summary>
        private void CustomDgv_Scroll(object sender, WinForms.ScrollEventArgs e)
        {
            WinForms.DataGridView dgv = sender as WinForms.DataGridView;
            if (WinForms.ScrollOrientation.VerticalScroll == e.ScrollOrientation && (int)this.CustomVerticalScroll.Value != dgv.FirstDisplayedScrollingRowIndex)
            {
                if (!_isApplyVerticalScroll)
                {
                    this.CustomVerticalScroll_Scroll(dgv, new System.Windows.Controls.Primitives.ScrollEventArgs(System.Windows.Controls.Primitives.ScrollEventType.ThumbTrack, this.CustomVerticalScroll.Value));
                }
                else
                {
                    _isApplyVerticalScroll = false;
                    this.CustomVerticalScroll.Value = CustomDgv.FirstDisplayedScrollingRowIndex;
                }
            }
            if (WinForms.ScrollOrientation.HorizontalScroll == e.ScrollOrientation && (int)Math.Round(this.CustomHorizontalScroll.Value * 100d) != dgv.HorizontalScrollingOffset)
            {
                CustomHorizontalScroll_Scroll(dgv, new System.Windows.Controls.Primitives.ScrollEventArgs(System.Windows.Controls.Primitives.ScrollEventType.ThumbTrack, this.CustomHorizontalScroll.Value));
            }
        }
        void CustomVerticalScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // Any sender that is not a DataGridView, such as the WPF bar itself, falls back to
            // CustomDgv.
            WinForms.DataGridView dgv = sender as WinForms.DataGridView; if (dgv == null) { dgv = CustomDgv; }
            // The grid's Scroll handler is detached while FirstDisplayedScrollingRowIndex is set,
            // because that assignment raises Scroll again and CustomDgv_Scroll would feed the bar
            // value back into the grid. The handler is reattached after the try block, so it comes
            // back even when the assignment throws.
            dgv.Scroll -= this.CustomDgv_Scroll;
            try
            {
                // The row index is the rounded value, so 12.6 scrolls to row 13. Nothing happens
                // for an empty grid or an unchanged row, and VerticalScrolling is raised only
                // after the row actually changed. Exceptions from the assignment are caught and
                // dropped, leaving the grid where it was.
                if (CustomDgv.FirstDisplayedScrollingRowIndex != (int)Math.Round(e.NewValue) && CustomDgv.Rows.Count > 0)
                {

                    CustomDgv.FirstDisplayedScrollingRowIndex = (int)Math.Round(e.NewValue);
                    if (this.VerticalScrolling != null)
                    {
                        this.VerticalScrolling(this, e);
                    }
                }
            }
            catch (Exception) { }
            dgv.Scroll += this.CustomDgv_Scroll;
        }
        void CustomHorizontalScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // CustomDgv_Scroll is detached and reattached here in the same way as in the vertical
            // handler, so setting the offset does not re-enter it.
            WinForms.DataGridView dgv = sender as WinForms.DataGridView; if (dgv == null) { dgv = CustomDgv; }
            dgv.Scroll -= this.CustomDgv_Scroll;
            try
            {
                // A value of 4.4 gives an offset of 440 px, and HorizontalScrolling fires only
                // when the offset changes.
                int newOffset = (int)Math.Round(e.NewValue * 100d);
                if (dgv.HorizontalScrollingOffset != newOffset)
                {
                    dgv.HorizontalScrollingOffset = newOffset;
                    if (this.HorizontalScrolling != null)
                    {
                        this.HorizontalScrolling(this, e);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is shown in a message box, whereas the vertical handler drops it
                // silently.
                MessageBox.Show(ex.Message);
            }
            dgv.Scroll += this.CustomDgv_Scroll;
        }


        void CustomHorizontalScroll_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Forwarded with this control as the sender instead of the bar.
            if (this.IsHorizontalScrollingVisibleChanged != null)
            {
                this.IsHorizontalScrollingVisibleChanged(this, e);
            }
        }
        void CustomVerticalScroll_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVerticalScrollingVisibleChanged != null)
            {
                this.IsVerticalScrollingVisibleChanged(this, e);
            }
        }

        void Themes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A theme removed from the list stops being current, so Theme becomes null and
            // ThemePropertyChanged passes that on to CustomDgv.
            if (this.Theme != null && !this.Themes.Contains(this.Theme))
            {
                this.Theme = null;
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Expects a single call while CustomDgv is still set. It detaches the Name watcher, the
        /// followed grid, the Themes list and every handler added in the constructor. It then
        /// removes the host from mainGrid, disposes the WinForms grid and releases the host.
        /// </summary>
        public void Dispose()
        {
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(CustomGridView.NameProperty, typeof(CustomGridView));
            dpd.RemoveValueChanged(this, OnNameChanged);
            // Unhooks this grid from the grid it follows.
            ClearValue(DependentCustomGridProperty);
            // The ClearValue above runs before CustomDgv is disposed because, when a grid was
            // linked, ChangingDependentCustomGrid still writes colors into CustomDgv.
            if (Themes != null)
            {
                Themes.CollectionChanged -= Themes_CollectionChanged;
            }
            this.DataContextChanged -= this.CustomGridView_DataContextChanged;
            this.CustomVerticalScroll.IsVisibleChanged -= this.CustomVerticalScroll_IsVisibleChanged;
            this.CustomHorizontalScroll.IsVisibleChanged -= this.CustomHorizontalScroll_IsVisibleChanged;
            CustomDgv.ColumnAdded -= this.CustomDgv_ColumnAdded;
            CustomDgv.CellFormatting -= this.CustomDgv_CellFormatting;
            CustomDgv.CellMouseDoubleClick -= this.CustomDgv_CellMouseDoubleClick;
            CustomDgv.KeyDown -= this.CustomDgv_KeyDown;
            CustomDgv.ColumnHeaderMouseClick -= this.CustomDgv_ColumnHeaderMouseClick;
            CustomDgv.DataSourceChanged -= new EventHandler(CustomDgv_DataSourceChanged);
            CustomDgv.Resize -= new EventHandler(CustomDgv_Resize);
            CustomDgv.Scroll -= new WinForms.ScrollEventHandler(CustomDgv_Scroll);
            CustomDgv.MouseWheel -= new WinForms.MouseEventHandler(CustomDgv_MouseWheel);
            CustomDgv.ColumnStateChanged -= CustomDgv_ColumnStateChanged;
            CustomDgv.ColumnWidthChanged -= CustomDgv_ColumnWidthChanged;
            CustomDgv.ColumnDisplayIndexChanged -= CustomDgv_ColumnDisplayIndexChanged;
            CustomDgv.CellMouseEnter -= CustomDgv_CellMouseEnter;
            CustomDgv.CellMouseLeave -= CustomDgv_CellMouseLeave;
            CustomDgv.CellMouseClick -= CustomDgv_CellMouseClick;
            CustomDgv.MouseClick -= CustomDgv_MouseClick;
            // Removes the WindowsFormsHost that the constructor inserted, together with any other
            // children of mainGrid, from the visual tree.
            this.mainGrid.Children.Clear();
            CustomDgv.RowsAdded -= CustomDgv_RowsAdded;
            CustomDgv.RowsRemoved -= CustomDgv_RowsRemoved;
            CustomDgv.RowStateChanged -= CustomDgv_RowStateChanged;
            CustomDgv.Tag = null;
            // The grid is disposed before the host's Child is cleared, and then both references
            // are dropped.
            CustomDgv.Dispose();
            CustomDgv = null;
            WinFormHost.Child = null;
            WinFormHost = null;
        }
        #endregion
    }
}
