/*
 * Provides a collapsible settings section: a header area with left, right and stretch slots, and a
 * body border that is shown or hidden according to IsCheckToogle. Clicking the header panel flips
 * IsCheckToogle when the toggle is both visible and enabled. The template's toggle button expands
 * the section when it takes keyboard focus. A coerce callback and the private _isCheckAuto flag
 * work together so that the first change after such an automatic expansion is inverted, which
 * keeps the section open. The body border found in the template is set to match IsCheckToogle both
 * in OnApplyTemplate and again on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using VisualLibrary.Converters;
using System.Windows.Input;

namespace VisualLibrary.Controls
{
  [TemplatePart(Name = "PART_BorderContent", Type = typeof(Border))]
  [TemplatePart(Name = "HeaderPanel", Type = typeof(StackPanel))]
  [TemplatePart(Name = "HeaderRightPanel", Type = typeof(StackPanel))]
  public class ExpandSettingsControl : ContentControl
  {
    /// <summary>
    /// These names are looked up with Template.FindName, so renaming a part in the style needs the
    /// matching constant changed; HeaderRightPanel is declared as a template part but never looked
    /// up here.
    /// </summary>
    private const string NamePanel = "HeaderPanel";
    private const string NameRightPanel = "HeaderRightPanel";
    private const string BorderContent = "PART_BorderContent";
    private const string ToggleButton = "PART_ToggleButton";

    /// <summary>
    /// Body border taken from the template; it stays null until OnApplyTemplate finds it, which is
    /// why the Loaded handler checks it first.
    /// </summary>
    private Border _borderContent;

    #region Properties

    public Thickness MarginContent
    {
      get { return (Thickness)GetValue(MarginContentProperty); }
      set { SetValue(MarginContentProperty, value); }
    }
    /// <summary>
    /// The default margin is 15 left, 5 top, 0 right and 10 bottom.
    /// </summary>
    public static readonly DependencyProperty MarginContentProperty =
      DependencyProperty.Register("MarginContent",
      typeof(Thickness), typeof(ExpandSettingsControl), new UIPropertyMetadata(new Thickness(15, 5, 0, 10)));

    /// <summary>
    /// Set only right after keyboard focus has expanded the section automatically. It is cleared by
    /// the next coercion of IsCheckToogle or when the toggle button loses focus.
    /// </summary>
    private bool _isCheckAuto;

    /// <summary>
    /// Expanded state, false by default; every set passes through IsCheckTooglePropertyCoerce, so
    /// the stored value can be the opposite of the requested one.
    /// </summary>
    public bool IsCheckToogle
    {
      get { return (bool)GetValue(IsCheckToogleProperty); }
      set { SetValue(IsCheckToogleProperty, value); }
    }
    public static readonly DependencyProperty IsCheckToogleProperty =
      DependencyProperty.Register("IsCheckToogle",
      typeof(bool), typeof(ExpandSettingsControl), new UIPropertyMetadata(false, null,
        new CoerceValueCallback(IsCheckTooglePropertyCoerce)));

    /// <summary>
    /// Inverts the incoming value once while _isCheckAuto is set, then clears the flag. For
    /// example, focus expands the section to true and sets the flag. A header click then requests
    /// false, the coercion returns true so the section stays open, and the next click collapses it
    /// normally. The focus handler sets the flag after its own SetCurrentValue, so that set is not
    /// inverted.
    /// </summary>
    private static object IsCheckTooglePropertyCoerce(DependencyObject d, Object baseValue)
    {
      ExpandSettingsControl exp = d as ExpandSettingsControl;

      if (exp != null && exp._isCheckAuto)
      {
        exp._isCheckAuto = false;
        return !(bool)baseValue;
      }

      return baseValue;
    }

    /// <summary>
    /// Together with IsEnabledToggle, this gates header clicks: if either is false, clicking the
    /// header leaves IsCheckToogle unchanged.
    /// </summary>
    public bool IsViewToogle
    {
      get { return (bool)GetValue(IsViewToogleProperty); }
      set { SetValue(IsViewToogleProperty, value); }
    }
    public static readonly DependencyProperty IsViewToogleProperty =
      DependencyProperty.Register("IsViewToogle",
      typeof(bool), typeof(ExpandSettingsControl), new UIPropertyMetadata(true));

    public bool IsEnabledToggle
    {
      get { return (bool)GetValue(IsEnabledToggleProperty); }
      set { SetValue(IsEnabledToggleProperty, value); }
    }
    public static readonly DependencyProperty IsEnabledToggleProperty =
      DependencyProperty.Register("IsEnabledToggle",
      typeof(bool), typeof(ExpandSettingsControl), new UIPropertyMetadata(true));

    public bool IsViewLineHeader
    {
      get { return (bool)GetValue(IsViewLineHeaderProperty); }
      set { SetValue(IsViewLineHeaderProperty, value); }
    }
    public static readonly DependencyProperty IsViewLineHeaderProperty =
      DependencyProperty.Register("IsViewLineHeader",
      typeof(bool), typeof(ExpandSettingsControl), new UIPropertyMetadata(true));

    public bool IsContentEnabled
    {
      get { return (bool)GetValue(IsContentEnabledProperty); }
      set { SetValue(IsContentEnabledProperty, value); }
    }
    public static readonly DependencyProperty IsContentEnabledProperty =
      DependencyProperty.Register("IsContentEnabled",
      typeof(bool), typeof(ExpandSettingsControl), new UIPropertyMetadata(true));


    public object HeaderContent
    {
      get { return GetValue(HeaderContentProperty); }
      set { SetValue(HeaderContentProperty, value); }
    }
    public static readonly DependencyProperty HeaderContentProperty =
      DependencyProperty.Register("HeaderContent",
      typeof(object), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));

    public DataTemplate HeaderContentTemplate
    {
      get { return (DataTemplate)GetValue(HeaderContentTemplateProperty); }
      set { SetValue(HeaderContentTemplateProperty, value); }
    }
    public static readonly DependencyProperty HeaderContentTemplateProperty =
      DependencyProperty.Register("HeaderContentTemplate",
      typeof(DataTemplate), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));

    public DataTemplateSelector HeaderContentTemplateSelector
    {
      get { return (DataTemplateSelector)GetValue(HeaderContentTemplateSelectorProperty); }
      set { SetValue(HeaderContentTemplateSelectorProperty, value); }
    }

    public static readonly DependencyProperty HeaderContentTemplateSelectorProperty =
        DependencyProperty.Register("HeaderContentTemplateSelector",
        typeof(DataTemplateSelector), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));


    public object HeaderRightContent
    {
      get { return GetValue(HeaderRightContentProperty); }
      set { SetValue(HeaderRightContentProperty, value); }
    }
    public static readonly DependencyProperty HeaderRightContentProperty =
      DependencyProperty.Register("HeaderRightContent",
      typeof(object), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));

    public DataTemplate HeaderRightContentTemplate
    {
      get { return (DataTemplate)GetValue(HeaderRightContentTemplateProperty); }
      set { SetValue(HeaderRightContentTemplateProperty, value); }
    }
    public static readonly DependencyProperty HeaderRightContentTemplateProperty =
      DependencyProperty.Register("HeaderRightContentTemplate",
      typeof(DataTemplate), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));

    public DataTemplateSelector HeaderRightContentTemplateSelector
    {
      get { return (DataTemplateSelector)GetValue(HeaderRightContentTemplateSelectorProperty); }
      set { SetValue(HeaderRightContentTemplateSelectorProperty, value); }
    }

    public static readonly DependencyProperty HeaderRightContentTemplateSelectorProperty =
        DependencyProperty.Register("HeaderRightContentTemplateSelector",
        typeof(DataTemplateSelector), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));


    /// <summary>
    /// The metadata default is null, but the constructor fills this slot with a separator border,
    /// so assigning content here replaces that line.
    /// </summary>
    public object HeaderStretchContent
    {
      get { return GetValue(HeaderStretchContentProperty); }
      set { SetValue(HeaderStretchContentProperty, value); }
    }
    public static readonly DependencyProperty HeaderStretchContentProperty =
      DependencyProperty.Register("HeaderStretchContent",
      typeof(object), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));

    public DataTemplate HeaderStretchContentTemplate
    {
      get { return (DataTemplate)GetValue(HeaderStretchContentTemplateProperty); }
      set { SetValue(HeaderStretchContentTemplateProperty, value); }
    }
    public static readonly DependencyProperty HeaderStretchContentTemplateProperty =
      DependencyProperty.Register("HeaderStretchContentTemplate",
      typeof(DataTemplate), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));

    public DataTemplateSelector HeaderStretchContentTemplateSelector
    {
      get { return (DataTemplateSelector)GetValue(HeaderStretchContentTemplateSelectorProperty); }
      set { SetValue(HeaderStretchContentTemplateSelectorProperty, value); }
    }

    public static readonly DependencyProperty HeaderStretchContentTemplateSelectorProperty =
        DependencyProperty.Register("HeaderStretchContentTemplateSelector",
        typeof(DataTemplateSelector), typeof(ExpandSettingsControl), new UIPropertyMetadata(null));
    #endregion

    #region Constructor

    public ExpandSettingsControl()
      : this(true)
    {
    }

    /// <summary>
    /// Passing false skips the DefaultStyleKey override, leaving the style key to a derived type.
    /// </summary>
    public ExpandSettingsControl(bool isInitBase)
    {
      // A one-pixel bottom rule used as the default stretch content. It is shown or collapsed with
      // IsCheckToogle through BoolToCollapsedConverter.
      var b = new Border()
      {
        Padding = new Thickness(1),
        VerticalAlignment = VerticalAlignment.Center,
        Margin = new Thickness(3, 1, 0, 0),
        SnapsToDevicePixels = true,
        BorderBrush = new SolidColorBrush(SystemColors.ControlDarkColor),
      };
      // Path "." on a fixed Thickness(0,0,0,1) source sends that value through
      // ThicknessSizeByDPIAwareConverter, so the line width can follow DPI instead of staying a
      // constant.
      b.SetBinding(Border.BorderThicknessProperty,
        new Binding(".")
        {
          Source = new Thickness(0, 0, 0, 1),
          Converter = new ThicknessSizeByDPIAwareConverter()
        });
      b.SetBinding(Border.VisibilityProperty,
        new Binding("IsCheckToogle")
        {
          Source = this,
          Converter = new BoolToCollapsedConverter()
        });

      // SetCurrentValue leaves the value source unchanged, so a value or binding assigned from
      // XAML still replaces this border.
      SetCurrentValue(HeaderStretchContentProperty, b);

      if (isInitBase)
      {
        // OverrideMetadata throws if it is called twice for the same type. Because this runs in
        // every instance constructor, the metadata is checked first and only the first instance
        // performs the override.
        PropertyMetadata metadata = ExpandSettingsControl.DefaultStyleKeyProperty.GetMetadata(typeof(ExpandSettingsControl));
        if ((metadata.DefaultValue == null) || (!metadata.DefaultValue.Equals(typeof(ExpandSettingsControl))))
          ExpandSettingsControl.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpandSettingsControl),
            new FrameworkPropertyMetadata(typeof(ExpandSettingsControl)));
      }

      this.Loaded += new RoutedEventHandler(ExpandSettingsControl_Loaded);
    }
    #endregion

    /// <summary>
    /// Reapplies the body's state using IsCheckToogle as it stands at load time. Expanded gives
    /// scale 1, Visible and opacity 0; collapsed gives scale 0, Collapsed and opacity 1.
    /// </summary>
    void ExpandSettingsControl_Loaded(object sender, RoutedEventArgs e)
    {
      if (_borderContent != null)
      {
        _borderContent.LayoutTransform = new ScaleTransform(1, IsCheckToogle ? 1 : 0);
        _borderContent.Visibility = IsCheckToogle ? Visibility.Visible : Visibility.Collapsed;
        _borderContent.Opacity = IsCheckToogle ? 0 : 1;
      }
    }

    #region Override Methods

    /// <summary>
    /// Each template application wires header clicks and toggle focus on the new template elements,
    /// and captures the body border before setting its state.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      StackPanel panel = Template.FindName(NamePanel, this) as StackPanel;
      if (panel != null)
        panel.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(PanelCheck_MouseLeftButtonDown);

      _borderContent = Template.FindName(BorderContent, this) as Border;

      if (_borderContent != null)
      {
        _borderContent.LayoutTransform = new ScaleTransform(1, IsCheckToogle ? 1 : 0);
        _borderContent.Visibility = IsCheckToogle ? Visibility.Visible : Visibility.Collapsed;
        _borderContent.Opacity = IsCheckToogle ? 0 : 1;
      }

      var tb = Template.FindName(ToggleButton, this) as System.Windows.Controls.Primitives.ToggleButton;

      tb.GotKeyboardFocus += ToggleButton_GotKeyboardFocus;
      tb.LostKeyboardFocus += ToggleButton_LostKeyboardFocus;
    }

    /// <summary>
    /// Expands the section when the toggle button receives keyboard focus, for example by tabbing.
    /// If the section is already expanded, the flag is cleared so no later set gets inverted.
    /// </summary>
    private void ToggleButton_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      if (!IsCheckToogle)
      {
        SetCurrentValue(IsCheckToogleProperty, true);
        _isCheckAuto = true;
      }
      else
        _isCheckAuto = false;
    }

    /// <summary>
    /// Leaving the button cancels any pending inversion, so tabbing past the toggle does not
    /// swallow a later click.
    /// </summary>
    private void ToggleButton_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      _isCheckAuto = false;
    }

    /// <summary>
    /// The toggle goes through SetCurrentValue, so a binding on IsCheckToogle is kept, and the new
    /// value still passes the coerce callback.
    /// </summary>
    void PanelCheck_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      if (IsViewToogle == true && IsEnabledToggle == true)
        SetCurrentValue(IsCheckToogleProperty, !IsCheckToogle);
    }
    #endregion
  }
}
