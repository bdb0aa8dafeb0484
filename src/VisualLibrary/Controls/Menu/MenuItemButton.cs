/*
 * Button subclass whose only added behaviour is that its default style is looked up under the
 * MenuItemButton type key rather than the inherited one. The check before OverrideMetadata lets
 * only the first construction perform the override.
 */
using System;


using System.Windows;

using System.Windows.Threading;



using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Markup;

using System.Runtime;

namespace VisualLibrary.Controls.Menu
{
    public class MenuItemButton : Button
    {
        public MenuItemButton()
            : this(true)
        {

        }
        /// <summary>
        /// Passing false leaves the default style key unchanged.
        /// </summary>
        public MenuItemButton(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata metadata = FrameworkElement.DefaultStyleKeyProperty.GetMetadata
                        (typeof(MenuItemButton));

                if (metadata.DefaultValue == null ||
                    !metadata.DefaultValue.Equals(typeof(MenuItemButton)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                        typeof(MenuItemButton),
                        new FrameworkPropertyMetadata(typeof(MenuItemButton)));
                }
            }


        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }

}
