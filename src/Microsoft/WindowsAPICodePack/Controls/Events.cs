using System;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Controls
{
    /// <summary>
    /// Data structure used to pass event data with the NavigationPending event
    /// </summary>
    public class NavigationPendingEventArgs : EventArgs
    {
        /// <summary>
        /// The pending location
        /// </summary>
        public ShellObject PendingLocation { get; set; }
        /// <summary>
        /// Flag to cancel the navigation
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Data structure used to pass event data with the NavigationComplete event
    /// </summary>
    public class NavigationCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// The location to be navigated
        /// </summary>
        public ShellObject NewLocation { get; set; }
    }

    /// <summary>
    /// Data structure used to pass event data with the NavigationFailed event
    /// </summary>
    public class NavigationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// The location to be navigated
        /// </summary>
        public ShellObject FailedLocation { get; set; }
    }
}
