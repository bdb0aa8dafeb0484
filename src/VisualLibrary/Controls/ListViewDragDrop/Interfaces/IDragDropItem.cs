using System;

namespace VisualLibrary.Controls.ListViewDragDrop.Interfaces
{
    /// <summary>
    /// An item of ListViewDragDropControl that sets its own delete, drag and resize rules and its width.
    /// </summary>
    public interface IDragDropItem
    {
        bool CanDeleteItem { get; set; }

        bool CanDragedItem { get; set; }

        bool CanResize { get; set; }

        double MinWidth { get; set; }

        double Width { get; set; }

        /// <summary>
        /// The width the item takes at its natural size; a double click on the resize handle applies it.
        /// </summary>
        Func<double> ActualAutoWidth { get; }
    }
}
