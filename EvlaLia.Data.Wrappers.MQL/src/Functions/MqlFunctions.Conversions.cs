using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EvlaLia.Data.Wrappers.MQL.Functions.Parameters;
using EvlaLia.Data.Wrappers.MQL.Types;

namespace EvlaLia.Data.Wrappers.MQL.Functions
{
    public partial class MqlFunctions
    {
        /// <summary>
        /// Script colours hold red in bits 16-23, green in 8-15 and blue in 0-7, so the alpha byte
        /// only has to be put on top. The default alpha is 255, fully opaque.
        /// </summary>
        public override uint ColorToARGB(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int color = parameters.Next(0);
            int alpha = parameters.Next(255);
            System.Drawing.Color value = color.FromMqlColor();
            return ((uint)(alpha & 0xFF) << 24) | ((uint)value.R << 16) | ((uint)value.G << 8) | value.B;
        }

        /// <summary>
        /// Gives "R,G,B", for example "255,128,0". With the second argument true, a colour that has
        /// a clr* constant is given by that name instead.
        /// </summary>
        public override string ColorToString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int color = parameters.Next(0);
            bool colorName = parameters.Next(false);
            if (colorName)
            {
                MqlConstant constant = MqlConstants.Static.Values.FirstOrDefault(x => x.Name.StartsWith("clr") && x.Value is int && (int)x.Value == color);
                if (constant != null)
                    return constant.Name;
            }
            System.Drawing.Color value = color.FromMqlColor();
            return value.R + "," + value.G + "," + value.B;
        }

        /// <summary>
        /// Reads count bytes from start, or up to the first zero byte when count is -1, as text in
        /// the code page given: UTF-8 for 65001, single-byte Latin-1 otherwise.
        /// </summary>
        public override string CharArrayToString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            object array = parameters.Next<object>(null);
            int start = parameters.Next(0);
            int count = parameters.Next(-1);
            int codepage = parameters.Next(0);
            if (array == null)
                return "";
            byte[] bytes = ArrayToBytes(array).Skip(start).ToArray();
            if (count >= 0)
                bytes = bytes.Take(count).ToArray();
            bytes = bytes.TakeWhile(x => x != 0).ToArray();
            return (codepage == 65001 ? Encoding.UTF8 : Encoding.GetEncoding(28591)).GetString(bytes);
        }

        /// <summary>
        /// Each element is one character code; a zero element ends the text.
        /// </summary>
        public override string ShortArrayToString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            object array = parameters.Next<object>(null);
            int start = parameters.Next(0);
            int count = parameters.Next(-1);
            if (array == null)
                return "";
            MqlArrayWrapper arr = new MqlArrayWrapper(array);
            StringBuilder builder = new StringBuilder();
            for (int i = start; i < arr.Count && (count < 0 || i < start + count); i++)
            {
                char c = (char)Convert.ToInt32(arr.Data[i]);
                if (c == 0)
                    break;
                builder.Append(c);
            }
            return builder.ToString();
        }

        public override string ShortToString(params object[] p)
        {
            FunctionParameters parameters = Parameters(p);
            int code = parameters.Next(0);
            return ((char)code).ToString();
        }

        /// <summary>
        /// Arguments are method, data, key and result. The result array gets the encoded bytes and
        /// its size is returned; 0 means the method failed or is not supported.
        /// </summary>
        public override int CryptEncode(params object[] p)
        {
            return Crypt(p, true);
        }

        /// <summary>
        /// The reverse of CryptEncode. Hashes can't be reversed and give 0.
        /// </summary>
        public override int CryptDecode(params object[] p)
        {
            return Crypt(p, false);
        }

        private int Crypt(object[] p, bool encode)
        {
            FunctionParameters parameters = Parameters(p);
            ENUM_CRYPT_METHOD method = parameters.Next(ENUM_CRYPT_METHOD.CRYPT_BASE64);
            object data = parameters.Next<object>(null);
            object key = parameters.Next<object>(null);
            object result = parameters.Next<object>(null);
            if (data == null || result == null)
                return 0;

            byte[] input = ArrayToBytes(data);
            byte[] output = null;
            switch (method)
            {
                case ENUM_CRYPT_METHOD.CRYPT_BASE64:
                    output = encode ? Encoding.ASCII.GetBytes(Convert.ToBase64String(input)) : Convert.FromBase64String(Encoding.ASCII.GetString(input));
                    break;

                case ENUM_CRYPT_METHOD.CRYPT_HASH_SHA1:
                    if (encode) using (var hash = SHA1.Create()) output = hash.ComputeHash(input);
                    break;

                case ENUM_CRYPT_METHOD.CRYPT_HASH_SHA256:
                    if (encode) using (var hash = SHA256.Create()) output = hash.ComputeHash(input);
                    break;

                case ENUM_CRYPT_METHOD.CRYPT_HASH_MD5:
                    if (encode) using (var hash = MD5.Create()) output = hash.ComputeHash(input);
                    break;

                case ENUM_CRYPT_METHOD.CRYPT_AES128:
                case ENUM_CRYPT_METHOD.CRYPT_AES256:
                {
                    // The key must have exactly 16 or 32 bytes. Blocks are ciphered one by one and
                    // the last one is padded with zeros.
                    byte[] keyBytes = key == null ? new byte[0] : ArrayToBytes(key);
                    if (keyBytes.Length != (method == ENUM_CRYPT_METHOD.CRYPT_AES128 ? 16 : 32))
                        return 0;
                    using (var aes = Aes.Create())
                    {
                        aes.Key = keyBytes;
                        aes.Mode = CipherMode.ECB;
                        aes.Padding = PaddingMode.Zeros;
                        using (var transform = encode ? aes.CreateEncryptor() : aes.CreateDecryptor())
                            output = transform.TransformFinalBlock(input, 0, input.Length);
                    }
                    break;
                }

                case ENUM_CRYPT_METHOD.CRYPT_ARCH_ZIP:
                    using (var stream = new MemoryStream())
                    {
                        if (encode)
                        {
                            using (var zip = new DeflateStream(stream, CompressionMode.Compress, true))
                                zip.Write(input, 0, input.Length);
                        }
                        else
                        {
                            using (var zip = new DeflateStream(new MemoryStream(input), CompressionMode.Decompress))
                                zip.CopyTo(stream);
                        }
                        output = stream.ToArray();
                    }
                    break;
            }

            if (output == null)
                return 0;
            BytesToArray(output, result);
            return output.Length;
        }

        private static byte[] ArrayToBytes(object array)
        {
            IList data = new MqlArrayWrapper(array).Data;
            return data.Cast<object>().Select(x => unchecked((byte)Convert.ToInt64(x))).ToArray();
        }

        private static void BytesToArray(byte[] bytes, object array)
        {
            MqlArrayWrapper arr = new MqlArrayWrapper(array);
            arr.Resize(bytes.Length);
            IList data = arr.Data;
            Type itemType = data.GetType().GetElementType() ?? data.GetType().GetGenericArguments()[0];
            for (int i = 0; i < bytes.Length; i++)
                data[i] = Convert.ChangeType(bytes[i], itemType);
        }
    }
}
