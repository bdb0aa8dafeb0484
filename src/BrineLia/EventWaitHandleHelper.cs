using System;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;

namespace BrineLia
{
    /// <summary>
    /// This class claims a machine-wide named event. Only the process that creates the name holds
    /// it, until it releases it.
    /// </summary>
    public class EventWaitHandleHelper : IDisposable
    {
        /// <summary>
        /// Разрешения на глобальное синхронизация основана на имени события(EventWaitHandle)(Для всех)
        /// </summary>
        public static EventWaitHandleSecurity EwhSecurity
        {
            get
            {
                try
                {
                    // The value is cached once built. If building fails, null is returned, and
                    // the event gets default security.
                    if (_EwhSecurity == null)
                    {
                        var security = new EventWaitHandleSecurity();
                        // Every account gets full control, so processes running under other users
                        // can open and set the event.
                        security.AddAccessRule(new EventWaitHandleAccessRule("Everyone",
                            EventWaitHandleRights.FullControl,
                            AccessControlType.Allow));
                        _EwhSecurity = security;
                    }
                }
                catch (Exception)
                {
                }
                return _EwhSecurity;
            }
        }

        /// <summary>
        /// Разрешения на глобальное синхронизация основана на имени события(EventWaitHandle)(Для всех)
        /// </summary>
        private static EventWaitHandleSecurity _EwhSecurity;
        /// <summary>
        /// Для иденфикации объекта синхронизации (Глобальный идентификатор) (NonReentrant - должен бать уникальный).
        /// </summary>
        private readonly string _globalNameLock;
        /// <summary>
        /// Объект синхронизации.
        /// </summary>
        private EventWaitHandle _waitObject;

        /// <summary>
        ///  Создать объект синхронизации процессов.
        /// </summary>
        /// <param name="globalNameLock">Только буквы и цифры(остальное будет вырезано)! NonReentrant -должен быть уникальный по всей системе!</param>
        public EventWaitHandleHelper(string globalNameLock)
        {
            if (string.IsNullOrWhiteSpace(globalNameLock))
            {
                throw new MissingMemberException();
            }
            // Only letters and the digits 0-9 are kept, so "My-App 2.0" becomes "MyApp20".
            // Removing the backslash also keeps the name inside the Global namespace.
            _globalNameLock = Regex.Replace(globalNameLock, @"[^\p{L}0-9]", "");
            if (string.IsNullOrWhiteSpace(_globalNameLock))
            {
                throw new MissingMemberException();
            }
        }

        /// <summary>
        /// Возвращает флаг - свободно ли синхронизация (занят ли процесс по синхронизации)
        /// </summary>
        /// <param name="isCaptureEvent">Захватить(дальше будет уже занято всегда) / проверить событие (освобождается сразу)</param>
        /// <returns></returns>
        public bool GetIsAvaibleEvent(bool isCaptureEvent)
        {
            // While a handle is held, every later call returns false without checking again.
            if (_waitObject != null) return false;
            bool isCreate = true;
            try
            {
                // The Global prefix makes the name visible across sessions. isCreate is true only
                // if this call created the event; otherwise another process already holds it.
                _waitObject = new EventWaitHandle(false, EventResetMode.ManualReset,
                 @"Global\" + _globalNameLock,
                 out isCreate, EwhSecurity);
            }
            catch (Exception)
            {
                // Any failure, such as denied access, counts as not available.
                isCreate = false;
            }
            // The handle to another process's event is closed without setting it; a handle this
            // call created is released at once by a plain check.
            if (!isCreate)
            {
                _waitObject?.Dispose();
                _waitObject = null;
            }
            else if (!isCaptureEvent)
            {
                ReleaseEvent();
            }

            return isCreate;
        }

        /// <summary>
        /// Освобождает синхронизацию(даёт всем возможность начинать свою работу)
        /// </summary>
        public void ReleaseEvent()
        {
            try
            {
                if (_waitObject != null && !_waitObject.SafeWaitHandle.IsClosed)
                {
                    // Set runs before Dispose so that waiters wake up. Once the last handle
                    // closes, the name is freed and the next create succeeds.
                    _waitObject.Set();
                    _waitObject.Dispose();
                }
                return;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The field is cleared even if Set or Dispose throws, so the next call tries
                // again.
                _waitObject = null;
            }
        }

        /// <summary>
        /// Закрыть объект.
        /// </summary>
        public void Dispose()
        {
            ReleaseEvent();
        }
    }
}
