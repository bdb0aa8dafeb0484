// Stand-in for CommonOpenFileDialog and CommonFileDialogResult of Microsoft's Windows API Code Pack, which no package
// registry here serves. Only the members VLFileHelper uses; the dialog's work is done by Windows Forms' folder picker.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel,
    }

    public class CommonOpenFileDialog : IDisposable
    {
        /// <summary>
        /// The common file dialogs exist from Windows Vista (NT 6.0) on.
        /// </summary>
        public static bool IsPlatformSupported =>
            Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;

        public bool IsFolderPicker { get; set; }

        public string InitialDirectory { get; set; }

        public string DefaultDirectory { get; set; }

        public string FileName { get; private set; }

        /// <summary>
        /// Shows a folder picker owned by the window handle; on Ok, FileName holds the chosen folder.
        /// </summary>
        public CommonFileDialogResult ShowDialog(IntPtr ownerHandle)
        {
            string start = string.IsNullOrWhiteSpace(InitialDirectory) ? DefaultDirectory : InitialDirectory;
            DialogResult result;
            using (var dialog = new FolderBrowserDialog { SelectedPath = start })
            {
                result = dialog.ShowDialog(new Owner(ownerHandle));
                FileName = dialog.SelectedPath;
            }
            return result == DialogResult.OK ? CommonFileDialogResult.Ok
                : result == DialogResult.Cancel ? CommonFileDialogResult.Cancel : CommonFileDialogResult.None;
        }

        /// <summary>
        /// The stand-in's own dialog is released when ShowDialog returns, so nothing is left here.
        /// </summary>
        public void Dispose()
        {
        }

        private class Owner : IWin32Window
        {
            public Owner(IntPtr handle) { Handle = handle; }

            public IntPtr Handle { get; }
        }
    }
}
