using System;
using System.IO;
using QQGroup.AppMain;
using QQGroup.AppObject;
using quaravel.Func;
using Xunit;

namespace Security.Tests
{
    public class QQGroupTests
    {
        [Fact]
        public void InitLoadsTheShippedOemFileAndNewSettings()
        {
            TAppObject appObj = new TAppObject();
            // This uses the real DataDir, so OEM.dat must sit in the Data folder beside the test
            // binaries.
            Assert.True(appObj.Init());
            Assert.NotNull(appObj.Client);
            Assert.StartsWith("http://", appObj.OEM.GetStr("regurl"));
            Assert.StartsWith("http://", appObj.OEM.GetStr("modifyuser"));
            Assert.Equal(350, appObj.OEM.GetImage("loginpic").Width);
            // An empty LoginUsername is expected, as in a new settings file.
            Assert.Equal("", appObj.Setting.LoginUsername);
        }

        [Fact]
        public void InitFailsWithoutTheOemFile()
        {
            string shipped = TAppObject.DataDir;
            // DataDir is static and shared by all tests, so it is restored in finally. No OEM.dat
            // is expected in the temp folder.
            TAppObject.DataDir = Path.GetTempPath();
            try { Assert.False(new TAppObject().Init()); }
            finally { TAppObject.DataDir = shipped; }
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            string path = Path.GetTempFileName();
            Assert.True(SettingMag.SaveSetting(new TSetting { LoginUsername = "群主" }, path));
            Assert.Equal("群主", SettingMag.LoadSetting(path).LoginUsername);
            File.Delete(path);
        }

        [Fact]
        public void MainFormInitShowsTheUserInTheTitle()
        {
            TAppObject appObj = new TAppObject();
            appObj.Init();
            appObj.LoginUser = new TUser { Username = "alice", Type = UserType.Normal, Expire = new DateTime(2027, 1, 31) };
            using (TMainForm form = new TMainForm { AppObj = appObj })
            {
                form.Init();
                Assert.Contains("alice", form.Text);
                // The user type appears by its enum name.
                Assert.Contains("Normal", form.Text);
                Assert.Contains("2027-01-31", form.Text);
                Assert.NotNull(form.Icon);
            }
        }
    }
}
