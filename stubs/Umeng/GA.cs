// Stand-in for the Umeng game analytics SDK (Umeng.GA): user, level, payment and item calls,
// recorded with their arguments in Analytics.Recorded. Enum names are the ones the
// Umeng_GA_*Wrap.cs bindings name, numbered in that order (Source9 is 9, Source10 is 10, ...).
namespace Umeng
{
    /// <summary>
    /// Unlike the Umeng SDK, which hands each call to its native library to report, these methods
    /// send nothing and only pass the call's name and arguments to Add.
    /// </summary>
    public class GA : Analytics
    {
        public enum Gender
        {
            Unknown = 0,
            Male = 1,
            Female = 2,
        }

        public enum PaySource
        {
            AppStore = 1, 支付宝 = 2, 网银 = 3, 财付通 = 4, 移动 = 5, 联通 = 6, 电信 = 7, Paypal = 8,
            Source9 = 9, Source10 = 10, Source11 = 11, Source12 = 12, Source13 = 13, Source14 = 14,
            Source15 = 15, Source16 = 16, Source17 = 17, Source18 = 18, Source19 = 19, Source20 = 20,
            Source21 = 21, Source22 = 22, Source23 = 23, Source24 = 24, Source25 = 25, Source26 = 26,
            Source27 = 27, Source28 = 28, Source29 = 29, Source30 = 30,
        }

        public enum BonusSource
        {
            玩家赠送 = 1, Source2 = 2, Source3 = 3, Source4 = 4, Source5 = 5, Source6 = 6, Source7 = 7,
            Source8 = 8, Source9 = 9, Source10 = 10,
        }

        public static void SetUserLevel(int level) { Add("SetUserLevel", level); }

        public static void SetUserLevel(string level) { Add("SetUserLevel", level); }

        public static void SetUserInfo(string userId, Gender gender, int age, string platform) { Add("SetUserInfo", userId, gender, age, platform); }

        public static void StartLevel(string level) { Add("StartLevel", level); }

        public static void FinishLevel(string level) { Add("FinishLevel", level); }

        public static void FailLevel(string level) { Add("FailLevel", level); }

        public static void Pay(double cash, PaySource source, double coin) { Add("Pay", cash, source, coin); }

        public static void Pay(double cash, int source, double coin) { Add("Pay", cash, source, coin); }

        public static void Pay(double cash, PaySource source, string item, int amount, double price) { Add("Pay", cash, source, item, amount, price); }

        public static void Buy(string item, int amount, double price) { Add("Buy", item, amount, price); }

        public static void Use(string item, int amount, double price) { Add("Use", item, amount, price); }

        public static void Bonus(double coin, BonusSource source) { Add("Bonus", coin, source); }

        public static void Bonus(string item, int amount, double price, BonusSource source) { Add("Bonus", item, amount, price, source); }

        public static void ProfileSignIn(string userId) { Add("ProfileSignIn", userId); }

        public static void ProfileSignIn(string userId, string provider) { Add("ProfileSignIn", userId, provider); }

        public static void ProfileSignOff() { Add("ProfileSignOff"); }
    }
}
