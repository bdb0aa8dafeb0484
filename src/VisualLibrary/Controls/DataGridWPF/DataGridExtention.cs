/*
 * Extension helpers that locate WPF DataGrid rows and cells as visual containers. Rows and cells
 * may not exist yet under virtualization or before a template is applied. So the row and cell
 * lookups retry once, after applying the template or scrolling the item into view. Lookups that
 * still find no container return null, so callers must check the result.
 */
using BrineLia.SyraRia;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VisualLibrary.Controls.DataGridWPF
{
    public static class DataGridExtention
    {
        public static DataGridCell GetCell(this DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = rowContainer.Descendants<DataGridCellsPresenter>().FirstOrDefault();

                if (presenter == null)
                {
                    // The presenter exists only after the row's template has been applied, so the
                    // template is forced and the search repeated.
                    rowContainer.ApplyTemplate();

                    presenter = rowContainer.Descendants<DataGridCellsPresenter>().FirstOrDefault();
                }

                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;

                    if (cell == null && dataGrid != null)
                    {
                        // Scrolling to the row and column makes the grid generate the cell
                        // container, and the index lookup is then retried. column must be a valid
                        // index into Columns.
                        dataGrid.ScrollIntoView(rowContainer.Item, dataGrid.Columns[column]);

                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        public static DataGridCell GetCell(this DataGrid dataGrid, object context, int column)
        {
            DataGridRow rowContainer = dataGrid.GetRow(context);

            return GetCell(dataGrid, rowContainer, column);
        }

        public static DataGridRow GetRow(this DataGrid dataGrid, object context)
        {
            if (dataGrid != null && context != null)
            {
                DataGridRow rowContainer = dataGrid.ItemContainerGenerator.ContainerFromItem(context) as DataGridRow;

                if (rowContainer == null)
                {
                    // A virtualized row has no container until it is scrolled into view. If the
                    // retry still finds none, null is returned.
                    dataGrid.ScrollIntoView(context);

                    rowContainer = dataGrid.ItemContainerGenerator.ContainerFromItem(context) as DataGridRow;
                }

                return rowContainer;
            }
            return null;
        }

        public static DataGridCell GetCell(this DataGridCellInfo cellInfo)
        {
            FrameworkElement element = cellInfo.Column?.GetCellContent(cellInfo.Item);

            // The parent of the cell content is expected to be the DataGridCell; any other parent
            // gives null.
            if (element != null)
                return element.Parent as DataGridCell;

            return null;
        }

        public static DependencyObject GetCellControl(this DataGridCell cell)
        {
            // Returns the first element under the cell's content presenter, or null when the
            // content is not a ContentPresenter.
            ContentPresenter presenter = cell.Content as ContentPresenter;

            if (presenter != null)
                return presenter.Elements().FirstOrDefault();
            else
                return null;
        }
    }
}
