/*
 * Integer constants give each card rank, 3 through 2 and then the jokers, a consecutive index from
 * 0, so ranks compare by value.
 */
namespace DDZCSharpTips {
    public class ECardIndex {
        public const int CardIndex_3 = 0;
        public const int CardIndex_4 = 1;
        public const int CardIndex_5 = 2;
        public const int CardIndex_6 = 3;
        public const int CardIndex_7 = 4;
        public const int CardIndex_8 = 5;
        public const int CardIndex_9 = 6;
        public const int CardIndex_10 = 7;
        public const int CardIndex_J = 8;
        public const int CardIndex_Q = 9;
        public const int CardIndex_K = 10;
        public const int CardIndex_A = 11;
        public const int CardIndex_2 = 12;
        /// <summary>
        /// JokerBoom and SmallJoker both equal 13, so comparing indices cannot tell them apart.
        /// </summary>
        public const int CardIndex_JokerBoom = 13;
        public const int CardIndex_SmallJoker = 13;
        public const int CardIndex_LargeJoker = 14;
        /// <summary>
        /// 255 lies outside the 0 to 14 range used by every other index.
        /// </summary>
        public const int CardIndex_LaiZi = 255;
    }
}
