namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    /// <summary>
    /// Represents a separator control on the Common File Dialog.
    /// </summary>
    public class CommonFileDialogSeparator : CommonFileDialogControl
    {
        /// <summary>
        /// Creates an instance of the separator control.
        /// </summary>
        internal override void Attach(IFileDialogCustomize dialog)
        {
            // The separator is added to the native dialog under this Id first, so the property
            // sync that follows has a control to act on.
            dialog.AddSeparator(this.Id);
            this.SyncUnmanagedProperties();
        }
    }
}
