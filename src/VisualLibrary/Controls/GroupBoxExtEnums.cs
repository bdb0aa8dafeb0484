namespace VisualLibrary.Controls
{
    /// <summary>
    /// The edge of GroupBoxExtControl being dragged.
    /// </summary>
    public enum EResizeType
    {
        None,
        Top,
        Left,
        Right,
        Bottom,
    }

    /// <summary>
    /// Which horizontal edges of GroupBoxExtControl can change its height.
    /// </summary>
    public enum EHeightResizeType
    {
        Top,
        Bottom,
        All,
    }

    /// <summary>
    /// Which vertical edges of GroupBoxExtControl can change its width.
    /// </summary>
    public enum EWidthResizeType
    {
        Left,
        Right,
        All,
    }
}
