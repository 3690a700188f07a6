/*
 * Wraps the native zstd library through P/Invoke for one-shot compression, decompression and
 * dictionary training. Compressor and Decompressor each own a native context and read an options
 * object that may carry a prepared native dictionary; whether that dictionary is present decides
 * which native call runs. Buffer addresses come from ArraySegmentPtr, which pins the managed array
 * only within a using block. Native results pass through EnsureZstdSuccess or EnsureZdictSuccess
 * before being used as sizes or handles. A compressor or decompressor does not dispose the options
 * it uses, so callers dispose both.
 */
using EvlaLia.Threads;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

#nullable enable

namespace EvlaLia.Misc {
    public static class ZstdLib {
        /// <summary>
        /// Pins a segment's whole backing array so that native code can be given the address of the
        /// element at the segment offset. That address is valid only until Dispose releases the
        /// pin.
        /// </summary>
        internal class ArraySegmentPtr : IDisposable {
            private readonly byte[] arr;
            private readonly int offset;
            private GCHandle handle;

            public ArraySegmentPtr(ArraySegment<byte> segment) {
                // Pinning stops the garbage collector from moving the array while native code
                // holds its address.
                this.handle = GCHandle.Alloc(segment.Array, GCHandleType.Pinned);
                this.arr = segment.Array;
                this.offset = segment.Offset;
            }

            public void Dispose() {
                this.handle.Free();
            }

            /// <summary>
            /// The pointer must be taken and used inside the using block that owns this object, as
            /// every caller here does.
            /// </summary>
            public static implicit operator IntPtr(ArraySegmentPtr pinner) {
                return Marshal.UnsafeAddrOfPinnedArrayElement(pinner.arr, pinner.offset);
            }
        }

        internal static class ExternMethods {
            private const string DllName = "libzstd.dll";

            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
            private static extern bool SetDllDirectory(string path);

            /// <summary>
            /// The samples are passed as one concatenated buffer plus an array of their individual
            /// sizes, in the same order.
            /// </summary>
            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            public static extern UIntPtr ZDICT_trainFromBuffer(byte[] dictBuffer, UIntPtr dictBufferCapacity, byte[] samplesBuffer, UIntPtr[] samplesSizes, UInt32 nbSamples);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UInt32 ZDICT_isError(UIntPtr code);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ZDICT_getErrorName(UIntPtr code);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ZSTD_createCCtx();

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_freeCCtx(IntPtr cctx);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ZSTD_createDCtx();

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_freeDCtx(IntPtr cctx);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_compressCCtx(IntPtr ctx, IntPtr dst, UIntPtr dstCapacity, IntPtr src, UIntPtr srcSize, int compressionLevel);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_decompressDCtx(IntPtr ctx, IntPtr dst, UIntPtr dstCapacity, IntPtr src, UIntPtr srcSize);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ZSTD_createCDict(byte[] dict, UIntPtr dictSize, int compressionLevel);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_freeCDict(IntPtr cdict);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_compress_usingCDict(IntPtr cctx, IntPtr dst, UIntPtr dstCapacity, IntPtr src, UIntPtr srcSize, IntPtr cdict);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ZSTD_createDDict(byte[] dict, UIntPtr dictSize);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_freeDDict(IntPtr ddict);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_decompress_usingDDict(IntPtr dctx, IntPtr dst, UIntPtr dstCapacity, IntPtr src, UIntPtr srcSize, IntPtr ddict);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UInt64 ZSTD_getDecompressedSize(IntPtr src, UIntPtr srcSize);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int ZSTD_maxCLevel();

            /// <summary>
            /// Gives the largest compressed size possible for an input of the given size; Wrap uses
            /// it to size its output buffer.
            /// </summary>
            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UIntPtr ZSTD_compressBound(UIntPtr srcSize);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern UInt32 ZSTD_isError(UIntPtr code);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr ZSTD_getErrorName(UIntPtr code);

            /// <summary>
            /// Runs before the first native call through this class. On Windows it points the
            /// loader at the x64 or x86 folder beside this assembly, matching process bitness, so
            /// libzstd.dll loads from there; elsewhere the dllmap in EvlaLia.dll.config names the
            /// system library. A failure surfaces as TypeInitializationException and leaves every
            /// binding unusable for the process lifetime.
            /// </summary>
            static ExternMethods() {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT) {
                    return;
                }
                var assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                    ?? throw new InvalidOperationException("Failed to get assembly directory");
                var is64 = Environment.Is64BitProcess ? "x64" : "x86";
                if (!SetDllDirectory(Path.Combine(assemblyDir, is64))) {
                    throw new InvalidOperationException("Failed to set DLL directory");
                }
            }
        }

