/*
 * Releases a COM reference through Marshal.ReleaseComObject, skipping null and ignoring any
 * exception; the ref overload also resets the caller's variable to default.
 */
using System;
using System.Runtime.InteropServices;

namespace BrineLia
{
    public class COMUtils
    {

        public static void ReleaseComRef<T>(T _ptr)
        {
            if (_ptr != null && !Object.ReferenceEquals(null, _ptr))
            {
                try
                {
                    Marshal.ReleaseComObject(_ptr);
                }
                catch (Exception)
                {
                }

            }
        }

        public static void ReleaseComRef<T>(ref T _ptr)
        {
            ReleaseComRef<T>(_ptr);
            _ptr = default(T);
        }

    }
}
