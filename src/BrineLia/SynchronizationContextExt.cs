/*
 * Captures a synchronization context and the id of the constructing thread, then routes callbacks
 * to that context. Send and Post marshal through the context when called from another thread, and
 * run the callback inline when already on the capturing thread. After Dispose, calls from other
 * threads are dropped without notice, while calls on the capturing thread still run inline.
 */
namespace BrineLia
{
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Threading;

    public class SynchronizationContextExt: IDisposable
    {
        private System.Threading.SynchronizationContext _syncContext;
        protected readonly int _syncContextThreadID;
        /// <summary>
        /// Volatile so that a Dispose on one thread is seen by Send and Post on others.
        /// </summary>
        private volatile bool _isDisposed;

        public System.Threading.SynchronizationContext SyncContext { get { return _syncContext; } }
        public int SyncContextThreadID { get { return _syncContextThreadID; } }
        public bool IsAvaibleSyncContext 
        {
            get
            {
                return (!_isDisposed) && _syncContext != null && (!IsThreadSyncContext);
            }
        }
        public bool IsThreadSyncContext 
        { 
            get
            {
                return System.Threading.Thread.CurrentThread.ManagedThreadId == _syncContextThreadID;
            }
        }

        public SynchronizationContextExt()
        {
            _syncContext = GetSynchronizationContext();
            _syncContextThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Changes the calling thread's state: unless that thread already holds a WPF or WinForms
        /// context, a new DispatcherSynchronizationContext is installed as its current context and
        /// returned.
        /// </summary>
        public static System.Threading.SynchronizationContext GetSynchronizationContext()
        {
            if (System.Threading.SynchronizationContext.Current == null || (!(System.Threading.SynchronizationContext.Current is DispatcherSynchronizationContext) && !(System.Threading.SynchronizationContext.Current is WindowsFormsSynchronizationContext)))
                System.Threading.SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            return System.Threading.SynchronizationContext.Current;
        }
        public void Send(System.Threading.SendOrPostCallback d, object state)
        {
            if (d == null)
                return;
            if (IsAvaibleSyncContext)
                _syncContext?.Send(d, state);
            else if (IsThreadSyncContext)
                d.Invoke(state);
        }
        public void Send(System.Threading.SendOrPostCallback d)
        {
            Send(d, null);
        }
        /// <summary>
        /// On the capturing thread the callback runs synchronously here rather than being queued,
        /// so Post then behaves like Send.
        /// </summary>
        public void Post(System.Threading.SendOrPostCallback d, object state)
        {
            if (d == null)
                return;
            if (IsAvaibleSyncContext)
                _syncContext?.Post(d, state);
            else if (IsThreadSyncContext)
                d.Invoke(state);
        }
        public void Post(System.Threading.SendOrPostCallback d)
        {
            Post(d, null);
        }
        /// <summary>
        /// Repeated calls return at once. The context reference is dropped but the thread id is
        /// kept, so IsThreadSyncContext still answers after disposal.
        /// </summary>
        public void Dispose()
        {
            if(_isDisposed)
                return;
            _isDisposed = true;
            _syncContext = null;
        }
    }
}
