/*
 * Extends the WPF DataGrid so that its selection state, the state of its inner ScrollViewer and a
 * drag-and-drop image can be bound from outside through dependency properties. OnApplyTemplate
 * finds the ScrollViewer and the template image, then subscribes to scroll value changes,
 * SelectionChanged, ItemContainerGenerator status changes, LayoutUpdated and
 * MouseHook.MouseAction. Dispose removes those same subscriptions and should be called after the
 * template has been applied. Selection and generator events run CheckSelectedItems first and then
 * invoke ActionSelectedChanged. Scroll value changes recompute the bar and button flags, and the
 * four scroll commands move the stored ScrollViewer.
 */
namespace VisualLibrary.Controls.DataGridWPF
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using global::BrineLia;
    using global::BrineLia.SyraRia;

    /// <summary>
    /// The template is expected to contain an Image with this name; OnApplyTemplate looks it up
    /// with FindName, and if it is absent or not an Image the field stays null and every drag-image
    /// path does nothing.
    /// </summary>
    [TemplatePart(Name = DragDropImageName, Type = typeof(Image))]
    public class DataGridControl : DataGrid, IDisposable

    {
        #region ~
        /// <summary>
        /// The finalizer body is empty and releases nothing; event subscriptions are removed only
        /// by an explicit Dispose call.
        /// </summary>
        ~DataGridControl()
        {
        }
        #endregion

        #region .ctor
        /// <summary>
        /// No wiring happens here, because the ScrollViewer and the drag image exist only once the
        /// template is applied; OnApplyTemplate does that work.
        /// </summary>
        public DataGridControl()
        {
        }
        #endregion

      
     

        #region Свойства и DependencyProperty

        #region IsVisibleHorizontalScroll

        public bool IsVisibleHorizontalScroll
        {
            get { return (bool)GetValue(IsVisibleHorizontalScrollProperty); }
            set { SetValue(IsVisibleHorizontalScrollProperty, value); }
        }

        /// <summary>
        /// Written by CheckScrollVisibility through SetCurrentValue: true only when the
        /// ScrollViewer can scroll horizontally (ScrollableWidth &gt; 0) and its horizontal bar is
        /// neither Hidden nor Disabled; stays false until a ScrollViewer has been found.
        /// </summary>
        public static readonly DependencyProperty IsVisibleHorizontalScrollProperty =
            DependencyProperty.Register("IsVisibleHorizontalScroll", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region IsVisibleVerticalScroll

        public bool IsVisibleVerticalScroll
        {
            get { return (bool)GetValue(IsVisibleVerticalScrollProperty); }
            set { SetValue(IsVisibleVerticalScrollProperty, value); }
        }

        /// <summary>
        /// The vertical counterpart, computed from ScrollableHeight and VerticalScrollBarVisibility
        /// by the same rule.
        /// </summary>
        public static readonly DependencyProperty IsVisibleVerticalScrollProperty =
            DependencyProperty.Register("IsVisibleVerticalScroll", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region IsRoutedMouseWheel

        public bool IsRoutedMouseWheel
        {
            get { return (bool)GetValue(IsRoutedMouseWheelProperty); }
            set { SetValue(IsRoutedMouseWheelProperty, value); }
        }

        /// <summary>
        /// When true, Scroll_PreviewMouseWheel re-raises every wheel event on the logical Parent;
        /// the original event is not marked handled, so the inner ScrollViewer still scrolls as
        /// well.
        /// </summary>
        public static readonly DependencyProperty IsRoutedMouseWheelProperty =
            DependencyProperty.Register("IsRoutedMouseWheel", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region SelectedItem

        /// <summary>
        /// Весь массив выделенных элементов
        /// </summary>
        public IList SelectedItemsExt
        {
            get { return (IList)GetValue(SelectedItemsExtProperty); }
            set { SetValue(SelectedItemsExtProperty, value); }
        }

        /// <summary>
        /// Always ends up referring to the grid's own SelectedItems collection; the change callback
        /// rejects any other list.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsExtProperty =
            DependencyProperty.Register("SelectedItemsExt", typeof(IList), typeof(DataGridControl), new UIPropertyMetadata(null, SelectedItemsExtPropertyChange));

        /// <summary>
        /// Compares by reference: if the new value is not the very SelectedItems instance,
        /// SetCurrentValue puts SelectedItems back. That re-enters this callback, but the values
        /// are then equal and it stops. Example: a binding pushes a fresh empty list, the callback
        /// sees a different reference and restores the live SelectedItems, so bindings can read the
        /// selection but cannot replace it.
        /// </summary>
        static void SelectedItemsExtPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridControl obj = d as DataGridControl;
            if (obj != null)
            {
                if (obj.SelectedItems != obj.SelectedItemsExt)
                {
                    obj.SetCurrentValue(SelectedItemsExtProperty, obj.SelectedItems);
                }
            }
        }

        /// <summary>
        /// Выбранный элемент для объявления в биндингах. В контроле устанавливается через SelectedItem
        /// </summary>
        public object SelectedItemExt
        {
            get { return GetValue(SelectedItemExtProperty); }
            set { SetValue(SelectedItemExtProperty, value); }
        }

        /// <summary>
        /// Has no change callback, so assigning it from a binding does not select anything in the
        /// grid; the next CheckSelectedItems overwrites it with SelectedItem whenever the two
        /// differ.
        /// </summary>
        public static readonly DependencyProperty SelectedItemExtProperty =
            DependencyProperty.Register("SelectedItemExt", typeof(object), typeof(DataGridControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Предыдущий выбранный элемент. (Актуально для данных, загруженных как новая страница)
        /// </summary>
        public object SelectedItemExtPrevious
        {
            get { return GetValue(SelectedItemExtPreviousProperty); }
            set { SetValue(SelectedItemExtPreviousProperty, value); }
        }

        /// <summary>
        /// CheckSelectedItems copies the outgoing SelectedItemExt here, but only when that value is
        /// non-null. Example: selecting A, then nothing, then B stores A at the first step, skips
        /// the null, and leaves the value at A after B is chosen.
        /// </summary>
        public static readonly DependencyProperty SelectedItemExtPreviousProperty =
            DependencyProperty.Register("SelectedItemExtPrevious", typeof(object), typeof(DataGridControl), new UIPropertyMetadata(null));

        #endregion

        #region IsSelectedAny

        /// <summary>
        /// Есть хоть одна запись выбрана
        /// </summary>
        public bool IsSelectedAny
        {
            get { return (bool)GetValue(IsSelectedAnyProperty); }
            set { SetValue(IsSelectedAnyProperty, value); }
        }

        /// <summary>
        /// Set in CheckSelectedItems: true when SelectedItem is non-null or SelectedItems has at
        /// least one entry.
        /// </summary>
        public static readonly DependencyProperty IsSelectedAnyProperty =
            DependencyProperty.Register("IsSelectedAny", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion 

        #region IsSelectedAll

        /// <summary>
        /// Все записи выделены
        /// </summary>
        public bool IsSelectedAll
        {
            get { return (bool)GetValue(IsSelectedAllProperty); }
            set { SetValue(IsSelectedAllProperty, value); }
        }

        /// <summary>
        /// True when SelectedItems.Count equals Items.Count, and that includes an empty grid, where
        /// both counts are 0.
        /// </summary>
        public static readonly DependencyProperty IsSelectedAllProperty =
            DependencyProperty.Register("IsSelectedAll", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion 

        #region IsSelectedFirst

        /// <summary>
        /// Первая запись выделена
        /// </summary>
        public bool IsSelectedFirst
        {
            get { return (bool)GetValue(IsSelectedFirstProperty); }
            set { SetValue(IsSelectedFirstProperty, value); }
        }

        /// <summary>
        /// True only when something is selected and the row container at index 0 exists and is
        /// selected; a row that has not been generated (for example, virtualized out of view)
        /// yields no container, so the flag is false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedFirstProperty =
            DependencyProperty.Register("IsSelectedFirst", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion 

        #region IsSelectedLast

        /// <summary>
        /// Последняя запись выделена
        /// </summary>
        public bool IsSelectedLast
        {
            get { return (bool)GetValue(IsSelectedLastProperty); }
            set { SetValue(IsSelectedLastProperty, value); }
        }

        /// <summary>
        /// The same test for the container at index Items.Count - 1.
        /// </summary>
        public static readonly DependencyProperty IsSelectedLastProperty =
            DependencyProperty.Register("IsSelectedLast", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion 

        #region SelectedCount

        /// <summary>
        /// Кол-во выбранных записей
        /// </summary>
        public int SelectedCount
        {
            get { return (int)GetValue(SelectedCountProperty); }
            set { SetValue(SelectedCountProperty, value); }
        }

        /// <summary>
        /// Mirrors SelectedItems.Count and is written only when the count changes.
        /// </summary>
        public static readonly DependencyProperty SelectedCountProperty =
            DependencyProperty.Register("SelectedCount", typeof(int), typeof(DataGridControl), new UIPropertyMetadata(0));

        #endregion

        #region ActionSelectedChanged

        /// <summary>
        /// Действие при смене выделенных строк
        /// </summary>
        public Action ActionSelectedChanged
        {
            get { return (Action)GetValue(ActionSelectedChangedProperty); }
            set { SetValue(ActionSelectedChangedProperty, value); }
        }

        /// <summary>
        /// A delegate stored in a dependency property. It is invoked after CheckSelectedItems on
        /// every SelectionChanged, and on generator status changes only when the status reaches
        /// ContainersGenerated.
        /// </summary>
        public static readonly DependencyProperty ActionSelectedChangedProperty =
            DependencyProperty.Register("ActionSelectedChanged", typeof(Action), typeof(DataGridControl), new UIPropertyMetadata(null));

        #endregion

        #region IsScrollWithButtons

        public bool IsScrollWithButtons
        {
            get { return (bool)GetValue(IsScrollWithButtonsProperty); }
            set { SetValue(IsScrollWithButtonsProperty, value); }
        }

        /// <summary>
        /// Its change callback recomputes the six button flags at once; turning it off makes every
        /// button flag false, because each condition starts with IsScrollWithButtons.
        /// </summary>
        public static readonly DependencyProperty IsScrollWithButtonsProperty =
            DependencyProperty.Register("IsScrollWithButtons", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false, OnIsScrollWithButtonsPropertyChanged));

        private static void OnIsScrollWithButtonsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridControl obj = d as DataGridControl;
            if (obj != null)
            {
                obj.CheckScrollButtonsVisibility();
            }
        }

        #endregion

        #region IsVisibleScrollLeftButton

        public bool IsVisibleScrollLeftButton
        {
            get { return (bool)GetValue(IsVisibleScrollLeftButtonProperty); }
            private set { SetValue(IsVisibleScrollLeftButtonProperty, value); }
        }

        /// <summary>
        /// Private setter; written only by CheckScrollHorizontalButtonsVisibility. True when
        /// buttons are enabled, a ScrollViewer is present, the horizontal bar is not Disabled,
        /// there is horizontal overflow and the offset is above 0, meaning there is content to the
        /// left.
        /// </summary>
        public static readonly DependencyProperty IsVisibleScrollLeftButtonProperty =
            DependencyProperty.Register("IsVisibleScrollLeftButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region IsVisibleScrollUpButton

        public bool IsVisibleScrollUpButton
        {
            get { return (bool)GetValue(IsVisibleScrollUpButtonProperty); }
            private set { SetValue(IsVisibleScrollUpButtonProperty, value); }
        }

        /// <summary>
        /// The vertical counterpart: true when the vertical offset is above 0, meaning there is
        /// content above.
        /// </summary>
        public static readonly DependencyProperty IsVisibleScrollUpButtonProperty =
            DependencyProperty.Register("IsVisibleScrollUpButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region IsVisibleScrollRightButton

        public bool IsVisibleScrollRightButton
        {
            get { return (bool)GetValue(IsVisibleScrollRightButtonProperty); }
            private set { SetValue(IsVisibleScrollRightButtonProperty, value); }
        }

        /// <summary>
        /// True when the horizontal offset is below ScrollableWidth. Example: with ScrollableWidth
        /// 300 and offset 300, Right is false and Left is true; at offset 0, Right is true and Left
        /// is false.
        /// </summary>
        public static readonly DependencyProperty IsVisibleScrollRightButtonProperty =
            DependencyProperty.Register("IsVisibleScrollRightButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region IsVisibleScrollDownButton

        public bool IsVisibleScrollDownButton
        {
            get { return (bool)GetValue(IsVisibleScrollDownButtonProperty); }
            private set { SetValue(IsVisibleScrollDownButtonProperty, value); }
        }

        /// <summary>
        /// True when the vertical offset is below ScrollableHeight, meaning there is content below.
        /// </summary>
        public static readonly DependencyProperty IsVisibleScrollDownButtonProperty =
            DependencyProperty.Register("IsVisibleScrollDownButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region IsPageScrollWithButton

        public bool IsPageScrollWithButton
        {
            get { return (bool)GetValue(IsPageScrollWithButtonProperty); }
            set { SetValue(IsPageScrollWithButtonProperty, value); }
        }

        /// <summary>
        /// Used by the scroll commands only when the custom step is not in effect: true selects
        /// PageLeft/PageUp/PageRight/PageDown, false selects the Line variants.
        /// </summary>
        public static readonly DependencyProperty IsPageScrollWithButtonProperty =
            DependencyProperty.Register("IsPageScrollWithButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(true));

        #endregion

        #region IsCustomScrollWithButton

        public bool IsCustomScrollWithButton
        {
            get { return (bool)GetValue(IsCustomScrollWithButtonProperty); }
            set { SetValue(IsCustomScrollWithButtonProperty, value); }
        }

        /// <summary>
        /// Takes priority over page and line scrolling, but only while the matching offset step is
        /// greater than 0.
        /// </summary>
        public static readonly DependencyProperty IsCustomScrollWithButtonProperty =
            DependencyProperty.Register("IsCustomScrollWithButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region CustomScrollWithButtonHorizontalOffset

        public double CustomScrollWithButtonHorizontalOffset
        {
            get { return (double)GetValue(CustomScrollWithButtonHorizontalOffsetProperty); }
            set { SetValue(CustomScrollWithButtonHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Horizontal custom step in device-independent units. Example with the default 50: at
        /// offset 30, ScrollLeftButton computes max(0, 30 - 50) = 0.
        /// </summary>
        public static readonly DependencyProperty CustomScrollWithButtonHorizontalOffsetProperty =
            DependencyProperty.Register("CustomScrollWithButtonHorizontalOffset", typeof(double), typeof(DataGridControl), new UIPropertyMetadata(50d));

        #endregion

        #region CustomScrollWithButtonVerticalOffset

        public double CustomScrollWithButtonVerticalOffset
        {
            get { return (double)GetValue(CustomScrollWithButtonVerticalOffsetProperty); }
            set { SetValue(CustomScrollWithButtonVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Vertical custom step, defaulting to 100. Example: at offset 250, ScrollUpButton moves to
        /// 150.
        /// </summary>
        public static readonly DependencyProperty CustomScrollWithButtonVerticalOffsetProperty =
            DependencyProperty.Register("CustomScrollWithButtonVerticalOffset", typeof(double), typeof(DataGridControl), new UIPropertyMetadata(100d));

        #endregion

        #region IsVisibleScrollHorizontalButton

        public bool IsVisibleScrollHorizontalButton
        {
            get { return (bool)GetValue(IsVisibleScrollHorizontalButtonProperty); }
            private set { SetValue(IsVisibleScrollHorizontalButtonProperty, value); }
        }

        /// <summary>
        /// The OR of the left and right flags, so the template can show or hide the whole
        /// horizontal button group.
        /// </summary>
        public static readonly DependencyProperty IsVisibleScrollHorizontalButtonProperty =
            DependencyProperty.Register("IsVisibleScrollHorizontalButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region IsVisibleScrollVerticalButton

        public bool IsVisibleScrollVerticalButton
        {
            get { return (bool)GetValue(IsVisibleScrollVerticalButtonProperty); }
            private set { SetValue(IsVisibleScrollVerticalButtonProperty, value); }
        }

        /// <summary>
        /// The OR of the up and down flags.
        /// </summary>
        public static readonly DependencyProperty IsVisibleScrollVerticalButtonProperty =
            DependencyProperty.Register("IsVisibleScrollVerticalButton", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #region DragDropImageSource

        public ImageSource DragDropImageSource
        {
            get { return (ImageSource)GetValue(DragDropImageSourceProperty); }
            set { SetValue(DragDropImageSourceProperty, value); }
        }

        /// <summary>
        /// Setting a non-null source runs CheckDragDropImageVisibility(true), which positions the
        /// image and shows it if the cursor is inside the grid. Setting null hides it, because
        /// visibility then requires a source.
        /// </summary>
        public static readonly DependencyProperty DragDropImageSourceProperty =
            DependencyProperty.Register("DragDropImageSource", typeof(ImageSource), typeof(DataGridControl), new UIPropertyMetadata(null, OnDragDropImageSourcePropertyChanged));

        /// <summary>
        /// This callback also runs when CheckDragDropImageVisibility itself clears the source after
        /// the button is released; it then re-enters with isDrag true and, finding no source,
        /// collapses the image.
        /// </summary>
        private static void OnDragDropImageSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridControl obj = d as DataGridControl;
            if (obj != null)
            {
                obj.CheckDragDropImageVisibility(true);
            }
        }

        #endregion

        #region DragDropImageWidth

        public double DragDropImageWidth
        {
            get { return (double)GetValue(DragDropImageWidthProperty); }
            set { SetValue(DragDropImageWidthProperty, value); }
        }

        /// <summary>
        /// Default NaN means there is no configured width; DragDropImageActualWidth uses this value
        /// only as a fallback.
        /// </summary>
        public static readonly DependencyProperty DragDropImageWidthProperty =
            DependencyProperty.Register("DragDropImageWidth", typeof(double), typeof(DataGridControl), new UIPropertyMetadata(Double.NaN));

        /// <summary>
        /// Order of preference: the image's rendered ActualWidth if it is finite and positive,
        /// otherwise DragDropImageWidth if it is finite (even 0 or negative), otherwise 0. It is
        /// also 0 when there is no template image. The result centers the image horizontally on the
        /// cursor.
        /// </summary>
        private double DragDropImageActualWidth
        {
            get
            {
                if (_dragDropImage != null)
                {
                    if (!Double.IsNaN(_dragDropImage.ActualWidth) && !Double.IsInfinity(_dragDropImage.ActualWidth) && _dragDropImage.ActualWidth > 0)
                    {
                        return _dragDropImage.ActualWidth;
                    }
                    if (!Double.IsNaN(DragDropImageWidth) && !Double.IsInfinity(DragDropImageWidth))
                    {
                        return DragDropImageWidth;
                    }
                }
                return 0d;
            }
        }

        #endregion

        #region DragDropImageHeight

        public double DragDropImageHeight
        {
            get { return (double)GetValue(DragDropImageHeightProperty); }
            set { SetValue(DragDropImageHeightProperty, value); }
        }

        public static readonly DependencyProperty DragDropImageHeightProperty =
            DependencyProperty.Register("DragDropImageHeight", typeof(double), typeof(DataGridControl), new UIPropertyMetadata(Double.NaN));

        /// <summary>
        /// The same fallback chain for height: rendered ActualHeight, then a finite
        /// DragDropImageHeight, then 0.
        /// </summary>
        private double DragDropImageActualHeight
        {
            get
            {
                if (_dragDropImage != null)
                {
                    if (!Double.IsNaN(_dragDropImage.ActualHeight) && !Double.IsInfinity(_dragDropImage.ActualHeight) && _dragDropImage.ActualHeight > 0)
                    {
                        return _dragDropImage.ActualHeight;
                    }
                    if (!Double.IsNaN(DragDropImageHeight) && !Double.IsInfinity(DragDropImageHeight))
                    {
                        return DragDropImageHeight;
                    }
                }

                return 0d;
            }
        }

        #endregion

        #region MarginScrollViewer

        public Thickness MarginScrollViewer
        {
            get { return (Thickness)GetValue(MarginScrollViewerProperty); }
            set { SetValue(MarginScrollViewerProperty, value); }
        }

        public static readonly DependencyProperty MarginScrollViewerProperty =
            DependencyProperty.Register("MarginScrollViewer", typeof(Thickness), typeof(DataGridControl), new UIPropertyMetadata(new Thickness(0)));

        #endregion

        #region BorderThicknessSlider

        public Thickness BorderThicknessSlider
        {
            get { return (Thickness)GetValue(BorderThicknessSliderProperty); }
            set { SetValue(BorderThicknessSliderProperty, value); }
        }

        public static readonly DependencyProperty BorderThicknessSliderProperty =
            DependencyProperty.Register("BorderThicknessSlider", typeof(Thickness), typeof(DataGridControl), new UIPropertyMetadata(new Thickness(0, 0, 0, 1)));

        #endregion

        #region MarginSlider

        public Thickness MarginSlider
        {
            get { return (Thickness)GetValue(MarginSliderProperty); }
            set { SetValue(MarginSliderProperty, value); }
        }

        public static readonly DependencyProperty MarginSliderProperty =
            DependencyProperty.Register("MarginSlider", typeof(Thickness), typeof(DataGridControl), new UIPropertyMetadata(new Thickness(0, 3, 0, 0)));

        #endregion

        #region IsDragControlWork

        /// <summary>
        /// 13.12.2012
        /// -Отключить прорисовку иконок Drag&Drop.
        /// </summary>
        public bool IsDragControlWork
        {
            get { return (bool)GetValue(IsDragControlWorkProperty); }
            set { SetValue(IsDragControlWorkProperty, value); }
        }

        /// <summary>
        /// Master switch for the drag image: when false, CheckDragDropImageVisibility returns
        /// immediately and the drag overrides pass straight to the base class without touching
        /// Effects or Handled.
        /// </summary>
        public static readonly DependencyProperty IsDragControlWorkProperty =
            DependencyProperty.Register("IsDragControlWork", typeof(bool), typeof(DataGridControl), new UIPropertyMetadata(false));

        #endregion

        #endregion

        #region Routed events

        #region LoadedSelectionChanged
        /// <summary>
        /// Bubbling event, registered as "LoadedSelectionChanged", raised after each
        /// SelectionChanged, but only once IsLoaded is true, so selection changes made before the
        /// control is loaded do not raise it.
        /// </summary>
        public static readonly RoutedEvent LoadedSelectionEvent = EventManager.RegisterRoutedEvent("LoadedSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DataGridControl));
        public event RoutedEventHandler LoadedSelectionChanged
        {
            add { AddHandler(LoadedSelectionEvent, value); }
            remove { RemoveHandler(LoadedSelectionEvent, value); }
        }
        /// <summary>
        /// The event args carry only the routed event; handlers read the selection state from the
        /// control's properties.
        /// </summary>
        void RaiseLoadedSelectionEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DataGridControl.LoadedSelectionEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region FirstLayoutedChanged
        /// <summary>
        /// Bubbling event raised at most once per instance, on the first LayoutUpdated after the
        /// template has been applied; _isFirstLayouted guards it.
        /// </summary>
        public static readonly RoutedEvent FirstLayoutedEvent = EventManager.RegisterRoutedEvent("FirstLayoutedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DataGridControl));
        public event RoutedEventHandler FirstLayoutedChanged
        {
            add { AddHandler(FirstLayoutedEvent, value); }
            remove { RemoveHandler(FirstLayoutedEvent, value); }
        }
        void RaiseFirstLayoutedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(DataGridControl.FirstLayoutedEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #endregion

        #region Методы и события

        #region Dispose()
        /// <summary>
        /// Undoes each subscription made in OnApplyTemplate, then clears ItemsSource and
        /// DataContext. If the template was never applied, scroll is null and the ScrollViewer part
        /// is skipped; removing a handler that was never added leaves an event unchanged.
        /// </summary>
        public void Dispose()
        {
            // A new delegate built from the same target and method compares equal to the one added
            // in OnApplyTemplate, so this removes it.
            LayoutUpdated -= new EventHandler(DataGridControl_LayoutUpdated);

            if (scroll != null)
            {
                // RemoveValueChanged must receive the same ScrollViewer instance and handlers used
                // with AddValueChanged; scroll is nulled afterwards, so the commands and
                // visibility checks no longer act on it.
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableHeightProperty, typeof(ScrollViewer)).RemoveValueChanged(scroll, OnScrollableHeightPropertyChanged);
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableWidthProperty, typeof(ScrollViewer)).RemoveValueChanged(scroll, OnScrollableWidthPropertyChanged);

                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ContentHorizontalOffsetProperty, typeof(ScrollViewer)).RemoveValueChanged(scroll, OnContentHorizontalOffsetPropertyChanged);
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ContentVerticalOffsetProperty, typeof(ScrollViewer)).RemoveValueChanged(scroll, OnContentVerticalOffsetPropertyChanged);

                scroll.PreviewMouseWheel -= Scroll_PreviewMouseWheel;
                scroll = null;
            }

            _dragDropImage = null;
            SetCurrentValue(SelectedItemsExtProperty, null);

            SelectionChanged -= new SelectionChangedEventHandler(DataGridControl_SelectionChanged);
            ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;

            // The MouseHook subscription is removed here and nowhere else in this class.
            MouseHook.MouseAction -= MouseHook_MouseAction;

            ItemsSource = null;
            DataContext = null;
        }
        #endregion

        #region ScrollLeftButton
        /// <summary>
        /// Each read of the property returns a new BaseCommand wrapping the same logic; executing
        /// it does nothing without a ScrollViewer. Priority: custom step first, then page, then
        /// line.
        /// </summary>
        public ICommand ScrollLeftButton
        {
            get
            {
                return new BaseCommand(() =>
                                           {
                                               if (scroll != null)
                                               {
                                                   // A step of 0 or less falls back to page or line
                                                   // scrolling even when custom mode is on; Math.Max
                                                   // keeps the target offset from going below 0.
                                                   if (IsCustomScrollWithButton && CustomScrollWithButtonHorizontalOffset > 0)
                                                   {
                                                       scroll.ScrollToHorizontalOffset(Math.Max(0, scroll.ContentHorizontalOffset - CustomScrollWithButtonHorizontalOffset));
                                                   }
                                                   else
                                                   {
                                                       if (IsPageScrollWithButton)
                                                       {
                                                           scroll.PageLeft();
                                                       }
                                                       else
                                                       {
                                                           scroll.LineLeft();
                                                       }
                                                   }
                                               }
                                           }
                    );
            }
        }
        #endregion
        #region ScrollUpButton
        /// <summary>
        /// Vertical counterpart of ScrollLeftButton. Example: with the custom step 100 and offset
        /// 60, the target is max(0, -40) = 0.
        /// </summary>
        public ICommand ScrollUpButton
        {
            get
            {
                return new BaseCommand(() =>
                                           {
                                               if (scroll != null)
                                               {
                                                   if (IsCustomScrollWithButton && CustomScrollWithButtonVerticalOffset > 0)
                                                   {
                                                       scroll.ScrollToVerticalOffset(Math.Max(0, scroll.ContentVerticalOffset - CustomScrollWithButtonVerticalOffset));
                                                   }
                                                   else
                                                   {
                                                       if (IsPageScrollWithButton)
                                                       {
                                                           scroll.PageUp();
                                                       }
                                                       else
                                                       {
                                                           scroll.LineUp();
                                                       }
                                                   }
                                               }
                                           }
                    );
            }
        }
        #endregion
        #region ScrollRightButton
        /// <summary>
        /// Clamps at ScrollableWidth. Example: with ScrollableWidth 400, offset 380 and step 50,
        /// the target is min(400, 430) = 400.
        /// </summary>
        public ICommand ScrollRightButton
        {
            get
            {
                return new BaseCommand(() =>
                                           {
                                               if (scroll != null)
                                               {
                                                   if (IsCustomScrollWithButton && CustomScrollWithButtonHorizontalOffset > 0)
                                                   {
                                                       scroll.ScrollToHorizontalOffset(Math.Min(scroll.ScrollableWidth, scroll.ContentHorizontalOffset + CustomScrollWithButtonHorizontalOffset));
                                                   }
                                                   else
                                                   {
                                                       if (IsPageScrollWithButton)
                                                       {
                                                           scroll.PageRight();
                                                       }
                                                       else
                                                       {
                                                           scroll.LineRight();
                                                       }
                                                   }
                                               }
                                           }
                    );
            }
        }
        #endregion
        #region ScrollDownButton
        /// <summary>
        /// Clamps at ScrollableHeight, so the bottom is reached exactly rather than passed.
        /// </summary>
        public ICommand ScrollDownButton
        {
            get
            {
                return new BaseCommand(() =>
                                           {
                                               if (scroll != null)
                                               {
                                                   if (IsCustomScrollWithButton && CustomScrollWithButtonVerticalOffset > 0)
                                                   {
                                                       scroll.ScrollToVerticalOffset(Math.Min(scroll.ScrollableHeight, scroll.ContentVerticalOffset + CustomScrollWithButtonVerticalOffset));
                                                   }
                                                   else
                                                   {
                                                       if (IsPageScrollWithButton)
                                                       {
                                                           scroll.PageDown();
                                                       }
                                                       else
                                                       {
                                                           scroll.LineDown();
                                                       }
                                                   }
                                               }
                                           }
                    );
            }
        }
        #endregion

        #region CheckDragDropImageVisibility()

        /// <summary>
        /// 
        /// Управление видимостью иконки Drag&Drop при любом перемещении курсора И событии DragDrop для отключения иконки после Drop'а
        /// 
        /// </summary>
        public void CheckDragDropImageVisibility(bool isDrag)
        {
            // Decides visibility and position of the drag image. If isDrag is set or the left
            // button is down, and a source is set, the image is placed centered on the cursor and
            // shown only if the cursor is inside the grid. Otherwise, with the button up, the
            // source is cleared, which also hides the image. Exceptions are swallowed.
            if (IsDragControlWork)
            {
                if (_dragDropImage != null)
                {
                    try
                    {
                        bool isVisible = false;
                        // OnPreviewMouseMove passes false, so during ordinary mouse movement the
                        // image survives only while the left button is held; on release the source
                        // is cleared.
                        if (isDrag || Mouse.LeftButton == MouseButtonState.Pressed)
                        {
                            if (DragDropImageSource != null)
                            {
                                POINT ptMouse = MouseHook.GetMousePosition();
                                Point pointToScreen = PointToScreen(new Point(0, 0));

                                // The cursor's screen position from MouseHook minus the grid's
                                // screen origin gives a local offset, which is then scaled by
                                // dHelper.PixelSize.
                                double x = (ptMouse.X - pointToScreen.X) * dHelper.PixelSize;
                                double y = (ptMouse.Y - pointToScreen.Y) * dHelper.PixelSize;

                                // Centers the image on the cursor. Example: local point (120, 40)
                                // and a 32 by 32 image give a margin with left 104 and top 24.
                                _dragDropImage.Margin = new Thickness(x - DragDropImageActualWidth / 2, y - DragDropImageActualHeight / 2, 0, 0);

                                // The comparisons are strict, so a point exactly on the left or
                                // top edge (0) or at ActualWidth or ActualHeight counts as
                                // outside.
                                if (x > 0 && y > 0 && x < ActualWidth && y < ActualHeight)
                                {
                                    isVisible = true;
                                }
                            }
                        }
                        else
                        {
                            if (DragDropImageSource != null)
                            {
                                SetCurrentValue(DragDropImageSourceProperty, null);
                            }
                        }

                        // MouseHook.Start and MouseHook.stop run only on a change of visibility,
                        // not on every movement, so the hook is started once when the image
                        // appears and stopped once when it collapses.
                        if (isVisible && _dragDropImage.Visibility != Visibility.Visible)
                        {
                            MouseHook.Start(true);
                            _dragDropImage.Visibility = Visibility.Visible;
                        }
                        else if (!isVisible && _dragDropImage.Visibility != Visibility.Collapsed)
                        {
                            MouseHook.stop();
                            _dragDropImage.Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception)
                    {
                        ;
                    }
                }
            }
        }
        #endregion

        #region CheckScrollHorizontalButtonsVisibility(), CheckScrollVerticalButtonsVisibility(), CheckScrollButtonsVisibility(), CheckScrollVisibility()

        void CheckScrollHorizontalButtonsVisibility()
        {
            // Each flag is recomputed from scratch and written only when it differs, which avoids
            // redundant change notifications. Example: with ScrollableWidth 200 and offset 50,
            // both Left and Right are true; at offset 200 only Left stays true.
            bool bValLeft = IsScrollWithButtons && scroll != null && scroll.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled && scroll.ScrollableWidth > 0
                && scroll.ContentHorizontalOffset > 0;
            if (bValLeft != IsVisibleScrollLeftButton)
            {
                SetCurrentValue(IsVisibleScrollLeftButtonProperty, bValLeft);
            }

            bool bValRight = IsScrollWithButtons && scroll != null && scroll.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled && scroll.ScrollableWidth > 0
                && scroll.ContentHorizontalOffset < scroll.ScrollableWidth;
            if (bValRight != IsVisibleScrollRightButton)
            {
                SetCurrentValue(IsVisibleScrollRightButtonProperty, bValRight);
            }

            bool bVal = bValLeft || bValRight;
            if (bVal != IsVisibleScrollHorizontalButton)
            {
                SetCurrentValue(IsVisibleScrollHorizontalButtonProperty, bVal);
            }
        }

        void CheckScrollVerticalButtonsVisibility()
        {
            // Same logic for the vertical axis, using ScrollableHeight and ContentVerticalOffset.
            bool bValUp = IsScrollWithButtons && scroll != null && scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled && scroll.ScrollableHeight > 0
                && scroll.ContentVerticalOffset > 0;
            if (bValUp != IsVisibleScrollUpButton)
            {
                SetCurrentValue(IsVisibleScrollUpButtonProperty, bValUp);
            }

            bool bValDown = IsScrollWithButtons && scroll != null && scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled && scroll.ScrollableHeight > 0
                && scroll.ContentVerticalOffset < scroll.ScrollableHeight;
            if (bValDown != IsVisibleScrollDownButton)
            {
                SetCurrentValue(IsVisibleScrollDownButtonProperty, bValDown);
            }

            bool bVal = bValUp || bValDown;
            if (bVal != IsVisibleScrollVerticalButton)
            {
                SetCurrentValue(IsVisibleScrollVerticalButtonProperty, bVal);
            }
        }

        void CheckScrollButtonsVisibility()
        {
            // The change callback of IsScrollWithButtons calls this directly, so turning buttons
            // on or off takes effect without waiting for a scroll change.
            CheckScrollHorizontalButtonsVisibility();
            CheckScrollVerticalButtonsVisibility();
        }

        void CheckScrollVisibility()
        {
            // Unlike the button checks, which exclude only Disabled, the bar flags also treat
            // Hidden as not visible; with a Hidden bar and overflow, IsVisibleHorizontalScroll is
            // false while the scroll buttons can still be shown.
            if (scroll != null)
            {
                bool bVal = scroll.ScrollableWidth > 0 && scroll.HorizontalScrollBarVisibility != ScrollBarVisibility.Hidden && scroll.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
                if (bVal != IsVisibleHorizontalScroll)
                {
                    SetCurrentValue(IsVisibleHorizontalScrollProperty, bVal);
                }
                bVal = scroll.ScrollableHeight > 0 && scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Hidden && scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled;
                if (bVal != IsVisibleVerticalScroll)
                {
                    SetCurrentValue(IsVisibleVerticalScrollProperty, bVal);
                }

                // The button flags are recomputed here only while the buttons are enabled; when
                // they are off, the IsScrollWithButtons callback has already set them to false.
                if (IsScrollWithButtons)
                {
                    CheckScrollButtonsVisibility();
                }
            }
        }
        #endregion

        #region CheckSelectedItems()

        void CheckSelectedItems()
        {
            // SelectedItem is copied into SelectedItemExt only when they differ by reference; the
            // old value is first kept in SelectedItemExtPrevious when it is non-null and not
            // already stored.
            if (SelectedItemExt != SelectedItem)
            {
                if (SelectedItemExtPrevious != SelectedItemExt && SelectedItemExt != null)
                {
                    SetCurrentValue(SelectedItemExtPreviousProperty, SelectedItemExt);
                }
                SetCurrentValue(SelectedItemExtProperty, SelectedItem);
            }

            // Guards the count and flag updates below, which all read SelectedItems.
            if (SelectedItems == null) { return; }

            if (SelectedCount != SelectedItems.Count)
            {
                SetCurrentValue(SelectedCountProperty, SelectedItems.Count);
            }

            bool bNewValue;

            // Counts as selected if either SelectedItem or SelectedItems reports something.
            bNewValue = SelectedItem != null || SelectedItems.Count > 0;
            if (bNewValue != IsSelectedAny)
            {
                SetCurrentValue(IsSelectedAnyProperty, bNewValue);
            }

            // Comparing counts rather than contents means an empty grid with nothing selected
            // gives 0 == 0, so IsSelectedAll is true.
            bNewValue = (SelectedItems.Count == Items.Count);
            if (bNewValue != IsSelectedAll)
            {
                SetCurrentValue(IsSelectedAllProperty, bNewValue);
            }

            DataGridRow row = null;

            // Reads IsSelectedAny as written just above, so with nothing selected the first and
            // last flags are forced to false without any container lookup.
            bNewValue = IsSelectedAny;
            if (bNewValue)
            {
                try
                {
                    // ContainerFromIndex returns null for a row that has not been generated, so a
                    // selected first row that has been virtualized away still leaves the flag
                    // false; any exception is also treated as no row.
                    row = ItemContainerGenerator.ContainerFromIndex(0) as DataGridRow;
                }
                catch (Exception)
                {
                    row = null;
                }
                bNewValue = row != null && row.IsSelected;
            }
            if (bNewValue != IsSelectedFirst)
            {
                SetCurrentValue(IsSelectedFirstProperty, bNewValue);
            }

            bNewValue = IsSelectedAny;
            if (bNewValue)
            {
                try
                {
                    // Uses the same approach for the last item; this is why generator status
                    // changes also rerun this method, since containers appearing can change the
                    // result.
                    row = ItemContainerGenerator.ContainerFromIndex(Items.Count - 1) as DataGridRow;
                }
                catch (Exception)
                {
                    row = null;
                }
                bNewValue = row != null && row.IsSelected;
            }
            if (bNewValue != IsSelectedLast)
            {
                SetCurrentValue(IsSelectedLastProperty, bNewValue);
            }

        }
        #endregion

        #region OnApplyTemplate()
        /// <summary>
        /// Когда шаблон грида загружается - добавляеются нужные события, устанавливаются переменные
        /// </summary>
        public override void OnApplyTemplate()
        {
            // base.OnApplyTemplate runs first so that the template's visual tree exists before the
            // ScrollViewer and the image part are searched for.
            base.OnApplyTemplate();

            this.LayoutUpdated += new EventHandler(DataGridControl_LayoutUpdated);

            // Keeps the first ScrollViewer yielded by the Descendants extension; the visibility
            // checks and the four scroll commands all work on this instance only.
            scroll = this.Descendants<ScrollViewer>().FirstOrDefault();
            if (scroll != null)
            {
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableHeightProperty, typeof(ScrollViewer)).AddValueChanged(scroll, OnScrollableHeightPropertyChanged);
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableWidthProperty, typeof(ScrollViewer)).AddValueChanged(scroll, OnScrollableWidthPropertyChanged);

                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ContentHorizontalOffsetProperty, typeof(ScrollViewer)).AddValueChanged(scroll, OnContentHorizontalOffsetPropertyChanged);
                DependencyPropertyDescriptor.FromProperty(ScrollViewer.ContentVerticalOffsetProperty, typeof(ScrollViewer)).AddValueChanged(scroll, OnContentVerticalOffsetPropertyChanged);

                // Syncs the bar and button flags once right away, since the value-changed handlers
                // fire only on later changes.
                CheckScrollVisibility();
                scroll.PreviewMouseWheel += Scroll_PreviewMouseWheel;
            }
            // Looks the image up by name in the control template; null disables the drag image for
            // this control.
            _dragDropImage = this.Template.FindName(DragDropImageName, this) as Image;

            // Publishes the live SelectedItems collection; later assignments from outside are
            // undone by the change callback.
            SetCurrentValue(SelectedItemsExtProperty, SelectedItems);

            SelectionChanged += new SelectionChangedEventHandler(DataGridControl_SelectionChanged);
            ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

            // Subscribes to the mouse hook so that cursor movement reported by MouseHook can keep
            // the drag image on the cursor.
            MouseHook.MouseAction += MouseHook_MouseAction;

        }

        #endregion

        #region DataGridControl_LayoutUpdated()
        /// <summary>
        /// LayoutUpdated fires on every layout pass; the flag makes the event fire only on the
        /// first pass, while the handler itself stays subscribed until Dispose.
        /// </summary>
        void DataGridControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (!_isFirstLayouted)
            {
                _isFirstLayouted = true;
                RaiseFirstLayoutedEvent();
            }
        }
        #endregion


        #region MouseHook_MouseAction()
        void MouseHook_MouseAction(object sender, MouseHookEventArgs e)
        {
            // Reacts only to mouse-move messages, and only while a drag image source is set and
            // the image part exists; passing true keeps the image shown whatever the left button's
            // state.
            if (e.Msg == MouseMessages.WM_MOUSEMOVE)
            {
                if (DragDropImageSource != null && _dragDropImage != null)
                {
                    CheckDragDropImageVisibility(true);
                }
            }
        }
        #endregion

        #region OnContentVerticalOffsetPropertyChanged(), OnContentHorizontalOffsetPropertyChanged()
        /// <summary>
        /// Offset changes affect only the button flags; the bar flags depend on scrollable size,
        /// which is handled separately.
        /// </summary>
        void OnContentVerticalOffsetPropertyChanged(object sender, EventArgs e)
        {
            CheckScrollVerticalButtonsVisibility();
        }

        void OnContentHorizontalOffsetPropertyChanged(object sender, EventArgs e)
        {
            CheckScrollHorizontalButtonsVisibility();
        }
        #endregion

        #region ItemContainerGenerator_StatusChanged()
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Runs on every status change, because the first- and last-row flags depend on which
            // containers exist; the action runs only once the status reaches ContainersGenerated.
            CheckSelectedItems();
            if (ActionSelectedChanged != null && ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                ActionSelectedChanged();
            }
        }
        #endregion

        #region DataGridControl_SelectionChanged()
        void DataGridControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flags are updated before ActionSelectedChanged runs, so the action sees the new
            // count and selection flags.
            CheckSelectedItems();

            if (ActionSelectedChanged != null)
            {
                ActionSelectedChanged();
            }

            if (IsLoaded)
                RaiseLoadedSelectionEvent();
        }
        #endregion

        #region Scroll_PreviewMouseWheel()
        void Scroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Builds new args with the same device, timestamp and delta and raises
            // UIElement.MouseWheelEvent on the parent. Nothing happens if the logical Parent is
            // null or is not a UIElement.
            if (IsRoutedMouseWheel)
            {
                UIElement parent = Parent as UIElement;
                if (parent != null)
                {
                    MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    args.RoutedEvent = MouseWheelEvent;
                    args.Source = parent;
                    parent.RaiseEvent(args);
                }
            }
        }
        #endregion

        #region OnScrollableWidthPropertyChanged(), OnScrollableHeightPropertyChanged()
        void OnScrollableWidthPropertyChanged(object sender, EventArgs e)
        {
            // A change in scrollable width or height can show or hide a bar and change button
            // availability, so both changes run the full CheckScrollVisibility.
            CheckScrollVisibility();
        }

        void OnScrollableHeightPropertyChanged(object sender, EventArgs e)
        {
            CheckScrollVisibility();
        }
        #endregion

        #region OnPreviewMouseMove()
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Runs before the base class handles the move; passing false means that once the left
            // button is up, the drag source is cleared and the image collapses.
            CheckDragDropImageVisibility(false);
            base.OnPreviewMouseMove(e);
        }
        #endregion

        #region OnDragEnter()

        /// <summary>
        /// 
        /// 13.12.2012
        /// 
        /// - изменить иконку при перетаскивании
        /// 
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            // When the drag image is enabled, Effects is set to None and the event is marked
            // handled before the image is positioned and shown.
            if (IsDragControlWork)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                CheckDragDropImageVisibility(true);
            }
            base.OnDragEnter(e);
        }


        #endregion

        #region OnDrop()
        protected override void OnDrop(DragEventArgs e)
        {
            // Passing false hides the image and clears DragDropImageSource, unless Mouse still
            // reports the left button as pressed.
            if (IsDragControlWork)
            {
                CheckDragDropImageVisibility(false);
            }
            base.OnDrop(e);
        }
        #endregion

        #region OnDragOver()

        protected override void OnDragOver(DragEventArgs e)
        {
            // Repeats the enter handling on each drag-over, which keeps the image centered on the
            // cursor as it moves.
            if (IsDragControlWork)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                CheckDragDropImageVisibility(true);
            }
            base.OnDragOver(e);
        }

        #endregion

        #region OnDragLeave()


        protected override void OnDragLeave(DragEventArgs e)
        {
            if (IsDragControlWork)
            {
                // Passes true, so the image is not cleared here; it collapses only because the
                // bounds test finds the cursor outside the grid, and the source stays set.
                CheckDragDropImageVisibility(true);
            }
            base.OnDragLeave(e);
        }

        #endregion
        #endregion

        #region Константы

        #region DragDropImageName
        /// <summary>
        /// Must match the x:Name of the Image in the control template; used both in the
        /// TemplatePart attribute and in the FindName call.
        /// </summary>
        private const string DragDropImageName = @"PART_DragDropImageControl";
        #endregion

        #region dHelper

        /// <summary>
        /// Shared by all instances; its PixelSize scales every cursor-to-local conversion in
        /// CheckDragDropImageVisibility.
        /// </summary>
        static DawHelper dHelper = new DawHelper();

        #endregion

        #endregion

        #region Private

        /// <summary>
        /// Null until the template supplies the named image, and again after Dispose; every
        /// drag-image path checks it first.
        /// </summary>
        private Image _dragDropImage;
        /// <summary>
        /// Null before OnApplyTemplate and after Dispose; each scroll command and the
        /// CheckScrollVisibility method test it before use.
        /// </summary>
        private ScrollViewer scroll;
        /// <summary>
        /// Never reset, so FirstLayoutedChanged fires at most once per instance, even if the
        /// template is applied again.
        /// </summary>
        private bool _isFirstLayouted;

        #endregion
    }
}
