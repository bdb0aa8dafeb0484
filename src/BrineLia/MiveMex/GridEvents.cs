using System.ComponentModel;
using System.Windows.Forms;

namespace BrineLia.MiveMex
{
    public delegate void PrePaintEventHandler(object sender, ExtPaintEventArgs e);

    public delegate void PostPaintEventHandler(object sender, ExtPaintEventArgs e);

    public delegate void PreScrollEventHandler(object sender, ExtScrollEventArgs e);

    /// <summary>
    /// Paint arguments that a handler can mark as handled to skip the grid's own painting.
    /// </summary>
    public class ExtPaintEventArgs : PaintEventArgs
    {
        public bool Handled { get; set; }

        public ExtPaintEventArgs(PaintEventArgs e) : base(e.Graphics, e.ClipRectangle) { }
    }

    /// <summary>
    /// Scroll arguments that a handler can mark as handled to skip the grid's own scrolling.
    /// </summary>
    public class ExtScrollEventArgs : ScrollEventArgs
    {
        public bool Handled { get; set; }

        public ExtScrollEventArgs(ScrollEventArgs e) : base(e.Type, e.OldValue, e.NewValue, e.ScrollOrientation) { }
    }

    public delegate void ExtDataGridViewCellMouseEventHandler(object sender, ExtDataGridViewCellMouseEventArgs e);

    /// <summary>
    /// Cell mouse arguments that a handler can mark as handled.
    /// </summary>
    public class ExtDataGridViewCellMouseEventArgs : DataGridViewCellMouseEventArgs
    {
        public bool Handled { get; set; }

        public ExtDataGridViewCellMouseEventArgs(DataGridViewCellMouseEventArgs e)
            : base(e.ColumnIndex, e.RowIndex, e.X, e.Y, new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta)) { }
    }

    /// <summary>
    /// A bound list that tells before and after each change, so the grid can pause redrawing.
    /// </summary>
    public interface IExtBindingList
    {
        event ListChangedEventHandler PreListChanged;

        event ListChangedEventHandler PostListChanged;
    }
}
