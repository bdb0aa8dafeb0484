using System;
using System.Windows.Forms;
using MC = System.Windows.Interop.WindowInteropHelper;
using MW = System.Windows.Window;
using W2R = Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult;
using RT = System.Windows.Forms.DialogResult;
using FD = System.Windows.Forms.FolderBrowserDialog;
using OFD = Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog;

namespace VisualLibrary.BrineLia
{
    public class VLFileHelper
    {
        /// <summary>
        /// Shows a folder picker and returns true only on OK. On cancel, path is cleared to an
        /// empty string rather than left as passed in.
        /// </summary>
        public static bool GetPathDialog(ref string path, MW wndOwner = null)
        {
            bool bRes = false;

            // Uses the common file dialog in folder-picker mode where the platform supports it,
            // and falls back to the Windows Forms FolderBrowserDialog otherwise.
            if (OFD.IsPlatformSupported)
            {
                OFD fbd = new OFD
                {
                    IsFolderPicker = true,
                };
                if (!string.IsNullOrWhiteSpace(path))
                {
                    fbd.InitialDirectory = path;
                    fbd.DefaultDirectory = path;
                }
                
                // With no owner window, IntPtr.Zero is passed and the dialog has no parent.
                if (fbd.ShowDialog(wndOwner != null ? new MC(wndOwner).Handle : IntPtr.Zero) == W2R.Ok)
                {
                    path = fbd.FileName;
                    bRes = true;
                }
                else
                {
                    path = string.Empty;
                }
                fbd.Dispose();
            }
            else
            {
                FD fbd = new FD();
                fbd.SelectedPath = path;

                // The classic branch never uses wndOwner.
                if (fbd.ShowDialog() == RT.OK)
                {
                    path = fbd.SelectedPath;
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
