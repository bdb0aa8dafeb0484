using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BrineLia.MiveMex;
using VisualLibrary.Controls.DataGridView;

namespace GridExample
{
    /// <summary>
    /// Shows a CSV file in the themed grid: GridExample file.csv [theme class name] [text size].
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var lines = args.Length > 0 && File.Exists(args[0]) ? File.ReadAllLines(args[0]).Where(l => l.Trim().Length > 0).ToArray() : new string[0];
            var form = new Form { Text = "Grid example", Width = 640, Height = 400 };
            if (lines.Length == 0)
            {
                form.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Text = "No data: name a CSV file that has a header line." });
            }
            else
            {
                var table = new DataTable();
                foreach (var name in lines[0].Split(','))
                    table.Columns.Add(name.Trim());
                foreach (var line in lines.Skip(1))
                    table.Rows.Add(line.Split(',').Take(table.Columns.Count).ToArray());

                var grid = new CustomDataGridView { Dock = DockStyle.Fill };
                if (args.Length > 1)
                    grid.Theme = (IThemeDataGridView)Activator.CreateInstance(typeof(CustomGridTheme).Assembly.GetType(typeof(CustomGridTheme).Namespace + "." + args[1], true));
                if (args.Length > 2)
                    grid.TypeTextSize = (ETypeTextSize)Enum.Parse(typeof(ETypeTextSize), args[2], true);
                form.Controls.Add(grid);
                grid.DataSource = table;
            }
            Application.Run(form);
        }
    }
}
