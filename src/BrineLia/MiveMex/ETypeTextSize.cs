using VisualLibrary.Properties;

namespace BrineLia.MiveMex
{
    /// <summary>
    /// The grid's text size steps; Smaller is the base size.
    /// </summary>
    public enum ETypeTextSize
    {
        Smallest,
        Smaller,
        Medium,
        Larger,
        Largest,
    }

    public static class ETypeTextSizeExtensions
    {
        /// <summary>
        /// The caption of the size, from the ETypeTextSize_&lt;Name&gt; strings.
        /// </summary>
        public static string ToResourceName(this ETypeTextSize size)
        {
            return ResourcesOverall.ResourceManager.GetString("ETypeTextSize_" + size, ResourcesOverall.Culture);
        }
    }
}
