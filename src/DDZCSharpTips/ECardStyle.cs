namespace DDZCSharpTips
{
    /// <summary>
    /// Values are sparse and do not rise with card strength, so compare styles by name, not numeric
    /// order; Invalid is 0, the default.
    /// </summary>
    public enum ECardStyle
    {
        Invalid         = 0,        //0非法牌型
        Single          = 1,        //1单牌
        Double          = 2,        //2对子
        Triple_Zero     = 3,        //3三张
        Triple_One      = 31,       //31三带一
        Triple_Two      = 32,       //32三带二
        Boom            = 4,        //4炸弹
        Quad_Single     = 41,       //41四带二
        Quad_Double     = 42,       //42四带双
        Single_Chain    = 5,        //5顺子
        Double_Chain    = 22,       //22双顺
        Triple_Chain_Zero = 230,     //230飞机
        Triple_Chain_One=231,       //231飞机
        Triple_Chain_Two =232,      //232飞机
    }
}