        public class CompressionOptions : IDisposable {
            public const int DefaultCompressionLevel = 3;
            internal readonly IntPtr Cdict;
            public readonly int CompressionLevel;
            public readonly byte[]? Dictionary;

            protected bool disposed;

            /// <summary>
            /// Chains to the level-only constructor first, so CompressionLevel is set before the
            /// dictionary is prepared at that same level. Without a dictionary there is no native
            /// object to free, so the finalizer is switched off.
            /// </summary>
            public CompressionOptions(byte[]? dict, int compressionLevel = DefaultCompressionLevel) : this(compressionLevel) {
                this.Dictionary = dict;
                if (dict != null) {
                    // With a prepared dictionary, Compressor.Wrap passes this handle, which
                    // carries the level it was prepared with, instead of passing CompressionLevel
                    // again.
                    this.Cdict = ExternMethods.ZSTD_createCDict(dict, (UIntPtr)dict.Length, compressionLevel).EnsureZstdSuccess();
                } else {
                    GC.SuppressFinalize(this);
                }
            }

            /// <summary>
            /// Leaves Cdict at zero, which makes Compressor.Wrap compress without a dictionary at
            /// this level; the finalizer stays registered but finds nothing to free.
            /// </summary>
            public CompressionOptions(int compressionLevel) {
                this.CompressionLevel = compressionLevel;
            }

            public static int MaxCompressionLevel => ExternMethods.ZSTD_maxCLevel();

            public void Dispose() {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~CompressionOptions() {
                this.Dispose(false);
            }

            /// <summary>
            /// The disposed flag makes repeated calls free the dictionary at most once.
            /// </summary>
            protected void Dispose(bool disposing) {
                if (this.disposed) {
                    return;
                }
                if (this.Cdict != IntPtr.Zero) {
                    ExternMethods.ZSTD_freeCDict(this.Cdict);
                }
                this.disposed = true;
            }
        }

        public class Compressor : IDisposable {
            private readonly IntPtr cctx;
            public readonly CompressionOptions Options;
            protected bool disposed;

            /// <summary>
            /// Uses level 3 with no dictionary; the options object created here holds no native
            /// resource.
            /// </summary>
            public Compressor() : this(new CompressionOptions(CompressionOptions.DefaultCompressionLevel)) { }

            public Compressor(CompressionOptions options) {
                this.Options = options;
                // The context is created once and reused by every Wrap call on this instance.
                this.cctx = ExternMethods.ZSTD_createCCtx().EnsureZstdSuccess();
            }

            public void Dispose() {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~Compressor() {
                this.Dispose(false);
            }

            protected void Dispose(bool disposing) {
                if (this.disposed) {
                    return;
                }
                // Frees only the compression context; Options is left for the caller to dispose.
                ExternMethods.ZSTD_freeCCtx(this.cctx);
                this.disposed = true;
            }

            public byte[] Wrap(byte[] src) {
                return this.Wrap(new ArraySegment<byte>(src));
            }

            /// <summary>
            /// An empty segment gives an empty array without calling native code. Otherwise the
            /// output is sized by the compress bound, filled, and copied into an exact-size array
            /// unless the result filled the bound exactly.
            /// </summary>
            public byte[] Wrap(ArraySegment<byte> src) {
                if (src.Count == 0) {
                    return new byte[0];
                }

                var estimatedSize = GetCompressBound(src.Count);
                var buffer = new byte[estimatedSize];
                var actualSize = this.Wrap(src, buffer, 0);
                if (estimatedSize == actualSize) {
                    return buffer;
                } else {
                    var final = new byte[actualSize];
                    Array.Copy(buffer, final, actualSize);
                    return final;
                }
            }

            public static int GetCompressBound(int size) {
                return (int)ExternMethods.ZSTD_compressBound((UIntPtr)size);
            }

            public int Wrap(byte[] src, byte[] dst, int offset) {
                return this.Wrap(new ArraySegment<byte>(src), dst, offset);
            }

            /// <summary>
            /// The offset must lie inside dst, even for an empty source. The capacity given to zstd
            /// runs from offset to the end, for example 90 bytes for a 100-byte dst at offset 10.
            /// Returns the number of compressed bytes written.
            /// </summary>
            public int Wrap(ArraySegment<byte> src, byte[] dst, int offset) {
                if (offset < 0 || offset >= dst.Length) {
                    throw new ArgumentOutOfRangeException();
                }
                if (src.Count == 0) {
                    return 0;
                }

                var maxCompressedSize = dst.Length - offset;
                UIntPtr resultCode;
                using (var srcPtr = new ArraySegmentPtr(src))
                using (var dstPtr = new ArraySegmentPtr(new ArraySegment<byte>(dst, offset, maxCompressedSize))) {
                    // A zero Cdict selects plain compression at the options' level; otherwise the
                    // prepared dictionary is used.
                    resultCode = this.Options.Cdict == IntPtr.Zero
                        ? ExternMethods.ZSTD_compressCCtx(this.cctx, dstPtr, (UIntPtr)maxCompressedSize, srcPtr, (UIntPtr)src.Count, this.Options.CompressionLevel)
                        : ExternMethods.ZSTD_compress_usingCDict(this.cctx, dstPtr, (UIntPtr)maxCompressedSize, srcPtr, (UIntPtr)src.Count, this.Options.Cdict);
                }
                return (int)resultCode.EnsureZstdSuccess().ToUInt32();
            }
        }

