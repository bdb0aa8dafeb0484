using System;

namespace VisualLibrary.Controls.ListViewDragDrop.Interfaces
{
    /// <summary>
    /// An item of ListViewDragDropControl that sets its own delete, drag and resize rules and its width.
    /// </summary>
    public interface IDragDropItem
    {
        bool CanDeleteItem { get; }

        bool CanDragedItem { get; }

        bool CanResize { get; }

        double MinWidth { get; }

        double Width { get; set; }

        /// <summary>
        /// The width the item takes at its natural size; a double click on the resize handle applies it.
        /// </summary>
        Func<double> ActualAutoWidth { get; }
    }
}
