using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using quaravel.Func;
using Xunit;

namespace Security.Tests
{
    public class BinHashTests
    {
        [Fact]
        public void AesRoundTripsWithKeyAndVectorAndWithDefaultVector()
        {
            byte[] data = Encoding.UTF8.GetBytes("群成员 data");
            byte[] sealedData = BinHash.AES_Encrypt(data, "key", "vector");
            Assert.NotEqual(data, sealedData);
            Assert.Equal(data, BinHash.AES_Decrypt(sealedData, "key", "vector"));
            // A wrong key gives null rather than an exception or wrong bytes.
            Assert.Null(BinHash.AES_Decrypt(sealedData, "other", "vector"));
            Assert.Equal(data, BinHash.AES_Decrypt(BinHash.AES_Encrypt(data, "key"), "key"));
            // Without a vector, two encryptions of the same data differ, yet the key alone
            // decrypts them. So the vector must travel with the data.
            Assert.NotEqual(BinHash.AES_Encrypt(data, "key"), BinHash.AES_Encrypt(data, "key"));
        }

        [Fact]
        public void HashesMatchKnownValues()
        {
            // false gives lower-case hex and true gives upper-case.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", BinHash.MD5("abc", Encoding.UTF8, false));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", BinHash.SHA1("abc", Encoding.UTF8, true));
        }

        [Fact]
        public void HexConvertsBothWaysAndPadsOddLength()
        {
            Assert.Equal("0AFF", BinHash.BinToHex(new byte[] { 10, 255 }, true));
            // An odd length is padded in front: "abc" reads as 0a bc.
            Assert.Equal(new byte[] { 0x0a, 0xbc }, BinHash.HexToBin("abc"));
            // Empty input gives null, not an empty array.
            Assert.Null(BinHash.HexToBin(""));
        }

        [Fact]
        public void RsaRoundTripsWithAGeneratedKey()
        {
            string key = new RSACryptoServiceProvider(1024).ToXmlString(true);
            string sealedText = BinHash.RSA_Encrypt("用户 secret", key);
            Assert.Equal("用户 secret", BinHash.RSA_Decrypt(sealedText, key));
            // A 100-character text does not fit one 1024-bit block here and gives null. It is not
            // split.
            Assert.Null(BinHash.RSA_Encrypt(new string('x', 100), key));
        }
    }

    public class CharValTests
    {
        [Fact]
        public void StrEncodeRoundTripsChineseThroughGbk()
        {
            string encoded = CharVal.StrEncode("QQ群1个");
            // ASCII characters pass through, Chinese characters become their GBK code in hex, and
            // every item is joined by single spaces.
            Assert.Equal("Q Q c8ba 1 b8f6", encoded);
            Assert.Equal("QQ群1个", CharVal.StrDecode(encoded));
        }

        [Fact]
        public void SplitLengthKeepsTheShortTail()
        {
            // The input is trimmed first. Five characters in pieces of 2 give ab, cd and the short
            // tail e.
            Assert.Equal(new[] { "ab", "cd", "e" }, CharVal.SplitLength(" abcde ", 2));
        }

        [Fact]
        public void GetCharGivesTheLengthFromTheChosenSets()
        {
            // Only the fourth set is chosen, so only digits may appear.
            string s = CharVal.GetChar(40, false, false, true, false);
            Assert.Equal(40, s.Length);
            Assert.All(s.ToCharArray(), c => Assert.True(char.IsDigit(c)));
        }
    }

    public class ConfigTests
    {
        public class Sample
        {
            public string Name;
            public int Count;
        }

        [Fact]
        public void XmlRoundTripsAndAMissingFileGivesTheDefault()
        {
            string path = Path.GetTempFileName();
            Assert.True(Config.XmlSerialize(path, new Sample { Name = "群", Count = 3 }));
            Sample back = Config.XmlDeserialize<Sample>(path);
            Assert.Equal("群", back.Name);
            Assert.Equal(3, back.Count);
            File.Delete(path);
            // A missing file gives null, the default for a class.
            Assert.Null(Config.XmlDeserialize<Sample>(path));
        }
    }

