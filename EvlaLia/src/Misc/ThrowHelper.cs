using System;
using System.Runtime.InteropServices;

#nullable enable

namespace EvlaLia.Misc {
    /// <summary>
    /// Turns the return values of the native zstd calls into exceptions. A destination buffer that
    /// is too small gives InsufficientMemoryException, any other error a ZstdException.
    /// </summary>
    internal static class ThrowHelper {
        /// <summary>
        /// ZSTD_error_dstSize_tooSmall from zstd_errors.h. Errors come back as the negated code.
        /// </summary>
        private const int ZstdErrorDstSizeTooSmall = 70;

        /// <summary>
        /// The create functions return a null pointer when they fail.
        /// </summary>
        public static IntPtr EnsureZstdSuccess(this IntPtr returnValue) {
            if (returnValue == IntPtr.Zero) {
                throw new ZstdLib.ZstdException("Failed to create a structure");
            }
            return returnValue;
        }

        public static UIntPtr EnsureZstdSuccess(this UIntPtr returnValue) {
            if (ZstdLib.ExternMethods.ZSTD_isError(returnValue) != 0) {
                ThrowException(returnValue, Marshal.PtrToStringAnsi(ZstdLib.ExternMethods.ZSTD_getErrorName(returnValue)));
            }
            return returnValue;
        }

        public static UIntPtr EnsureZdictSuccess(this UIntPtr returnValue) {
            if (ZstdLib.ExternMethods.ZDICT_isError(returnValue) != 0) {
                ThrowException(returnValue, Marshal.PtrToStringAnsi(ZstdLib.ExternMethods.ZDICT_getErrorName(returnValue)));
            }
            return returnValue;
        }

        private static void ThrowException(UIntPtr returnValue, string? message) {
            var code = unchecked(0 - (long)returnValue.ToUInt64());
            if (code == ZstdErrorDstSizeTooSmall) {
                throw new InsufficientMemoryException(message);
            }
            throw new ZstdLib.ZstdException(message ?? "Unknown zstd error");
        }
    }
}
