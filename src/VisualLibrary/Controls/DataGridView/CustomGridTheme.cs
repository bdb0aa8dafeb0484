/*
 * Grid themes that fill each data row with a solid color chosen by selection state and row parity,
 * and that pick border brushes by the same two tests. The abstract base keeps all colors and
 * brushes in protected fields set by one of two constructors. The short constructor copies each
 * value into both parity slots so all rows look alike, while the long one lets even and odd rows
 * differ. Concrete themes add only a resource name, a fixed ID and the constructor arguments.
 * GetCellStyle and GetBorderLineBrush vary by row, while the other queries pass the grid's
 * defaults through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using BrineLia.MiveMex;
using BrineLia;
using VisualLibrary.Properties;

namespace VisualLibrary.Controls.DataGridView
{
    public abstract class CustomGridTheme : IThemeDataGridView, ICustomDataGridView
    {
        protected Color _foreColor;
        protected Color _selectionForeColor;
        /// <summary>
        /// Fields without the 2 suffix serve odd rows and those with it serve even rows, in both
        /// GetCellStyle and GetBorderLineBrush.
        /// </summary>
        protected Color _color;
        protected Color _color2;
        protected Color _selectionColor;
        protected Color _selectionColor2;
        protected Thickness<Brush> _borderLineBrush;
        protected Thickness<Brush> _borderLineBrush2;
        protected Thickness<Brush> _borderLineSelectionBrush;
        protected Thickness<Brush> _borderLineSelectionBrush2;

        public abstract string Name { get; }
        public abstract Guid ID { get; }

        /// <summary>
        /// Passes each color and brush twice to the full constructor, so _color equals _color2 and
        /// likewise for the other pairs, and row parity makes no visible difference.
        /// </summary>
        public CustomGridTheme(Color foreColor, Color selectionForeColor, Color color, Color selectionColor, Thickness<Brush> borderLineBrush, Thickness<Brush> borderLineSelectionBrush)
            : this(foreColor, selectionForeColor, color, color, selectionColor, selectionColor, borderLineBrush, borderLineBrush, borderLineSelectionBrush, borderLineSelectionBrush)
        { }

        public CustomGridTheme(Color foreColor, Color selectionForeColor, Color color, Color color2, Color selectionColor, Color selectionColor2, Thickness<Brush> borderLineBrush, Thickness<Brush> borderLineBrush2, Thickness<Brush> borderLineSelectionBrush, Thickness<Brush> borderLineSelectionBrush2)
        {
            _foreColor = foreColor;
            _selectionForeColor = selectionForeColor;
            _color = color;
            _color2 = color2;
            _selectionColor = selectionColor;
            _selectionColor2 = selectionColor2;
            _borderLineBrush = borderLineBrush;
            _borderLineBrush2 = borderLineBrush2;
            _borderLineSelectionBrush = borderLineSelectionBrush;
            _borderLineSelectionBrush2 = borderLineSelectionBrush2;
        }

        /// <summary>
        /// Unlike the gradient themes there is no bounds check here, since a solid brush needs no
        /// size.
        /// </summary>
        public virtual void GetCellStyle(CustomDataGridView sender, Rectangle cellBounds, string columnName, object value, int colIndex, int rowIndex, bool isSelected, out Color foreColor, out Brush backBrush, out System.Drawing.Font font, Color defaultForeColor, Brush defaultBackBrush, System.Drawing.Font defaultFont, ETypeTextSize typeTextSize, bool isTemplateApplied)
        {
            //get the current colors.
            foreColor = defaultForeColor;
            backBrush = defaultBackBrush;
            font = defaultFont;

            // A negative row index keeps the default style set above.
            if (rowIndex <= -1) return;
            //if row is selected.
            if (isSelected)
            {
                foreColor = _selectionForeColor;
                // A selected row 0 uses _selectionColor2 and a selected row 1 uses
                // _selectionColor; ToBrush makes a new SolidBrush on every call.
                backBrush = rowIndex % 2 == 0 ? _selectionColor2.ToBrush() : _selectionColor.ToBrush();
            }
            else
            {
                foreColor = _foreColor;
                // The same parity rule applies to unselected rows, with even rows taking _color2.
                backBrush = rowIndex % 2 == 0 ? _color2.ToBrush() : _color.ToBrush();
            }
        }

        /// <summary>
        /// As in the gradient base, the four pens are built from the sides of the default brush and
        /// width, and the theme's border brushes are not used.
        /// </summary>
        public virtual Thickness<Pen> GetBorderLine(CustomDataGridView sender, string columnName, int colIndex, int rowIndex, bool isSelected, Thickness<Brush> defaultBrush, Thickness<float> defaultWidth, bool isTemplateApplied)
        {
            return new Thickness<Pen>(new Pen(defaultBrush.Top, defaultWidth.Top), new Pen(defaultBrush.Left, defaultWidth.Left), new Pen(defaultBrush.Right, defaultWidth.Right), new Pen(defaultBrush.Bottom, defaultWidth.Bottom));
        }

        public virtual Brush GetRowBackBrush(CustomDataGridView sender, int rowIndex, bool isSelected, Brush defaultBrush, bool isTemplateApplied)
        {
            // Returns the grid's default row brush untouched.
            return defaultBrush;
        }

        public virtual Thickness<Brush> GetBorderLineBrush(CustomDataGridView sender, int colIndex, int rowIndex, bool isSelected, Thickness<Brush> defaultBrush)
        {
            if (isSelected)
            {
                // Uses the same parity split as the cell fill, with even rows getting the brushes
                // whose names end in 2; a selected row 2 returns _borderLineSelectionBrush2.
                return rowIndex % 2 == 0 ? _borderLineSelectionBrush2 : _borderLineSelectionBrush;
            }
            else
            {
                return rowIndex % 2 == 0 ? _borderLineBrush2 : _borderLineBrush;
            }
        }

        public virtual Thickness<float> GetBorderLineWidth(CustomDataGridView sender, int colIndex, int rowIndex, bool isSelected, Thickness<float> defaultWidth)
        {
            // Widths pass through unchanged.
            return defaultWidth;
        }
    }

    public class CustomGridBlackTheme : CustomGridTheme
    {
        public override string Name { get { return ResourcesOverall.BlackTheme; } }
        /// <summary>
        /// The fixed string yields the same Guid on every access, which gives this theme a stable
        /// identity.
        /// </summary>
        public override Guid ID { get { return Guid.Parse("E0B821FF-947B-48F3-A46C-39A3E4534D8C"); } }

        /// <summary>
        /// Normal and selected backgrounds are both black, so a selected row differs only by its
        /// (153, 153, 153) text and its darker border brush.
        /// </summary>
        public CustomGridBlackTheme()
            : base(Color.White, Color.FromArgb(153, 153, 153), Color.Black, Color.Black, new Thickness<Brush>(Color.FromArgb(29, 29, 29).ToBrush()), new Thickness<Brush>(Color.FromArgb(17, 17, 17).ToBrush()))
        { }
    }

    public class CustomGridWhiteTheme : CustomGridTheme
    {
        public override string Name { get { return ResourcesOverall.WhiteTheme; } }
        public override Guid ID { get { return Guid.Parse("E3E20EE0-D725-4CBB-B764-883348785CB0"); } }

        /// <summary>
        /// Uses the short constructor, so all rows are white, and selection switches the background
        /// to (153, 153, 153) while the text stays black.
        /// </summary>
        public CustomGridWhiteTheme()
            : base(Color.Black, Color.Black, Color.White, Color.FromArgb(153, 153, 153), new Thickness<Brush>(Color.FromArgb(200, 200, 200).ToBrush()), new Thickness<Brush>(Color.FromArgb(120, 120, 120).ToBrush()))
        { }
    }

    public class CustomGridBlueTheme : CustomGridTheme
    {
        public override string Name { get { return ResourcesOverall.BlueTheme; } }
        public override Guid ID { get { return Guid.Parse("D97C4EB6-B602-4494-B59C-7BD0473022B8"); } }

        /// <summary>
        /// Selected rows drop from (58, 110, 165) to (35, 66, 99), and their text changes from
        /// white to (153, 153, 153).
        /// </summary>
        public CustomGridBlueTheme()
            : base(Color.White, Color.FromArgb(153, 153, 153), Color.FromArgb(58, 110, 165), Color.FromArgb(35, 66, 99), new Thickness<Brush>(Color.FromArgb(99, 148, 201).ToBrush()), new Thickness<Brush>(Color.FromArgb(59, 89, 121).ToBrush()))
        { }
    }

    public class CustomGridGreenTheme : CustomGridTheme
    {
        public override string Name { get { return ResourcesOverall.GreenTheme; } }
        public override Guid ID { get { return Guid.Parse("AD0E13A4-C065-4408-9946-84F809992287"); } }

        /// <summary>
        /// Text is black in both states, so only the background and the border brush change on
        /// selection.
        /// </summary>
        public CustomGridGreenTheme()
            : base(Color.Black, Color.Black, Color.FromArgb(150, 230, 150), Color.FromArgb(90, 138, 90), new Thickness<Brush>(Color.FromArgb(140, 210, 140).ToBrush()), new Thickness<Brush>(Color.FromArgb(84, 126, 84).ToBrush()))
        { }
    }

    public class CustomGridBrownTheme : CustomGridTheme
    {
        public override string Name { get { return ResourcesOverall.BrownTheme; } }
        public override Guid ID { get { return Guid.Parse("957C6F3F-AB5A-42A0-997B-BB6437554408"); } }

        /// <summary>
        /// Text stays black, and the selected border (101, 95, 85) is darker than the normal one
        /// (168, 158, 142).
        /// </summary>
        public CustomGridBrownTheme()
            : base(Color.Black, Color.Black, Color.FromArgb(147, 135, 114), Color.FromArgb(88, 81, 68), new Thickness<Brush>(Color.FromArgb(168, 158, 142).ToBrush()), new Thickness<Brush>(Color.FromArgb(101, 95, 85).ToBrush()))
        { }
    }

    /// <summary>
    /// Unlike the other themes in this file, this one uses the ten-argument constructor, so both
    /// the fill and the border alternate by parity: row 4 gets the (44, 62, 80) fill with the (60,
    /// 82, 104) border, and row 5 the (52, 73, 94) fill with the (70, 95, 120) border.
    /// </summary>
    public class CustomGridWetAsphaltStripesTheme : CustomGridTheme
    {
        public override string Name { get { return ResourcesOverall.WetAsphaltStripesTheme; } }
        public override Guid ID { get { return Guid.Parse("D9FC4871-FE7A-4349-BCAA-250521CEDF6E"); } }

        /// <summary>
        /// White text on dark slate blue-grey rows that alternate (wet asphalt, then the darker
        /// midnight blue on even rows); selected rows go darker still, with grey 189 text.
        /// </summary>
        public CustomGridWetAsphaltStripesTheme()
            : base(Color.White, Color.FromArgb(189, 195, 199), Color.FromArgb(52, 73, 94), Color.FromArgb(44, 62, 80), Color.FromArgb(31, 44, 56), Color.FromArgb(26, 37, 48),
                  new Thickness<Brush>(Color.FromArgb(70, 95, 120).ToBrush()), new Thickness<Brush>(Color.FromArgb(60, 82, 104).ToBrush()), new Thickness<Brush>(Color.FromArgb(20, 28, 36).ToBrush()), new Thickness<Brush>(Color.FromArgb(16, 23, 30).ToBrush()))
        { }
    }
}
