/*
 * Wraps the SevenZip LZMA encoder and decoder around a fixed layout. The layout is a 5-byte coder
 * properties block, then the uncompressed length as 8 bytes from BitConverter, then the compressed
 * stream. Compress builds this layout in memory from a byte array. Decompress reads it from one
 * file and writes the restored bytes to another, so Compress output saved to a file can be
 * restored.
 */
using SevenZip.Compression.LZMA;
using System.IO;

namespace VELNELIA.VALDEZO {
    // LZMA压缩工具
    public static class LZMA
    {
        // 压缩字节
        public static byte[] Compress(byte[] inBytes)
        {
            Encoder encoder = new Encoder();

            encoder.SetTrainSize(8);

            MemoryStream inStream = new MemoryStream(inBytes);
            MemoryStream outStream = new MemoryStream();

            encoder.WriteCoderProperties(outStream);
            outStream.Write(System.BitConverter.GetBytes(inStream.Length), 0, 8);

            encoder.Code(inStream, outStream, inStream.Length, -1, null);

            byte[] bytes = outStream.ToArray();

            outStream.Flush();
            outStream.Close();

            inStream.Close();

            return bytes;
        }

        // 解压文件
        public static void Decompress(string inFile, string outFile)
        {
            SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();

            FileStream inStream = new FileStream(inFile, FileMode.Open);
            FileStream outStream = new FileStream(outFile, FileMode.Create);


            byte[] properties = new byte[5];
            inStream.Read(properties, 0, 5);

            byte[] lengthBytes = new byte[8];
            inStream.Read(lengthBytes, 0, 8);

            // The decoder stops after outSize bytes, the length that Compress wrote into the
            // header.
            long outSize = System.BitConverter.ToInt64(lengthBytes, 0);

            decoder.SetDecoderProperties(properties);
            decoder.Code(inStream, outStream, inStream.Length, outSize, null);

            outStream.Flush();
            outStream.Close();

            inStream.Close();
        }
    }
}
