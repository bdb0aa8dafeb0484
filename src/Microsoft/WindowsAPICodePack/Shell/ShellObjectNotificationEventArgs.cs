using System;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// Base class for the <see cref="ShellObjectWatcher"/> notification events
    /// </summary>
    public class ShellObjectNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Change type for the notification
        /// </summary>
        public ShellObjectChangeTypes ChangeType { get; private set; }

        /// <summary>
        /// Notification came from the system interrupt
        /// </summary>
        public bool FromSystemInterrupt { get; private set; }

        /// <summary>
        /// ChangeType and FromSystemInterrupt are read from notifyLock only at construction.
        /// </summary>
        internal ShellObjectNotificationEventArgs(ChangeNotifyLock notifyLock)
        {
            this.ChangeType = notifyLock.ChangeType;
            this.FromSystemInterrupt = notifyLock.FromSystemInterrupt;
        }
    }

    /// <summary>
    /// Arguments for the <see cref="ShellObjectWatcher.ShellObjectChanged"/> and 
    /// <see cref="ShellObjectWatcher.ShellObjectCreated"/> events
    /// </summary>
    public class ShellObjectChangedEventArgs : ShellObjectNotificationEventArgs
    {
        /// <summary>
        /// Changed path
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Path is taken from ItemName after the base constructor has filled ChangeType and
        /// FromSystemInterrupt.
        /// </summary>
        internal ShellObjectChangedEventArgs(ChangeNotifyLock notifyLock)
            : base(notifyLock)
        {
            Path = notifyLock.ItemName;
        }
    }

    /// <summary>
    /// Arguments for the <see cref="ShellObjectWatcher.ShellObjectRenamed"/> event
    /// </summary>
    public class ShellObjectRenamedEventArgs : ShellObjectChangedEventArgs
    {
        /// <summary>
        /// Changed path
        /// </summary>
        public string NewPath { get; private set; }

        /// <summary>
        /// For a rename, the inherited Path holds ItemName and NewPath holds ItemName2.
        /// </summary>
        internal ShellObjectRenamedEventArgs(ChangeNotifyLock notifyLock)
            : base(notifyLock)
        {
            NewPath = notifyLock.ItemName2;
        }
    }

    /// <summary>
    /// Arguments for the <see cref="ShellObjectWatcher.SystemImageUpdated"/> event
    /// </summary>
    public class SystemImageUpdatedEventArgs : ShellObjectNotificationEventArgs
    {
        /// <summary>
        /// The system image list index of the updated image.
        /// </summary>
        public int ImageIndex { get; private set; }

        /// <summary>
        /// ImageIndex is read from notifyLock. No path is carried for this event.
        /// </summary>
        internal SystemImageUpdatedEventArgs(ChangeNotifyLock notifyLock)
            : base(notifyLock)
        {
            ImageIndex = notifyLock.ImageIndex;
        }
    }
}
