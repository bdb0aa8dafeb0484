namespace VisualLibrary.Controls.TabControlExt
{
    /// <summary>
    /// Marks a tab item that stands as the separator on the left of a tab control.
    /// </summary>
    public interface ITabControlLeftSeparator
    {
    }
}
