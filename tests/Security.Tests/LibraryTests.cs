using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using MailSend.Other.Func;
using quaravel.Update;
using Xunit;

namespace Security.Tests
{
    public class TUpdateTests
    {
        [Fact]
        public void CheckUpdateReturnsWhenTheServerVersionIsNotNewer()
        {
            using (HttpStub server = HttpStub.Text(TUpdate.Var.ToString()))
            {
                TUpdate.CheckUpdate(0, "http://www.softhost.example/");
                // The query must be softid=qunchengyuan even though 0 is passed.
                Assert.Equal("softid=qunchengyuan", server.Requests[0].Query.TrimStart('?'));
            }
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under fr-FR a number prints with a decimal comma. This run checks that an
            // invariant-form answer is still read without error.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                using (HttpStub.Text(TUpdate.Var.ToString(CultureInfo.InvariantCulture)))
                    TUpdate.CheckUpdate(0, "http://www.softhost.example/");
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
    }

    public class MailSendOtherTests
    {
        [Fact]
        public void DatetimeDiffTruncatesAndTimestampsStartAtUtcPlus8()
        {
            DateTime start = new DateTime(2020, 1, 1);
            // The difference is truncated toward zero: 1.9 s gives 1 and -2.5 s gives -2.
            Assert.Equal(1, Datetime.DateTimeDiff(start, start.AddSeconds(1.9)));
            Assert.Equal(-2, Datetime.DateTimeDiff(start, start.AddSeconds(-2.5)));
            // Timestamps count from 1970-01-01 08:00, so 60 gives 08:01.
            Assert.Equal(new DateTime(1970, 1, 1, 8, 1, 0), Datetime.Timestamp2DateTime(60));
        }

        [Fact]
        public void ImageConvRoundTripsAnImage()
        {
            MemoryStream png = new MemoryStream();
            new Bitmap(9, 4).Save(png, ImageFormat.Png);
            // The image is reloaded from the PNG stream. ImageToByte is expected to give the same
            // bytes as saving it as PNG.
            Image loaded = Image.FromStream(png);
            Assert.Equal(new Size(9, 4), ImageConv.ByteToImage(ImageConv.ImageToByte(loaded)).Size);
            MemoryStream saved = new MemoryStream();
            loaded.Save(saved, ImageFormat.Png);
            Assert.Equal(saved.ToArray(), ImageConv.ImageToByte(loaded));
            // A null image gives null rather than throwing.
            Assert.Null(ImageConv.ImageToByte((Image)null));
        }

        [Fact]
        public void GetUrlTextGivesEmptyOnFailure()
        {
            using (HttpStub.Text("正文"))
                Assert.Equal("正文", NetWork.GetUrlText(new Uri("http://vendor.example/"), System.Text.Encoding.UTF8));
            MemoryStream packed = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress))
                deflate.Write(System.Text.Encoding.UTF8.GetBytes("正文"), 0, 6);
            // With Content-Encoding set to deflate, GetUrlText must inflate the body before
            // decoding it.
            using (new HttpStub((Uri u, out string type, out byte[] body) => { type = "text/html"; body = packed.ToArray(); }) { ContentEncoding = "deflate" })
                Assert.Equal("正文", NetWork.GetUrlText(new Uri("http://vendor.example/"), System.Text.Encoding.UTF8));
            // A 404 gives an empty string, but text that is not a URL gives null.
            using (HttpStub.Text(null))
                Assert.Equal("", NetWork.GetUrlText("http://vendor.example/"));
            Assert.Null(NetWork.GetUrlText("not a url"));
        }

        [Fact]
        public void CreateRequestSetsMethodAndHeaders()
        {
            // The method is upper-cased. A post gets the form content type and the referer, and
            // every request asks for deflate.
            HttpWebRequest post = NetWork.CreateRequest("http://vendor.example/form", "post", "http://vendor.example/");
            Assert.Equal("POST", post.Method);
            Assert.Equal("application/x-www-form-urlencoded", post.ContentType);
            Assert.Equal("http://vendor.example/", post.Referer);
            Assert.Equal("deflate", post.Headers["Accept-Encoding"]);
            HttpWebRequest get = NetWork.CreateRequest("http://vendor.example/", "get");
            Assert.Null(get.ContentType);
            Assert.Null(get.Referer);
            // An invalid URL gives null, not an exception.
            Assert.Null(NetWork.CreateRequest("not a url", "get"));
        }
    }
}
