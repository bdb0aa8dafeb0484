/*
 * A ListView subclass that mirrors its selection state and its scroll-bar state into bindable
 * dependency properties, and can pass mouse-wheel input on to its parent. OnApplyTemplate finds
 * the inner ScrollViewer, watches its scrollable extents and the SelectedItems property, and
 * subscribes to selection, container-generator and Unloaded events. Each handler ends in
 * CheckScrollVisibility or CheckSelectedItems, which recompute the derived values and write them
 * with SetCurrentValue only when they differ. ReleaseTemplateHandlers undoes exactly that wiring,
 * and after Unloaded the control waits for Loaded to wire itself again, so the two lists of
 * subscriptions must stay in step.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrineLia.SyraRia;

namespace VisualLibrary.Controls
{
	public class ListViewControl : ListView
	{
		/// <summary>
		/// Recomputed by CheckScrollVisibility; SetCurrentValue leaves any binding on the property
		/// in place.
		/// </summary>
		public static readonly DependencyProperty IsVisibleHorizontalScrollProperty = DependencyProperty.Register("IsVisibleHorizontalScroll", typeof(bool), typeof(ListViewControl), new UIPropertyMetadata(false));
		public bool IsVisibleHorizontalScroll
		{
			get
			{
				return (bool)GetValue(IsVisibleHorizontalScrollProperty);
			}
			set
			{
				SetValue(IsVisibleHorizontalScrollProperty, value);
			}
		}

		public static readonly DependencyProperty IsVisibleVerticalScrollProperty = DependencyProperty.Register("IsVisibleVerticalScroll", typeof(bool), typeof(ListViewControl), new UIPropertyMetadata(false));
		public bool IsVisibleVerticalScroll
		{
			get
			{
				return (bool)GetValue(IsVisibleVerticalScrollProperty);
			}
			set
			{
				SetValue(IsVisibleVerticalScrollProperty, value);
			}
		}

		/// <summary>
		/// When true, wheel input on the inner ScrollViewer is also raised on the parent; the
		/// original event is not marked handled, so the list itself still scrolls.
		/// </summary>
		public static readonly DependencyProperty IsRoutedMouseWheelProperty = DependencyProperty.Register("IsRoutedMouseWheel", typeof(bool), typeof(ListViewControl), new UIPropertyMetadata(false));
		public bool IsRoutedMouseWheel
		{
			get { return (bool)GetValue(IsRoutedMouseWheelProperty); }
			set { SetValue(IsRoutedMouseWheelProperty, value); }
		}

		public static readonly DependencyProperty SelectedItemsExtProperty = DependencyProperty.Register("SelectedItemsExt",
		                                                                                                typeof(IList),
		                                                                                                typeof(ListViewControl),
		                                                                                                new UIPropertyMetadata(null, SelectedItemsExtPropertyChange));
		/// <summary>
		/// Holds the control's own SelectedItems collection, so outside code reads the live
		/// selection rather than supplying one.
		/// </summary>
		public IList SelectedItemsExt
		{
			get { return (IList)GetValue(SelectedItemsExtProperty); }
			set { SetValue(SelectedItemsExtProperty, value); }
		}
		/// <summary>
		/// Any value other than the control's SelectedItems, compared by reference, is replaced
		/// with it; the replacement re-enters this callback, finds the two equal and stops there.
		/// </summary>
		private static void SelectedItemsExtPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as ListViewControl;
			if (control != null)
			{
				if(control.SelectedItems != control.SelectedItemsExt)
					control.SetCurrentValue(SelectedItemsExtProperty, control.SelectedItems);
			}
		}

		public static readonly DependencyProperty SelectedItemExtProperty = DependencyProperty.Register("SelectedItemExt", typeof(object), typeof(ListViewControl), new UIPropertyMetadata(null));
		/// <summary>
		/// Mirrors SelectedItem in one direction only: setting it from outside selects nothing,
		/// because no change callback is registered.
		/// </summary>
		public object SelectedItemExt
		{
			get { return GetValue(SelectedItemExtProperty); }
			set { SetValue(SelectedItemExtProperty, value); }
		}

		public static readonly DependencyProperty IsSelectedAnyProperty = DependencyProperty.Register("IsSelectedAny", typeof(bool), typeof(ListViewControl), new UIPropertyMetadata(false));
		public bool IsSelectedAny
		{
			get { return (bool)GetValue(IsSelectedAnyProperty); }
			set { SetValue(IsSelectedAnyProperty, value); }
		}
		public static readonly DependencyProperty IsSelectedAllProperty = DependencyProperty.Register("IsSelectedAll", typeof(bool), typeof(ListViewControl), new UIPropertyMetadata(false));
		public bool IsSelectedAll
		{
			get { return (bool)GetValue(IsSelectedAllProperty); }
			set { SetValue(IsSelectedAllProperty, value); }
		}
		public static readonly DependencyProperty IsSelectedFirstProperty = DependencyProperty.Register("IsSelectedFirst", typeof(bool), typeof(ListViewControl), new UIPropertyMetadata(false));
		public bool IsSelectedFirst
		{
			get { return (bool)GetValue(IsSelectedFirstProperty); }
			set { SetValue(IsSelectedFirstProperty, value); }
		}
		public static readonly DependencyProperty IsSelectedLastProperty = DependencyProperty.Register("IsSelectedLast", typeof(bool), typeof(ListViewControl), new UIPropertyMetadata(false));
		public bool IsSelectedLast
		{
			get { return (bool)GetValue(IsSelectedLastProperty); }
			set { SetValue(IsSelectedLastProperty, value); }
		}

		public static readonly DependencyProperty SelectedCountProperty = DependencyProperty.Register("SelectedCount", typeof(int), typeof(ListViewControl), new UIPropertyMetadata(0));
		public int SelectedCount
		{
			get { return (int)GetValue(SelectedCountProperty); }
			set { SetValue(SelectedCountProperty, value); }
		}

		/// <summary>
		/// Invoked on every SelectionChanged, after CheckSelectedItems has refreshed the flags, so
		/// the callback sees current values.
		/// </summary>
		public static readonly DependencyProperty ActionSelectedChangedProperty = DependencyProperty.Register("ActionSelectedChanged", typeof(Action), typeof(ListViewControl), new UIPropertyMetadata());
		public Action ActionSelectedChanged
		{
			get { return (Action)GetValue(ActionSelectedChangedProperty); }
			set { SetValue(ActionSelectedChangedProperty, value); }
		}

		/// <summary>
		/// A bar counts as visible only if there is something to scroll and its visibility is Auto
		/// or Visible; for example ScrollableWidth 0 with Visible gives false. Before a viewer is
		/// found this does nothing.
		/// </summary>
		void CheckScrollVisibility()
		{
			if (scroll != null)
			{
				//проверка видимости горизонтальной Скроллбар
				bool val = scroll.ScrollableWidth > 0 && scroll.HorizontalScrollBarVisibility != ScrollBarVisibility.Hidden && scroll.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
				if (val != IsVisibleHorizontalScroll)
					SetCurrentValue(IsVisibleHorizontalScrollProperty, val);

				//проверка видимости вертикальной Скроллбар
				val = scroll.ScrollableHeight > 0 && scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Hidden && scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled;
				if (val != IsVisibleVerticalScroll)
					SetCurrentValue(IsVisibleVerticalScrollProperty, val);
			}
		}

		void CheckSelectedItems()
		{
			// SelectedItemExt is updated even when SelectedItems is null and the method returns
			// early below.
			if (SelectedItemExt != SelectedItem)
				SetCurrentValue(SelectedItemExtProperty, SelectedItem);

			if (SelectedItems == null)
				return;

			if (SelectedCount != SelectedItems.Count)
				SetCurrentValue(SelectedCountProperty, SelectedItems.Count);

			//проверка выбраны ли елементы вообще
			bool val = SelectedItem != null || SelectedItems.Count > 0;
			if (val != IsSelectedAny)
				SetCurrentValue(IsSelectedAnyProperty, val);

			//проверка выбранны ли все елементы
			val = Items.Count > 0 && SelectedItems.Count == Items.Count;
			if (val != IsSelectedAll)
				SetCurrentValue(IsSelectedAllProperty, val);

			//проверка выбранны ли первый елемент
			ListViewItem listViewItem = null;
			// Reads IsSelectedAny just written above, so this step must stay after that one.
			val = IsSelectedAny;
			if (val)
			{
				try
				{
					// ContainerFromIndex returns null for items whose container is not generated,
					// such as virtualized rows, and the flag is then false even if the item is
					// selected; the StatusChanged handler reruns this check once containers exist.
					listViewItem = ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
				}
				catch (Exception)
				{
					listViewItem = null;
				}
				val = listViewItem != null && listViewItem.IsSelected;
			}
			if (val != IsSelectedFirst)
				SetCurrentValue(IsSelectedFirstProperty, val);

			//проверка выбранны ли последний елемент
			val = IsSelectedAny;
			if (val)
			{
				try
				{
					listViewItem = ItemContainerGenerator.ContainerFromIndex(Items.Count - 1) as ListViewItem;
				}
				catch (Exception)
				{
					listViewItem = null;
				}
				val = listViewItem != null && listViewItem.IsSelected;
			}
			if (val != IsSelectedLast)
				SetCurrentValue(IsSelectedLastProperty, val);
		}

		/// <summary>
		/// Set by OnApplyTemplate and never cleared; ReleaseTemplateHandlers relies on it still
		/// pointing at the viewer that was wired.
		/// </summary>
		ScrollViewer scroll = null;
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// What an earlier template wired is released first, so handlers never pile up.
			ReleaseTemplateHandlers();

			// If no ScrollViewer is found, the scroll flags keep their last values and wheel
			// forwarding stays off.
			scroll = this.Descendants<ScrollViewer>().FirstOrDefault();
			if (scroll != null)
			{
				var notifyScrollableHeight = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableHeightProperty, typeof(ScrollViewer));
				notifyScrollableHeight.AddValueChanged(scroll, OnScrollableHeightPropertyChanged);
				var notifyScrollableWidth = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableWidthProperty, typeof(ScrollViewer));
				notifyScrollableWidth.AddValueChanged(scroll, OnScrollableWidthPropertyChanged);
				// Value-changed notifications report only later changes, so the starting state is
				// computed here.
				CheckScrollVisibility();
				scroll.PreviewMouseWheel += Scroll_PreviewMouseWheel;
			}

			// Seeds the property with the live collection before the change notification below is
			// hooked.
			SetCurrentValue(SelectedItemsExtProperty, SelectedItems);

			var notifySelectedItems = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ListBox.SelectedItemsProperty, typeof(ListView));
			notifySelectedItems.AddValueChanged(this, OnSelectedItemsPropertyChanged);

			SelectionChanged += ListViewControl_SelectionChanged;
			ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
			Unloaded += ListViewControl_Unloaded;
		}

		/// <summary>
		/// Out of the tree the control lets go of its viewer and of the static descriptor table,
		/// which would keep both alive; loaded again, it wires them anew and rereads the selection.
		/// </summary>
		void ListViewControl_Unloaded(object sender, RoutedEventArgs e)
		{
			ReleaseTemplateHandlers();
			Loaded += ListViewControl_Loaded;
		}

		void ListViewControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes itself first so that each reload wires the handlers once.
			Loaded -= ListViewControl_Loaded;
			// Called directly, not through template application, so it rescans for the viewer and
			// subscribes again, including to Unloaded.
			OnApplyTemplate();
			// Selection changes made while unloaded went unobserved, so the flags are recomputed
			// now.
			CheckSelectedItems();
		}

		private void ReleaseTemplateHandlers()
		{
			if (scroll != null)
			{
				// RemoveValueChanged must receive the same component and handler that were passed
				// to AddValueChanged.
				System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableHeightProperty, typeof(ScrollViewer)).RemoveValueChanged(scroll, OnScrollableHeightPropertyChanged);
				System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ScrollableWidthProperty, typeof(ScrollViewer)).RemoveValueChanged(scroll, OnScrollableWidthPropertyChanged);
				scroll.PreviewMouseWheel -= Scroll_PreviewMouseWheel;
			}
			System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ListBox.SelectedItemsProperty, typeof(ListView)).RemoveValueChanged(this, OnSelectedItemsPropertyChanged);
			SelectionChanged -= ListViewControl_SelectionChanged;
			ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
			Unloaded -= ListViewControl_Unloaded;
		}

		void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			CheckSelectedItems();
		}

		void ListViewControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			CheckSelectedItems();
			if (ActionSelectedChanged != null)
				ActionSelectedChanged();
		}

		void OnSelectedItemsPropertyChanged(object sender, EventArgs e)
		{
			SetCurrentValue(SelectedItemsExtProperty, SelectedItems);
		}

		/// <summary>
		/// Re-raises the wheel event on the logical parent with the same device, timestamp and
		/// delta; a parent that is null or not a UIElement gets nothing.
		/// </summary>
		void Scroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (IsRoutedMouseWheel)
			{
				var parent = Parent as UIElement;
				if (parent != null)
				{
					var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
					eventArg.RoutedEvent = MouseWheelEvent;
					eventArg.Source = parent;
					parent.RaiseEvent(eventArg);
				}
			}
		}

		/// <summary>
		/// Width and height changes both trigger the full check, since either bar can change on its
		/// own.
		/// </summary>
		void OnScrollableWidthPropertyChanged(object sender, EventArgs e)
		{
			CheckScrollVisibility();
		}
		void OnScrollableHeightPropertyChanged(object sender, EventArgs e)
		{
			CheckScrollVisibility();
		}
	}
}
