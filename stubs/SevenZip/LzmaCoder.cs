// Stand-in for the LZMA SDK's C# coder (SevenZip.Compression.LZMA): the members LZMA.cs calls,
// handing on to the machine's liblzma (liblzma.so.5) by DllImport. The "alone" layout is
// 5 property bytes + 8-byte little-endian size + raw LZMA data; the caller writes and reads the
// first two parts itself, the coders here handle the properties and the raw data.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    static class LibLzma
    {
        const string Lib = "liblzma.so.5";
        public const ulong FilterLzma1 = 0x4000000000000001UL;
        public const ulong VliUnknown = ulong.MaxValue;
        public const int Run = 0, Finish = 3;
        public const int Ok = 0, StreamEnd = 1;

        // lzma_stream: only the buffer fields are used; the rest (allocator, internal state and
        // reserved fields) must start zeroed, as LZMA_STREAM_INIT leaves them.
        [StructLayout(LayoutKind.Sequential, Size = 256)]
        public struct Stream
        {
            public IntPtr nextIn;
            public UIntPtr availIn;
            public ulong totalIn;
            public IntPtr nextOut;
            public UIntPtr availOut;
            public ulong totalOut;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Filter
        {
            public ulong id;
            public IntPtr options;
        }

        [DllImport(Lib)] public static extern byte lzma_lzma_preset(IntPtr options, uint preset);
        [DllImport(Lib)] public static extern int lzma_properties_encode(ref Filter filter, byte[] props);
        [DllImport(Lib)] public static extern int lzma_raw_encoder(ref Stream strm, Filter[] filters);
        [DllImport(Lib)] public static extern int lzma_alone_decoder(ref Stream strm, ulong memlimit);
        [DllImport(Lib)] public static extern int lzma_code(ref Stream strm, int action);
        [DllImport(Lib)] public static extern void lzma_end(ref Stream strm);

        // Runs the coder over head (if any) and then input (up to inLimit bytes, or to its end when
        // negative) until the stream ends or outLimit bytes are written (no limit when negative).
        public static void Code(ref Stream s, System.IO.Stream input, System.IO.Stream output, long inLimit, long outLimit, ICodeProgress progress, byte[] head = null)
        {
            byte[] inBuf = new byte[1 << 16], outBuf = new byte[1 << 16];
            GCHandle hIn = GCHandle.Alloc(inBuf, GCHandleType.Pinned), hOut = GCHandle.Alloc(outBuf, GCHandleType.Pinned);
            try
            {
                long read = 0, written = 0;
                bool inputDone = false;
                while (outLimit < 0 || written < outLimit)
                {
                    if (s.availIn == UIntPtr.Zero && !inputDone)
                    {
                        int want = inLimit < 0 ? inBuf.Length : (int)Math.Min(inBuf.Length, inLimit - read);
                        int n = head != null ? head.Length : want > 0 ? input.Read(inBuf, 0, want) : 0;
                        if (head != null)
                            Array.Copy(head, inBuf, n);
                        else
                            read += n;
                        head = null;
                        inputDone = n == 0;
                        s.nextIn = hIn.AddrOfPinnedObject();
                        s.availIn = (UIntPtr)n;
                    }
                    int room = outLimit < 0 ? outBuf.Length : (int)Math.Min(outBuf.Length, outLimit - written);
                    s.nextOut = hOut.AddrOfPinnedObject();
                    s.availOut = (UIntPtr)room;
                    int ret = lzma_code(ref s, inputDone ? Finish : Run);
                    int produced = room - (int)s.availOut;
                    output.Write(outBuf, 0, produced);
                    written += produced;
                    if (progress != null)
                        progress.SetProgress((long)s.totalIn, written);
                    if (ret == StreamEnd)
                        break;
                    if (ret != Ok)
                        throw new InvalidDataException("liblzma error " + ret);
                }
            }
            finally
            {
                hIn.Free();
                hOut.Free();
            }
        }
    }

    public class Encoder
    {
        // The LZMA SDK's default: 4 MiB dictionary, lc 3, lp 0, pb 2 (liblzma's preset 6 apart
        // from the dictionary).
        const uint DictionarySize = 1 << 22;
        uint m_TrainSize;

        public void SetTrainSize(uint trainSize)
        {
            // liblzma has no counterpart to the SDK's training size; the value is only kept.
            m_TrainSize = trainSize;
        }

        public void WriteCoderProperties(Stream outStream)
        {
            IntPtr options = NewOptions();
            try
            {
                var filter = new LibLzma.Filter { id = LibLzma.FilterLzma1, options = options };
                byte[] props = new byte[5];
                Check(LibLzma.lzma_properties_encode(ref filter, props));
                outStream.Write(props, 0, props.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(options);
            }
        }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            IntPtr options = NewOptions();
            var s = new LibLzma.Stream();
            try
            {
                var filters = new[] {
                    new LibLzma.Filter { id = LibLzma.FilterLzma1, options = options },
                    new LibLzma.Filter { id = LibLzma.VliUnknown }
                };
                Check(LibLzma.lzma_raw_encoder(ref s, filters));
                LibLzma.Code(ref s, inStream, outStream, inSize, -1, progress);
            }
            finally
            {
                LibLzma.lzma_end(ref s);
                Marshal.FreeHGlobal(options);
            }
        }

        // lzma_options_lzma is well under 256 bytes; it is zeroed, then filled by the preset.
        static IntPtr NewOptions()
        {
            IntPtr options = Marshal.AllocHGlobal(256);
            Marshal.Copy(new byte[256], 0, options, 256);
            if (LibLzma.lzma_lzma_preset(options, 6) != 0)
            {
                Marshal.FreeHGlobal(options);
                throw new InvalidOperationException("liblzma: preset 6 not supported");
            }
            Marshal.WriteInt32(options, 0, (int)DictionarySize);
            return options;
        }

        static void Check(int ret)
        {
            if (ret != LibLzma.Ok)
                throw new InvalidOperationException("liblzma error " + ret);
        }
    }

    public class Decoder
    {
        byte[] m_Properties;

        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
                throw new ArgumentException("LZMA properties need 5 bytes");
            m_Properties = new byte[5];
            Array.Copy(properties, m_Properties, 5);
        }

        // inSize is not a limit (callers pass the whole file's length); decoding stops at outSize
        // bytes, or at the end marker when outSize is -1.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (m_Properties == null)
                throw new InvalidOperationException("SetDecoderProperties must come first");
            // liblzma's .lzma decoder reads the header the caller took off: properties and size.
            byte[] header = new byte[13];
            Array.Copy(m_Properties, header, 5);
            Array.Copy(BitConverter.GetBytes(outSize < 0 ? -1L : outSize), 0, header, 5, 8);
            var s = new LibLzma.Stream();
            try
            {
                int ret = LibLzma.lzma_alone_decoder(ref s, ulong.MaxValue);
                if (ret != LibLzma.Ok)
                    throw new InvalidOperationException("liblzma error " + ret);
                LibLzma.Code(ref s, inStream, outStream, -1, outSize, progress, header);
            }
            finally
            {
                LibLzma.lzma_end(ref s);
            }
        }
    }
}