        public class DecompressionOptions : IDisposable {
            internal readonly IntPtr Ddict;
            public readonly byte[]? Dictionary;

            protected bool disposed;

            /// <summary>
            /// Without a dictionary no native object exists, so the finalizer is switched off at
            /// once.
            /// </summary>
            public DecompressionOptions(byte[]? dict) {
                this.Dictionary = dict;
                if (dict != null) {
                    this.Ddict = ExternMethods.ZSTD_createDDict(dict, (UIntPtr)dict.Length).EnsureZstdSuccess();
                } else {
                    GC.SuppressFinalize(this);
                }
            }

            public void Dispose() {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~DecompressionOptions() {
                this.Dispose(false);
            }

            protected void Dispose(bool disposing) {
                if (this.disposed) {
                    return;
                }
                if (this.Ddict != IntPtr.Zero) {
                    ExternMethods.ZSTD_freeDDict(this.Ddict);
                }
                this.disposed = true;
            }
        }

        public class Decompressor : IDisposable {
            private readonly IntPtr dctx;
            public readonly DecompressionOptions Options;
            protected bool disposed;

            /// <summary>
            /// Uses options without a dictionary, so plain decompression is used.
            /// </summary>
            public Decompressor() : this(new DecompressionOptions(null)) { }

            public Decompressor(DecompressionOptions options) {
                this.Options = options;
                this.dctx = ExternMethods.ZSTD_createDCtx().EnsureZstdSuccess();
            }

            public void Dispose() {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~Decompressor() {
                this.Dispose(false);
            }

            protected void Dispose(bool disposing) {
                if (this.disposed) {
                    return;
                }
                // Frees only the decompression context; Options is left for the caller to dispose.
                ExternMethods.ZSTD_freeDCtx(this.dctx);
                this.disposed = true;
            }

            public byte[] Unwrap(byte[] src, int maxDecompressedSize = int.MaxValue) {
                return this.Unwrap(new ArraySegment<byte>(src), maxDecompressedSize);
            }

            /// <summary>
            /// Sizes the output from the content size stored in the frame header, so only frames
            /// that record it can be unwrapped here. maxDecompressedSize caps that header value
            /// before any allocation: a header of 1000 bytes with a cap of 500 throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public byte[] Unwrap(ArraySegment<byte> src, int maxDecompressedSize = int.MaxValue) {
                if (src.Count == 0) {
                    return new byte[0];
                }

                var originalSize = GetDecompressedSize(src);
                if (originalSize == 0) {
                    throw new ZstdException("Can't create buffer for data with unspecified decompressed size (provide your own buffer to Unwrap instead)");
                }

                if (originalSize > (ulong)maxDecompressedSize) {
                    throw new ArgumentOutOfRangeException($"Decompressed size is too big ({originalSize} bytes > authorized {maxDecompressedSize} bytes)");
                }

                var buffer = new byte[originalSize];
                int actualSize;
                try {
                    // The precheck is turned off because the buffer already has exactly the header
                    // size.
                    actualSize = this.Unwrap(src, buffer, 0, false);
                } catch (InsufficientMemoryException) {
                    throw new ZstdException("Invalid decompressed size");
                }

                // Fewer bytes written than the header promised means the header and the data
                // disagree, and this is reported as ZstdException.
                if (buffer.Length != actualSize) {
                    throw new ZstdException("Invalid decompressed size specified in the data");
                }
                return buffer;
            }

