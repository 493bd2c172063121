using System;

namespace jalveren
{
    /// <summary>
    /// 订单信息. JALVERENManager.Pay(string, string) fills it with JsonUtility, so the field names are
    /// the JSON keys; JALVERENAndroidSupport.pay sends them to Java in this order, the numbers as text.
    /// </summary>
    [Serializable]
    public class OrderInfo
    {
        public string goodsID;
        public string goodsName;
        public string goodsDesc;
        public string quantifier;
        public string cpOrderID;
        public string callbackUrl;
        public string extrasParams;
        public double price;
        public int amount;
        public int count;
    }
}
