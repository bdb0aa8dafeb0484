using System;
using System.Collections;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>
    /// Provides data for the <see cref="JumpList.UserRemovedItems"/> event.
    /// </summary>
    public class UserRemovedJumpListItemsEventArgs : EventArgs
    {
        private readonly IEnumerable _removedItems;

        internal UserRemovedJumpListItemsEventArgs(IEnumerable RemovedItems)
        {
            // The sequence is stored by reference, not copied, so enumerating it later shows the
            // source as it is then.
            _removedItems = RemovedItems;
        }

        /// <summary>
        /// Provides the JumpList items (or invalid <see cref="IShellLink"/> of them) 
        /// that were removed by the user.
        /// </summary>
        public IEnumerable RemovedItems
        {
            get { return _removedItems; }
        }
    }
}
