/*
 * Loads a binary blob of keyed strings and images into two arrays and answers lookups by index or
 * key. LoadFile(string) reads the raw bytes and passes them to LoadFile(byte[]). That method runs
 * them through BinHash.AES_Decrypt and parses fixed-size records. Until a load assigns the arrays,
 * they are null, the counts report -1 and lookups return empty values. TOEMStr and TOEMImage are
 * the record types.
 */
using System;

using System.Text;
using System.IO;
using System.Drawing;
using quaravel.Func;

namespace quaravel.Type
{
    /// <summary>
    /// For a missing index or key, the getters return an empty string, a default struct or null
    /// rather than throwing.
    /// </summary>
    public class TOEM
    {
        /// <summary>
        /// Both arrays are null until LoadFile(byte[]) allocates them.
        /// </summary>
        TOEMStr[] StrList;
        TOEMImage[] ImageList;

        /// <summary>
        /// 字符串组的长度
        /// </summary>
        public int StrListCount
        {
            get
            {
                if (StrList != null) return StrList.Length;
                // -1 means nothing has been loaded, as distinct from a load that held zero
                // strings.
                return -1;
            }
        }

        /// <summary>
        /// 图形组的长度
        /// </summary>
        public int ImageListCount
        {
            get
            {
                if (ImageList != null) return ImageList.Length;
                return -1;
            }
        }

