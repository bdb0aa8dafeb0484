namespace VisualLibrary.Interaction
{
    /// <summary>
    /// Which sizes Behaviors.ActualSizeUIElementToMin keeps from shrinking.
    /// </summary>
    public enum ESizeToMinType
    {
        None,
        Width,
        Height,
        WidthHeight,
    }
}
