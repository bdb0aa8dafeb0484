/*
 * Paints CustomDataGridView under different themes on the shared UI thread and samples pixels from
 * a bitmap of the grid. Paint builds a fixed three-row table and selects row 1, so each test reads
 * row 0 as a plain row, row 1 as the selected row and row 2 as the next plain row. Other tests
 * press a column header through reflection, and check how text-size steps scale the font and row
 * height.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineLia.MiveMex;
using VisualLibrary.Controls.DataGridView;
using Xunit;

namespace VisualLibrary.Tests
{
    public class GridTests
    {
        static readonly Type[] ThemeTypes =
        {
            typeof(CustomGridBlackTheme), typeof(CustomGridWhiteTheme), typeof(CustomGridBlueTheme), typeof(CustomGridGreenTheme),
            typeof(CustomGridBrownTheme), typeof(CustomGridWetAsphaltStripesTheme), typeof(CustomGridBlueGradientTheme),
            typeof(CustomGridBrownGradientTheme), typeof(CustomGridGreenGradientTheme), typeof(CustomGridTealGradientTheme), typeof(CustomGridWhiteGradientTheme),
        };

        /// <summary>
        /// Shows a grid over three rows with the second selected and returns the colours at the middle
        /// of the first data cell of each row.
        /// </summary>
        static Color[] Paint(IThemeDataGridView theme) => UiThread.Run(() =>
        {
            // Each cell holds only spaces, so the sampled pixel shows the row's background with no
            // glyphs over it.
            var table = new DataTable();
            table.Columns.Add("Name");
            for (int i = 0; i < 3; i++) table.Rows.Add("        ");
            using (var form = new Form { Width = 400, Height = 300, ShowInTaskbar = false })
            using (var grid = new CustomDataGridView { Dock = DockStyle.Fill, Theme = theme })
            {
                form.Controls.Add(grid);
                // Showing the form first creates the grid's handle, and DoEvents lets binding and
                // layout messages run before any cell rectangle is read.
                form.Show();
                grid.DataSource = table;
                Application.DoEvents();
                // Moving the current cell selects it, so colors[1] is always the selected state.
                grid.CurrentCell = grid.Rows[1].Cells[0];
                // Refresh and the second DoEvents make the selection repaint before the grid is
                // drawn to the bitmap.
                grid.Refresh();
                Application.DoEvents();
                using (var bitmap = new Bitmap(grid.Width, grid.Height))
                {
                    // The bitmap is drawn at the grid's own origin, so GetCellDisplayRectangle
                    // values serve directly as pixel coordinates.
                    grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
                    return Enumerable.Range(0, 3).Select(row =>
                    {
                        var cell = grid.GetCellDisplayRectangle(0, row, false);
                        // The sample is taken 3 pixels in from the cell's left edge, at half its
                        // height, away from the grid lines. A cell with Top 23 and Height 22 is
                        // read at y = 23 + 11 = 34.
                        return bitmap.GetPixel(cell.Left + 3, cell.Top + cell.Height / 2);
                    }).ToArray();
                }
            }
        });

        [Fact]
        public void FlatThemePaintsRowsAndSelection()
        {
            var colors = Paint(new CustomGridBlueTheme());
            // With the flat theme, the plain row and the selected row must show two different
            // exact colours.
            Assert.Equal(Color.FromArgb(58, 110, 165).ToArgb(), colors[0].ToArgb());
            Assert.Equal(Color.FromArgb(35, 66, 99).ToArgb(), colors[1].ToArgb());
        }

        [Fact]
        public void StripesThemeAlternatesRows()
        {
            var colors = Paint(new CustomGridWetAsphaltStripesTheme());
            // Rows 0 and 2 must match; row 1, which is selected, must differ from both.
            Assert.Equal(Color.FromArgb(44, 62, 80).ToArgb(), colors[0].ToArgb());
            Assert.Equal(Color.FromArgb(31, 44, 56).ToArgb(), colors[1].ToArgb());
            Assert.Equal(Color.FromArgb(44, 62, 80).ToArgb(), colors[2].ToArgb());
        }

        [Fact]
        public void GradientThemePaintsBetweenItsColours()
        {
            var colors = Paint(new CustomGridBlueGradientTheme());
            // A gradient changes across the cell, so only a range of the blue channel is checked
            // at the sampled point; the selected row's range is lower.
            Assert.InRange(colors[0].B, 188, 207);
            Assert.InRange(colors[1].B, 100, 166);
            Assert.NotEqual(colors[0], colors[1]);

            // A cell with no width, away from the origin, keeps the default brush.
            new CustomGridBlueGradientTheme().GetCellStyle(null, new Rectangle(10, 10, 0, 20), "", null, 0, 1, false,
                out _, out var brush, out _, Color.Black, Brushes.White, null, ETypeTextSize.Smaller, true);
            // Assert.Same checks identity, so a new white brush would fail; the default brush
            // instance itself must come back.
            Assert.Same(Brushes.White, brush);
        }

        [Fact]
        public void WithoutThemeSelectionUsesDefaultColours()
        {
            // With no theme, the grid must fall back to white for plain rows and light gray for
            // the selection.
            var colors = Paint(null);
            Assert.Equal(Color.White.ToArgb(), colors[0].ToArgb());
            Assert.Equal(Color.LightGray.ToArgb(), colors[1].ToArgb());
        }

        [Fact]
        public void HeaderPressSnapshotsHeaderOfGridAwayFromOrigin()
        {
            UiThread.Run(() =>
            {
                // The grid sits at (60, 40) inside the form, so the snapshot must be taken in grid
                // coordinates and not form coordinates.
                using (var form = new Form { Width = 400, Height = 300, ShowInTaskbar = false })
                using (var grid = new CustomDataGridView { Left = 60, Top = 40, Width = 300, Height = 200, Theme = new CustomGridBlueTheme() })
                {
                    form.Controls.Add(grid);
                    form.Show();
                    grid.DataSource = new[] { "a", "b" };
                    Application.DoEvents();

                    // Row index -1 gives the column header cell of column 0.
                    var header = grid.GetCellDisplayRectangle(0, -1, true);
                    var press = new MouseEventArgs(MouseButtons.Left, 1, header.Left + 5, header.Top + header.Height / 2, 0);
                    // OnMouseDown is protected, so it is invoked through reflection to simulate a
                    // left press 5 pixels into the header.
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { press });
                    var image = (Bitmap)typeof(CustomDataGridView).GetProperty("MouseDownColumnImage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
                    using (var whole = new Bitmap(grid.Width, grid.Height))
                    {
                        grid.DrawToBitmap(whole, new Rectangle(0, 0, grid.Width, grid.Height));
                        // Pixel (5, mid-height) of the snapshot must equal pixel (header.Left + 5,
                        // same height) of the whole grid, which places the snapshot's origin at
                        // the header cell's top-left.
                        Assert.Equal(whole.GetPixel(header.Left + 5, header.Top + header.Height / 2).ToArgb(), image.GetPixel(5, header.Height / 2).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void TextSizeScalesFontAndRows()
        {
            // The grid is built on the UI thread and disposed by hand at the end, since it is not
            // in a using block.
            UiThread.Run(() =>
            {
                var grid = new CustomDataGridView();
                grid.TypeTextSize = ETypeTextSize.Smallest;
                var small = (grid.DefaultCellStyle.Font.Size, grid.RowTemplate.Height);
                grid.TypeTextSize = ETypeTextSize.Largest;
                // Stepping from Smallest to Largest must at least roughly double the font size,
                // and must also make the row template taller.
                Assert.True(grid.DefaultCellStyle.Font.Size > small.Item1 * 1.9f);
                Assert.True(grid.RowTemplate.Height > small.Item2);
                grid.Dispose();
            });

            // For every pair of sizes, a 10-point font is moved Smaller → from → to → Smaller and
            // must come back to 10 within three decimals. This holds only if each conversion is
            // reversible for every pair; every intermediate font is disposed by its own using.
            using (var font = new Font(FontFamily.GenericSansSerif, 10f))
                foreach (ETypeTextSize from in Enum.GetValues(typeof(ETypeTextSize)))
                    foreach (ETypeTextSize to in Enum.GetValues(typeof(ETypeTextSize)))
                        using (var there = CustomDataGridView.GetFontByTypeTextSize(ETypeTextSize.Smaller, from, font))
                        using (var moved = CustomDataGridView.GetFontByTypeTextSize(from, to, there))
                        using (var back = CustomDataGridView.GetFontByTypeTextSize(to, ETypeTextSize.Smaller, moved))
                            Assert.Equal(10f, back.Size, 3);
        }
    }
}
