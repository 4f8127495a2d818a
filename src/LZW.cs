/*
 * Converts text to and from a list of LZW codes. Both directions work on the text's UTF-8 bytes,
 * each viewed as one char, and both start from the 256 one-byte strings. They add one entry per
 * step in the same order, so the decoder rebuilds the compressor's table without the table being
 * sent.
 */
using System.Collections.Generic;
using System.Text;

namespace VELNELIA.VALDEZO {
    //  LZW压缩算法（服务器无法使用）
    public static class LZW
    {
        // 压缩Json文件（LZ78格式）
        public static List<int> Compress(string uncompressed)
        {
            
            // 基本256个单字节字符
            Dictionary<string, int> dictionary = new Dictionary<string, int>();

            // Codes 0..255 start as single chars. The text is read as its UTF-8 bytes, so every
            // character, Chinese too, is made of these codes.
            for (int i = 0; i < 256; i++) {
                dictionary.Add(((char)i).ToString(), i);
            }


            // 压缩逻辑
            string temp = string.Empty;
            List<int> compressed = new List<int>();

            // ISO-8859-1 maps each byte from 0 to 255 to the char with that value, so the loop
            // sees one char per UTF-8 byte. Empty input skips the loop and returns an empty list.
            foreach (char src in Encoding.GetEncoding("iso-8859-1").GetString(Encoding.UTF8.GetBytes(uncompressed))) {
                string name = temp + src;

                if (dictionary.ContainsKey(name)) {
                    temp = name;
                } else {
                    compressed.Add(dictionary[temp]);
                    // Each new string takes the next free code, dictionary.Count, which starts at
                    // 256.
                    dictionary.Add(name, dictionary.Count);
                    temp = src.ToString();
                }
            }

            // 将最终结果加入列表
            if (!string.IsNullOrEmpty(temp)) {
                compressed.Add(dictionary[temp]);
            }


            return compressed;
        }

        // 解压缩Json文件（LZ78格式）
        public static string Decompress(List<int> compressed)
        {
            // 基本256个单字节字符
            Dictionary<int, string> dictionary = new Dictionary<int, string>();

            for (int i = 0; i < 256; i++) {
                dictionary.Add(i, ((char)i).ToString());
            }
            
            // 解压逻辑
            string temp = dictionary[compressed[0]];
            // Removes the first code from the caller's own list, so the list passed in is changed.
            // An empty list throws at compressed[0].
            compressed.RemoveAt(0);

            StringBuilder decompressed = new StringBuilder(temp);

            foreach (int i in compressed) {
                string src = null;

                if (dictionary.ContainsKey(i)) {
                    src = dictionary[i];
                } else if (i == dictionary.Count) {
                    src = temp + temp[0];
                }

                decompressed.Append(src);

                dictionary.Add(dictionary.Count, temp + src[0]);

                temp = src;
            }


            // The codes give back the UTF-8 bytes, which are read as text again.
            return Encoding.UTF8.GetString(Encoding.GetEncoding("iso-8859-1").GetBytes(decompressed.ToString()));
        }
    }
}
