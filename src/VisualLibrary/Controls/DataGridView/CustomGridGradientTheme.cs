/*
 * Grid themes that paint each data row with a vertical two-color gradient, picking one of two
 * color pairs by row parity and one of two other pairs when the row is selected. The abstract base
 * holds every color and border brush in protected fields set once by the constructor, and its
 * virtual members answer the grid's per-cell, per-row and per-border queries. Each concrete theme
 * supplies only a name, a fixed ID and the constructor arguments. Cell gradients are created fresh
 * on every GetCellStyle call and sized to that cell, while border brushes are built once per theme
 * instance and returned on every query.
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
    public abstract class CustomGridGradientTheme : IThemeDataGridView, ICustomDataGridView
    {
        protected Color _foreColor;
        protected Color _selectionForeColor;
        /// <summary>
        /// Each From/To pair is one gradient drawn with From at the top of the cell and To at the
        /// bottom; pair 1 paints even rows and pair 2 odd rows.
        /// </summary>
        protected Color _color1From;
        protected Color _color1To;
        protected Color _color2From;
        protected Color _color2To;
        /// <summary>
        /// These follow the same parity rule as the unselected pairs and are used only when the row
        /// is selected.
        /// </summary>
        protected Color _color1SelectFrom;
        protected Color _color1SelectTo;
        protected Color _color2SelectFrom;
        protected Color _color2SelectTo;
        /// <summary>
        /// GetBorderLineBrush returns one of these two whole, whatever the row or column.
        /// </summary>
        protected Thickness<Brush> _borderLineBrush;
        protected Thickness<Brush> _borderLineSelectionBrush;

        public abstract string Name { get; }
        public abstract Guid ID { get; }

        public CustomGridGradientTheme(Color foreColor, Color selectionForeColor, Color color1From, Color color1To, Color color2From, Color color2To, Color color1SelectFrom, Color color1SelectTo, Color color2SelectFrom, Color color2SelectTo, Thickness<Brush> borderLineBrush, Thickness<Brush> borderLineSelectionBrush)
        {
            _foreColor = foreColor;
            _selectionForeColor = selectionForeColor;
            _color1From = color1From;
            _color1To = color1To;
            _color2From = color2From;
            _color2To = color2To;
            _color1SelectFrom = color1SelectFrom;
            _color1SelectTo = color1SelectTo;
            _color2SelectFrom = color2SelectFrom;
            _color2SelectTo = color2SelectTo;

            _borderLineBrush = borderLineBrush;
            _borderLineSelectionBrush = borderLineSelectionBrush;
        }

        /// <summary>
        /// Every out parameter is set to its default before any early return, as C# requires, so
        /// callers get a complete style even for skipped cells.
        /// </summary>
        public virtual void GetCellStyle(CustomDataGridView sender, Rectangle cellBounds, string columnName, object value, int colIndex, int rowIndex, bool isSelected, out Color foreColor, out Brush backBrush, out System.Drawing.Font font, Color defaultForeColor, Brush defaultBackBrush, System.Drawing.Font defaultFont, ETypeTextSize typeTextSize, bool isTemplateApplied)
        {
            //get the current colors.
            foreColor = defaultForeColor;
            backBrush = defaultBackBrush;
            font = defaultFont;

            // A gradient brush cannot be built over a rectangle with no width or height, so such
            // cells keep the defaults. A negative row index, as used for header rows, also keeps them.
            if (cellBounds.Width <= 0 || cellBounds.Height <= 0) return;
            if (rowIndex < 0) return;
            //if row is selected.
            if (isSelected)
            {
                foreColor = _selectionForeColor;
                // Rows 0, 2 and 4 use the first pair and rows 1, 3 and 5 the second, so a selected
                // row 3 gets a gradient from _color2SelectFrom to _color2SelectTo. The brush
                // rectangle is the cell's own bounds, so each gradient spans exactly one cell.
                backBrush = rowIndex % 2 == 0 ? new LinearGradientBrush(cellBounds, _color1SelectFrom, _color1SelectTo, LinearGradientMode.Vertical) : new LinearGradientBrush(cellBounds, _color2SelectFrom, _color2SelectTo, LinearGradientMode.Vertical);
            }
            else
            {
                foreColor = _foreColor;
                // Unselected rows use the same parity split, and a new gradient brush is created
                // on every call.
                backBrush = rowIndex % 2 == 0 ? new LinearGradientBrush(cellBounds, _color1From, _color1To, LinearGradientMode.Vertical) : new LinearGradientBrush(cellBounds, _color2From, _color2To, LinearGradientMode.Vertical);
            }
        }

        /// <summary>
        /// Builds four new pens from the matching sides of the default brush and width and ignores
        /// the theme's own border fields, so these pens depend only on what the grid passes in.
        /// </summary>
        public virtual Thickness<Pen> GetBorderLine(CustomDataGridView sender, string columnName, int colIndex, int rowIndex, bool isSelected, Thickness<Brush> defaultBrush, Thickness<float> defaultWidth, bool isTemplateApplied)
        {
            return new Thickness<Pen>(new Pen(defaultBrush.Top, defaultWidth.Top), new Pen(defaultBrush.Left, defaultWidth.Left), new Pen(defaultBrush.Right, defaultWidth.Right), new Pen(defaultBrush.Bottom, defaultWidth.Bottom));
        }

        public virtual Brush GetRowBackBrush(CustomDataGridView sender, int rowIndex, bool isSelected, Brush defaultBrush, bool isTemplateApplied)
        {
            // No row-level background is applied; the theme colors reach the grid only through the
            // per-cell gradients from GetCellStyle.
            return defaultBrush;
        }

        public virtual Thickness<Brush> GetBorderLineBrush(CustomDataGridView sender, int colIndex, int rowIndex, bool isSelected, Thickness<Brush> defaultBrush)
        {
            // Ignores defaultBrush and both indexes, so all selected cells share one brush set and
            // all unselected cells share the other.
            return isSelected ? _borderLineSelectionBrush : _borderLineBrush;
        }

        public virtual Thickness<float> GetBorderLineWidth(CustomDataGridView sender, int colIndex, int rowIndex, bool isSelected, Thickness<float> defaultWidth)
        {
            // Widths pass through unchanged.
            return defaultWidth;
        }
    }

    public class CustomGridBlueGradientTheme : CustomGridGradientTheme
    {
        /// <summary>
        /// The display name is read from the resource table rather than stored in the theme.
        /// </summary>
        public override string Name { get { return ResourcesOverall.BlueGradientTheme; } }
        /// <summary>
        /// Guid.Parse runs on each access but always yields the same value from the fixed string,
        /// which gives the theme a stable identity.
        /// </summary>
        public override Guid ID { get { return Guid.Parse("66434AAF-8399-4947-8F89-0832B3CD7F5C"); } }

        /// <summary>
        /// Arguments follow the base order: the two text colors, the two unselected gradient pairs,
        /// the two selected pairs, then a Thickness built from one brush for normal borders and one
        /// for selected borders.
        /// </summary>
        public CustomGridBlueGradientTheme()
            : base(Color.White, Color.White, Color.FromArgb(122, 163, 207), Color.FromArgb(92, 139, 188), Color.FromArgb(89, 135, 185), Color.FromArgb(59, 111, 166), Color.FromArgb(73, 98, 124), Color.FromArgb(55, 83, 113), Color.FromArgb(53, 81, 111), Color.FromArgb(35, 67, 100), new Thickness<Brush>(Color.FromArgb(50, 50, 50).ToBrush()), new Thickness<Brush>(Color.FromArgb(30, 30, 30).ToBrush()))
        { }
    }

    public class CustomGridBrownGradientTheme : CustomGridGradientTheme
    {
        public override string Name { get { return ResourcesOverall.BrownGradientTheme; } }
        public override Guid ID { get { return Guid.Parse("31224E6A-50B9-4270-A575-21652E0369EB"); } }

        /// <summary>
        /// Text is black in both states, and each selected gradient color is darker than its
        /// unselected counterpart in every channel; for example, the top of an even row drops from
        /// (171, 162, 146) to (103, 97, 88) when the row is selected.
        /// </summary>
        public CustomGridBrownGradientTheme()
            : base(Color.Black, Color.Black, Color.FromArgb(171, 162, 146), Color.FromArgb(151, 141, 124), Color.FromArgb(149, 139, 121), Color.FromArgb(129, 118, 99), Color.FromArgb(103, 97, 88), Color.FromArgb(91, 85, 74), Color.FromArgb(89, 83, 73), Color.FromArgb(77, 71, 59), new Thickness<Brush>(Color.FromArgb(138, 128, 109).ToBrush()), new Thickness<Brush>(Color.FromArgb(83, 77, 65).ToBrush()))
        { }
    }

    public class CustomGridGreenGradientTheme : CustomGridGradientTheme
    {
        public override string Name { get { return ResourcesOverall.GreenGradientTheme; } }
        public override Guid ID { get { return Guid.Parse("655E12E3-B175-4AB3-88E7-53D31D259FA9"); } }

        /// <summary>
        /// The border brushes use (115, 147, 68) for normal cells and the darker (69, 88, 41) for
        /// selected ones.
        /// </summary>
        public CustomGridGreenGradientTheme()
            : base(Color.Black, Color.Black, Color.FromArgb(168, 199, 99), Color.FromArgb(150, 183, 88), Color.FromArgb(147, 181, 87), Color.FromArgb(129, 165, 76), Color.FromArgb(101, 119, 59), Color.FromArgb(90, 110, 53), Color.FromArgb(88, 109, 52), Color.FromArgb(77, 99, 46), new Thickness<Brush>(Color.FromArgb(115, 147, 68).ToBrush()), new Thickness<Brush>(Color.FromArgb(69, 88, 41).ToBrush()))
        { }
    }

    public class CustomGridTealGradientTheme : CustomGridGradientTheme
    {
        public override string Name { get { return ResourcesOverall.TealGradientTheme; } }
        public override Guid ID { get { return Guid.Parse("BFAA0764-4C82-4B9B-9DD7-EB5B5CA4AD05"); } }

        /// <summary>
        /// The border brushes reuse the same (50, 50, 50) and (30, 30, 30) grays as the blue
        /// gradient theme.
        /// </summary>
        public CustomGridTealGradientTheme()
            : base(Color.Black, Color.Black, Color.FromArgb(42, 171, 172), Color.FromArgb(33, 156, 157), Color.FromArgb(31, 155, 156), Color.FromArgb(22, 140, 141), Color.FromArgb(25, 103, 103), Color.FromArgb(20, 94, 94), Color.FromArgb(19, 93, 94), Color.FromArgb(13, 84, 85), new Thickness<Brush>(Color.FromArgb(50, 50, 50).ToBrush()), new Thickness<Brush>(Color.FromArgb(30, 30, 30).ToBrush()))
        { }
    }

    public class CustomGridWhiteGradientTheme : CustomGridGradientTheme
    {
        public override string Name { get { return ResourcesOverall.WhiteGradientTheme; } }
        public override Guid ID { get { return Guid.Parse("A8B681DF-C924-4C96-9C83-21E9AF50AA78"); } }

        /// <summary>
        /// Red, green and blue are equal in every color passed here, so each gradient is a gray
        /// ramp; for example, even rows run from 228 at the top down to 208.
        /// </summary>
        public CustomGridWhiteGradientTheme()
            : base(Color.Black, Color.Black, Color.FromArgb(228, 228, 228), Color.FromArgb(208, 208, 208), Color.FromArgb(206, 206, 206), Color.FromArgb(186, 186, 186), Color.FromArgb(137, 137, 137), Color.FromArgb(125, 125, 125), Color.FromArgb(124, 124, 124), Color.FromArgb(112, 112, 112), new Thickness<Brush>(Color.FromArgb(190, 190, 190).ToBrush()), new Thickness<Brush>(Color.FromArgb(114, 114, 114).ToBrush()))
        { }
    }
}
