namespace VisualLibrary
{
    /// <summary>
    /// The system icon that DpiAwareImage shows in place of an image code.
    /// </summary>
    public enum SystemIconType
    {
        None,
        Informations,
        Warning,
        Error,
        Question,
    }
}
