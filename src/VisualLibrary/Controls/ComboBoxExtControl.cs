/*
 * Extends ComboBox so that, when AutoWidthToContent is on, it measures every realized item
 * container at unbounded size and stores the widest desired width in MinWidthContent. The
 * measurement runs when the dropdown opens, each time the item container generator changes status,
 * and once on the third LayoutUpdated after the template is applied. The layout handler then
 * unsubscribes itself. Measurement happens only while the generator reports ContainersGenerated,
 * so items without a container add nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace VisualLibrary.Controls
{
    public class ComboBoxExtControl:ComboBox
    {
        public static readonly DependencyProperty MinWidthContentProperty =
            DependencyProperty.Register("MinWidthContent", typeof(double), typeof(ComboBoxExtControl), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty AutoWidthToContentProperty =
            DependencyProperty.Register("AutoWidthToContent", typeof(bool), typeof(ComboBoxExtControl), new UIPropertyMetadata(false));

        public double MinWidthContent
        {
            get { return (double)GetValue(MinWidthContentProperty); }
            set { SetValue(MinWidthContentProperty, value); }
        }

        public bool AutoWidthToContent
        {
            get { return (bool)GetValue(AutoWidthToContentProperty); }
            set { SetValue(AutoWidthToContentProperty, value); }
        }

        public ComboBoxExtControl()
            : this(true)
        {
        }
        /// <summary>
        /// OverrideMetadata may be called only once per type, so the current default style key is
        /// checked first and later instances skip the override.
        /// </summary>
        public ComboBoxExtControl(bool isInitBase) 
        {
            if (isInitBase)
            {
                PropertyMetadata pm = FrameworkElement.DefaultStyleKeyProperty.GetMetadata(typeof(ComboBoxExtControl));
                if (pm.DefaultValue == null || !pm.DefaultValue.Equals(typeof(ComboBoxExtControl)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxExtControl), new FrameworkPropertyMetadata(typeof(ComboBoxExtControl)));
                }
            }
        }
        /// <summary>
        /// Counts LayoutUpdated calls; it is never reset.
        /// </summary>
        private int countLayout = 0;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            DropDownOpened += ComboBoxExtControl_DropDownOpened;
            LayoutUpdated += ComboBoxExtControl_LayoutUpdated;

            ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            ComboBoxExtControl_DropDownOpened(this, new EventArgs());
        }

        private void ComboBoxExtControl_LayoutUpdated(object sender, EventArgs e)
        {
            countLayout++;
            // The first two layout passes only increment the counter; the third detaches this
            // handler and measures once.
            if (countLayout >= 3)
            {
                LayoutUpdated -= ComboBoxExtControl_LayoutUpdated;
                ComboBoxExtControl_DropDownOpened(this, new EventArgs());
            }
        }

        void ComboBoxExtControl_DropDownOpened(object sender, EventArgs e)
        {
            // Before the containers exist, ContainerFromItem would return null for every item, so
            // the whole pass is skipped.
            if (AutoWidthToContent && ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                double maxWidth = 0.0;
                UIElement el;
                {
                    foreach (object item in this.Items)
                    {
                        el = ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                        if (el != null)
                        {
                            // Infinite space lets each container report its natural width,
                            // unclipped by the combo box's own width.
                            el.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            if (maxWidth < el.DesiredSize.Width)
                            {
                                maxWidth = el.DesiredSize.Width;
                            }
                        }
                    }
                }
                // With item widths 80, 120 and 95 the result is 120, and with no realized
                // containers it is 0. SetCurrentValue keeps any binding on the property.
                SetCurrentValue(ComboBoxExtControl.MinWidthContentProperty, maxWidth);
            }
        }
    }
}
