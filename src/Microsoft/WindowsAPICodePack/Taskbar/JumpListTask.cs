using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>
    /// Represents a base JumpList item.
    /// </summary>
    public abstract class JumpListTask
    {
        protected JumpListTask()
        {
        }

        /// <summary>
        /// Supplies the native shell link that represents this item in the jump list.
        /// </summary>
        internal abstract IShellLinkW NativeShellLink { get; }
    }

    /// <summary>
    /// Represents a divider between the Tasks and Custom Categories sections of a custom JumpList.
    /// </summary>
    public class JumpListSeparator : JumpListTask, IDisposable
    {
        private IPropertyStore nativePropertyStore;
        private IShellLinkW nativeShellLink;


        /// <summary>
        /// Every read releases the previous link and store and builds a new CShellLink, so a link
        /// returned by an earlier read must not be used after another read.
        /// </summary>
        internal override IShellLinkW NativeShellLink
        {
            get
            {
                if (this.nativeShellLink != null)
                {
                    Marshal.ReleaseComObject(this.nativeShellLink);
                    this.nativeShellLink = null;
                }

                this.nativeShellLink = (IShellLinkW)new CShellLink();

                if (this.nativePropertyStore != null)
                {
                    Marshal.ReleaseComObject(this.nativePropertyStore);
                    this.nativePropertyStore = null;
                }

                // The store is the new link queried for IPropertyStore, so this cast must come
                // after the link is created.
                this.nativePropertyStore = (IPropertyStore)this.nativeShellLink;


                // Setting the separator key to true is what makes this link a separator. The
                // PropVariant is disposed when the using block ends.
                using (MS.WindowsAPICodePack.Internal.PropVariant v = new MS.WindowsAPICodePack.Internal.PropVariant(true))
                {
                    MS.WindowsAPICodePack.Internal.HResult h = this.nativePropertyStore.SetValue(
                        ref PKEY_AppUserModel_IsDestListSeparator, v);

                    // On a failed HResult this throws before Commit, leaving both fields pointing
                    // at the new, uncommitted objects.
                    if (!MS.WindowsAPICodePack.Internal.CoreErrorHelper.Succeeded(h))
                    {
                        throw new ShellException(h);
                    }

                    this.nativePropertyStore.Commit();
                }

                return this.nativeShellLink;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and
        /// unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Both references are released and nulled, so calling Dispose again does nothing. The
            // finalizer path (disposing false) releases them too.
            if (this.nativePropertyStore != null)
            {
                Marshal.ReleaseComObject(this.nativePropertyStore);
                this.nativePropertyStore = null;
            }

            if (this.nativeShellLink != null)
            {
                Marshal.ReleaseComObject(this.nativeShellLink);
                this.nativeShellLink = null;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases resources held by this separator.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Resources are already released, so finalization is skipped.
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Finalizes an instance of JumpListSeparator class.
        /// </summary>
        ~JumpListSeparator()
        {
            Dispose(false);
        }

        #region PropertyKey

        internal static PropertyKey PKEY_AppUserModel_IsDestListSeparator =
            SystemProperties.System.AppUserModel.IsDestinationListSeparator;

        #endregion
    }
}
