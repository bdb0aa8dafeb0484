/*
 * Lets the user pick a folder. Where the platform supports it, the common open-file dialog runs as
 * a folder picker; otherwise the Windows Forms folder browser is used. The result goes back
 * through the ref path.
 */
using System;
using System.Windows.Forms;
using System.Windows.Interop;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace VisualLibrary.BrineLia
{
    public class VLFileHelper
    {
        /// <summary>
        /// Returns true only when a folder is confirmed; on cancel the caller's path is set to
        /// empty, so copy it first if the old value is still needed.
        /// </summary>
        public static bool GetPathDialog(ref string path, System.Windows.Window wndOwner = null)
        {
            bool bRes = false;

            if (CommonOpenFileDialog.IsPlatformSupported)
            {
                CommonOpenFileDialog dialog = new CommonOpenFileDialog
                {
                    IsFolderPicker = true,
                };
                if (!string.IsNullOrWhiteSpace(path))
                {
                    dialog.InitialDirectory = path;
                    dialog.DefaultDirectory = path;
                }
                
                // With no owner window, IntPtr.Zero is passed and the dialog opens without an
                // owner.
                if (dialog.ShowDialog(wndOwner != null ? new WindowInteropHelper(wndOwner).Handle : IntPtr.Zero) == CommonFileDialogResult.Ok)
                {
                    path = dialog.FileName;
                    bRes = true;
                }
                else
                {
                    path = string.Empty;
                }
                dialog.Dispose();
            }
            else
            {
                FolderBrowserDialog dialog = new FolderBrowserDialog();
                dialog.SelectedPath = path;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    path = dialog.SelectedPath;
                    bRes = true;
                }
                else
                {
                    path = string.Empty;
                }
            }

            return bRes;
        }
    }
}