            public static UInt64 GetDecompressedSize(byte[] src) {
                return GetDecompressedSize(new ArraySegment<byte>(src));
            }

            /// <summary>
            /// Reads the size from the frame header while the source is pinned; Unwrap treats a
            /// result of 0 as an unknown size.
            /// </summary>
            public static UInt64 GetDecompressedSize(ArraySegment<byte> src) {
                using (var srcPtr = new ArraySegmentPtr(src)) {
                    return ExternMethods.ZSTD_getDecompressedSize(srcPtr, (UIntPtr)src.Count);
                }
            }

            public int Unwrap(byte[] src, byte[] dst, int offset) {
                return this.Unwrap(new ArraySegment<byte>(src), dst, offset);
            }

            /// <summary>
            /// Decompresses into dst from offset to the end and returns the number of bytes
            /// written. With bufferSizePrecheck set, a header size larger than that room throws
            /// InsufficientMemoryException before zstd runs. srcPtr stays pinned across both the
            /// check and the decompression.
            /// </summary>
            public int Unwrap(ArraySegment<byte> src, byte[] dst, int offset, bool bufferSizePrecheck = true) {
                if (offset < 0 || offset >= dst.Length) {
                    throw new ArgumentOutOfRangeException();
                }
                if (src.Count == 0) {
                    return 0;
                }

                var maxDecompressedSize = dst.Length - offset;
                using (var srcPtr = new ArraySegmentPtr(src)) {
                    if (bufferSizePrecheck && (int)ExternMethods.ZSTD_getDecompressedSize(srcPtr, (UIntPtr)src.Count) > maxDecompressedSize) {
                        throw new InsufficientMemoryException("Buffer size is less than specified decompressed data size");
                    }

                    UIntPtr resultCode;
                    using (var dstPtr = new ArraySegmentPtr(new ArraySegment<byte>(dst, offset, maxDecompressedSize))) {
                        // A zero Ddict selects plain decompression; otherwise the prepared
                        // dictionary is used.
                        resultCode = this.Options.Ddict == IntPtr.Zero
                            ? ExternMethods.ZSTD_decompressDCtx(this.dctx, dstPtr, (UIntPtr)maxDecompressedSize, srcPtr, (UIntPtr)src.Count)
                            : ExternMethods.ZSTD_decompress_usingDDict(this.dctx, dstPtr, (UIntPtr)maxDecompressedSize, srcPtr, (UIntPtr)src.Count, this.Options.Ddict);
                    }
                    return (int)resultCode.EnsureZstdSuccess().ToUInt32();
                }
            }
        }

        public static class DictBuilder {
            /// <summary>
            /// Concatenates the samples into one buffer while recording each sample's length,
            /// trains a dictionary of at most dictCapacity bytes from them, and trims the result to
            /// the size zstd reports.
            /// </summary>
            public static byte[] TrainFromBuffer(IEnumerable<byte[]> samples, int dictCapacity = DefaultDictCapacity) {
                var ms = new MemoryStream();
                // The Select writes into ms as a side effect, so ToArray must run it to completion
                // before ms.ToArray() reads the concatenated bytes. Samples of 3 and 5 bytes give
                // sizes [3, 5] over an 8-byte buffer.
                var sizes = samples.Select((sample) => {
                    ms.Write(sample, 0, sample.Length);
                    return (UIntPtr)sample.Length;
                }).ToArray();
                byte[] dictBuffer = new byte[dictCapacity];
                var actualDictCapacity = (int)ExternMethods.ZDICT_trainFromBuffer(dictBuffer, (UIntPtr)dictCapacity, ms.ToArray(), sizes, (UInt32)sizes.Length).EnsureZdictSuccess();
                // Trims only when the trained dictionary is smaller than the buffer.
                if (dictCapacity != actualDictCapacity) {
                    Array.Resize(ref dictBuffer, actualDictCapacity);
                }
                return dictBuffer;
            }

            /// <summary>
            /// 112640 bytes is 110 KiB.
            /// </summary>
            public const int DefaultDictCapacity = 112640;
        }

        /// <summary>
        /// Decompressor.Unwrap raises this for a missing or inconsistent decompressed size.
        /// </summary>
        public class ZstdException : Exception {
            public ZstdException(string message) : base(message) { }
        }
    }
}
