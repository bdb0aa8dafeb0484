/*
 * A list item control whose code-behind starts drag commands, resizes its width and animates its
 * adding and removal. Pressing the button wired to Button_PreviewMouseDown runs DragCommand with
 * the control itself. A single left click on the sizing button records the start width and cursor
 * position and starts the mouse hook; each hooked move then sets WidthItem, and a left button up
 * stops the hook, while a double click applies ActualAutoWidthItem instead. BeginAnimationAdd and
 * BeginAnimationRemove run a MaxHeight storyboard on the UI context captured at construction and
 * block their caller until it ends.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using BrineLia;

namespace VisualLibrary.Controls.ListViewDragDrop.ViewElements
{
    /// <summary>
    /// Логика взаимодействия для ListViewItemDragDropControl.xaml
    /// </summary>
    public partial class ListViewItemDragDropControl : UserControl
    {
        /// <summary>
        /// Executed with this control as its parameter when the drag button is pressed, but only
        /// while CanDragedItem is true and CanExecute(this) returns true.
        /// </summary>
        public static readonly DependencyProperty DragCommandProperty = DependencyProperty.Register("DragCommand", typeof(System.Windows.Input.ICommand), typeof(ListViewItemDragDropControl));

        public System.Windows.Input.ICommand DragCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DragCommandProperty); }
            set { SetValue(DragCommandProperty, value); }
        }

        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(System.Windows.Input.ICommand), typeof(ListViewItemDragDropControl)); 

        public System.Windows.Input.ICommand DeleteCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }


        public static readonly DependencyProperty itemObjectProperty = DependencyProperty.Register("itemObject", typeof(object), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(null));

        public object itemObject
        {
            get { return GetValue(itemObjectProperty); }
            set { SetValue(itemObjectProperty, value); }
        }

        public static readonly DependencyProperty TemplateSelectorProperty = DependencyProperty.Register("TemplateSelector", typeof(System.Windows.Controls.DataTemplateSelector), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(null));

        public System.Windows.Controls.DataTemplateSelector TemplateSelector
        {
            get { return (System.Windows.Controls.DataTemplateSelector)GetValue(TemplateSelectorProperty); }
            set { SetValue(TemplateSelectorProperty, value); }
        }

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(null));

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty IsDragedProperty = DependencyProperty.Register("IsDraged", typeof(bool), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(false, IsDragedPropertyChanged));

        public bool IsDraged
        {
            get { return (bool)GetValue(IsDragedProperty); }
            set { SetValue(IsDragedProperty, value); }
        }

        static void IsDragedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ListViewItemDragDropControl;
            
        }

        public static readonly DependencyProperty CanDeleteItemProperty = DependencyProperty.Register("CanDeleteItem", typeof(bool), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(true));

        public bool CanDeleteItem
        {
            get { return (bool)GetValue(CanDeleteItemProperty); }
            set { SetValue(CanDeleteItemProperty, value); }
        }

        /// <summary>
        /// Defaults to true; when false, pressing the drag button leaves DragCommand unexecuted.
        /// </summary>
        public static readonly DependencyProperty CanDragedItemProperty = DependencyProperty.Register("CanDragedItem", typeof(bool), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(true));

        public bool CanDragedItem
        {
            get { return (bool)GetValue(CanDragedItemProperty); }
            set { SetValue(CanDragedItemProperty, value); }
        }

        public static readonly DependencyProperty IsDragItemAsButtonProperty = DependencyProperty.Register("IsDragItemAsButton", typeof(bool), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(false));

        public bool IsDragItemAsButton
        {
            get { return (bool)GetValue(IsDragItemAsButtonProperty); }
            set { SetValue(IsDragItemAsButtonProperty, value); }
        }

        
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(null));
        

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        
        public static readonly DependencyProperty CanResizeItemProperty = DependencyProperty.Register("CanResizeItem", typeof(bool), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(false));

        public bool CanResizeItem
        {
            get { return (bool)GetValue(CanResizeItemProperty); }
            set { SetValue(CanResizeItemProperty, value); }
        }

        /// <summary>
        /// Lower bound for every width the resize code writes; the default NaN and any infinity are
        /// treated as 0, so no bound applies.
        /// </summary>
        public static readonly DependencyProperty MinWidthItemProperty = DependencyProperty.Register("MinWidthItem", typeof(double), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(double.NaN));

        public double MinWidthItem
        {
            get { return (double)GetValue(MinWidthItemProperty); }
            set { SetValue(MinWidthItemProperty, value); }
        }

        /// <summary>
        /// The resize code sets this through SetCurrentValue, which changes the effective value
        /// without discarding a binding or style that supplies it.
        /// </summary>
        public static readonly DependencyProperty WidthItemProperty = DependencyProperty.Register("WidthItem", typeof(double), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(double.NaN));

        public double WidthItem
        {
            get { return (double)GetValue(WidthItemProperty); }
            set { SetValue(WidthItemProperty, value); }
        }

        /// <summary>
        /// Called on a double click of the sizing button to get the width to apply; while it is
        /// null, a double click leaves WidthItem unchanged.
        /// </summary>
        public static readonly DependencyProperty ActualAutoWidthItemProperty = DependencyProperty.Register("ActualAutoWidthItem", typeof(Func<double>), typeof(ListViewItemDragDropControl), new UIPropertyMetadata(null));


        public Func<double> ActualAutoWidthItem
        {
            get { return (Func<double>)GetValue(ActualAutoWidthItemProperty); }
            set { SetValue(ActualAutoWidthItemProperty, value); }
        }

        public bool IsMouseMove { get; set; }

        /// <summary>
        /// Captured in the constructor and used by both animation methods to run storyboard work on
        /// the creating thread, so the control must be created on a thread with a current
        /// SynchronizationContext, such as the WPF UI thread.
        /// </summary>
        SynchronizationContext syncContext { get; set; }

        public ListViewItemDragDropControl()
        {
            this.InitializeComponent();
            syncContext = SynchronizationContext.Current;
            // One hook per control, subscribed once here; StartResize starts it, and a left button
            // up ends each resize by stopping it.
            _mouseHook = new global::BrineLia.MouseHookAction();
            _mouseHook.MouseAction += new MouseHookEventHandler(_mouseHook_MouseAction);
        }   

        /// <summary>
        /// Storyboard started by the latest animation call, kept so that the next call can stop it.
        /// </summary>
        Storyboard storyboard;
        /// <summary>
        /// Releases the caller waiting on the current storyboard.
        /// </summary>
        Action storyboardDone;
        /// <summary>
        /// Collapses the control by animating MaxHeight from its current ActualHeight to 0 over 0.1
        /// seconds, then blocks the calling thread in 100 ms sleeps until the storyboard completes
        /// or a later animation call stops it. It must be called off the UI thread: the posted work
        /// runs on that thread, so sleeping there would wait forever.
        /// </summary>
        public void BeginAnimationRemove()
        {
            // Captured by the posted work, the Completed handler and storyboardDone, so either
            // finishing or being stopped releases the wait below.
            var result = false;
            syncContext.Post((_) =>
            {
                if (storyboard != null)
                {
                    // Stop any running add or remove animation first, so two storyboards never
                    // animate MaxHeight at once. A stopped storyboard raises no Completed, so its
                    // caller is released here.
                    storyboard.Stop();
                    storyboardDone?.Invoke();
                }
                storyboard = new Storyboard();
                // Captures this call's result, so a later call that stops this storyboard sets it
                // and ends this call's loop.
                storyboardDone = () => result = true;
                var maxHeightAnimation = new DoubleAnimation(this.ActualHeight, 0, new Duration(TimeSpan.FromSeconds(0.1)));
                Storyboard.SetTargetProperty(maxHeightAnimation, new PropertyPath(MaxHeightProperty));
                storyboard.Children.Add(maxHeightAnimation);
                storyboard.Completed += (obj, args) =>
                {
                    result = true;
                };
                storyboard.Begin(this);

            }, null);

            while (!result)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Expands the control by animating MaxHeight from 0 to Double.MaxValue over 0.1 seconds,
        /// with the same stopping, waiting and thread rules as BeginAnimationRemove.
        /// </summary>
        public void BeginAnimationAdd()
        {
            var result = false;
            syncContext.Post((_) =>
            {
                if (storyboard != null)
                {
                    storyboard.Stop();
                    storyboardDone?.Invoke();
                }
                storyboard = new Storyboard();
                storyboardDone = () => result = true;
                // Ending at Double.MaxValue instead of a measured height leaves the content to
                // size itself; the linear animation passes any real height almost at once and
                // holds the end value afterwards.
                var maxHeightAnimation = new DoubleAnimation(0, Double.MaxValue, new Duration(TimeSpan.FromSeconds(0.1)));
                Storyboard.SetTargetProperty(maxHeightAnimation, new PropertyPath(MaxHeightProperty));
                storyboard.Children.Add(maxHeightAnimation);
                storyboard.Completed += (obj, args) =>
                {
                    result = true;
                };
                storyboard.Begin(this);

            }, null);
            
            while (!result)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Renders the control at 96 DPI into a Pbgra32 bitmap of its ActualWidth and ActualHeight
        /// truncated to whole pixels, passes it through PNG encoding into a BitmapImage and returns
        /// it as a DrawingImage; the control needs a laid-out size of at least one pixel each way.
        /// </summary>
        public DrawingImage GetVisualControl()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)this.ActualWidth, (int)this.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            var bitmapEncoder = new PngBitmapEncoder();
            var bitmapImage = new BitmapImage();
            bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                bitmapEncoder.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);
                bitmapImage.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream may be disposed
                // when the using block ends.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
            }
            // A frozen image is read-only and may be used from other threads.
            bitmapImage.Freeze();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawImage(bitmapImage, new Rect(0, 0, bitmapImage.Width, bitmapImage.Height));
            }

            return new DrawingImage(drawingVisual.Drawing);
        }
        
        #region ResizeItem
        /// <summary>
        /// Width and cursor position taken when a resize starts; every hooked move measures the new
        /// width from these two.
        /// </summary>
        double _actualWidth;
        POINT _startMousePoint = default(POINT);

        void StartResize()
        {
            this._actualWidth = this.ActualWidth;
            this._startMousePoint = MouseHook.GetMousePosition();
            _mouseHook.Start(false);
        }
                
        void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CanDragedItem)
            {
                if (DragCommand != null && DragCommand.CanExecute(this))
                {
                    DragCommand.Execute(this);
                }
            }           
        }

        /// <summary>
        /// Handles hooked mouse messages during a resize: a left button up ends it, moves set the
        /// width, and other messages are ignored.
        /// </summary>
        void _mouseHook_MouseAction(object sender, MouseHookEventArgs e)
        {
            if (e.Msg == MouseMessages.WM_LBUTTONUP)
            {
                _mouseHook.stop();
            }
            else if (e.Msg == MouseMessages.WM_MOUSEMOVE)
            {
                double minWidth = MinWidthItem;

                if (double.IsNaN(minWidth) || double.IsInfinity(minWidth) )
                {
                    minWidth = 0;
                }

                double realNewWidth = 0;
                // Example: starting at width 120 with the cursor at X 300, a move to X 340 sets
                // WidthItem to 160, and a move to X 200 gives 20, which is raised to MinWidthItem
                // if that is larger, such as 50.
                realNewWidth = _actualWidth + e.Position.X - _startMousePoint.X;

                if (realNewWidth < minWidth)
                {
                    realNewWidth = minWidth;
                }
                this.SetCurrentValue(WidthItemProperty, realNewWidth);
            }
        }
        
        MouseHookAction _mouseHook;
        #endregion

        /// <summary>
        /// Reacts only to left button presses: a ClickCount of 1 starts a drag resize, and any
        /// higher count applies ActualAutoWidthItem, raised to MinWidthItem when smaller, so 30
        /// becomes 50 with a minimum of 50.
        /// </summary>
        private void ButtonSizeRight_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.ClickCount == 1)
                {
                    StartResize();
                }
                else
                {
                    if (ActualAutoWidthItem != null)
                    {
                        var newAutovalue = ActualAutoWidthItem();

                        double minWidth = MinWidthItem;

                        if (double.IsNaN(minWidth) || double.IsInfinity(minWidth))
                        {
                            minWidth = 0;
                        }

                        if (newAutovalue < minWidth)
                        {
                            newAutovalue = minWidth;
                        }

                        this.SetCurrentValue(WidthItemProperty, newAutovalue);
                    }
                }
            }           
        }
    }
}
