/*
 * A WPF content control that holds a Text value and a ValidationErrorBrush, which defaults to red;
 * both are dependency properties that their wrappers read and write through GetValue and SetValue.
 * When its constructor flag is true, the control makes its own type its default style key, so WPF
 * looks up a style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace VisualLibrary.Controls.DataGridWPF
{
    public class DataGridCellTextControl : ContentControl
    {
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Brush ValidationErrorBrush
        {
            get { return (Brush)GetValue(ValidationErrorBrushProperty); }
            set { SetValue(ValidationErrorBrushProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(DataGridCellTextControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ValidationErrorBrushProperty =
 DependencyProperty.Register("ValidationErrorBrush", typeof(Brush), typeof(DataGridCellTextControl), new UIPropertyMetadata(Brushes.Red));

        public DataGridCellTextControl()
            : this(true)
        {

        }

        /// <summary>
        /// Passing false skips the style-key override, so the default style key metadata stays as
        /// it is.
        /// </summary>
        public DataGridCellTextControl(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata defaultStyleKeyProperty = FrameworkElement.DefaultStyleKeyProperty.GetMetadata(typeof(DataGridCellTextControl));
                // OverrideMetadata throws if called twice for one type, so the first instance
                // registers the key and later instances see it already equal to this type.
                if (defaultStyleKeyProperty.DefaultValue == null || !defaultStyleKeyProperty.DefaultValue.Equals(typeof(DataGridCellTextControl)))
                {
                    DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridCellTextControl), new FrameworkPropertyMetadata(typeof(DataGridCellTextControl)));
                }
            }
        }

        /// <summary>
        /// Adds nothing beyond the base call.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
