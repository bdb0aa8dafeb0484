/*
 * Helpers that build and test COM-style HRESULT values, where a negative 32-bit value means
 * failure and Win32 error codes are folded into the Win32 facility before they are compared.
 */
namespace MS.WindowsAPICodePack.Internal
{
    internal static class CoreErrorHelper
    {
        private const int FacilityWin32 = 0x0007;

        public const int Ignored = 0;

        public static int HResultFromWin32(int win32ErrorCode)
        {
            if (win32ErrorCode > 0)
            {
                // Keeps the low 16 bits, puts facility 7 in bits 16 and up, and sets the sign bit,
                // so code 5 becomes 0x80070005, a negative int for which Failed returns true; zero
                // and negative inputs are returned unchanged.
                win32ErrorCode = (win32ErrorCode & 0x0000FFFF) |
                                 (FacilityWin32 << 16) |
                                 unchecked((int)0x80000000);
            }

            return win32ErrorCode;
        }

        public static bool Succeeded(int result)
        {
            return (result >= 0);
        }

        public static bool Succeeded(HResult result)
        {
            return Succeeded((int)result);
        }


        public static bool Failed(HResult result)
        {
            return !CoreErrorHelper.Succeeded(result);
        }


        public static bool Failed(int result)
        {
            return !CoreErrorHelper.Succeeded(result);
        }

        public static bool Matches(int result, int win32ErrorCode)
        {
            return (result == HResultFromWin32(win32ErrorCode));
        }

    }
}
