/*
 * Defines a content control that serves as a configurable window frame. It stores, as dependency
 * properties, three extra content slots; visibility and enabled flags for minimize, maximize,
 * close, back and go buttons; commands and command parameters for those buttons; background and
 * border brushes; a non-resize border thickness; and two window behaviour flags. None of these
 * properties has a change callback or coercion here, so each one only takes effect through
 * whatever binds to it, such as the control's template. The constructor points the default style
 * key at this type, and OnApplyTemplate adds nothing to the base call.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

namespace VisualLibrary.Controls
{
    /// <summary>
    /// Deriving from ContentControl means the ordinary Content property carries the main body,
    /// while the Panel* properties carry the surrounding slots and button settings.
    /// </summary>
    public class CustomWindowControl : ContentControl
    {

        #region Свойства зависимости

        /// <summary>
        /// PanelLeftAutoContentProperty
        /// </summary>
        public static readonly DependencyProperty PanelLeftAutoContentProperty =
            DependencyProperty.Register("PanelLeftAutoContent",
                                        typeof(Object),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// The wrapper only calls GetValue and SetValue because XAML and bindings write the
        /// dependency property directly and would skip any extra logic placed here; the name string
        /// passed to Register must equal this property name for that to work, and the default is
        /// null.
        /// </summary>
        public object PanelLeftAutoContent
        {
            get
            {
                // Returns the local, styled, bound or default value that WPF resolves for this
                // property on this instance; with nothing set it is null.
                return this.GetValue(PanelLeftAutoContentProperty);
            }
            set
            {
                this.SetValue(PanelLeftAutoContentProperty, value);
            }
        }

        /// <summary>
        /// PanelCenterStretchContentProperty
        /// </summary>
        public static readonly DependencyProperty PanelCenterStretchContentProperty =
            DependencyProperty.Register("PanelCenterStretchContent",
                                        typeof(Object),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// The center slot is stored exactly like the left slot: an untyped object with a null
        /// default, so any element, string or data object can be assigned.
        /// </summary>
        public object PanelCenterStretchContent
        {
            get
            {
                return this.GetValue(PanelCenterStretchContentProperty);
            }
            set
            {
                this.SetValue(PanelCenterStretchContentProperty, value);
            }
        }

        /// <summary>
        /// PanelRightAutoContentProperty
        /// </summary>
        public static readonly DependencyProperty PanelRightAutoContentProperty =
            DependencyProperty.Register("PanelRightAutoContent",
                                        typeof(Object),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// The right slot follows the same pattern; nothing in this class checks or converts what
        /// is put into any of the three slots.
        /// </summary>
        public object PanelRightAutoContent
        {
            get
            {
                return this.GetValue(PanelRightAutoContentProperty);
            }
            set
            {
                this.SetValue(PanelRightAutoContentProperty, value);
            }
        }

        /// <summary>
        /// Visibility is a value type, so with this default of Visible the getter's cast always has
        /// a value to unbox and never sees null.
        /// </summary>
        public static readonly DependencyProperty PanelVisibleMinimizeProperty =
            DependencyProperty.Register("PanelVisibleMinimize",
                                            typeof(Visibility),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(Visibility.Visible ));

        public Visibility PanelVisibleMinimize
        {
            // The cast cannot fail for values set through this property, because the registration
            // restricts the stored type to Visibility.
            get { return (Visibility)GetValue(PanelVisibleMinimizeProperty); }
            set { SetValue(PanelVisibleMinimizeProperty, value); }
        }

        /// <summary>
        /// Enabled defaults to true and is kept apart from PanelVisibleMinimize, so a button can be
        /// visible but disabled, or hidden while still flagged enabled.
        /// </summary>
        public static readonly DependencyProperty PanelIsEnableMinimizeProperty =
            DependencyProperty.Register("PanelIsEnableMinimize",
                                            typeof(bool),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(true));

        public bool PanelIsEnableMinimize
        {
            get { return (bool)GetValue(PanelIsEnableMinimizeProperty); }
            set { SetValue(PanelIsEnableMinimizeProperty, value); }
        }

        /// <summary>
        /// The maximize button settings mirror the minimize pair: Visible by default.
        /// </summary>
        public static readonly DependencyProperty PanelVisibleMaximizeProperty =
            DependencyProperty.Register("PanelVisibleMaximize",
                                            typeof(Visibility),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(Visibility.Visible));

        public Visibility PanelVisibleMaximize
        {
            get { return (Visibility)GetValue(PanelVisibleMaximizeProperty); }
            set { SetValue(PanelVisibleMaximizeProperty, value); }
        }

        /// <summary>
        /// Defaults to true, independent of PanelVisibleMaximize.
        /// </summary>
        public static readonly DependencyProperty PanelIsEnableMaximizeProperty =
            DependencyProperty.Register("PanelIsEnableMaximize",
                                            typeof(bool),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(true));

        public bool PanelIsEnableMaximize
        {
            get { return (bool)GetValue(PanelIsEnableMaximizeProperty); }
            set { SetValue(PanelIsEnableMaximizeProperty, value); }
        }

        /// <summary>
        /// The close button is also shown by default; together with minimize and maximize it forms
        /// the set that starts visible.
        /// </summary>
        public static readonly DependencyProperty PanelVisibleCloseProperty =
            DependencyProperty.Register("PanelVisibleClose",
                                            typeof(Visibility),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(Visibility.Visible));

        public Visibility PanelVisibleClose
        {
            get { return (Visibility)GetValue(PanelVisibleCloseProperty); }
            set { SetValue(PanelVisibleCloseProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the close button starts enabled unless a consumer turns it off.
        /// </summary>
        public static readonly DependencyProperty PanelIsEnableCloseProperty =
            DependencyProperty.Register("PanelIsEnableClose",
                                            typeof(bool),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(true));

        public bool PanelIsEnableClose
        {
            get { return (bool)GetValue(PanelIsEnableCloseProperty); }
            set { SetValue(PanelIsEnableCloseProperty, value); }
        }

        /// <summary>
        /// Unlike minimize, maximize and close, the back button defaults to Collapsed, so it takes
        /// no layout space until a consumer sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty PanelVisibleBackButtonProperty =
            DependencyProperty.Register("PanelVisibleBackButton",
                                        typeof(Visibility),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility PanelVisibleBackButton
        {
            get { return (Visibility)GetValue(PanelVisibleBackButtonProperty); }
            set { SetValue(PanelVisibleBackButtonProperty, value); }
        }

        /// <summary>
        /// The back button's enabled flag still defaults to true, so making it Visible alone is
        /// enough to get an enabled button.
        /// </summary>
        public static readonly DependencyProperty PanelIsEnableBackButtonProperty =
            DependencyProperty.Register("PanelIsEnableBackButton",
                                        typeof(bool),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(true));

        public bool PanelIsEnableBackButton
        {
            get { return (bool)GetValue(PanelIsEnableBackButtonProperty); }
            set { SetValue(PanelIsEnableBackButtonProperty, value); }
        }


        /// <summary>
        /// Registered without metadata, so the default is null: no back command exists until one is
        /// set or bound.
        /// </summary>
        public static readonly DependencyProperty PanelBtnBackCommandProperty =
            DependencyProperty.Register("PanelBtnBackCommand",
                                            typeof(ICommand),
                                            typeof(CustomWindowControl));

        public ICommand PanelBtnBackCommand
        {
            get { return (ICommand)GetValue(PanelBtnBackCommandProperty); }
            set { SetValue(PanelBtnBackCommandProperty, value); }
        }

        /// <summary>
        /// The parameter is stored separately from the command and defaults to null; this class
        /// never passes it anywhere itself.
        /// </summary>
        public static readonly DependencyProperty PanelBtnBackCommandParameterProperty =
            DependencyProperty.Register("PanelBtnBackCommandParameter", typeof(Object),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(null));

        public object PanelBtnBackCommandParameter
        {
            get
            {
                return this.GetValue(PanelBtnBackCommandParameterProperty);
            }
            set
            {
                this.SetValue(PanelBtnBackCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// The go button, like the back button, starts Collapsed and has to be made Visible
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty PanelVisibleGoButtonProperty =
            DependencyProperty.Register("PanelVisibleGoButton",
                                        typeof(Visibility),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility PanelVisibleGoButton
        {
            get { return (Visibility)GetValue(PanelVisibleGoButtonProperty); }
            set { SetValue(PanelVisibleGoButtonProperty, value); }
        }

        /// <summary>
        /// Defaults to true, matching the other enabled flags.
        /// </summary>
        public static readonly DependencyProperty PanelIsEnableGoButtonProperty =
            DependencyProperty.Register("PanelIsEnableGoButton",
                                        typeof(bool),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(true));

        public bool PanelIsEnableGoButton
        {
            get { return (bool)GetValue(PanelIsEnableGoButtonProperty); }
            set { SetValue(PanelIsEnableGoButtonProperty, value); }
        }

        /// <summary>
        /// No metadata means a null default, the same as the back command.
        /// </summary>
        public static readonly DependencyProperty PanelBtnGoCommandProperty =
            DependencyProperty.Register("PanelBtnGoCommand",
                                            typeof(ICommand),
                                            typeof(CustomWindowControl));

        public ICommand PanelBtnGoCommand
        {
            get { return (ICommand)GetValue(PanelBtnGoCommandProperty); }
            set { SetValue(PanelBtnGoCommandProperty, value); }
        }

        /// <summary>
        /// Untyped and null by default, like the back command parameter.
        /// </summary>
        public static readonly DependencyProperty PanelBtnGoCommandParameterProperty =
            DependencyProperty.Register("PanelBtnGoCommandParameter", typeof(Object),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(null));

        public object PanelBtnGoCommandParameter
        {
            get
            {
                return this.GetValue(PanelBtnGoCommandParameterProperty);
            }
            set
            {
                this.SetValue(PanelBtnGoCommandParameterProperty, value);
            }
        }
        /// <summary>
        /// PanelBackgroundProperty
        /// </summary>
        public static readonly DependencyProperty PanelBackgroundProperty =
            DependencyProperty.Register("PanelBackground",
                                            typeof(Brush),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(SystemColors.WindowBrush));

        /// <summary>
        /// The default is SystemColors.WindowBrush as read once when this class's static fields
        /// initialize; that one brush instance is the default for every CustomWindowControl.
        /// </summary>
        public Brush PanelBackground
        {
            get
            {
                return (Brush)GetValue(PanelBackgroundProperty);
            }
            set
            {
                SetValue(PanelBackgroundProperty, value);
            }
        }

        /// <summary>
        /// PanelActiveBorderBrushProperty
        /// </summary>
        public static readonly DependencyProperty PanelActiveBorderBrushProperty =
            DependencyProperty.Register("PanelActiveBorderBrush",
                                            typeof(Brush),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(Brushes.DarkGray));


        /// <summary>
        /// Default DarkGray. Nothing in this class switches between the active and inactive border
        /// brushes; both are plain stored values for a consumer to choose from.
        /// </summary>
        public Brush PanelActiveBorderBrush
        {
            get
            {
                return (Brush)GetValue(PanelActiveBorderBrushProperty);
            }
            set
            {
                SetValue(PanelActiveBorderBrushProperty, value);
            }
        }

        /// <summary>
        /// PanelInactiveBorderBrushProperty
        /// </summary>
        public static readonly DependencyProperty PanelInactiveBorderBrushProperty =
            DependencyProperty.Register("PanelInactiveBorderBrush",
                                            typeof(Brush),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(Brushes.LightGray));

        /// <summary>
        /// Default LightGray, a lighter shade than the active default.
        /// </summary>
        public Brush PanelInactiveBorderBrush
        {
            get
            {
                return (Brush)GetValue(PanelInactiveBorderBrushProperty);
            }
            set
            {
                SetValue(PanelInactiveBorderBrushProperty, value);
            }
        }


        /// <summary>
        /// IsWindowMove
        /// </summary>
        public static readonly DependencyProperty IsWindowMoveProperty =
            DependencyProperty.Register("IsWindowMove",
                                        typeof(bool),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(true));

        /// <summary>
        /// Defaults to true; the class only stores the flag and performs no window dragging of its
        /// own.
        /// </summary>
        public bool IsWindowMove
        {
            get
            {
                return (bool)GetValue(IsWindowMoveProperty);
            }
            set
            {
                SetValue(IsWindowMoveProperty, value);
            }
        }


        /// <summary>
        /// IsHideWithAltTabPanel
        /// </summary>
        public static readonly DependencyProperty IsHideWithAltTabPanelProperty =
            DependencyProperty.Register("IsHideWithAltTabPanel",
                                        typeof(bool),
                                        typeof(CustomWindowControl),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to false; like IsWindowMove it is only stored here and changes no window style
        /// by itself.
        /// </summary>
        public bool IsHideWithAltTabPanel
        {
            get
            {
                return (bool)GetValue(IsHideWithAltTabPanelProperty);
            }
            set
            {
                SetValue(IsHideWithAltTabPanelProperty, value);
            }
        }


        /// <summary>
        /// Buttom command PanelClose
        /// </summary>
        public static readonly DependencyProperty PanelCloseCommandProperty =
            DependencyProperty.Register("PanelCloseCommand", 
                                            typeof(ICommand), 
                                            typeof(CustomWindowControl));

        /// <summary>
        /// Registered without metadata, so it stays null until set or bound.
        /// </summary>
        public ICommand PanelCloseCommand
        {
            get { return (ICommand)GetValue(PanelCloseCommandProperty); }
            set { SetValue(PanelCloseCommandProperty, value); }
        }

        /// <summary>
        /// Buttom command parametr PanelClose
        /// </summary>
        public static readonly DependencyProperty PanelCloseCommandParameterProperty =
            DependencyProperty.Register("PanelCloseCommandParameter", typeof(Object),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(null));

        /// <summary>
        /// Paired with PanelCloseCommand but stored independently, default null.
        /// </summary>
        public object PanelCloseCommandParameter
        {
            get
            {
                return this.GetValue(PanelCloseCommandParameterProperty);
            }
            set
            {
                this.SetValue(PanelCloseCommandParameterProperty, value);
            }
        }
        /// <summary>
        /// Buttom command PanelMinimize
        /// </summary>
        public static readonly DependencyProperty PanelMinimizeCommandProperty =
            DependencyProperty.Register("PanelMinimizeCommand",
                                            typeof(ICommand),
                                            typeof(CustomWindowControl));

        /// <summary>
        /// Null by default, like the other button commands.
        /// </summary>
        public ICommand PanelMinimizeCommand
        {
            get { return (ICommand)GetValue(PanelMinimizeCommandProperty); }
            set { SetValue(PanelMinimizeCommandProperty, value); }
        }

        /// <summary>
        /// Buttom command parametr PanelMinimize
        /// </summary>
        public static readonly DependencyProperty PanelMinimizeCommandParameterProperty =
            DependencyProperty.Register("PanelMinimizeCommandParameter", typeof(Object),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(null));

        /// <summary>
        /// Stored independently of the command, default null.
        /// </summary>
        public object PanelMinimizeCommandParameter
        {
            get
            {
                return this.GetValue(PanelMinimizeCommandParameterProperty);
            }
            set
            {
                this.SetValue(PanelMinimizeCommandParameterProperty, value);
            }
        }
        /// <summary>
        /// Buttom command PanelMaximizeProperty
        /// </summary>
        public static readonly DependencyProperty PanelMaximizeCommandProperty =
            DependencyProperty.Register("PanelMaximizeCommand",
                                            typeof(ICommand),
                                            typeof(CustomWindowControl));

        /// <summary>
        /// Same registration pattern as the other button commands: no metadata, default null.
        /// </summary>
        public ICommand PanelMaximizeCommand
        {
            get { return (ICommand)GetValue(PanelMaximizeCommandProperty); }
            set { SetValue(PanelMaximizeCommandProperty, value); }
        }

        /// <summary>
        /// Buttom command parametr PanelMaximize
        /// </summary>
        public static readonly DependencyProperty PanelMaximizeCommandParameterProperty =
            DependencyProperty.Register("PanelMaximizeCommandParameter", typeof(Object),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(null));

        /// <summary>
        /// Default null; this class does not read it.
        /// </summary>
        public object PanelMaximizeCommandParameter
        {
            get
            {
                return this.GetValue(PanelMaximizeCommandParameterProperty);
            }
            set
            {
                this.SetValue(PanelMaximizeCommandParameterProperty, value);
            }
        }

        /// <summary>
        /// The default new Thickness() is zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty BorderNonResizeThicknessProperty =
            DependencyProperty.Register("BorderNonResizeThickness", typeof(Thickness),
                                            typeof(CustomWindowControl),
                                            new UIPropertyMetadata(new Thickness()));

        public Thickness BorderNonResizeThickness
        {
            get
            {
                // Thickness is a struct, so the cast unboxes a copy; changing a side of the
                // returned value leaves the stored value unchanged, and a whole new Thickness has
                // to be assigned instead.
                return ((Thickness)(this.GetValue(BorderNonResizeThicknessProperty)));
            }
            set
            {
                this.SetValue(BorderNonResizeThicknessProperty, value);
            }
        }


        #endregion

        #region Конструкторы

        /// <summary>
        /// Parameterless construction, which XAML uses, always takes the path that sets the default
        /// style key.
        /// </summary>
        public CustomWindowControl() : this(true)
        {
        }

        /// <summary>
        /// Passing false skips the default style key override entirely, leaving the key to whatever
        /// metadata is already registered for this type.
        /// </summary>
        public CustomWindowControl(bool isInitBase)
        {
            if (isInitBase == true)
            {
                // GetMetadata returns the metadata in effect for this type: before any override it
                // is inherited from ContentControl, and after the first override its default is
                // typeof(CustomWindowControl).
                PropertyMetadata p = DefaultStyleKeyProperty.GetMetadata(typeof(CustomWindowControl));
                // OverrideMetadata may be called only once per type and throws if repeated, so
                // this check lets the first instance register the override and every later
                // instance skip it.
                if ((p.DefaultValue == null) || !(p.DefaultValue.Equals(typeof(CustomWindowControl))))
                {
                    // With the default style key set to this type, WPF looks up a default style
                    // keyed by CustomWindowControl instead of using the ContentControl style.
                    DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomWindowControl), new FrameworkPropertyMetadata(typeof(CustomWindowControl)));
                }
            }
        }
        #endregion

        //------------------------------------------------------------------------------------

        #region Взаимодействие с частями в шаблоне

        public override void OnApplyTemplate()
        {
            // Only forwards to the base; no named template parts are looked up, so a template for
            // this control needs no specific element names.
            base.OnApplyTemplate();
        }

        #endregion
    }
}
