/*
 * Extends ContentControl so that its template's PART_BorderContent gets its Visibility and Opacity
 * from IsVisibleControl. The values are applied when the template is applied and again each time
 * the control is loaded. True gives a Visible border at opacity 0, and false gives a Collapsed
 * border at opacity 1. IsVisibleControl has no change callback, so a later change to it does not
 * touch the border here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System;

namespace VisualLibrary.Controls
{
     [TemplatePart(Name = BorderContent, Type = typeof(Border))]
    public class VisibilityAnimationContentControl : ContentControl
    {
        private const string BorderContent = "PART_BorderContent";

        /// <summary>
        /// Set by OnApplyTemplate. It stays null when the template has no such part, and both setup
        /// methods then do nothing.
        /// </summary>
        private Border _borderContent = null;

        public static readonly DependencyProperty IsVisibleControlProperty =
            DependencyProperty.Register("IsVisibleControl", typeof(bool), typeof(VisibilityAnimationContentControl), new UIPropertyMetadata(false));

        public bool IsVisibleControl
        {
            get { return (bool)GetValue(IsVisibleControlProperty); }
            set { SetValue(IsVisibleControlProperty, value); }
        }

        public VisibilityAnimationContentControl()
            : this(true)
        {

        }

        /// <summary>
        /// Uses the guarded default-style-key override: OverrideMetadata runs only when the key
        /// isn't already this type, so later instances skip it.
        /// </summary>
        public VisibilityAnimationContentControl(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata pm = FrameworkElement.DefaultStyleKeyProperty.GetMetadata(typeof(VisibilityAnimationContentControl));
                if (pm.DefaultValue == null || !pm.DefaultValue.Equals(typeof(VisibilityAnimationContentControl)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VisibilityAnimationContentControl), new FrameworkPropertyMetadata(typeof(VisibilityAnimationContentControl)));
                }
            }

            // Loaded can fire more than once, for example after the control is re-added to the
            // tree, and each time the border is reset to its starting state.
            Loaded += VisibilityAnimationContentControl_Loaded;
        }

        private void VisibilityAnimationContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_borderContent != null)
            {
                _borderContent.Visibility = IsVisibleControl ? Visibility.Visible : Visibility.Collapsed;
                // Opacity is paired opposite to visibility: the visible case starts fully
                // transparent and the collapsed case fully opaque.
                _borderContent.Opacity = IsVisibleControl ? 0 : 1;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template.FindName looks the part up by name within the template applied to this
            // control.
            _borderContent = Template.FindName(BorderContent, this) as Border;
            if (_borderContent != null)
            {
                _borderContent.Visibility = IsVisibleControl ? Visibility.Visible : Visibility.Collapsed;
                _borderContent.Opacity = IsVisibleControl ? 0 : 1;
            }
        }
    }
}
