/*
 * Splits Text at spaces and adds one TextBlock per word to the parent Panel, so the panel's own
 * layout can break lines between words. The element itself shows nothing. Its blocks sit in the
 * panel starting at the position this element held when it first got a Panel parent, which pushes
 * the element after them. A Text change, or the first Panel parent, calls CheckTextInit, which
 * removes the previous blocks and builds new ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VisualLibrary.Controls
{
    /// <summary>
    /// TextBlock с переносом по словам.
    /// </summary>
    public class WrapTextBlock : FrameworkElement
    {
        /// <summary>
        /// Set once from the logical parent and never cleared afterwards.
        /// </summary>
        private Panel _parentPanel = null;
        private bool  _isParentInit = false;
        /// <summary>
        /// Position of this element among the panel's children when it was found; word i is
        /// inserted at index + i.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Blocks currently in the panel, kept so the next rebuild can remove them.
        /// </summary>
        private TextBlock[] texts = null;

        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(WrapTextBlock), new UIPropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// Gets/sets text.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = d as WrapTextBlock;
            if (t != null)
            {
                t.CheckTextInit();
            }
        }

        public WrapTextBlock()
            : this(true)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WrapTextBlock"/>.
        /// </summary>
        /// <param name="isInitBase">This is true if base type defaultstylekey should be set.</param>
        public WrapTextBlock(bool isInitBase)
            : base()
        {
            if (isInitBase)
            {
                PropertyMetadata data = DefaultStyleKeyProperty.GetMetadata(typeof(WrapTextBlock));
                // OverrideMetadata may not be called twice for the same type, so later instances
                // skip it once the default style key already is WrapTextBlock.
                if (data.DefaultValue == null || !data.DefaultValue.Equals(typeof(WrapTextBlock)))
                {
                    DefaultStyleKeyProperty.OverrideMetadata(typeof(WrapTextBlock), new FrameworkPropertyMetadata(typeof(WrapTextBlock)));
                }
            }
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            if (!_isParentInit)
            {
                // Only a Panel parent works. Under any other parent no blocks are made, and the
                // check runs again on each later parent change.
                if (this.Parent != null && this.Parent is Panel)
                {
                    _parentPanel = this.Parent as Panel;
                    _isParentInit = true;
                    index = _parentPanel.Children.IndexOf(this);
                    CheckTextInit();
                }
            }
        }

        private void CheckTextInit()
        {
            // Nothing happens until a Panel parent is known. Empty or whitespace text only removes
            // the previous word blocks.
            if (_isParentInit)
            {
                if (texts != null && texts.Any())
                {
                    foreach (var item in texts)
                    {
                        _parentPanel.Children.Remove(item);
                    }
                }
                // Two spaces in a row give an empty word and thus an empty block.
                string[] words = string.IsNullOrWhiteSpace(Text) ? new string[0] : Text.Split(' ');
                texts = new TextBlock[words.Length];
                for (int i = 0; i < words.Length; i++)
                {
                    // Each word but the last keeps a trailing space, so "a b" gives "a " and "b".
                    // Alignment and rounding settings are copied only here and are not kept in
                    // sync later.
                    texts[i] = new TextBlock()
                    {
                        Text = string.Format("{0}{1}", words[i], i < words.Length - 1 ? " " : ""),
                        VerticalAlignment = this.VerticalAlignment,
                        HorizontalAlignment = this.HorizontalAlignment,
                        SnapsToDevicePixels = this.SnapsToDevicePixels,
                        UseLayoutRounding = this.UseLayoutRounding,
                    };
                    _parentPanel.Children.Insert(index + i, texts[i]);
                }
                // The panel has new children, so it must measure and draw again.
                _parentPanel.InvalidateMeasure();
                _parentPanel.InvalidateVisual();
            }
        }
    }
}
