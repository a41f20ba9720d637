// Stand-in for the maker's licence SDK, a sign-in and licence service that can't be had here.
// No accounts exist, so every login is refused; the OEM data (the server's side) is read from
// SolbeRiaOEM.txt beside the program, one key=value a line; LoginOut is never raised.
using System.Collections.Generic;
using System.IO;
using SolbeRiaLibrary.APISdk.EnumData;
using SolbeRiaLibrary.APISdk.Model.UCenterOutput;
using SolbeRiaLibrary.Enumeration;

namespace SolbeRiaLibrary.Enumeration
{
    public enum EnumerationOutCauses { ClientAuthExpires, ClientFailureCommunication, ClientLoginOut }

    public enum EnumerationServerLoc { ChinaLocationAli }
}

namespace SolbeRiaLibrary.Service
{
    public delegate void LoginOutHandle(EnumerationOutCauses OutCode);

    /// <summary>The SDK's client: one per program.</summary>
    public class ClientService
    {
        private Dictionary<string, string> oem = new Dictionary<string, string>();

        public event LoginOutHandle LoginOut;

        public EnumerationServerLoc ServiceLoc { get; private set; }

        public void Init(object Owner, int SoftId, string SoftKey, string Oem, int Interval)
        {
            oem = OemData.Read();
        }

        public string GetOEM(string Key)
        {
            string value;
            return oem.TryGetValue(Key, out value) ? value : "";
        }

        public Enum_ExcuteCode Login(string UserName, string Password, int SoftId)
        {
            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password)) return Enum_ExcuteCode.USERNAME_OR_PASSWORD_EMPTY;
            return Enum_ExcuteCode.USER_NOT_EXIST;
        }

        public void End()
        {
        }
    }

    internal static class OemData
    {
        public static Dictionary<string, string> Read()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(OemData).Assembly.Location), "SolbeRiaOEM.txt")))
            {
                int at = line.IndexOf('=');
                if (at > 0) data[line.Substring(0, at)] = line.Substring(at + 1);
            }
            return data;
        }
    }
}

namespace SolbeRiaLibrary.APISdk.EnumData
{
    public enum Enum_ExcuteCode
    {
        SUCCESS = 0,
        USERNAME_OR_PASSWORD_EMPTY = 1101,
        PASSWORD_ERROR = 1102,
        USER_NOT_EXIST = 5901,
    }

    public static class ExcuteCodeTips
    {
        public static string GetExcuteTips(Enum_ExcuteCode Code)
        {
            switch (Code)
            {
                case Enum_ExcuteCode.SUCCESS: return "操作成功";
                case Enum_ExcuteCode.USERNAME_OR_PASSWORD_EMPTY: return "用户名或密码不能为空";
                case Enum_ExcuteCode.PASSWORD_ERROR: return "登录密码错误";
                case Enum_ExcuteCode.USER_NOT_EXIST: return "用户不存在";
                default: return "未知错误：" + (int)Code;
            }
        }
    }
}

namespace SolbeRiaLibrary.APISdk.Model.UCenterOutput
{
    public class OutputForGetAgentId
    {
        public string RegLink { get; set; }
    }

    public class OutputForGetNewOem
    {
        public string NewOem { get; set; }
    }
}

namespace SolbeRiaLibrary.APISdk.ServiceAPI
{
    public static class getNewOem
    {
        /// <summary>Gives back the OEM id it was given.</summary>
        public static OutputForGetNewOem GetNewOem(string OemText, int SoftId)
        {
            return new OutputForGetNewOem { NewOem = OemText.Trim() };
        }
    }

    public static class GetAgentIdUtil
    {
        public static OutputForGetAgentId GetAgentId(int SoftId, string UserName, string Oem)
        {
            string regLink;
            Service.OemData.Read().TryGetValue("reglink", out regLink);
            return new OutputForGetAgentId { RegLink = regLink };
        }
    }
}
