/*
 * Cancelable event data for a closing task dialog, carrying a TaskDialogResult and a CustomButton
 * string as plain settable properties; Cancel comes from CancelEventArgs.
 */
using System.ComponentModel;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class TaskDialogClosingEventArgs : CancelEventArgs
    {
        TaskDialogResult taskDialogResult;
        string customButton;

        public TaskDialogResult TaskDialogResult
        {
            get { return taskDialogResult; }
            set { taskDialogResult = value; }
        }

        public string CustomButton
        {
            get { return customButton; }
            set { customButton = value; }
        }
    }
}
