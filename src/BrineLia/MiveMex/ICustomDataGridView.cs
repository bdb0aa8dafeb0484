using System.Drawing;

namespace BrineLia.MiveMex
{
    /// <summary>
    /// The painting hooks of CustomDataGridView, answered by the grid itself, a theme or the grid's
    /// DataContext: each gets the values chosen so far and returns its own.
    /// </summary>
    public interface ICustomDataGridView
    {
        void GetCellStyle(CustomDataGridView sender, Rectangle cellBounds, string columnName, object value, int colIndex, int rowIndex, bool isSelected,
            out Color foreColor, out Brush backBrush, out Font font,
            Color defaultForeColor, Brush defaultBackBrush, Font defaultFont, ETypeTextSize typeTextSize, bool isTemplateApplied);

        Brush GetRowBackBrush(CustomDataGridView sender, int rowIndex, bool isSelected, Brush defaultBrush, bool isTemplateApplied);

        Thickness<Pen> GetBorderLine(CustomDataGridView sender, string columnName, int colIndex, int rowIndex, bool isSelected,
            Thickness<Brush> defaultBrush, Thickness<float> defaultWidth, bool isTemplateApplied);
    }

    /// <summary>
    /// A named look of CustomDataGridView.
    /// </summary>
    public interface IThemeDataGridView
    {
        string Name { get; }

        void GetCellStyle(CustomDataGridView sender, Rectangle cellBounds, string columnName, object value, int colIndex, int rowIndex, bool isSelected,
            out Color foreColor, out Brush backBrush, out Font font,
            Color defaultForeColor, Brush defaultBackBrush, Font defaultFont, ETypeTextSize typeTextSize, bool isTemplateApplied);

        Brush GetRowBackBrush(CustomDataGridView sender, int rowIndex, bool isSelected, Brush defaultBrush, bool isTemplateApplied);

        Thickness<Brush> GetBorderLineBrush(CustomDataGridView sender, int colIndex, int rowIndex, bool isSelected, Thickness<Brush> defaultBrush);

        Thickness<float> GetBorderLineWidth(CustomDataGridView sender, int colIndex, int rowIndex, bool isSelected, Thickness<float> defaultWidth);
    }
}
