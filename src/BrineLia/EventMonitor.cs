using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace BrineLia
{
    /// <summary>
    /// Объект синхронизации процессов.
    /// </summary>
    public class EventMonitor : IDisposable
    {
        /// <summary>
        /// Объект отправки сообщения ожиданию.
        /// </summary>
        private EventWaitHandle _outEvent;
        /// <summary>
        /// Объект отправки сообщения прекращении ожидания. 
        /// </summary>
        private EventWaitHandle _exitEvent;
        /// <summary>
        /// Останвить объект синхронизации.
        /// </summary>
        private bool _isJob = true;
        /// <summary>
        /// Делегат отрабатывает по событию - Появления события.
        /// </summary>
        private Action<string> _actInvoke;
        /// <summary>
        /// Имя события синхронизации.
        /// </summary>
        private string _name;
        /// <summary>
        /// Необходимость слушать события постоянно(после одного отработка будет выход)
        /// </summary>
        private bool _isWaitAlways;
        /// <summary>
        /// Флаг - Объект отрабатывает(IsDisposed).
        /// </summary>
        private volatile bool _isDisposed;

        /// <summary>
        /// Создать объект синхронизации процессов.
        /// </summary>
        public EventMonitor(string name, bool isWaitAlways, Action<string> act)
        {
            // The name must not be blank and the callback must not be null.
            if (string.IsNullOrWhiteSpace(name) || act == null)
            {
                throw new ArgumentException();
            }

            _actInvoke = act;
            _name = name;
            _isWaitAlways = isWaitAlways;
            // This throws if no event with this name exists yet, before the exit event is made.
            // Synchronize waits on the event; Modify lets always mode reset it, but not set it.
            _outEvent = EventWaitHandle.OpenExisting(
                @"Global\" + Regex.Replace(_name, @"[^\p{L}0-9]", ""),
                EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify); // событие должно быть создано EventWaitHandleHelper, под его именем
            _exitEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

            // The thread is marked background so it does not keep the process alive. The callback
            // runs on this STA thread, not on the caller's thread.
            var th = new Thread(() => ProcessMonitor()) { IsBackground = true };
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
        }

        /// <summary>
        /// Поток обработки событий
        /// </summary>
        private void ProcessMonitor()
        {
            // The order matters: WaitAny returns the lowest signaled index, so the exit request
            // wins over a pending event.
            var ewh = new[] {_exitEvent, _outEvent};

            do
            {
                // A manual-reset event stays signaled, so always mode resets it before each
                // callback. Dispose may close the handles just before the wait, which ends the thread.
                int rez;
                try
                {
                    rez = WaitHandle.WaitAny(ewh);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                // Index 0, the exit event, only falls through to the loop check. When isWaitAlways
                // is false, the thread ends after the first wake of either kind.
                if (rez == 1 /*_outEvent*/)
                {
                    try
                    {
                        if (_isWaitAlways)
                            _outEvent.Reset();
                        _actInvoke(_name);
                    }
                    catch (Exception e)
                    {
                        // The error is logged and swallowed so that listening continues.
                        Trace.TraceError(e.Message);
                    }
                }
            } while (_isWaitAlways && !_isDisposed);
        }

        /// <summary>
        /// Закрыть объект синхронизации.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            if (_isJob)
            {
                _exitEvent.Set();
            }
            _exitEvent.Dispose();
            _outEvent.Dispose();
        }
    }
}
