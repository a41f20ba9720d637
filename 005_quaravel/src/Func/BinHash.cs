/*
 * Wraps the .NET crypto classes for RSA, AES (Rijndael), MD5 and SHA1, and adds Base64 and hex
 * conversion. Most public methods are thin overloads that feed a few core methods. String
 * overloads first turn text into bytes, either with the caller's Encoding through StrToBin or with
 * UTF-8 for AES keys. The Upper overloads pass a digest through BinToHex, and the AES overloads
 * cut or pad key and vector before use. Some methods report failure as null or "" and others let
 * the exception through, as noted at each one; no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace quaravel.Func
{
    public static class BinHash
    {
        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="toEncryptString">要加密的字符串</param>
        /// <param name="Key">RSA密钥（XML格式）</param>
        /// <returns>Base64代码，失败时返回null</returns>
        /// <remarks>RSA密钥（XML格式）例：
        /// <![CDATA[
        ///<RSAKeyValue><Modulus>...</Modulus><Exponent>...</Exponent><P>...</P><Q>...</Q><DP>...</DP><DQ>...</DQ><InverseQ>...</InverseQ><D>...</D></RSAKeyValue>]]>
        /// </remarks>
        public static string RSA_Encrypt(string toEncryptString, string Key)
        {
            // UnicodeEncoding turns the text into UTF-16 little-endian bytes, two per char. With
            // PKCS#1 v1.5 padding (DoOAEPPadding false), a 1024-bit key accepts at most 128 - 11 =
            // 117 bytes, which is 58 characters. Longer text makes the provider throw, RSAEncrypt
            // returns null, and the method ends in null.
            try
            {
                UnicodeEncoding converter = new UnicodeEncoding();
                byte[] plaintext = converter.GetBytes(toEncryptString);
                byte[] cryptograph;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(Key);
                    // Only the public part is exported (false), so key XML holding just Modulus
                    // and Exponent is enough to encrypt.
                    cryptograph = RSAEncrypt(plaintext, rsa.ExportParameters(false), false);
                }
                // If RSAEncrypt returned null, Convert.ToBase64String throws
                // ArgumentNullException, which the catch below turns into a null result.
                return Base64_Encoding(cryptograph);
            }
            catch (Exception err)
            {
                // Malformed key XML or any other failure is written to the console and reported as
                // null.
                Console.WriteLine(err.Message);
                return null;
            }
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="base64code">Base64编码</param>
        /// <returns>失败时返回null</returns>
        public static string RSA_Decrypt(string base64code, string Key)
        {
            // Decryption needs the private fields: ExportParameters(true) throws when the XML
            // holds only Modulus and Exponent, and that also ends in null.
            try
            {
                UnicodeEncoding converter = new UnicodeEncoding();
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(Key);
                    byte[] cryptograph = Convert.FromBase64String(base64code);
                    // A null from RSADecrypt (wrong key or damaged data) makes GetString throw, so
                    // the caller again sees null rather than an exception.
                    byte[] plaintext = RSADecrypt(cryptograph, rsa.ExportParameters(true), false);
                    // Decodes as UTF-16, matching RSA_Encrypt; plaintext that was encoded some
                    // other way comes back garbled.
                    return converter.GetString(plaintext);
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
                return null;
            }
        }

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="DataToEncrypt"></param>
        /// <param name="RSAKeyInfo"></param>
        /// <param name="DoOAEPPadding"></param>
        /// <returns></returns>
        private static byte[] RSAEncrypt(byte[] DataToEncrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            // Builds a fresh provider from the passed parameters. Only CryptographicException is
            // caught, so oversize input or bad parameters give null, while other exception types
            // reach the caller.
            try
            {
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    RSA.ImportParameters(RSAKeyInfo);
                    return RSA.Encrypt(DataToEncrypt, DoOAEPPadding);
                }
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="DataToDecrypt"></param>
        /// <param name="RSAKeyInfo"></param>
        /// <param name="DoOAEPPadding"></param>
        /// <returns></returns>
        private static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            // Same pattern as RSAEncrypt: a padding mismatch, or a key that does not belong to the
            // ciphertext, raises CryptographicException and gives null.
            try
            {
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    RSA.ImportParameters(RSAKeyInfo);
                    return RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
                }
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 进行byte数组的MD5哈希，并返回16字节的数组
        /// </summary>
        /// <param name="data">要哈希的byte数组</param>
        /// <returns></returns>
        public static byte[] MD5(byte[] data)
        {
            // Returns the 16-byte digest; a null array makes ComputeHash throw, and nothing here
            // catches it.
            MD5 hmd5 = new MD5CryptoServiceProvider();
            return hmd5.ComputeHash(data);
        }

        /// <summary>
        /// 进行byte数组的MD5哈希，并返回16进制字符串
        /// </summary>
        /// <param name="data">要哈希的byte数组</param>
        /// <param name="Upper">是否大写</param>
        /// <returns></returns>
        public static string MD5(byte[] data, bool Upper)
        {
            // 16 digest bytes become 32 hex digits.
            return BinToHex(MD5(data), Upper);
        }

        /// <summary>
        /// 进行字符串的MD5哈希，并返回byte
        /// </summary>
        /// <param name="str">要哈希的字符串</param>
        /// <param name="encoding">类型</param>
        /// <returns></returns>
        public static byte[] MD5(string str, Encoding encoding)
        {
            // The digest depends on the chosen encoding: the same text as UTF-8 and as UTF-16
            // gives different hashes.
            return MD5(StrToBin(str, encoding));
        }

        /// <summary>
        /// 进行字符串的MD5哈希，并返回16进制字符串
        /// </summary>
        /// <param name="str">要哈希的字符串</param>
        /// <param name="encoding">类型</param>
        /// <param name="Upper">是否大写</param>
        /// <returns></returns>
        public static string MD5(string str, Encoding encoding, bool Upper)
        {
            return MD5(StrToBin(str, encoding), Upper);
        }

        /// <summary>
        /// 进行文件的MD5哈希，并返回16字节的数组
        /// </summary>
        /// <param name="path">要哈希的文件路径</param>
        /// <returns></returns>
        public static byte[] MD5_File(string path)
        {
            // FileMode.Open throws if the file is missing, and FileShare.Read lets others read the
            // file meanwhile but not write it. The hash is computed from the stream, so the file
            // is never loaded whole into memory.
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                MD5 hmd5 = new MD5CryptoServiceProvider();
                return hmd5.ComputeHash(file);
            }
        }

        /// <summary>
        /// 进行文件的MD5哈希，并返回16进制字符串
        /// </summary>
        /// <param name="path">要哈希的文件路径</param>
        /// <param name="Upper">是否大写</param>
        /// <returns></returns>
        public static string MD5_File(string path, bool Upper)
        {
            return BinToHex(MD5_File(path), Upper);
        }

        /// <summary>
        /// 进行byte数组的SHA1哈希，并返回20字节的数组
        /// </summary>
        /// <param name="data">要哈希的byte数组</param>
        /// <returns></returns>
        public static byte[] SHA1(byte[] data)
        {
            // Returns the 20-byte digest; the hex forms have 40 digits.
            SHA1 hsha1 = new SHA1CryptoServiceProvider();
            return hsha1.ComputeHash(data);
        }

        /// <summary>
        /// 进行byte数组的SHA1哈希，并返回16进制字符串
        /// </summary>
        /// <param name="data">要哈希的byte数组</param>
        /// <param name="Upper">是否大写</param>
        /// <returns></returns>
        public static string SHA1(byte[] data, bool Upper)
        {
            return BinToHex(SHA1(data), Upper);
        }

        /// <summary>
        /// 进行字符串的SHA1哈希，并返回byte
        /// </summary>
        /// <param name="str">要哈希的字符串</param>
        /// <param name="encoding">类型</param>
        /// <returns></returns>
        public static byte[] SHA1(string str, Encoding encoding)
        {
            return SHA1(StrToBin(str, encoding));
        }

        /// <summary>
        /// 进行字符串的SHA1哈希，并返回16进制字符串
        /// </summary>
        /// <param name="str">要哈希的字符串</param>
        /// <param name="encoding">类型</param>
        /// <param name="Upper">是否大写</param>
        /// <returns></returns>
        public static string SHA1(string str, Encoding encoding, bool Upper)
        {
            return SHA1(StrToBin(str, encoding), Upper);
        }

        /// <summary>
        /// 进行文件的SHA1哈希，并返回20字节的数组
        /// </summary>
        /// <param name="path">要哈希的文件路径</param>
        /// <returns></returns>
        public static byte[] SHA1_File(string path)
        {
            // Opens and streams the file the same way as MD5_File.
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                SHA1 hsha1 = new SHA1CryptoServiceProvider();
                return hsha1.ComputeHash(file);
            }
        }

        /// <summary>
        /// 进行文件的SHA1哈希，并返回16进制字符串
        /// </summary>
        /// <param name="path">要哈希的文件路径</param>
        /// <param name="Upper">是否大写</param>
        /// <returns></returns>
        public static string SHA1_File(string path, bool Upper)
        {
            return BinToHex(SHA1_File(path), Upper);
        }

        /// <summary>
        /// 编码byte到Base64
        /// </summary>
        /// <param name="data">要编码的数据</param>
        /// <returns></returns>
        public static string Base64_Encoding(byte[] data)
        {
            // Throws ArgumentNullException for null data; RSA_Encrypt relies on this to turn a
            // failed encryption into null.
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// 编码字符串到Base64
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="encoding">类型</param>
        /// <returns></returns>
        public static string Base64_Encoding(string str, Encoding encoding)
        {
            // The text must later be decoded with the same Encoding in Base64_Decoding(string,
            // Encoding) to come back unchanged.
            return Base64_Encoding(encoding.GetBytes(str));
        }

        /// <summary>
        /// 从Base64解码返回byte
        /// </summary>
        /// <param name="HashStr">Base64编码后的字符</param>
        /// <returns></returns>
        public static byte[] Base64_Decoding(string HashStr)
        {
            // Input that is not valid Base64 makes this throw FormatException, and nothing here
            // catches it.
            return Convert.FromBase64String(HashStr);
        }

        /// <summary>
        /// 从Base64解码返回原编码后的字符串
        /// </summary>
        /// <param name="HashStr">Base64编码后的字符</param>
        /// <param name="encoding">类型</param>
        /// <returns></returns>
        public static string Base64_Decoding(string HashStr, Encoding encoding)
        {
            return encoding.GetString(Base64_Decoding(HashStr));
        }

        /// <summary>
        /// Key is cut or padded to 32 bytes (AES-256) and Vector to 16. Longer input keeps its
        /// first bytes; shorter input is copied into a zero-filled array, so the UTF-8 key "abc"
        /// becomes 61 62 63 followed by 29 zero bytes. A null Key or Vector throws before the try
        /// block.
        /// </summary>
        public static byte[] AES_Encrypt(byte[] Data, byte[] Key, byte[] Vector)
        {
            byte[] _Key = new byte[32];
            if (Key.Length > 32)
            {
                for (int i = 0; i < 32; i++) { _Key[i] = Key[i]; }
            }
            else
            {
                Key.CopyTo(_Key, 0);
            }
            byte[] _Vector = new byte[16];
            if (Vector.Length > 16)
            {
                for (int i = 0; i < 16; i++) { _Vector[i] = Vector[i]; }
            }
            else
            {
                Vector.CopyTo(_Vector, 0);
            }
            byte[] encrypted = null;
            // Rijndael.Create defaults to a 128-bit block, CBC mode and PKCS7 padding, so
            // ciphertext length is a multiple of 16: 20 data bytes give 32, and exactly 16 also
            // give 32.
            System.Security.Cryptography.Rijndael rijndaelAlg = System.Security.Cryptography.Rijndael.Create();
            try
            {
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, rijndaelAlg.CreateEncryptor(_Key, _Vector), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(Data, 0, Data.Length);
                        // FlushFinalBlock writes the padded last block; reading msEncrypt before
                        // it would miss that block.
                        csEncrypt.FlushFinalBlock();
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            catch
            {
                // Any failure inside the try, including null Data, is reported as null.
                encrypted = null;
            }
            return encrypted;
        }

        /// <summary>
        /// Key and vector text are taken as UTF-8 bytes and then cut or padded as above; a
        /// 16-character ASCII vector fills the vector exactly.
        /// </summary>
        public static byte[] AES_Encrypt(byte[] Data, string Key, string Vector)
        {
            byte[] _Key = System.Text.Encoding.UTF8.GetBytes(Key);
            byte[] _Vector = System.Text.Encoding.UTF8.GetBytes(Vector);
            return AES_Encrypt(Data, _Key, _Vector);
        }

        /// <summary>
        /// 每次加密使用新的随机向量，向量放在返回数据的前16字节
        /// </summary>
        public static byte[] AES_Encrypt(byte[] Data, byte[] Key)
        {
            // Clone leaves the caller's array untouched. Because the vector comes from the
            // cryptographic RNG, the same data and key give different output on each call.
            byte[] _Key = (byte[])Key.Clone();
            byte[] _Vector = new byte[16];
            using (RandomNumberGenerator Rng = RandomNumberGenerator.Create()) Rng.GetBytes(_Vector);
            byte[] encrypted = AES_Encrypt(Data, _Key, _Vector);
            // A 20-byte input gives 16 + 32 = 48 bytes. A failed encryption returns null rather
            // than a bare vector.
            return encrypted == null ? null : BinArraySum(_Vector, encrypted);
        }

        /// <summary>
        /// Uses a UTF-8 key with a random vector; the matching decrypt is AES_Decrypt(byte[],
        /// string).
        /// </summary>
        public static byte[] AES_Encrypt(byte[] Data, string Key)
        {
            return AES_Encrypt(Data, System.Text.Encoding.UTF8.GetBytes(Key));
        }

        /// <summary>
        /// Key and vector are normalised exactly as in AES_Encrypt. Keys that share their first 32
        /// bytes, or differ only by trailing zero bytes, therefore act as the same key.
        /// </summary>
        public static byte[] AES_Decrypt(byte[] Data, byte[] Key, byte[] Vector)
        {
            byte[] _Key = new byte[32];
            if (Key.Length > 32)
            {
                for (int i = 0; i < 32; i++) { _Key[i] = Key[i]; }
            }
            else
            {
                Key.CopyTo(_Key, 0);
            }
            byte[] _Vector = new byte[16];
            if (Vector.Length > 16)
            {
                for (int i = 0; i < 16; i++) { _Vector[i] = Vector[i]; }
            }
            else
            {
                Vector.CopyTo(_Vector, 0);
            }
            byte[] text = null;
            System.Security.Cryptography.Rijndael Aes = System.Security.Cryptography.Rijndael.Create();
            try
            {
                // Plaintext is read back in 1024-byte chunks until Read returns 0. A wrong key or
                // vector, or damaged data, usually fails the PKCS7 padding check and throws.
                using (MemoryStream MSDecrypt = new MemoryStream(Data))
                {
                    using (CryptoStream CSDecrypt = new CryptoStream(MSDecrypt, Aes.CreateDecryptor(_Key, _Vector), CryptoStreamMode.Read))
                    {
                        using (MemoryStream MSPlain = new MemoryStream())
                        {
                            byte[] Plain = new byte[1024];
                            int FPlain = 0;
                            while ((FPlain = CSDecrypt.Read(Plain, 0, Plain.Length)) > 0)
                            {
                                MSPlain.Write(Plain, 0, FPlain);
                            }
                            text = MSPlain.ToArray();
                        }
                    }
                }
            }
            catch
            {
                // Null Data and any decrypt failure both end here with null.
                text = null;
            }
            return text;
        }

        /// <summary>
        /// Must be given the same key and vector text as the matching AES_Encrypt call.
        /// </summary>
        public static byte[] AES_Decrypt(byte[] Data, string Key, string Vector)
        {
            byte[] _Key = System.Text.Encoding.UTF8.GetBytes(Key);
            byte[] _Vector = System.Text.Encoding.UTF8.GetBytes(Vector);
            return AES_Decrypt(Data, _Key, _Vector);
        }

        /// <summary>
        /// 解密AES_Encrypt(Data, Key)的结果：前16字节为向量，其后为密文
        /// </summary>
        public static byte[] AES_Decrypt(byte[] Data, byte[] Key)
        {
            // The clone comes before the length check, so a null Key throws even when Data is too
            // short.
            byte[] _Key = (byte[])Key.Clone();
            // Data shorter than the 16-byte vector prefix cannot hold this layout and gives null.
            if (Data == null || Data.Length < 16) return null;
            byte[] _Vector = new byte[16];
            // A 48-byte input splits into a 16-byte vector and 32 bytes of ciphertext.
            Array.Copy(Data, _Vector, 16);
            byte[] _Data = new byte[Data.Length - 16];
            Array.Copy(Data, 16, _Data, 0, _Data.Length);
            return AES_Decrypt(_Data, _Key, _Vector);
        }

        public static byte[] AES_Decrypt(byte[] Data, string Key)
        {
            return AES_Decrypt(Data, System.Text.Encoding.UTF8.GetBytes(Key));
        }

        /// <summary>
        /// 把byte数组转换成16进制的字串的函数
        /// </summary>
        /// <param name="buffer">要转换的byte数组</param>
        /// <param name="Upper">是否大写</param>
        /// <returns>转换后的16进制字串</returns>
        public static string BinToHex(byte[] buffer, bool Upper)
        {
            // "x2" gives two lowercase digits per byte, so { 0x0A, 0xFF } becomes "0aff", or
            // "0AFF" when Upper is true. A null buffer is caught and gives "" instead of an
            // exception.
            try
            {
                StringBuilder result = new StringBuilder();
                for (int i = 0; i < buffer.Length; i++)
                {
                    result.Append(buffer[i].ToString("x2"));
                }
                if (Upper)
                {
                    return result.ToString().ToUpper();
                }
                return result.ToString().ToLower();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 把16进制的字串转换成byte数组的函数
        /// </summary>
        /// <param name="Hex">要转换的16进制的字串</param>
        /// <returns>转换后的的byte数组</returns> 
        public static byte[] HexToBin(string Hex)
        {
            // Null or "" returns null, not an empty array.
            byte[] returnBytes = null;
            if (Hex == null || Hex == "")
            {
                return returnBytes;
            }
            // An odd digit count gets a leading zero, so "abc" is read as "0abc" and yields {
            // 0x0A, 0xBC }.
            if (Hex.Length % 2 == 1)
            {
                Hex = "0" + Hex;
            }
            // SplitLength trims after the parity check above, so " abc" (length 4) is split into
            // "ab" and "c" and yields { 0xAB, 0x0C }. A pair that is not hex makes byte.Parse
            // throw FormatException, which is not caught.
            List<string> ht = CharVal.SplitLength(Hex, 2);
            returnBytes = new byte[ht.Count];
            for (int i = 0; i < ht.Count; i++)
            {
                returnBytes[i] = byte.Parse(ht[i], System.Globalization.NumberStyles.HexNumber);
            }
            return returnBytes;
        }

        /// <summary>
        /// 把字符串转换成byte数组的函数
        /// </summary>
        /// <param name="Str">要转换的字符串</param>
        /// <returns>转换后的的byte数组</returns> 
        public static byte[] StrToBin(string Str, Encoding encoding)
        {
            // A null encoding falls back to Encoding.Default; a null Str makes GetBytes throw.
            if (encoding == null)
            {
                encoding = System.Text.Encoding.Default;
            }
            return encoding.GetBytes(Str);
        }

        /// <summary>
        /// Copies both arrays into a new one, treating null as empty: { 1, 2 } and { 3 } give { 1,
        /// 2, 3 }, and two nulls give an empty array. The random-vector AES_Encrypt uses it to put
        /// the vector in front of the ciphertext.
        /// </summary>
        public static byte[] BinArraySum(byte[] buffer1, byte[] buffer2)
        {
            if (buffer1 == null)
            {
                buffer1 = new byte[0];
            }
            if (buffer2 == null)
            {
                buffer2 = new byte[0];
            }
            byte[] tb = new byte[buffer1.Length + buffer2.Length];
            int n = 0;
            foreach (byte b in buffer1)
            {
                tb[n++] = b;
            }
            foreach (byte b in buffer2)
            {
                tb[n++] = b;
            }
            return tb;
        }
    }
}
