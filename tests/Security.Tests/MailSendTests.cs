using System.Drawing;
using System.IO;
using MailSend.AppLogin;
using MailSend.AppObject;
using MailSend.Other.Service;
using Xunit;

namespace Security.Tests
{
    public class MailSendTests
    {
        [Fact]
        public void LoadAllDataNeedsTheResFolderUnderTheStartPath()
        {
            // A fresh random folder is used, so Res cannot exist before the first check.
            string start = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(start);
            // ResPath becomes the given start path plus Res.
            PathService.InitService(start, "Public");
            Assert.Equal(Path.Combine(start, "Res"), PathService.ResPath);
            Assert.False(new TDataObject().LoadAllData());
            Directory.CreateDirectory(Path.Combine(start, "Res"));
            Assert.True(new TDataObject().LoadAllData());
            Directory.Delete(start, true);
        }

        /// <summary>
        /// This counts pixels of exactly this colour from column fromX to the right edge.
        /// </summary>
        private static int CountPixels(MyPicBox box, Color color, int fromX)
        {
            Bitmap shot = new Bitmap(box.Width, box.Height);
            box.DrawToBitmap(shot, new Rectangle(Point.Empty, box.Size));
            int count = 0;
            for (int x = fromX; x < shot.Width; x++)
                for (int y = 0; y < shot.Height; y++)
                    if (shot.GetPixel(x, y).ToArgb() == color.ToArgb()) count++;
            return count;
        }

        [Fact]
        public void MyPicBoxDrawsItsTextInsideTheRectangle()
        {
            using (MyPicBox box = new MyPicBox { Size = new Size(120, 40), BackColor = Color.Black, TextColor = Color.White })
            {
                box.Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold, GraphicsUnit.Pixel);
                // Empty text draws nothing.
                Assert.Equal(0, CountPixels(box, Color.White, 0));
                box.Text = "WWWWWW";
                box.TextRectangle = new Rectangle(0, 0, 60, 40);
                Assert.True(CountPixels(box, Color.White, 0) > 20);
                // Six bold 20-pixel Ws are wider than 60, so this checks that the text is clipped
                // at the rectangle's edge.
                Assert.Equal(0, CountPixels(box, Color.White, 60));
            }
        }
    }
}
