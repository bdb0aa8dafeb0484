using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace VisualLibrary.Tests
{
    /// <summary>
    /// One Windows Forms UI thread for every test that needs one: Mono's Windows Forms marshals all
    /// posts to the thread that first made its synchronization context.
    /// </summary>
    static class UiThread
    {
        private static readonly SynchronizationContext Context;

        static UiThread()
        {
            var ready = new ManualResetEventSlim();
            SynchronizationContext context = null;
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                context = SynchronizationContext.Current;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            Context = context;
        }

        public static T Run<T>(Func<T> body)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            Context.Send(_ =>
            {
                try { result = body(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            }, null);
            error?.Throw();
            return result;
        }

        public static void Run(Action body) => Run(() => { body(); return 0; });
    }
}
