/*
 * Attached WPF behaviors, each set on an element in XAML, that work by hooking that element's
 * events or bindings when the property changes. One element's MaxWidth can follow another
 * element's desired width. A TextBox can push each edit through its Text binding, and a bindable
 * HasError can mirror validation state. Mouse wheel input can skip an element, TextBlock text can
 * be recased, and an element's minimum size can grow to its largest actual size. Only the width
 * links share static state, a weak table; the other behaviors keep their state on the element
 * itself, as a stored descriptor or a proxy binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace VisualLibrary.Interaction
{
    /// <summary>
    /// Collection of custom behaviors
    /// </summary>
    public class Behaviors
    {
        #region MaxWidthWithDesiredSizeElement

        /// <summary>
        /// Maps each measured element to the elements whose MaxWidth follows its desired width. A
        /// key exists only while its list is non-empty, and only keys carry the SizeChanged
        /// handler. Keys are held weakly, so a closed window's elements can be collected.
        /// </summary>
        private static ConditionalWeakTable<FrameworkElement, List<FrameworkElement>> MaxWidthWithDesiredSizeElements = new ConditionalWeakTable<FrameworkElement, List<FrameworkElement>>();

        /// <summary>
        /// Set on the element whose MaxWidth should follow; the value is the element that gets
        /// measured. Setting it back to null only unlinks the element.
        /// </summary>
        public static readonly DependencyProperty MaxWidthWithDesiredSizeElementProperty =
            DependencyProperty.RegisterAttached("MaxWidthWithDesiredSizeElement", typeof(FrameworkElement),
                typeof(Behaviors), new UIPropertyMetadata(null, MaxWidthWithDesiredSizeElementPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static FrameworkElement GetMaxWidthWithDesiredSizeElement(FrameworkElement element)
        {
            return (FrameworkElement)element.GetValue(MaxWidthWithDesiredSizeElementProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static void SetMaxWidthWithDesiredSizeElement(FrameworkElement element, FrameworkElement value)
        {
            element.SetValue(MaxWidthWithDesiredSizeElementProperty, value);
        }

        /// <summary>
        /// A source is in at most one list, the one under its old value. It is first removed from
        /// that list, then added under the new value. Removing the last source from a list also
        /// detaches the handler, so no empty list stays registered.
        /// </summary>
        private static void MaxWidthWithDesiredSizeElementPropertyChanged(
            DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var source = depObj as FrameworkElement;
            // Targets that are not FrameworkElements are ignored, so they never enter the table.
            if (source == null) return;

            var oldElement = e.OldValue as FrameworkElement;
            List<FrameworkElement> oldLinks;

            // A null old value means the source was not linked before, so there is nothing to
            // remove.
            if (oldElement != null && MaxWidthWithDesiredSizeElements.TryGetValue(oldElement, out oldLinks))
            {
                oldLinks.Remove(source);
                if (!oldLinks.Any())
                {
                    oldElement.SizeChanged -= MaxWidthWithDesiredSizeElement_SizeChanged;
                    MaxWidthWithDesiredSizeElements.Remove(oldElement);
                }
            }

            // A null or non-FrameworkElement new value stops here, after the unlink above.
            if (!(e.NewValue is FrameworkElement)) return;

            var element = e.NewValue as FrameworkElement;
            List<FrameworkElement> links;
            // The first source for an element creates its list and subscribes. Later sources share
            // both, so one element never gets the handler twice.
            if (!MaxWidthWithDesiredSizeElements.TryGetValue(element, out links))
            {
                element.SizeChanged += MaxWidthWithDesiredSizeElement_SizeChanged;
                links = new List<FrameworkElement>();
                MaxWidthWithDesiredSizeElements.Add(element, links);
            }
            // MaxWidth is not set here; the source first follows on the measured element's next
            // SizeChanged.
            links.Add(source);
        }

        private static void MaxWidthWithDesiredSizeElement_SizeChanged(object sender, EventArgs e)
        {
            var element = sender as FrameworkElement;
            List<FrameworkElement> links;
            if (element == null || !MaxWidthWithDesiredSizeElements.TryGetValue(element, out links)) return;
            // Measuring with unbounded available size gives the width the element would like, not
            // the width it was given. For example, if its content needs 140 but it is laid out at
            // 100, every linked element gets MaxWidth 140.
            element.Measure(new Size(double.MaxValue, double.MaxValue));

            var width = element.DesiredSize.Width;
            // A negative width is clamped to 0 so it is never handed to MaxWidth.
            if (width < 0) width = 0;

            foreach (var link in links)
            {
                link.MaxWidth = width;
            }
        }

        #endregion MaxWidthWithDesiredSizeElement

        #region ApplyTextChangeExplicit

        /// <summary>
        /// When true, every text change in the TextBox is written through its Text binding at once,
        /// not only when the binding's own update trigger fires.
        /// </summary>
        public static readonly DependencyProperty ApplyTextChangeExplicitProperty =
            DependencyProperty.RegisterAttached("ApplyTextChangeExplicit", typeof(bool),
                typeof(Behaviors), new UIPropertyMetadata(false, OnApplyTextChangeExplicitChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetApplyTextChangeExplicit(TextBox element)
        {
            return (bool)element.GetValue(ApplyTextChangeExplicitProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetApplyTextChangeExplicit(TextBox element, bool value)
        {
            element.SetValue(ApplyTextChangeExplicitProperty, value);
        }

        private static void OnApplyTextChangeExplicitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as TextBox;

            if (source == null) return;

            // Remove the handler if it exist to avoid memory leaks
            if ((bool)e.NewValue) source.TextChanged += LoginTxt_TextChanged;
            else source.TextChanged -= LoginTxt_TextChanged;
        }

        /// <summary>
        /// Runs for each TextChanged on a TextBox that has the behavior switched on.
        /// </summary>
        private static void LoginTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null) return;
            var expression = textBox.GetBindingExpression(TextBox.TextProperty);
            // A TextBox whose Text has no binding is left alone.
            if (expression == null) return;
            // UpdateSource writes the text to the source. UpdateTarget then reads the source back,
            // so any change the source makes to the value shows in the box.
            expression.UpdateSource();
            expression.UpdateTarget();
        }

        #endregion ApplyTextChangeExplicit

        #region HasError

        /// <summary>
        /// Bindable mirror of Validation.HasError, which cannot be set. A binding is two-way by
        /// default, so no Mode is needed. The property has no change callback, so starting and
        /// stopping the listening both happen in CoerceHasError.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.RegisterAttached("HasError", typeof(bool),
                typeof(Behaviors), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault , null, CoerceHasError ));
        /// <summary>
        /// Per-element store for the subscribed descriptor. It is non-null exactly while the
        /// element listens to validation changes.
        /// </summary>
        private static readonly DependencyProperty HasErrorDescriptorProperty =
            DependencyProperty.RegisterAttached("HasErrorDescriptor", typeof(DependencyPropertyDescriptor), typeof(Behaviors));
        private static DependencyPropertyDescriptor GetHasErrorDescriptor(DependencyObject d)
        {
            return (DependencyPropertyDescriptor)d.GetValue(HasErrorDescriptorProperty);
        }
        private static void SetHasErrorDescriptor(DependencyObject d, DependencyPropertyDescriptor value)
        {
            d.SetValue(HasErrorDescriptorProperty, value);
        }
        public static bool GetHasError(DependencyObject d)
        {
            return (bool)d.GetValue(HasErrorProperty);
        }
        public static void SetHasError(DependencyObject d, bool value)
        {
            d.SetValue(HasErrorProperty, value);
        }
        /// <summary>
        /// Coercion runs each time the value is evaluated, so it serves as the hook that starts
        /// listening once a binding is present and stops once it is gone.
        /// </summary>
        private static object CoerceHasError(DependencyObject d, object baseValue)
        {
            bool value = (bool)baseValue;
            if (BindingOperations.IsDataBound(d, HasErrorProperty))
            {
                if (GetHasErrorDescriptor(d) == null)
                {
                    // Descriptor for Validation.HasError on the element's concrete type.
                    // AddValueChanged then calls OnHasErrorChanged each time this element's
                    // validation state changes.
                    var Descriptor = DependencyPropertyDescriptor.FromProperty(Validation.HasErrorProperty,
                        d.GetType());
                    Descriptor.AddValueChanged(d, OnHasErrorChanged);
                    SetHasErrorDescriptor(d, Descriptor);
                    // On first subscription the incoming value is replaced with the current
                    // validation state, so the source starts in sync. Later coercions pass the
                    // value through unchanged.
                    value = Validation.GetHasError(d);
                }
            }
            else
            {
                // With no binding left, the subscription is dropped and the store cleared, so a
                // later binding subscribes anew.
                if (GetHasErrorDescriptor(d) != null)
                {
                    var Descriptor = GetHasErrorDescriptor(d);
                    Descriptor.RemoveValueChanged(d, OnHasErrorChanged);
                    SetHasErrorDescriptor(d, null);
                }
            }
            return value;
        }
        private static void OnHasErrorChanged(object sender, EventArgs e)
        {
            DependencyObject d = sender as DependencyObject;
            // Copies the validation state into HasError. Coercion passes it through because a
            // descriptor is stored, and the two-way binding carries it to the source.
            if (d != null) d.SetValue(HasErrorProperty, d.GetValue(Validation.HasErrorProperty));
        }

        #endregion HasError

        #region IgnoreMouseWheel

        /// <summary>
        /// When true, wheel input over the element is handed on to its visual parent instead of
        /// being handled by the element.
        /// </summary>
        public static readonly DependencyProperty IgnoreMouseWheelProperty =
            DependencyProperty.RegisterAttached("IgnoreMouseWheel", typeof(bool), typeof(Behaviors),
                new UIPropertyMetadata(false, OnIgnoreMouseWheelChanged));

        // Get
        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static bool GetIgnoreMouseWheel(UIElement element)
        {
            return (bool)element.GetValue(IgnoreMouseWheelProperty);
        }

        // Set
        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static void SetIgnoreMouseWheel(UIElement element, bool value)
        {
            element.SetValue(IgnoreMouseWheelProperty, value);
        }

        // Attaches or detaches the preview mouse wheel handler depending on the property value.
        private static void OnIgnoreMouseWheelChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // sanity check
            var targetElement = depObj as UIElement;
            if (targetElement == null)
                return;

            // make sure the new value is of type bool
            if (!(e.NewValue is bool))
                return;

            // The callback fires only on an actual change of value, so each false-to-true change
            // adds the handler once.
            if ((bool)e.NewValue)
                targetElement.PreviewMouseWheel += OnPreviewMouseWheel;
            else
                targetElement.PreviewMouseWheel -= OnPreviewMouseWheel;
        }

        // Handle the proxied event we saw in the OnIgnoreMouseWheelChanged method
        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // mark the event as handled, so the control's native MouseWheel event
            // does not fire
            e.Handled = true;

            // create a new MouseWheelEventArgs to represent the one that's firing
            // this one is just like the one that is firing, except we're throwing in
            // our UIElement.MouseWheelEvent for the routed event
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            { RoutedEvent = UIElement.MouseWheelEvent };

            // the sender is our targetElement; the event goes on from its parent, so the
            // element's own wheel handling does not run
            var parent = System.Windows.Media.VisualTreeHelper.GetParent((DependencyObject)sender) as UIElement;
            // An element with no UIElement visual parent, such as a window root, drops the wheel
            // input entirely.
            if (parent != null)
                parent.RaiseEvent(eventArg);
        }

        #endregion IgnoreMouseWheel

        #region CorrectCasing

        /// <summary>
        /// Inherits, so setting it on a container recases every TextBlock below. NotDataBindable,
        /// so it cannot be the target of a binding.
        /// </summary>
        public static readonly DependencyProperty CharacterCasingProperty =
            DependencyProperty.RegisterAttached("CharacterCasing", typeof(CharacterCasing), typeof(Behaviors),
                new FrameworkPropertyMetadata(
                    CharacterCasing.Normal,
                    FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.NotDataBindable,
                    OnCharacterCasingChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static void SetCharacterCasing(DependencyObject element, CharacterCasing value)
        {
            element.SetValue(CharacterCasingProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static CharacterCasing GetCharacterCasing(DependencyObject element)
        {
            return (CharacterCasing)element.GetValue(CharacterCasingProperty);
        }

        /// <summary>
        /// Holds a one-way binding of a TextBlock's own Text, which gives a change notification for
        /// Text without subclassing TextBlock.
        /// </summary>
        private static readonly DependencyProperty TextProxyProperty =
            DependencyProperty.RegisterAttached("TextProxy", typeof(string), typeof(TextBlock),
                new PropertyMetadata(null, OnTextProxyChanged));

        /// <summary>
        /// One shared path object, reused by every proxy binding.
        /// </summary>
        private static readonly PropertyPath TextPropertyPath = new PropertyPath("Text");

        /// <summary>
        /// Only TextBlocks get the proxy binding, and only once; a later change recases the text
        /// the Text binding brings again, or else the text shown. Other elements just pass the
        /// inherited value on.
        /// </summary>
        private static void OnCharacterCasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock != null &&
                BindingOperations.GetBinding(textBlock, TextProxyProperty) == null)
            {
                // From here on, each Text change, whether it comes from a binding or a direct set,
                // reaches OnTextProxyChanged.
                BindingOperations.SetBinding(textBlock, TextProxyProperty,
                    new Binding { Path = TextPropertyPath, RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
            }
            else if (textBlock != null)
            {
                // Example: a TextBlock bound to "abc" and shown as "ABC" switches from Upper to
                // Normal. UpdateTarget brings back "abc", and Normal keeps it. An unbound
                // TextBlock showing "ABC" stays "ABC".
                BindingOperations.GetBindingExpression(textBlock, TextBlock.TextProperty)?.UpdateTarget();
                textBlock.SetCurrentValue(TextBlock.TextProperty, Format(textBlock.Text, GetCharacterCasing(textBlock)));
            }
        }

        private static void OnTextProxyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // SetCurrentValue leaves any binding on Text in place. The recased text comes back
            // through the proxy once more, but formatting it again gives the same string, so the
            // loop ends. With Upper, "ab" becomes "AB"; the proxy then sees "AB", Format returns
            // "AB", and Text does not change again.
            d.SetCurrentValue(TextBlock.TextProperty, Format((string)e.NewValue, GetCharacterCasing(d)));
        }

        private static string Format(string text, CharacterCasing casing)
        {
            // Null and empty text are returned as they are, for every casing.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            switch (casing)
            {
                case CharacterCasing.Normal:
                    return text;
                case CharacterCasing.Lower:
                    // ToLower and ToUpper use the current culture.
                    return text.ToLower();
                case CharacterCasing.Upper:
                    return text.ToUpper();
                // Any value outside the three handled cases, such as an integer cast to the enum,
                // throws.
                default: throw new ArgumentOutOfRangeException("CharacterCasing", casing, null);
            }
        }

        #endregion

        #region ActualSizeUIElementToMin

        /// <summary>
        /// Makes the element's minimum size grow to match its actual size in the chosen dimensions,
        /// so it does not shrink back. None detaches the handler.
        /// </summary>
        public static readonly DependencyProperty ActualSizeUIElementToMinProperty =
            DependencyProperty.RegisterAttached("ActualSizeUIElementToMin", typeof(ESizeToMinType),
                typeof(Behaviors), new UIPropertyMetadata(ESizeToMinType.None, ActualSizeUIElementToMinPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static ESizeToMinType GetActualSizeUIElementToMin(FrameworkElement element)
        {
            return (ESizeToMinType)element.GetValue(ActualSizeUIElementToMinProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static void SetActualSizeUIElementToMin(FrameworkElement element, ESizeToMinType value)
        {
            element.SetValue(ActualSizeUIElementToMinProperty, value);
        }

        private static void ActualSizeUIElementToMinPropertyChanged(
            DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var source = depObj as FrameworkElement;
            if (source == null) return;
            // A null value or a value of another type is treated as None.
            var newValue = (ESizeToMinType)(e.NewValue != null && e.NewValue is ESizeToMinType ? e.NewValue : ESizeToMinType.None);
            if (newValue == ESizeToMinType.None)
                source.SizeChanged -= ActualSizeUIElementToMin_SizeChanged;
            else
                source.SizeChanged += ActualSizeUIElementToMin_SizeChanged;
        }

        private static void ActualSizeUIElementToMin_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                // The mode is read when the event fires, so the handler follows the current
                // setting.
                var value = (ESizeToMinType)element.GetValue(ActualSizeUIElementToMinProperty);
                // A dimension that is not selected, or a MinWidth of NaN or infinity, counts as 0
                // here, so any positive actual size is larger.
                var minWidth = value == ESizeToMinType.Height || double.IsNaN(element.MinWidth) || double.IsInfinity(element.MinWidth) ? 0 : element.MinWidth;
                var minHeight = value == ESizeToMinType.Width || double.IsNaN(element.MinHeight) || double.IsInfinity(element.MinHeight) ? 0 : element.MinHeight;
                // Example: MinWidth 50 and ActualWidth 120 give MinWidth 120, and a later narrower
                // layout still gets 120. The value only ever rises, and SetCurrentValue leaves any
                // MinWidth binding in place.
                if (value == ESizeToMinType.Width || value == ESizeToMinType.WidthHeight)
                    if (minWidth < element.ActualWidth)
                        element.SetCurrentValue(FrameworkElement.MinWidthProperty, element.ActualWidth);
                // Height follows the same rule as width, using MinHeight and ActualHeight.
                if (value == ESizeToMinType.Height || value == ESizeToMinType.WidthHeight)
                    if (minHeight < element.ActualHeight)
                        element.SetCurrentValue(FrameworkElement.MinHeightProperty, element.ActualHeight);
            }
        }

        #endregion ActualSizeUIElementToMin
    }
}
