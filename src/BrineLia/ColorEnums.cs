namespace BrineLia
{
    /// <summary>
    /// How ColorHelper treats the alpha byte: as given, forced to 0 or forced to 255.
    /// </summary>
    public enum AlphaType
    {
        Alpha,
        Alpha0,
        Alpha255,
    }

    /// <summary>
    /// Byte order of a colour: alpha first or last.
    /// </summary>
    public enum ARGBScheme
    {
        ARGB,
        RGBA,
    }
}
