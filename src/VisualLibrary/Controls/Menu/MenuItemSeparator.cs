/*
 * ContentControl with no members of its own beyond registering its own type as the default style
 * key. Its look comes entirely from the style found under the MenuItemSeparator key.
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
    public class MenuItemSeparator : ContentControl
    {
        public MenuItemSeparator()
            : this(true)
        {

        }
        public MenuItemSeparator(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata metadata = FrameworkElement.DefaultStyleKeyProperty.GetMetadata
                        (typeof(MenuItemSeparator));

                // The once-per-type guard again: later instances see the overridden default and
                // skip OverrideMetadata.
                if (metadata.DefaultValue == null ||
                    !metadata.DefaultValue.Equals(typeof(MenuItemSeparator)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                        typeof(MenuItemSeparator),
                        new FrameworkPropertyMetadata(typeof(MenuItemSeparator)));
                }
            }


        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }}
