/*
 * Converts images to and from byte arrays with System.Drawing: an Image is saved into memory in
 * its own format, a file is read whole, and bytes are loaded back into an Image. The two
 * ImageToByte forms return null on any failure, while ByteToImage lets exceptions through.
 */
using System.Drawing;
using System.IO;

namespace MailSend.Other.Func
{
    public static class ImageConv
    {
        /// <summary>
        ///     图片到byte[]数组
        /// </summary>
        /// <param name="Image"></param>
        /// <returns></returns>
        public static byte[] ImageToByte(Image Image)
        {
            // The clone is saved and then disposed, so the caller's Image is neither changed nor
            // disposed.
            try
            {
                //==[复制图片对象]====================================================
                var Image2 = (Image) Image.Clone();
                //==[声明将图片转化为二进制流]========================================
                var ms = new MemoryStream();
                //==[声明将图片[Image2]转化为[Byte[]]]================================
                byte[] Icon = null;
                //==[存储图片到流]====================================================
                Image2.Save(ms, Image2.RawFormat);
                //==[将[MemoryStream]存储到[Icon]]====================================
                Icon = ms.ToArray();
                Image2.Dispose();
                //==[返回转化后的图片数据流]==========================================
                return Icon;
            }
            catch
            {
                // Every exception, a null Image included, ends here as null.
                return null;
            }
        }

        /// <summary>
        /// Returns the file's bytes unchanged, whatever format the file holds.
        /// </summary>
        public static byte[] ImageToByte(string ImagePath)
        {
            try
            {
                // Any failure, such as a missing path, gives null.
                var fs = new FileStream(ImagePath, FileMode.Open);
                var image = new byte[fs.Length];
                fs.Read(image, 0, image.Length);
                fs.Close();
                return image;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        ///     byte[]数组到Image图片
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public static Image ByteToImage(byte[] Bytes)
        {
            //==[将BYTE数组导入流]================================================
            var ms = new MemoryStream(Bytes);
            //==[声明将流[MemoryStream]转化为Image图片]===========================
            //==[存储到文件流中]==================================================
            //==[返回图片]========================================================
            return Image.FromStream(ms);
        }
    }
}
