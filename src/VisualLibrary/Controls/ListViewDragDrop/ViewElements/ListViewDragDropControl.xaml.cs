/*
 * Mirrors a collection property of a source object into an observable list of item controls and
 * lets the user reorder those items by dragging, writing every change back to the source.
 * DataContextSource names the object and ItemsSourceName the property; either one changing, a
 * PropertyChanged for that name, or a CollectionChanged on the collection rebuilds DragItemsSource
 * through reflection. Removals and inserts on DragItemsSource are copied back to the source
 * collection with dynamic Remove and Insert calls. A drag starts when an item runs DragCommand,
 * which opens a floating image preview. Mouse moves over the host window or the preview move that
 * image and search for a target item. DragJob then moves the item on a worker thread and posts the
 * collection change to the UI thread via syncContext, while mouse-up closes the preview.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using BrineLia;
using VisualLibrary.Controls.ListViewDragDrop.Interfaces;
using VisualLibrary.Controls.ListViewDragDrop.View;
using VisualLibrary.Controls.ListViewDragDrop.ViewModels.ViewElements;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Brushes = System.Windows.Media.Brushes;
using Size = System.Windows.Size;

namespace VisualLibrary.Controls.ListViewDragDrop.ViewElements
{
    /// <summary>
    /// Логика взаимодействия для ListViewDragDropControl.xaml
    /// </summary>
    public partial class ListViewDragDropControl : UserControl
    {

        /// <summary>
        /// Host window found on the first successful Loaded. Its Preview mouse events drive the
        /// drag, so the drag keeps following the cursor over any part of the window, not only the
        /// list. Null before Loaded finds a window and again after the window starts closing.
        /// </summary>
        private Window _thisWindow = null;
        /// <summary>
        /// Stops the window handlers from being subscribed twice when Loaded fires again. It is
        /// reset in the Closing handler so a later Loaded can hook a window again.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Set by DragJob while its worker thread runs and cleared by that thread at its end.
        /// DragJob ignores new requests while it is set, and Grid_MouseLeave polls it before moving
        /// an item back.
        /// </summary>
        private bool IsWork = false;
        /// <summary>
        /// The worker threads in DragJob and Grid_MouseLeave never touch DragItemsSource directly.
        /// They post that work through this context.
        /// </summary>
        private SynchronizationContext syncContext { get; set; }

        #region Свойства зависимостей


        //Источник контекста данных
        public object DataContextSource
        {
            get { return GetValue(DataContextSourceProperty); }
            set { SetValue(DataContextSourceProperty, value); }
        }
        /// <summary>
        /// Default is null. The change callback moves the PropertyChanged subscription from the old
        /// source to the new one and then forces a resync.
        /// </summary>
        public static readonly DependencyProperty DataContextSourceProperty =
            DependencyProperty.Register("DataContextSource", typeof(object), typeof(ListViewDragDropControl), new UIPropertyMetadata(null, new PropertyChangedCallback(ContextSourcePropertyChanged)));
        private static void ContextSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var contr = obj as ListViewDragDropControl;
            if (contr != null)
            {
                //Проверяет наличие интерфейса INotifyPropertyChanged и наличие события.
                if (e.OldValue is INotifyPropertyChanged)
                {
                    (e.OldValue as INotifyPropertyChanged).PropertyChanged -= contr.dContextNotify_PropertyChanged;
                }
                if (e.NewValue is INotifyPropertyChanged)
                {
                    (e.NewValue as INotifyPropertyChanged).PropertyChanged += contr.dContextNotify_PropertyChanged;
                }
                // Passing ItemsSourceName as the property name makes the sync run at once, even
                // for a source without INotifyPropertyChanged. When the new value is null, the
                // sync only detaches the old collection handler, and DragItemsSource keeps its
                // items.
                contr.dContextNotify_PropertyChanged(e.NewValue, new PropertyChangedEventArgs(contr.ItemsSourceName));
            }
        }


        //Имя свойства с коллекцией интерфейсов IDragDropItem
        public string ItemsSourceName
        {
            get { return (string)GetValue(ItemsSourceNameProperty); }
            set { SetValue(ItemsSourceNameProperty, value); }
        }
        /// <summary>
        /// Default is an empty string. The callback resyncs against the current source so the list
        /// switches to the newly named property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceNameProperty =
            DependencyProperty.Register("ItemsSourceName", typeof(string), typeof(ListViewDragDropControl), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(ItemsSourceNamePropertyChanged)));
        private static void ItemsSourceNamePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var contr = obj as ListViewDragDropControl;
            if (contr != null)
            {
                contr.dContextNotify_PropertyChanged(contr.DataContextSource, new PropertyChangedEventArgs(contr.ItemsSourceName));
            }
        }

        /// <summary>
        /// The source collection whose CollectionChanged is currently observed. It is kept so its
        /// handler can be detached before a replacement collection is attached.
        /// </summary>
        private INotifyCollectionChanged ItemsSourceCollectionChanged { get; set; }

        #region События изменения свойств

        /// <summary>
        /// Central sync, reached from the source's PropertyChanged, from both property callbacks
        /// and from ItemsSource_CollectionChanged. Events for any property name other than
        /// ItemsSourceName do nothing.
        /// </summary>
        private void dContextNotify_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Change notifications raised from another thread are dropped; only calls on the
            // control's own thread rebuild the item list, so a collection swapped from a worker
            // thread is not picked up until the next change raised on the UI thread.
            if (Thread.CurrentThread != Dispatcher.Thread)
            { return; }

            // The old collection is detached first, so a replaced collection stops triggering
            // rebuilds. It is attached again below if the property still holds an observable
            // collection.
            if (ItemsSourceCollectionChanged != null && e.PropertyName == ItemsSourceName)
            {
                ItemsSourceCollectionChanged.CollectionChanged -= ItemsSource_CollectionChanged;
            }

            if (sender != null && e.PropertyName == ItemsSourceName)
            {
                // Looks up the property by name on the runtime type of the source. When no such
                // property exists, DragItemsSource is set to null further down.
                System.Reflection.PropertyInfo pi = sender.GetType().GetProperty(ItemsSourceName);

                if (pi != null)
                {
                    object value = pi.GetValue(sender, null);

                    // A null property value also sets DragItemsSource to null. Its property
                    // callback then detaches the write-back handler from the old list.
                    if (value != null)
                    {
                        // A collection without INotifyCollectionChanged is still mirrored now, but
                        // its later changes are only seen when the source raises PropertyChanged
                        // for the property name.
                        ItemsSourceCollectionChanged = value as INotifyCollectionChanged;

                        if (ItemsSourceCollectionChanged != null)
                        {
                            ItemsSourceCollectionChanged.CollectionChanged += ItemsSource_CollectionChanged;
                        }

                        // Assigning the new list fires DragItemsSourcePropertyChanged, which
                        // attaches the write-back handler to it.
                        if (DragItemsSource == null)
                        { DragItemsSource = new ObservableCollection<ListViewItemDragDropControl>(); }


                        // The passes below need the collection as IEnumerable<object>. Covariance
                        // allows this only for element types that are reference types; for other
                        // collections lSource is null.
                        var lSource = value as IEnumerable<object>;

                        // First pass: removes each item control whose object is no longer in the
                        // source. The i-- keeps the index on the element that slid into the gap.
                        // Example: [A,B,C] after B left the source, i=1 removes B, i returns to 1
                        // and C is checked next.
                        for (int i = 0; i < DragItemsSource.Count; i++)
                        {
                            // Each RemoveAt fires the write-back handler. It finds the object
                            // already gone from the source and writes nothing back.
                            if (!lSource.Contains(DragItemsSource[i].itemObject))
                            {
                                DragItemsSource.RemoveAt(i);
                                i--;
                            }
                        }

                        // Second pass: creates a control for every source object that has none and
                        // inserts it at that object's source index. Example: source [A,B,C] and
                        // list [C]: A goes in at 0, giving [A,C]; B goes in at 1, giving [A,B,C].
                        // The earlier objects are all present by then, so index i never exceeds
                        // the count.
                        for (int i = 0; i < lSource.Count(); i++)
                        {
                            var item = lSource.ElementAt(i);

                            if (!DragItemsSource.Any(r => r.itemObject == item))
                            {

                                ListViewItemDragDropControl newItem = new ListViewItemDragDropControl();

                                // itemObject holds the source object itself. Every matching in
                                // this file, whether sync, write-back or reorder, is done against
                                // it.
                                newItem.SetBinding(ListViewItemDragDropControl.itemObjectProperty, new Binding(".") { Source = item });

                                // Bindings to this control's own properties let every item follow
                                // later changes of the command, template, selector, button mode
                                // and border settings.
                                newItem.SetBinding(ListViewItemDragDropControl.DragCommandProperty, new Binding("DragCommand") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay });

                                newItem.SetBinding(ContentControl.ContentProperty, new Binding(".") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                newItem.SetBinding(ListViewItemDragDropControl.ItemTemplateProperty, new Binding("ItemTemplate") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                newItem.SetBinding(ListViewItemDragDropControl.TemplateSelectorProperty, new Binding("TemplateSelector") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });


                                newItem.SetBinding(ListViewItemDragDropControl.DeleteCommandProperty, new Binding("DeleteCommand") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay });

                                newItem.SetBinding(ListViewItemDragDropControl.IsDragItemAsButtonProperty, new Binding("IsDragItemAsButton") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                // Each item gets the whole source collection as its ItemsSource.
                                newItem.SetBinding(ListViewItemDragDropControl.ItemsSourceProperty, new Binding(".") { Source = lSource, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                newItem.SetBinding(ListViewItemDragDropControl.BorderBrushProperty, new Binding("BorderBrushItems") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });
                                newItem.SetBinding(ListViewItemDragDropControl.BorderThicknessProperty, new Binding("BorderThicknessItems") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                // Items that implement IDragDropItem supply their own delete, drag
                                // and resize flags and their own widths. Other items take the
                                // control-wide CanDeleteItems, CanDragedItems, CanResizeItems and
                                // MinWidthItems and get no width binding.
                                var dragDropItem = item as IDragDropItem;
                                if (dragDropItem != null)
                                {

                                    newItem.SetBinding(ListViewItemDragDropControl.CanDeleteItemProperty, new Binding("CanDeleteItem") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                    newItem.SetBinding(ListViewItemDragDropControl.CanDragedItemProperty, new Binding("CanDragedItem") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });


                                    newItem.SetBinding(ListViewItemDragDropControl.CanResizeItemProperty, new Binding("CanResize") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                    newItem.SetBinding(ListViewItemDragDropControl.MinWidthItemProperty, new Binding("MinWidth") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                    newItem.SetBinding(ListViewItemDragDropControl.WidthItemProperty, new Binding("Width") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });
                                    newItem.SetBinding(ListViewItemDragDropControl.ActualAutoWidthItemProperty, new Binding("ActualAutoWidth") { Source = item, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.OneWay });
                                }
                                else
                                {
                                    newItem.SetBinding(ListViewItemDragDropControl.CanDeleteItemProperty, new Binding("CanDeleteItems") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                    newItem.SetBinding(ListViewItemDragDropControl.CanDragedItemProperty, new Binding("CanDragedItems") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });

                                    newItem.SetBinding(ListViewItemDragDropControl.CanResizeItemProperty, new Binding("CanResizeItems") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });
                                    newItem.SetBinding(ListViewItemDragDropControl.MinWidthItemProperty, new Binding("MinWidthItems") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay });
                                }

                                // The object is already in the source, so the write-back handler
                                // fired by this Insert writes nothing back.
                                DragItemsSource.Insert(i, newItem);

                            }

                        }

                        // A Move event lists the item as both old and new. The write-back handler
                        // would therefore remove the object from the source and insert it again,
                        // and that source change would start a nested resync. Detaching the
                        // handler around the reorder avoids both.
                        DragItemsSource.CollectionChanged -= DragItemsSource_CollectionChanged;
                        {//Перебрасывает местами на одной стороне одинаковых эл-в контекста. Линки с оптимизацией запроса startsWith возвращают случайную позицию индекса

                            // Third pass: moves each control to the index of its object in the
                            // source. Example: source [A,B,C], list [B,A,C]: at i=0, A is found at
                            // 1 and moved to 0, giving [A,B,C]. Single needs exactly one control
                            // per object, which the passes above give for distinct objects.
                            for (int i = 0; i < lSource.Count(); i++)
                            {
                                if (lSource.ElementAt(i) == DragItemsSource[i].itemObject)
                                { continue; }

                                DragItemsSource.Move(DragItemsSource.IndexOf(DragItemsSource.Single(s => s.itemObject == lSource.ElementAt(i))), i);
                            }
                        }
                        DragItemsSource.CollectionChanged += DragItemsSource_CollectionChanged;

                    }
                    else
                    { DragItemsSource = null; }

                }
                else
                { DragItemsSource = null; }
            }
        }

        /// <summary>
        /// Any change to the source collection triggers a full resync; the details in e are not
        /// used.
        /// </summary>
        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            dContextNotify_PropertyChanged(DataContextSource, new PropertyChangedEventArgs(ItemsSourceName));
        }

        //Коллекция элементов
        public ObservableCollection<ListViewItemDragDropControl> DragItemsSource
        {
            get { return (ObservableCollection<ListViewItemDragDropControl>)GetValue(DragItemsSourceProperty); }
            set { SetValue(DragItemsSourceProperty, value); }
        }
        /// <summary>
        /// Default is null. The callback moves the write-back handler between the old and new
        /// lists.
        /// </summary>
        public static readonly DependencyProperty DragItemsSourceProperty =
            DependencyProperty.Register("DragItemsSource", typeof(ObservableCollection<ListViewItemDragDropControl>), typeof(ListViewDragDropControl), new UIPropertyMetadata(null, new PropertyChangedCallback(DragItemsSourcePropertyChanged)));

        private static void DragItemsSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var contr = obj as ListViewDragDropControl;
            if (contr != null)
            {
                if (e.OldValue != null)
                { (e.OldValue as ObservableCollection<ListViewItemDragDropControl>).CollectionChanged -= contr.DragItemsSource_CollectionChanged; }

                if (e.NewValue != null)
                { contr.DragItemsSource.CollectionChanged += contr.DragItemsSource_CollectionChanged; }
            }
        }

        /// <summary>
        /// Copies removals and inserts of item controls back to the source collection. The
        /// collection is typed dynamic, so its runtime type must offer Remove and Insert(int,
        /// item). Reset events carry no items and are not copied back.
        /// </summary>
        private void DragItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (DataContextSource != null && !string.IsNullOrWhiteSpace(ItemsSourceName))
            {
                System.Reflection.PropertyInfo pi = DataContextSource.GetType().GetProperty(ItemsSourceName);

                if (pi != null)
                {
                    dynamic value = pi.GetValue(DataContextSource, null);

                    // The Any check keeps the sync passes from echoing back. Their removals find
                    // the object already gone from the source.
                    if (e.OldItems != null && e.OldItems.Count > 0)
                    {

                        foreach (ListViewItemDragDropControl item in e.OldItems)
                        {

                            if ((value as IEnumerable<object>).Any(i => i == item.itemObject))
                            {

                                // For an observable source, this Remove raises the source's
                                // CollectionChanged and starts a resync. That resync finds both
                                // lists already matching.
                                value.Remove(item.itemObject);
                            }

                        }
                    }

                    if (e.NewItems != null && e.NewItems.Count > 0)
                    {
                        foreach (ListViewItemDragDropControl item in e.NewItems)
                        {
                            if (!(value as IEnumerable<object>).Any(i => i == item.itemObject))
                            {
                                // Inserts at the control's own index, so source order follows list
                                // order. Example: a control inserted at 2 puts its object at
                                // source index 2.
                                value.Insert(DragItemsSource.IndexOf(item), item.itemObject);
                            }
                        }

                    }
                }
            }
        }

        #endregion

        //Шаблон выбора шаблона данных для элементов листа
        public DataTemplateSelector TemplateSelector
        {
            // Passed to every item through the binding made when the item is created.
            get { return (DataTemplateSelector)GetValue(TemplateSelectorProperty); }
            set { SetValue(TemplateSelectorProperty, value); }
        }
        public static readonly DependencyProperty TemplateSelectorProperty =
            DependencyProperty.Register("TemplateSelector", typeof(DataTemplateSelector), typeof(ListViewDragDropControl), new UIPropertyMetadata(null));

        //Шаблон с данными для элемента контрола перетаскивания
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ListViewDragDropControl), new UIPropertyMetadata(null));

        //Возможность удалять элементы
        public bool CanDeleteItems
        {
            get { return (bool)GetValue(CanDeleteItemsProperty); }
            set { SetValue(CanDeleteItemsProperty, value); }
        }
        /// <summary>
        /// Default is true. It applies only to items that do not implement IDragDropItem.
        /// </summary>
        public static readonly DependencyProperty CanDeleteItemsProperty =
            DependencyProperty.Register("CanDeleteItems", typeof(bool), typeof(ListViewDragDropControl), new UIPropertyMetadata(true));

        //Возможность перетаскивать элементы
        public bool CanDragedItems
        {
            get { return (bool)GetValue(CanDragedItemsProperty); }
            set { SetValue(CanDragedItemsProperty, value); }
        }
        public static readonly DependencyProperty CanDragedItemsProperty =
            DependencyProperty.Register("CanDragedItems", typeof(bool), typeof(ListViewDragDropControl), new UIPropertyMetadata(true));

        //Ориентация панели перетаскивания
        public Orientation OrientationDragList
        {
            get { return (Orientation)GetValue(OrientationDragListProperty); }
            set { SetValue(OrientationDragListProperty, value); }
        }
        /// <summary>
        /// Default is Vertical. It selects whether Grid_PreviewMouseMove compares tops or lefts to
        /// find the drop target.
        /// </summary>
        public static readonly DependencyProperty OrientationDragListProperty =
            DependencyProperty.Register("OrientationDragList", typeof(Orientation), typeof(ListViewDragDropControl), new UIPropertyMetadata(Orientation.Vertical));




        //Перетаскивание элемента как кнопки
        public bool IsDragItemAsButton
        {
            get { return (bool)GetValue(IsDragItemAsButtonProperty); }
            set { SetValue(IsDragItemAsButtonProperty, value); }
        }
        public static readonly DependencyProperty IsDragItemAsButtonProperty =
            DependencyProperty.Register("IsDragItemAsButton", typeof(bool), typeof(ListViewDragDropControl), new UIPropertyMetadata(false));

        //Минимальные отступы элементов
        public Thickness MarginItem
        {
            get { return (Thickness)GetValue(MarginItemProperty); }
            set { SetValue(MarginItemProperty, value); }
        }
        public static readonly DependencyProperty MarginItemProperty =
            DependencyProperty.Register("MarginItem", typeof(Thickness), typeof(ListViewDragDropControl), new UIPropertyMetadata(new Thickness(1,1,1,4)));

        //Есть ли возможность менять размеры items
        public bool CanResizeItems
        {
            get { return (bool)GetValue(CanResizeItemsProperty); }
            set { SetValue(CanResizeItemsProperty, value); }
        }
        public static readonly DependencyProperty CanResizeItemsProperty =
            DependencyProperty.Register("CanResizeItems", typeof(bool), typeof(ListViewDragDropControl), new UIPropertyMetadata(false));

        //Минимальный размер items
        public double MinWidthItems
        {
            get { return (double)GetValue(MinWidthItemsProperty); }
            set { SetValue(MinWidthItemsProperty, value); }
        }
        /// <summary>
        /// Default is NaN. It is bound as MinWidthItem only for items that do not implement
        /// IDragDropItem.
        /// </summary>
        public static readonly DependencyProperty MinWidthItemsProperty =
            DependencyProperty.Register("MinWidthItems", typeof(double), typeof(ListViewDragDropControl), new UIPropertyMetadata(double.NaN));

        //Толщина рамок items
        public Thickness BorderThicknessItems
        {
            get { return (Thickness)GetValue(BorderThicknessItemsProperty); }
            set { SetValue(BorderThicknessItemsProperty, value); }
        }
        /// <summary>
        /// Default is zero. It is bound to the BorderThickness of each item.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessItemsProperty =
            DependencyProperty.Register("BorderThicknessItems", typeof(Thickness), typeof(ListViewDragDropControl), new UIPropertyMetadata(new Thickness(0)));

        //Цвет рамок items
        public Brush BorderBrushItems
        {
            get { return (Brush)GetValue(BorderBrushItemsProperty); }
            set { SetValue(BorderBrushItemsProperty, value); }
        }
        public static readonly DependencyProperty BorderBrushItemsProperty =
            DependencyProperty.Register("BorderBrushItems", typeof(Brush), typeof(ListViewDragDropControl), new UIPropertyMetadata(Brushes.Transparent));
        #endregion

        #region Методы перетаскивания
        /// <summary>
        /// Cursor position inside the dragged item at drag start, in the item's coordinates. It is
        /// (0,0) until the first drag.
        /// </summary>
        Point PosCorrect = new Point();
        /// <summary>
        /// Supplies the PixelSize factor that multiplies every screen coordinate in
        /// GetAbsolutePlacement.
        /// </summary>
        DawHelper dHelper = new DawHelper();
        #region Конструктор
        /// <summary>
        /// The window lookup waits for Loaded, because Window.GetWindow finds no window before the
        /// control has joined a window's tree.
        /// </summary>
        public ListViewDragDropControl()
        {
            this.InitializeComponent();
            // Captured on the thread that creates the control, normally the UI thread.
            // The worker threads post all collection changes back through it.
            syncContext = SynchronizationContext.Current;
            this.Loaded += ListViewDragDropControl_Loaded;
        }

        /// <summary>
        /// If no window is found, _initialized stays false and the next Loaded tries again.
        /// </summary>
        private void ListViewDragDropControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_initialized) { return; }
            // Глобальное окно для основного события полного перетаскивания
            _thisWindow = Window.GetWindow(this);

            if (_thisWindow != null)
            {
                // PreviewMouseUp on the window ends a drag wherever the button is released over
                // the window, not only over the list.
                _thisWindow.PreviewMouseMove += _thisWindow_PreviewMouseMove;
                _thisWindow.MouseLeave += _thisWindow_MouseLeave;
                _thisWindow.Closing += _thisWindow_Closing;
                _thisWindow.PreviewMouseUp += Grid_PreviewMouseUp;
                _initialized = true;
            }
        }

        /// <summary>
        /// Closes any open preview and detaches all four window handlers. It then resets the state
        /// so a later Loaded can hook a window again.
        /// </summary>
        private void _thisWindow_Closing(object sender, CancelEventArgs e)
        {

            DisposeDragView();
            _thisWindow.PreviewMouseMove -= _thisWindow_PreviewMouseMove;
            _thisWindow.MouseLeave -= _thisWindow_MouseLeave;
            _thisWindow.Closing -= _thisWindow_Closing;
            _thisWindow.PreviewMouseUp -= Grid_PreviewMouseUp;

            _thisWindow = null;
            _initialized = false;
        }

        #endregion

        /// <summary>
        /// Item being dragged. It is set by DragCommand and cleared on mouse-up, and every move
        /// handler does nothing while it is null.
        /// </summary>
        private ListViewItemDragDropControl draged { get; set; }
        /// <summary>
        /// Index of the dragged item at drag start. Grid_MouseLeave moves the item back here when
        /// the cursor leaves the list.
        /// </summary>
        private int dragedIdx { get; set; }



        private void InitializeDragView(DrawingImage img)
        {
            // A preview left open by a release outside the window is closed first.
            DisposeDragView();

            // Screen coordinates, scaled by PixelSize, so the preview opens exactly over the item.
            Rect pos = GetAbsolutePlacement(draged, DragList, true);

            // Grab offset inside the item. The mouse-move handler subtracts it so the item stays
            // under the same point of the cursor; the preview starts over the item itself.
            PosCorrect = Mouse.GetPosition(draged);


            // The preview is sized to the snapshot image.
            DragView = new ImgView()
            {
                Width = img.Width,
                Height = img.Height,
                Top = pos.Top,
                Left = pos.Left

            };
            DragView.imgAnimation.Source = img;
            DragView.OpacityView = 0.5d;

            // The preview sits under the cursor, so mouse input often lands on it. It is wired to
            // the same move, leave and release handlers as the host window.
            DragView.PreviewMouseMove += _thisWindow_PreviewMouseMove;
            DragView.MouseLeave += _thisWindow_MouseLeave;
            DragView.PreviewMouseUp += Grid_PreviewMouseUp;
            DragView.MouseLeave += DragView_MouseLeave;
            DragView.imgAnimation.MouseWheel += imgAnimation_MouseWheel;
            DragView.Show();
        }

        /// <summary>
        /// Hides the preview without ending the drag. The next window mouse move sets the opacity
        /// back to 0.5.
        /// </summary>
        private void DragView_MouseLeave(object sender, MouseEventArgs e)
        {
            DragView.OpacityView = 0;
        }


        /// <summary>
        /// Safe to call when no preview exists. Handlers are detached before Close so the closed
        /// preview calls nothing here.
        /// </summary>
        private void DisposeDragView()
        {
            if (DragView != null)
            {

                DragView.PreviewMouseMove -= _thisWindow_PreviewMouseMove;
                DragView.MouseLeave -= _thisWindow_MouseLeave;
                DragView.PreviewMouseUp -= Grid_PreviewMouseUp;
                DragView.MouseLeave -= DragView_MouseLeave;
                DragView.imgAnimation.MouseWheel -= imgAnimation_MouseWheel;
                DragView.Close();
                DragView = null;
            }
        }

        /// <summary>
        /// Each read returns a new command object. Every item binds to it and calls it with itself
        /// as the parameter to start a drag.
        /// </summary>
        public ICommand DragCommand
        {
            get
            {
                return new BaseCommand(
                    x =>
                    {
                        draged = x as ListViewItemDragDropControl;

                        if (draged != null)
                        {
                            dragedIdx = DragItemsSource.IndexOf(draged);
                            // The snapshot becomes the preview's image and sets its size.
                            DrawingImage img = draged.GetVisualControl();
                            InitializeDragView(img);
                        }
                    }, null);
            }
        }

        /// <summary>
        /// Floating preview of the dragged item. Null whenever no preview is shown.
        /// </summary>
        private ImgView DragView { get; set; }


        //Получить позицию элемента на холсте
        public Rect GetAbsolutePlacement(FrameworkElement element, FrameworkElement container = null, bool relativeToScreen = false)
        {
            // PointToScreen throws for a visual with no PresentationSource, so such an element, or
            // a null one, yields Rect.Empty instead.
            if (element != null && PresentationSource.FromVisual(element) != null)
            {
                var absolutePos = element.PointToScreen(new Point(0, 0));
                absolutePos = new Point(absolutePos.X * dHelper.PixelSize, absolutePos.Y * dHelper.PixelSize);
                if (relativeToScreen)
                {
                    return new Rect(absolutePos.X, absolutePos.Y, element.ActualWidth, element.ActualHeight);
                }
                else
                {

                    var containerPos = new Point();
                    if (container == null)
                    { container = Window.GetWindow(element); }

                    // A container with no presentation source keeps origin (0,0), and the result
                    // then equals the element's screen position.
                    if (PresentationSource.FromVisual(container) != null)
                    { containerPos = container.PointToScreen(new Point(0, 0)); }

                    containerPos = new Point(containerPos.X * dHelper.PixelSize, containerPos.Y * dHelper.PixelSize);

                    absolutePos = new Point(absolutePos.X - containerPos.X, absolutePos.Y - containerPos.Y);
                    return new Rect(absolutePos.X, absolutePos.Y, element.ActualWidth, element.ActualHeight);
                }

            }
            return Rect.Empty;
        }

        /// <summary>
        /// Keeps the preview under the cursor and then runs the target search. Outside the allowed
        /// area of the window, the preview is hidden and the item is not reordered.
        /// </summary>
        private void _thisWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {

            if (DragView != null && draged != null)
            {
                DragView.OpacityView = 0.5d;
                Rect posThis = GetAbsolutePlacement(_thisWindow, null, true);

                if (posThis == Rect.Empty)
                { return; }


                Point dragScreen = e.GetPosition(_thisWindow);
                // Example: a window 800 by 600 in size allows cursor x up to 780 and y up to 560.
                // Beyond that, or at negative values, the preview is hidden.
                if (dragScreen.X < 0 || dragScreen.X > posThis.Width - 20 || dragScreen.Y < 0 || dragScreen.Y > posThis.Height - 40)
                {
                    _thisWindow_MouseLeave(sender, e);
                    return;
                }

                // Window origin plus cursor minus grab offset. Example: window at (100,100),
                // cursor (50,60), grab offset (10,5), gives Left 140 and Top 155.
                DragView.Top = posThis.Top + dragScreen.Y - PosCorrect.Y;
                DragView.Left = posThis.Left + dragScreen.X - PosCorrect.X;

                // Called with a null event; Grid_PreviewMouseMove checks for null before marking
                // an event handled.
                Grid_PreviewMouseMove(sender, null);
            }

        }

        /// <summary>
        /// Only the preview's opacity changes; draged stays set, so the drag resumes when the
        /// cursor returns.
        /// </summary>
        private void _thisWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            if (DragView != null)
            {
                DragView.OpacityView = 0;
            }
        }

        #region Перетаскивание

        /// <summary>
        /// Finds the item the cursor has crossed and moves the dragged item to its index. This
        /// handler runs both for list events and from the window move handler.
        /// </summary>
        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (DragView != null && draged != null)
            {
                if (e != null)
                { e.Handled = true; }

                // Position of the dragged item in the list. It tells, for each other item, whether
                // that item lies before or after the dragged one.
                Rect pos = GetAbsolutePlacement(draged, DragList, false);
                if (pos == Rect.Empty) { return; }

                Point screenSpace = Mouse.GetPosition(DragList);


                // A cursor outside the list's bounds leads to Grid_MouseLeave, which may move the
                // item back to its start index.
                if (screenSpace.X < 0 || screenSpace.X > DragList.ActualWidth || screenSpace.Y < 0 || screenSpace.Y > DragList.ActualHeight)
                {
                    Grid_MouseLeave(sender, e);
                    return;
                }

                #region Методы перетаскивания

                // For items after the dragged one, the target becomes the last item whose middle
                // the cursor has passed. For items before it, the first item whose middle lies
                // past the cursor wins and the loop stops. Example: 40-high items A, B (dragged),
                // C, D; cursor at y=130 passes C's middle (100) but not D's (140), so C is chosen.
                ListViewItemDragDropControl find = null;

                foreach (var item in DragList.Items)
                {

                    if (item is ListViewItemDragDropControl && item != draged)
                    {
                        var newItem = item as ListViewItemDragDropControl;

                        if (newItem.CanDragedItem)
                        {
                            Rect posItem = GetAbsolutePlacement(newItem, DragList, false);
                            // One item without a presentation source ends the whole search for
                            // this move.
                            if (posItem == Rect.Empty) { return; }

                            if (OrientationDragList == Orientation.Vertical)
                            {
                                if (pos.Top < posItem.Top)
                                {
                                    if (screenSpace.Y > posItem.Top + posItem.Height / 2)
                                    {
                                        find = newItem;
                                    }
                                }
                                else
                                {
                                    if (screenSpace.Y < posItem.Top + posItem.Height / 2)
                                    {
                                        find = newItem;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (pos.Left < posItem.Left)
                                {
                                    if (screenSpace.X > posItem.Left + posItem.Width / 2)
                                    {
                                        find = newItem;
                                    }
                                }
                                else
                                {
                                    if (screenSpace.X < posItem.Left + posItem.Width / 2)
                                    {
                                        find = newItem;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Dims the dragged item during the drag; mouse-up restores the opacity to 1.
                draged.Opacity = 0.7;

                if (find != null && find != draged)
                {
                    DragJob(draged, DragItemsSource.IndexOf(find));
                }
                #endregion
            }
        }

        /// <summary>
        /// Moves one item to idx. A worker thread runs the remove animation, posts Remove and
        /// Insert to the UI thread, runs the add animation, then posts a height reset. Post is
        /// asynchronous, so IsWork may clear before the posted steps run.
        /// </summary>
        private void DragJob(ListViewItemDragDropControl dragLocal, int idx)
        {

            if (IsWork || dragLocal is null)
                return;
            // IndexOf returns -1 for a target not in DragItemsSource; such a target is treated as
            // index 0.
            if (idx < 0)
            {
                idx = 0;
            }
            IsWork = true;
            new Thread(() =>
            {
                dragLocal.BeginAnimationRemove();
                // idx was taken before the removal. Example: [A,B,C,D], B moved to 3, becomes
                // [A,C,D] and then [A,C,D,B]. Each step fires the write-back handler, so the
                // source sees a remove followed by an insert.
                syncContext.Post((__) =>
                {
                    DragItemsSource.Remove(dragLocal);
                    DragItemsSource.Insert(idx, dragLocal);
                }, null);
                dragLocal.BeginAnimationAdd();

                syncContext.Post((__) =>
                {
                    // Clears the local Height so the item is measured to its content again.
                    dragLocal.Height = double.NaN;
                    dragLocal.ClearValue(FrameworkElement.HeightProperty);
                    dragLocal.InvalidateProperty(FrameworkElement.HeightProperty);
                }, null);
                IsWork = false;
            }).Start();

        }

        /// <summary>
        /// Closes the preview and restores the dragged item. The item keeps whatever position the
        /// last move gave it.
        /// </summary>
        private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (draged != null)
            {
                DisposeDragView();
                if (draged != null)
                { draged.Opacity = 1; }
                draged = null;
            }
        }

        /// <summary>
        /// On leaving the list, waits on a worker thread until no move is running, polling every
        /// 100 ms. It then returns the item to its start index on the UI thread, unless the cursor
        /// is back inside or the item already sits there. If the drag ended meanwhile, draged is
        /// null and DragJob does nothing.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (draged != null)
            {
                new Thread(() =>
                {
                    while (IsWork)
                    {
                        Thread.Sleep(100);
                    }

                    syncContext.Post((__) =>
                    {
                        Point screenSpace = Mouse.GetPosition(DragList);
                        if (screenSpace.X > 0 && screenSpace.X < DragList.ActualWidth && screenSpace.Y > 0 && screenSpace.Y < DragList.ActualHeight)
                        {
                            return;
                        }
                        if (DragList.Items.IndexOf(draged) == dragedIdx)
                        { return; }
                        DragJob(draged, dragedIdx);
                    }, null);

                }).Start();
            }
        }



        /// <summary>
        /// Removing the control fires the write-back handler, which removes its object from the
        /// source collection.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new BaseCommand(
                    x =>
                    {
                        ListViewItemDragDropControl del = x as ListViewItemDragDropControl;
                        if (del != null)
                        { DragItemsSource.Remove(del); }
                    }, null);
            }
        }

        #endregion


        /// <summary>
        /// The preview may cover the list, so wheel turns over it are re-raised on DragList as
        /// PreviewMouseWheel with the same delta.
        /// </summary>
        private void imgAnimation_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //Прокрутка списка при прокрутке в окне анимации перетаскиваемого элемента
            DragList.RaiseEvent(
                   new MouseWheelEventArgs(InputManager.Current.PrimaryMouseDevice, Environment.TickCount, e.Delta) { RoutedEvent = PreviewMouseWheelEvent }
                   );
        }

        //Обновление прокрутки при прокрутке (mouseWheel) списка
        private void DragList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Scrolls a fixed 20 units per wheel event, regardless of the delta size. Example:
            // offset 100 with delta +120 becomes 80, and with delta -120 it becomes 120.
            ListView actualSender = sender as ListView;
            if (actualSender != null)
            {
                var scrl = FindScrollViewer(actualSender);
                if (scrl != null)
                {
                    scrl.ScrollToVerticalOffset(scrl.VerticalOffset + (e.Delta > 0 ? -20 : 20));
                }
            }
        }

        //Поиск контрола ScrollViewer
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            // Depth-first search of the visual tree that checks d itself first. It returns the
            // first ScrollViewer found, or null when there is none.
            if (d is ScrollViewer)
            {
                return d as ScrollViewer;
            }
            else
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
                {
                    var child = FindScrollViewer(VisualTreeHelper.GetChild(d, i));   //recursive call
                    if (child != null)
                    { return child; }
                }
            }
            return null;
        }

        #endregion

    }
}