        /// <summary>
        /// 从文件中加载ROM
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public bool LoadFile(string FilePath)
        {
            if (System.IO.File.Exists(FilePath))
            {
                try
                {
                    using (System.IO.StreamReader StreamReader = new System.IO.StreamReader(FilePath))
                    {
                        // The StreamReader is used only for its BaseStream, so the file is read as
                        // raw bytes, not decoded text.
                        Byte[] OBin = new Byte[StreamReader.BaseStream.Length];
                        StreamReader.BaseStream.Read(OBin, 0, OBin.Length);
                        // A missing file or a read error gives false.
                        return LoadFile(OBin);
                    }
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// 从二进制数据中加载ROM
        /// </summary>
        /// <param name="FileBin"></param>
        /// <returns></returns>
        public bool LoadFile(Byte[] FileBin)
        {
            if (FileBin != null)
            {
                try
                {
                    // After decryption the layout is: a 4-byte count, that many string records of
                    // 50 key bytes plus 500 value bytes, a second 4-byte count, then image records
                    // of 50 key bytes, a 4-byte length and that many image bytes. One string plus
                    // one 1000-byte image takes 4 + 550 + 4 + 1054 = 1612 bytes.
                    using (MemoryStream MemoryStream = new MemoryStream(BinHash.AES_Decrypt(FileBin, "AES_KEY_PLACEHOLDER", "AES_IV_PLACEHOLDER")))
                    {
                        Byte[] ClassLen = new Byte[4];
                        //读取字符串数据
                        MemoryStream.Read(ClassLen, 0, 4);
                        Int32 StrLen = BitConverter.ToInt32(ClassLen, 0);
                        // A negative count makes this allocation throw, which ends the load with
                        // false.
                        StrList = new TOEMStr[StrLen];
                        for (int i = 0; i < StrList.Length; i++)
                        {
                            Byte[] StrKey = new Byte[50];
                            MemoryStream.Read(StrKey, 0, 50);
                            // The array holds structs, so StrList[i].Key writes into the element
                            // itself. The bytes are decoded with Encoding.Default and the NUL
                            // padding is removed.
                            StrList[i].Key = Encoding.Default.GetString(StrKey, 0, 50).Replace("\0", "");
                            Byte[] StrVal = new Byte[500];
                            MemoryStream.Read(StrVal, 0, 500);
                            StrList[i].Value = Encoding.Default.GetString(StrVal, 0, 500).Replace("\0", "");
                        }

                        //读取图像数据
                        MemoryStream.Read(ClassLen, 0, 4);
                        Int32 ImageLen = BitConverter.ToInt32(ClassLen, 0);
                        // StrList is already replaced here, so a failure in the image part returns
                        // false but leaves the new strings in place.
                        ImageList = new TOEMImage[ImageLen];
                        for (int i = 0; i < ImageList.Length; i++)
                        {
                            Byte[] ImageKey = new Byte[50];
                            MemoryStream.Read(ImageKey, 0, 50);
                            ImageList[i].Key = Encoding.Default.GetString(ImageKey, 0, 50).Replace("\0", "");

                            Byte[] ImageLength = new Byte[4];
                            MemoryStream.Read(ImageLength, 0, 4);
                            ImageList[i].Length = BitConverter.ToInt32(ImageLength, 0);

                            Byte[] ImageVal = new Byte[ImageList[i].Length];
                            MemoryStream.Read(ImageVal, 0, ImageVal.Length);
                            //图像在其生存期内都要读取这个流，所以流不关闭
                            MemoryStream ImageStream = new MemoryStream(ImageVal, 0, ImageVal.Length);
                            // A byte block that is not a valid image makes Image.FromStream throw,
                            // which fails the whole load.
                            ImageList[i].Image = Image.FromStream(ImageStream);
                        }
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// 加载缺省ROM
        /// </summary>
        /// <returns></returns>
        public virtual bool LoadDefault()
        {
            // The base class has no built-in data and reports failure.
            return false;
        }

        /// <summary>
        /// 获取指定索引的字符串
        /// </summary>
        /// <param name="Index">索引</param>
        /// <returns></returns>
        public string GetStr(int Index)
        {
            if (StrList != null && Index >= 0 && Index < StrList.Length)
                return StrList[Index].Value;
            return "";
        }

        /// <summary>
        /// 获取指定键的字符串
        /// </summary>
        /// <param name="Key">键名</param>
        /// <returns></returns>
        public string GetStr(string Key)
        {
            if (StrList != null)
            {
                // Keys are compared with case-sensitive ordinal equality, and the first match
                // wins.
                foreach (TOEMStr s in StrList)
                    if (s.Key == Key) return s.Value;
            }
            return "";
        }

        /// <summary>
        /// 获取指定索引的字符串对象
        /// </summary>
        /// <param name="Index">索引</param>
        /// <returns></returns>
        public TOEMStr GetStrItem(int Index)
        {
            if (StrList != null && Index >= 0 && Index < StrList.Length)
                return StrList[Index];
            // The default struct has null Key and Value.
            return new TOEMStr();
        }

        /// <summary>
        /// 获取指定键的字符串对象
        /// </summary>
        /// <param name="Key">键名</param>
        /// <returns></returns>
        public TOEMStr GetStrItem(string Key)
        {
            if (StrList != null)
            {
                foreach (TOEMStr s in StrList)
                    if (s.Key == Key) return s;
            }
            return new TOEMStr();
        }

        /// <summary>
        /// 获取指定索引的图像
        /// </summary>
        /// <param name="Index">索引</param>
        /// <returns></returns>
        public Image GetImage(int Index)
        {
            if (ImageList != null && Index >= 0 && Index < ImageList.Length)
                return ImageList[Index].Image;
            return null;
        }

        /// <summary>
        /// 获取指定键的图像
        /// </summary>
        /// <param name="Key">键名</param>
        /// <returns></returns>
        public Image GetImage(string Key)
        {
            if (ImageList != null)
            {
                foreach (TOEMImage i in ImageList)
                    if (i.Key == Key) return i.Image;
            }
            return null;
        }

        /// <summary>
        /// 获取指定索引的图像对象
        /// </summary>
        /// <param name="Index">索引</param>
        /// <returns></returns>
        public TOEMImage GetImageItem(int Index)
        {
            if (ImageList != null && Index >= 0 && Index < ImageList.Length)
                return ImageList[Index];
            return new TOEMImage();
        }

        /// <summary>
        /// 获取指定键的图像对象
        /// </summary>
        /// <param name="Key">键名</param>
        /// <returns></returns>
        public TOEMImage GetImageItem(string Key)
        {
            if (ImageList != null)
            {
                foreach (TOEMImage i in ImageList)
                    if (i.Key == Key) return i;
            }
            return new TOEMImage();
        }
    }

    public struct TOEMStr
    {
        public string Key;
        public string Value;

        public override string ToString()
        {
            // Null fields print as empty text; Key "title" with Value "abc" gives
            // "OEM.String.title.abc".
            return string.Format(@"OEM.String.{0}.{1}",Key ?? "",Value ?? "");
        }
    }

    public struct TOEMImage
    {
        public string Key;
        /// <summary>
        /// The byte count of the image data, as read from the blob.
        /// </summary>
        public Int32 Length;
        public Image Image;

        public override string ToString()
        {
            return string.Format(@"OEM.Image.{0}", Key ?? "");
        }
    }
}
