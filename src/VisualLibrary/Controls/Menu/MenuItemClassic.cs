/*
 * Content control for a menu row that adds two extra slots, Icon and HotKey, beside the ordinary
 * Content. Each slot has its own template, template selector, and horizontal and vertical
 * alignment, and there are separate paddings for the content and for the hot key. None of these
 * properties has a change callback or is read by code here; they only hold values for the control
 * template to bind to. The constructor makes the control resolve its default style by its own
 * type.
 */
using System;


using System.Windows;

using System.Windows.Threading;

using System.Drawing;


using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Markup;

using System.Runtime;

namespace VisualLibrary.Controls.Menu
{
    public class MenuItemClassic : ContentControl
    {
        /// <summary>
        /// The default is 5 on the left and 0 on the other three sides.
        /// </summary>
        public static readonly DependencyProperty PaddingContentProperty =
            DependencyProperty.Register("PaddingContent",
            typeof(Thickness), typeof(MenuItemClassic),
            new UIPropertyMetadata(new Thickness(5, 0, 0, 0)));
       
        public Thickness PaddingContent
        {
            get
            {
                return (Thickness)GetValue(PaddingContentProperty);
            }
            set
            {
                SetValue(PaddingContentProperty, value);
            }
        }

        /// <summary>
        /// Icon is typed as object, so any content can be supplied; how it is shown depends on the
        /// template that uses IconTemplate and IconTemplateSelector.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(MenuItemClassic),
                    new UIPropertyMetadata(null));
        public object Icon
        {
            get
            {
                return GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        /// <summary>
        /// The template and the selector are stored independently; nothing in this class decides
        /// which one applies when both are set.
        /// </summary>
        public static readonly DependencyProperty IconTemplateProperty =
            DependencyProperty.Register("IconTemplate", typeof(DataTemplate),typeof(MenuItemClassic),
                new UIPropertyMetadata(null)
            );
        public DataTemplate IconTemplate
        {
            get
            {
                return (DataTemplate)GetValue(IconTemplateProperty);
            }
            set
            {
                SetValue(IconTemplateProperty, value);
            }
        }

        /// <summary>
        /// The selector for the icon, exposed next to IconTemplate for the control template to use.
        /// </summary>
        public static readonly DependencyProperty IconTemplateSelectorProperty =
           DependencyProperty.Register("IconTemplateSelector", typeof(DataTemplateSelector), typeof(MenuItemClassic),
            new UIPropertyMetadata(null));

        public DataTemplateSelector IconTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(IconTemplateSelectorProperty);
            }
            set
            {
                SetValue(IconTemplateSelectorProperty, value);
            }
        }
        /// <summary>
        /// By default the icon is centred on both axes.
        /// </summary>
        public static readonly DependencyProperty IconHorizontalAlignmentProperty = 

            DependencyProperty.Register("IconHorizontalAlignment", typeof(HorizontalAlignment), typeof(MenuItemClassic),
                new UIPropertyMetadata(HorizontalAlignment.Center));

        public HorizontalAlignment IconHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(IconHorizontalAlignmentProperty);
            }
            set
            {
                SetValue(IconHorizontalAlignmentProperty, value);
            }
        }

        public static readonly DependencyProperty IconVerticalAlignmentProperty = 

            DependencyProperty.Register("IconVerticalAlignment", typeof(VerticalAlignment), typeof(MenuItemClassic),
                new UIPropertyMetadata(VerticalAlignment.Center));


        public VerticalAlignment IconVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)GetValue(IconVerticalAlignmentProperty);
            }
            set
            {
                SetValue(IconVerticalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// HotKey is an untyped object, so any content can be shown; no key handling is attached to
        /// it here.
        /// </summary>
        public static readonly DependencyProperty HotKeyProperty =
            DependencyProperty.Register("HotKey", typeof(object), typeof(MenuItemClassic),
                new UIPropertyMetadata(null));
        public object HotKey
        {
            get
            {
                return GetValue(HotKeyProperty);
            }
            set
            {
                SetValue(HotKeyProperty, value);
            }
        }

        /// <summary>
        /// The same template and selector pair as for the icon, applied to HotKey.
        /// </summary>
        public static readonly DependencyProperty HotKeyTemplateProperty = 
            DependencyProperty.Register("HotKeyTemplate", typeof(DataTemplate),typeof(MenuItemClassic),
                new UIPropertyMetadata(null)
            );
        public DataTemplate HotKeyTemplate
        {
            get
            {
                return (DataTemplate)GetValue(HotKeyTemplateProperty);
            }
            set
            {
                SetValue(HotKeyTemplateProperty, value);
            }
        }

        public static readonly DependencyProperty HotKeyTemplateSelectorProperty =
           DependencyProperty.Register("HotKeyTemplateSelector", typeof(DataTemplateSelector), typeof(MenuItemClassic),
            new UIPropertyMetadata(null));

        public DataTemplateSelector HotKeyTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(HotKeyTemplateSelectorProperty);
            }
            set
            {
                SetValue(HotKeyTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// By default the hot key sits at the right and is vertically centred.
        /// </summary>
        public static readonly DependencyProperty HotKeyHorizontalAlignmentProperty = 

            DependencyProperty.Register("HotKeyHorizontalAlignment", typeof(HorizontalAlignment), typeof(MenuItemClassic),
                new UIPropertyMetadata(HorizontalAlignment.Right));

        public HorizontalAlignment HotKeyHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)GetValue(HotKeyHorizontalAlignmentProperty);
            }
            set
            {
                SetValue(HotKeyHorizontalAlignmentProperty, value);
            }
        }

        public static readonly DependencyProperty HotKeyVerticalAlignmentProperty = 

            DependencyProperty.Register("HotKeyVerticalAlignment", typeof(VerticalAlignment), typeof(MenuItemClassic),
                new UIPropertyMetadata(VerticalAlignment.Center));


        public VerticalAlignment HotKeyVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)GetValue(HotKeyVerticalAlignmentProperty);
            }
            set
            {
                SetValue(HotKeyVerticalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// The default is 5 on the left and right and 0 above and below, unlike PaddingContent,
        /// which pads only the left.
        /// </summary>
        public static readonly DependencyProperty HotKeyPaddingContentProperty =
            DependencyProperty.Register("HotKeyPaddingContent",
            typeof(Thickness), typeof(MenuItemClassic),
            new UIPropertyMetadata(new Thickness(5, 0, 5, 0)));


        public Thickness HotKeyPaddingContent
        {
            get
            {
                return (Thickness)GetValue(HotKeyPaddingContentProperty);
            }
            set
            {
                SetValue(HotKeyPaddingContentProperty, value);
            }
        }


        /// <summary>
        /// Parameterless constructor that always requests the DefaultStyleKey override.
        /// </summary>
        public MenuItemClassic()
            : this(true)
        {

        }
        /// <summary>
        /// Passing false skips the style key step and leaves the inherited DefaultStyleKey in
        /// effect.
        /// </summary>
        public MenuItemClassic(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata metadata = FrameworkElement.DefaultStyleKeyProperty.GetMetadata
                        (typeof(MenuItemClassic));

                // The override is allowed only once per type. After the first instance sets it,
                // the default equals the type, so later constructions skip the call instead of
                // throwing.
                if (metadata.DefaultValue == null ||
                    !metadata.DefaultValue.Equals(typeof(MenuItemClassic)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                        typeof(MenuItemClassic),
                        new FrameworkPropertyMetadata(typeof(MenuItemClassic)));
                }
            }


        }

        /// <summary>
        /// Adds nothing to the base; no template parts are looked up.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }


    }
}
