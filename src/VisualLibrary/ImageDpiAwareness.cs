/*
 * Defines an attached bool, IsActive, and keeps a weak set of the framework elements that have it
 * set to true. It also adds this class as an owner of Image.SourceProperty, with a coerce callback
 * that looks the element up in that set. As written, the coerce callback returns the incoming
 * source unchanged in both branches, and the source-changed callback does nothing. The static
 * constructor registers both properties before any accessor can use them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace VisualLibrary
{
    public class ImageDpiAwareness : DependencyObject
    {
        //
        // attached property
        //

        public static readonly DependencyProperty IsActiveProperty;

        /// <summary>
        /// Both accessors throw ArgumentNullException for a null element instead of returning a
        /// default.
        /// </summary>
        public static bool GetIsActive(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(UIElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(IsActiveProperty, value);
        }

        //
        // property change bookkeeping
        //

        static ConditionalWeakTable<UIElement, object> HookedElements = new ConditionalWeakTable<UIElement, object>();
        /// <summary>
        /// Only FrameworkElements are tracked, so a plain UIElement with IsActive set is ignored.
        /// Because the default is false, this callback runs only when the value actually changes.
        /// </summary>
        static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = d as FrameworkElement;

            if (fe == null)
            {
                return;
            }

            // GetValue inserts an element only when it is absent, so an element appears at most
            // once.
            if (GetIsActive(fe))
            {
                // The table holds its elements weakly, so an element dropped from the tree with
                // IsActive still set can be collected.
                HookedElements.GetValue(fe, _ => null);
            }
            else
            {
                // Removing an element that was never added just returns false.
                HookedElements.Remove(fe);
            }
        }
        static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        //
        // DPI handling
        //

        static DawHelper dawHelper = new DawHelper();
        /// <summary>
        /// Returns baseValue whether or not the element is registered, so the image source is never
        /// altered.
        /// </summary>
        static object CoerceImageSource(DependencyObject d, object baseValue)
        {
            FrameworkElement fe = d as FrameworkElement;

            if (fe == null || !HookedElements.TryGetValue(fe, out _))
            {
                return baseValue;
            }

			return baseValue;
        }

        static ImageDpiAwareness()
        {
            IsActiveProperty = DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(ImageDpiAwareness), new FrameworkPropertyMetadata(false, OnIsActivePropertyChanged));

            // For this owner the default source is an empty BitmapImage, and each value is coerced
            // through CoerceImageSource.
            Image.SourceProperty.AddOwner(typeof(ImageDpiAwareness), new FrameworkPropertyMetadata(new BitmapImage(), OnImageSourceChanged, CoerceImageSource));
        }
    }
}
