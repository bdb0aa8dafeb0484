using System.Windows.Forms;

namespace BrineLia
{
    public static class ClipboardUtils
    {
        /// <summary>
        /// Puts the text on the clipboard; the calling thread must be STA.
        /// </summary>
        public static void SetTextToClipboard(string text)
        {
            Clipboard.SetText(text);
        }
    }
}
