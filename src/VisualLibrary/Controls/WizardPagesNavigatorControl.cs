/*
 * Control that holds an IWizardPages object, an item template and an items panel for its control
 * template to use; it has no layout or navigation logic of its own. The change callback for
 * WizardPages does nothing, and ItemTemplate has no callback at all. The items panel defaults to a
 * horizontal StackPanel. The constructor makes the control resolve its default style by its own
 * type.
 */
using System;


using System.Windows;

using System.Windows.Threading;



using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Markup;

using System.Runtime;
using BrineLia;

namespace VisualLibrary.Controls
{
    public class WizardPagesNavigatorControl : Control
    {
        public static readonly DependencyProperty WizardPagesProperty =
            DependencyProperty.Register(
                "WizardPages", typeof(global::BrineLia.IWizardPages), typeof(WizardPagesNavigatorControl),
                    new UIPropertyMetadata(null, WizardPagesPropertyChanged)
                );

        public global::BrineLia.IWizardPages WizardPages
        {
            get { return (global::BrineLia.IWizardPages)GetValue(WizardPagesProperty); }
            set { SetValue(WizardPagesProperty, value); }
        }

        static void WizardPagesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// Null by default. It has no callback, so a change is picked up only through whatever
        /// binds to it.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate",
                typeof(DataTemplate), typeof(WizardPagesNavigatorControl),
                    new UIPropertyMetadata(null, null)
                   );

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// The default ItemsPanelTemplate is created once, when the property is registered, and
        /// becomes the metadata default. Every instance without its own ItemsPanel therefore shares
        /// that one template object.
        /// </summary>
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register(
                   "ItemsPanel",
                   typeof(ItemsPanelTemplate),
                   typeof(WizardPagesNavigatorControl),
                   new UIPropertyMetadata(new ItemsPanelTemplate(DefItemsPanelFactory), null)
                );

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }

        /// <summary>
        /// Each read builds a new factory object describing a StackPanel with Orientation set to
        /// Horizontal.
        /// </summary>
        public static FrameworkElementFactory DefItemsPanelFactory
        {
            get
            {
                FrameworkElementFactory result = new FrameworkElementFactory(typeof(StackPanel));
                result.SetValue(StackPanel.OrientationProperty,Orientation.Horizontal);
                return result;
            }
        }


        public WizardPagesNavigatorControl()
            : this(true)
        {

        }
        /// <summary>
        /// Passing false leaves DefaultStyleKey untouched; passing true runs the same once-per-type
        /// override as the menu and presenter controls.
        /// </summary>
        public WizardPagesNavigatorControl(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata metadata =
                FrameworkElement.DefaultStyleKeyProperty.GetMetadata(typeof(WizardPagesNavigatorControl));

                if (metadata.DefaultValue == null ||
                     !metadata.DefaultValue.Equals(typeof(WizardPagesNavigatorControl)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                        typeof(WizardPagesNavigatorControl), new FrameworkPropertyMetadata(
                                                                     typeof(WizardPagesNavigatorControl)));
                }
            }
        }


    }
}
