/*
 * Picks a DataTemplate for ConditionContent and exposes it as PresenterTemplate, whose setter is
 * private. Changes to ConditionContent, ContentTemplate or ContentTemplateSelector each call
 * UpdateTemplate, which asks ChooseTemplate for a template and stores the result. A set
 * ContentTemplate always wins over the selector. The constructor also makes the control resolve
 * its default style by its own type.
 */
using System;


using System.Windows;

using System.Windows.Threading;



using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Markup;

using System.Runtime;

namespace VisualLibrary.Controls
{
    public class ConditionContentPresenter : Control
    {
        public static readonly DependencyProperty ConditionContentProperty =
            DependencyProperty.Register("ConditionContent",
                typeof(object), typeof(ConditionContentPresenter),
                    new UIPropertyMetadata(null, ConditionContentPropertyChanged)
                );

        public object ConditionContent
        {
            get { return GetValue(ConditionContentProperty); }
            set { SetValue(ConditionContentProperty, value); }
        }

        /// <summary>
        /// All three input callbacks work the same way: the old and new values are ignored, and the
        /// whole selection is redone on the presenter.
        /// </summary>
        static void ConditionContentPropertyChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            ConditionContentPresenter presenter = d as ConditionContentPresenter;

            if (presenter != null)
                presenter.UpdateTemplate();
        }

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate",
                typeof(DataTemplate), typeof(ConditionContentPresenter),
                   new UIPropertyMetadata(null, ContentTemplatePropertyChanged)
                );

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        static void ContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConditionContentPresenter presenter = d as ConditionContentPresenter;

            if (presenter != null)
                presenter.UpdateTemplate();
        }

     
        public static readonly DependencyProperty ContentTemplateSelectorProperty =
        DependencyProperty.Register("ContentTemplateSelector",
            typeof(DataTemplateSelector), typeof(ConditionContentPresenter),
                   new UIPropertyMetadata(null, ContentTemplateSelectorPropertyChanged)
                );
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        static void ContentTemplateSelectorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConditionContentPresenter presenter = d as ConditionContentPresenter;

            if (presenter != null)
                presenter.UpdateTemplate();
        }

        /// <summary>
        /// This is the output of UpdateTemplate, so it has no change callback. It stays null until
        /// one of the three inputs changes, because the constructor does not compute it.
        /// </summary>
        public static readonly DependencyProperty PresenterTemplateProperty = 
            DependencyProperty.Register("PresenterTemplate",
                typeof(DataTemplate), typeof(ConditionContentPresenter),
                       new UIPropertyMetadata(null, null)
                    );

        public DataTemplate PresenterTemplate
        {
            get { return (DataTemplate)GetValue(PresenterTemplateProperty); }
            private set { SetValue(PresenterTemplateProperty, value); }
        }
        public ConditionContentPresenter()
        : this(true)
        {

        }
            /// <summary>
            /// Passing false leaves DefaultStyleKey as inherited.
            /// </summary>
            public ConditionContentPresenter(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata metadata =
                FrameworkElement.DefaultStyleKeyProperty.GetMetadata(typeof(ConditionContentPresenter));

                // OverrideMetadata may be called only once per type. After the first instance sets
                // it, the default equals the type, so later instances skip the call instead of
                // throwing.
                if (metadata.DefaultValue == null ||
                     !metadata.DefaultValue.Equals(typeof(ConditionContentPresenter)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                        typeof(ConditionContentPresenter), new FrameworkPropertyMetadata(
                                                                     typeof(ConditionContentPresenter)));
                }
            }
        }
        /// <summary>
        /// Any exception from the selector or from the set is swallowed, which leaves the previous
        /// PresenterTemplate in place.
        /// </summary>
        private void UpdateTemplate()
        {
            try
            {
                // SetCurrentValue changes the effective value without replacing its value source,
                // so a binding on PresenterTemplate is kept.
                SetCurrentValue(PresenterTemplateProperty, ChooseTemplate());
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Example: with ContentTemplate set to A, A is returned and the selector is never called.
        /// With ContentTemplate null and a selector that returns T for ConditionContent, the result
        /// is T. With neither set, the result is null.
        /// </summary>
        private DataTemplate ChooseTemplate()
        {
            DataTemplate template = null;

            object item = ConditionContent;

            template = ContentTemplate;
            if (template == null && ContentTemplateSelector != null)
            {
                template = ContentTemplateSelector.SelectTemplate(item, this);
            }

            return template;
        }

    }
}