    public class TimeTests
    {
        [Fact]
        public void DifferencesAreInSecondsAndMilliseconds()
        {
            DateTime start = new DateTime(2020, 1, 1);
            // 90.9 s gives 90; the fraction is dropped.
            Assert.Equal(90, Time.TimeDiff(start, start.AddSeconds(90.9)));
            // A negative difference keeps its sign.
            Assert.Equal(-1500, Time.TimeDiffMilli(start, start.AddMilliseconds(-1500)));
        }

        [Fact]
        public void GetServerTimeParsesTheAnswerAndGivesMinValueWithoutOne()
        {
            using (HttpStub server = HttpStub.Text("2026-12-14 08:30:00"))
            {
                Assert.Equal(new DateTime(2026, 12, 14, 8, 30, 0), Time.GetServerTime());
                // The path is fixed; the host does not matter because the proxy takes every
                // request.
                Assert.Equal("/validate/servertime.asp", server.Requests[0].AbsolutePath);
            }
            // A 404 gives DateTime.MinValue.
            using (HttpStub.Text(null))
                Assert.Equal(DateTime.MinValue, Time.GetServerTime());
        }
    }

    public class NetWorkTests
    {
        [Fact]
        public void GetUrlTextKeepsTextAndDropsOtherContent()
        {
            using (HttpStub.Text("hello"))
                Assert.Equal("hello", NetWork.GetUrlText("http://www.softhost.example/a"));
            // A content type that is not text gives null, while a 404 gives an empty string.
            using (new HttpStub((Uri u, out string type, out byte[] body) => { type = "application/octet-stream"; body = new byte[] { 1 }; }))
                Assert.Null(NetWork.GetUrlText("http://www.softhost.example/a"));
        }

        [Fact]
        public void GetUrlImageReadsAnImageAnswer()
        {
            MemoryStream png = new MemoryStream();
            new Bitmap(7, 5).Save(png, ImageFormat.Png);
            using (new HttpStub((Uri u, out string type, out byte[] body) => { type = "image/png"; body = png.ToArray(); }))
                Assert.Equal(new Size(7, 5), NetWork.GetUrlImage("http://www.softhost.example/a.png").Size);
        }

        [Fact]
        public void CheckQQOnlineIsFalseOnlyForTheOfflineAnswer()
        {
            using (HttpStub.Text("online[0]=0;"))
            {
                Assert.False(NetWork.CheckQQOnline("12345"));
                // A number starting with 0 gives true even though the answer says offline.
                Assert.True(NetWork.CheckQQOnline("0123"));
            }
            using (HttpStub.Text("online[0]=1;"))
                Assert.True(NetWork.CheckQQOnline("12345"));
        }

        [Fact]
        public void GetNetIPAddressParsesTheAnswer()
        {
            using (HttpStub.Text("127.0.0.1"))
                Assert.Equal("127.0.0.1", NetWork.GetNetIPAddress().ToString());
            // A trailing line break is trimmed before parsing.
            using (HttpStub.Text("127.0.0.1\r\n"))
                Assert.Equal("127.0.0.1", NetWork.GetNetIPAddress().ToString());
            // Text that is not an address gives null.
            using (HttpStub.Text("<html>error</html>"))
                Assert.Null(NetWork.GetNetIPAddress());
            using (HttpStub.Text(null))
                Assert.Null(NetWork.GetNetIPAddress());
        }
    }

    public class UserCheckTests
    {
        /// <summary>
        /// Every refusal leaves LoginUser null. A 404 maps to TimeOut, "0" maps to a bad name or
        /// password, and an answer like 1|1|date maps to Error.
        /// </summary>
        [Theory]
        [InlineData("0", UserCheck.LoginStatus.UserNameOrPasswordError)]
        [InlineData(null, UserCheck.LoginStatus.TimeOut)]
        [InlineData("1|1|2027-01-01", UserCheck.LoginStatus.Error)]
        public void LoginMapsEachRefusal(string answer, UserCheck.LoginStatus status)
        {
            using (HttpStub.Text(answer))
            {
                UserCheck.LoginRet ret = UserCheck.Login("name", "password", "soft");
                Assert.Equal(status, ret.Status);
                Assert.Null(ret.LoginUser);
            }
        }
    }
}
