using System;

namespace jalveren
{
    /// <summary>
    /// 角色信息. Filled by JsonUtility in JALVERENManager.Pay(string, string) and enterGame(string);
    /// every field is text, and JALVERENAndroidSupport sends a missing one as "".
    /// </summary>
    [Serializable]
    public class GameRoleInfo
    {
        public string serverName;
        public string serverID;
        public string gameRoleName;
        public string gameRoleID;
        public string gameRoleBalance;
        public string vipLevel;
        public string gameRoleLevel;
        public string partyName;
        public string roleCreateTime;
        public string gameRoleGender;
        public string gameRolePower;
        public string partyId;
        public string professionId;
        public string profession;
        public string partyRoleId;
        public string partyRoleName;
        public string friendlist;
    }
}
