/*
 * Classifies a set of card values into a hand shape and stores it as a style, an inclusive range
 * of rank indices and an optional list of attached ranks. The shapes are single, pair, triple with
 * none, one or two attached, four with attachments, bomb, and runs of singles, pairs or triples.
 * FromCardsValue maps values to sorted indices through HandCardsFlag.CardValueToIndex, counts
 * repeats with cardCountMap, and tests the patterns allowed for the total card count.
 * FromCardsValueWithLaizi takes out one card valued 80 or more, counts the rest per index with
 * GetCardCount, tries the CheckIfLaizi helpers and its own fixed forms, and reports through its
 * ref argument which rank that card was matched to. Index expands a style back to one index per
 * card, GetCardsCount gives its size, and Compare orders two styles; the static Invalid and
 * JokerBoom instances are handed out without copying.
 */
using System.Collections.Generic;
using System.Linq;

namespace DDZCSharpTips
{
    public class CardStyle
    {
        /// <summary>
        /// Raw card value that GetCardCount sends straight to count slot 13 instead of through
        /// HandCardsFlag.CardValueToIndex; CARD_LARGE_JOKER below goes to slot 14 in the same way.
        /// </summary>
        public const int CARD_SMALL_JOKER = 1;
        public const int CARD_LARGE_JOKER = 2;
        /// <summary>
        /// Size of the count list built by GetCardCount, giving slots 0 to 14; slots 13 and 14 hold
        /// the two joker counts, and the chain helpers never let a window pass index 11.
        /// </summary>
        public const int CARD_VALUE_LEN = 15;
        public ECardStyle Style;                //牌格式  
        public int StartValue;                  //最小点数  
        public int EndValue;                    //最大点数  
        /// <summary>
        /// Attached ranks for the styles that carry extras. For single attachments each card's rank
        /// is listed; for pair attachments each pair's rank is listed once and Index writes the
        /// list twice, so Extra [9] on a Triple_Two expands to 9, 9.
        /// </summary>
        public List<int> Extra = null; // 组合牌的额外点数
        /// <summary>
        /// Instance field rather than a constant: Index and GetCardsCount treat a Boom whose
        /// StartValue equals this value as a two-card bomb made of indices 13 and 14.
        /// </summary>
        public int CardIndex_JokerBoom = 13;
        /// <summary>
        /// 无效的出牌
        /// </summary>
        public static CardStyle Invalid = new CardStyle();
        /// <summary>
        /// Shared instance returned as is by FromCardsValue and FromCardsValueWithLaizi for a
        /// two-joker hand, so a caller that edits its fields changes it for every later caller; the
        /// same holds for Invalid above.
        /// </summary>
        public static CardStyle JokerBoom = new CardStyle(ECardStyle.Boom, ECardIndex.CardIndex_JokerBoom);

        /// <summary>
        /// Yields the Invalid style with a zero range, so Valid returns false and Index returns an
        /// empty list.
        /// </summary>
        public CardStyle()
        {
            Style = ECardStyle.Invalid;
            StartValue = 0;
            EndValue = 0;
        }

        // 新的 CardStyle复制函数
        public CardStyle(CardStyle inStyle)
        {
            // Extra is assigned by reference, so the copy and the source share one List, and
            // adding to or clearing either one changes both.
            Style = inStyle.Style;
            StartValue = inStyle.StartValue;
            EndValue = inStyle.EndValue;
            Extra = inStyle.Extra;
        }

        /// <summary>
        /// EndValue mirrors StartValue, so Length is 1 and Compare orders these fixed-size styles
        /// on StartValue alone.
        /// </summary>
        public CardStyle(ECardStyle style, int startValue)
        {
            Style = style;
            StartValue = startValue;
            EndValue = startValue;
        }

        public CardStyle(ECardStyle style, int startValue, int endValue)
        {
            Style = style;
            StartValue = startValue;
            EndValue = endValue;
        }

        public CardStyle(ECardStyle style, int startValue, int endValue, List<int> extra)
        {
            Style = style;
            StartValue = startValue;
            EndValue = endValue;
            Extra = extra;
        }

        /// <summary>
        /// Single-rank style with attachments: EndValue equals StartValue, and the given list is
        /// stored by reference rather than copied.
        /// </summary>
        public CardStyle(ECardStyle style, int startValue, List<int> extra)
        {
            Style = style;
            StartValue = startValue;
            EndValue = startValue;
            Extra = extra;
        }

        public CardStyle(ECardStyle style, int startValue, int endValue, int extra)
        {
            Style = style;
            StartValue = startValue;
            EndValue = startValue;
            Extra = new List<int> { extra };
        }

        public override string ToString()
        {
            // Extra is left out, so two hands with the same core but different attachments print
            // the same text.
            return "Style=" + Style.ToString() + "  Start=" + StartValue + "  End=" + EndValue;
        }
        /// <summary>
        /// 获取牌的点数的list
        /// </summary>
        /// <returns></returns>
        public List<int> Index()
        {
            // Produces one index per card: the core ranks repeated by their multiplicity, then the
            // Extra entries. Triple_Two with StartValue 5 and Extra [9] gives 5, 5, 5, 9, 9;
            // Double_Chain 3..5 gives 3, 3, 4, 4, 5, 5. Styles not named in the switch, Invalid
            // included, return the empty list.
            List<int> vals = new List<int>();
            switch (Style)
            {
                case ECardStyle.Single:
                    vals.Add(StartValue);
                    break;
                case ECardStyle.Double:
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    break;
                case ECardStyle.Boom:
                    // 王炸是两张王 13 和 14
                    if (StartValue == CardIndex_JokerBoom)
                    {
                        vals.Add(13);
                        vals.Add(14);
                        break;
                    }
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    break;
                case ECardStyle.Quad_Single:
                case ECardStyle.Quad_Double:
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    // Quad_Double lists each pair rank once in Extra, so it is added twice here.
                    vals.AddRange(Extra);
                    if (Style == ECardStyle.Quad_Double)
                    {
                        vals.AddRange(Extra);
                    }
                    break;
                case ECardStyle.Triple_Zero:
                case ECardStyle.Triple_One:
                case ECardStyle.Triple_Two:
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    vals.Add(StartValue);
                    vals.AddRange(Extra);
                    if (Style == ECardStyle.Triple_Two)
                    {
                        vals.AddRange(Extra);
                    }
                    break;
                case ECardStyle.Double_Chain:
                    {
                        // Both chain bounds are inclusive, so a range of 3..5 covers three ranks
                        // and yields six entries here.
                        for (var i = StartValue; i <= EndValue; i++)
                        {
                            vals.Add(i);
                            vals.Add(i);
                        }
                    }
                    break;
                case ECardStyle.Triple_Chain_Zero:
                case ECardStyle.Triple_Chain_One:
                case ECardStyle.Triple_Chain_Two:
                    {
                        for (var i = StartValue; i <= EndValue; i++)
                        {
                            vals.Add(i);
                            vals.Add(i);
                            vals.Add(i);
                        }
                        // Wings follow every chained triple; for Triple_Chain_Two each pair rank
                        // is listed once in Extra and doubled here, so chain 5..6 with Extra [9,
                        // 11] gives ten entries.
                        vals.AddRange(Extra);
                        if (Style == ECardStyle.Triple_Chain_Two)
                        {
                            vals.AddRange(Extra);
                        }
                    }
                    break;
                case ECardStyle.Single_Chain:
                    {
                        for (var i = StartValue; i <= EndValue; i++)
                        {
                            vals.Add(i);
                        }
                    }
                    break;
            }

            return vals;
        }
        /// <summary>
        /// 创建单牌
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle SingleStyle(int value)
        {
            return new CardStyle(ECardStyle.Single, value);
        }
        /// <summary>
        /// 创建对牌
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle DoubleStyle(int value)
        {
            return new CardStyle(ECardStyle.Double, value);
        }
        /// <summary>
        /// 三带0
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle TripleZeroStyle(int value)
        {
            return new CardStyle(ECardStyle.Triple_Zero, value);
        }

        /// <summary>
        /// 三带一
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle TripleOneStyle(int value, List<int> extra)
        {
            // Index appends extra once for this style, so each entry stands for one attached card.
            return new CardStyle(ECardStyle.Triple_One, value, extra);
        }
        /// <summary>
        /// 创建三代二
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle TripleTwoStyle(int value, List<int> extra)
        {
            // Index appends extra twice for this style, so each entry is the rank of one attached
            // pair.
            return new CardStyle(ECardStyle.Triple_Two, value, extra);
        }
        /// <summary>
        /// 创建炸弹
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle BoomStyle(int value)
        {
            // Passing CardIndex_JokerBoom as value makes Index and GetCardsCount treat the result
            // as a two-card bomb.
            return new CardStyle(ECardStyle.Boom, value);
        }
        /// <summary>
        /// 创建4带单
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle QuadSingleStyle(int value, List<int> extra)
        {
            return new CardStyle(ECardStyle.Quad_Single, value, extra);
        }
        /// <summary>
        /// 创建4代对
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CardStyle QuadDoubleStyle(int value, List<int> extra)
        {
            // extra holds one rank per attached pair and is doubled by Index; FromCardsValue
            // passes a lower quad's rank twice so that all four of its cards are covered.
            return new CardStyle(ECardStyle.Quad_Double, value, extra);
        }

        /// <summary>
        /// 单牌连
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        /// <returns></returns>
        public static CardStyle SingleChainStyle(int startValue, int endValue)
        {
            // Both bounds are inclusive indices; Length and GetCardsCount both give End - Start +
            // 1 for this style.
            return new CardStyle(ECardStyle.Single_Chain, startValue, endValue);
        }
        /// <summary>
        /// 对牌连
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        /// <returns></returns>
        public static CardStyle DoubleChainStyle(int startValue, int endValue)
        {
            return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
        }
        /// <summary>
        /// 三不带连
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        /// <returns></returns>
        public static CardStyle TripleChainZeroStyle(int startValue, int endValue)
        {
            return new CardStyle(ECardStyle.Triple_Chain_Zero, startValue, endValue);
        }
        /// <summary>
        /// 三代一连
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        /// <param name="extra">单牌</param>
        /// <returns></returns>
        public static CardStyle TripleChainOneStyle(int startValue, int endValue, List<int> extra)
        {
            return new CardStyle(ECardStyle.Triple_Chain_One, startValue, endValue, extra);
        }
        /// <summary>
        /// 三代二连
        /// </summary>
        /// <param name="startValue"></param>
        /// <param name="endValue"></param>
        /// <param name="extra">对牌的索引数组</param>
        /// <returns></returns>
        public static CardStyle TripleChainTwoStyle(int startValue, int endValue, List<int> extra)
        {
            // As with TripleTwoStyle, Index writes each extra entry twice, so two chained triples
            // carry two pair ranks here.
            return new CardStyle(ECardStyle.Triple_Chain_Two, startValue, endValue, extra);
        }
        /// <summary>
        /// 检查并处理"三带X"中的额外牌
        /// </summary>
        /// <param name="tripleChain">三张牌的列表</param>
        /// <param name="extra">剩余牌的列表</param>
        /// <param name="chainCount">连牌的最小长度</param>
        private static void CheckTripleChainExtra(List<int> tripleChain, List<int> extra, int chainCount)
        {
            // Moves triples that cannot belong to the run into the wing list, three copies each,
            // editing both lists in place. Nothing happens unless there are more triples than
            // chainCount, which also guarantees at least two entries for the index reads below and
            // at least chainCount left after one removal.
            if (tripleChain.Count <= chainCount) return;

            // 当最后一个值和倒数第二个值不是差1时，那么多的三张先拆散做翅膀
            if (tripleChain[tripleChain.Count - 1] - tripleChain[tripleChain.Count - 2] != 1)
            {
                // A top triple not adjacent to the one below it is split into wings. Example with
                // chainCount 3: triples 3, 4, 5, 9 and no wings; 9 - 5 is not 1, so wings become
                // 9, 9, 9 and triples 3, 4, 5, which FromCardsValue then accepts as
                // Triple_Chain_One 3..5.
                extra.AddRange(new int[] { tripleChain.Last(), tripleChain.Last(), tripleChain.Last() });
                tripleChain.RemoveAt(tripleChain.Count - 1);
            }

            // 第一个和第二个不是差1或者只多一个三张但长度为5时，那么也要把最小的三张筛出来做翅膀
            if ((tripleChain[1] - tripleChain[0] != 1) || (extra.Count == 1 && tripleChain.Count == 5))
            {
                // The bottom triple is dropped when it is not adjacent to the next, or when one
                // wing card sits beside five triples. Example with chainCount 4: triples 3..7 and
                // wing 10; the top check passes, the second clause holds, so wings become 10, 3,
                // 3, 3 and triples 4..7.
                extra.AddRange(new int[] { tripleChain.First(), tripleChain.First(), tripleChain.First() });
                tripleChain.RemoveAt(0);
            }
        }
        /// <summary>
        /// 从牌值数组中创建牌
        /// </summary>
        /// <param name="cards"></param>
        /// <returns></returns>
        public static CardStyle FromCardsValue(List<int> cards)
        {
            // Card values are mapped to indices and sorted ascending. Every later test relies on
            // that order, and so does cardCountMap, which inserts keys in the order met, so First
            // and Last of the lists filled from it are taken as the lowest and highest ranks.
            int cardCount = cards.Count;
            List<int> cardIndex = new List<int>(cardCount);
            for (var i = 0; i < cardCount; i++)
            {
                cardIndex.Add(HandCardsFlag.CardValueToIndex(cards[i]));
            }
            cardIndex.Sort();
            // A straight of singles is tested before the size switch, so a five-card run never
            // reaches the Triple_Two check. Each neighbouring pair of indices must differ by
            // exactly 1 and the top index must be below 12; indices 3, 4, 5, 6, 7 give
            // Single_Chain 3..7, while a run ending at 12 falls through to the switch.
            if (cards.Count >= 5)
            {
                bool isSingleChain = true;
                for (var i = 1; i < cardIndex.Count; i++)
                {
                    if (cardIndex[i] - cardIndex[i - 1] != 1)
                    {
                        isSingleChain = false;
                    }
                }
                if (isSingleChain && cardIndex.Last() < 12)
                {
                    return SingleChainStyle(cardIndex[0], cardIndex[cardIndex.Count - 1]);
                }
            }
            // Each case handles one total card count. Totals with no case, such as 7 or 11, and
            // cases whose tests all fail reach the final return of Invalid.
            switch (cardCount)
            {
                case 1:
                    {
                        int index = cardIndex[0];
                        return new CardStyle(ECardStyle.Single, index, index);
                    }
                case 2:
                    {
                        if (cardIndex[0] == cardIndex[1])
                        {
                            int index = cardIndex[0];
                            return new CardStyle(ECardStyle.Double, index, index);
                        }
                        // Relies on the sort putting index 13 before 14. The shared JokerBoom
                        // instance is returned, not a copy.
                        if (cardIndex[0] == 13 && cardIndex[1] == 14)
                        {
                            return JokerBoom;
                        }
                        break;
                    }
                case 3:
                    {
                        int index = cardIndex[0];
                        if (cardIndex[1] == index && cardIndex[2] == index)
                        {
                            return new CardStyle(ECardStyle.Triple_Zero, index, index);
                        }
                        break;
                    }
                case 4:
                    {
                        // Four cards: a triple plus a single of another rank gives Triple_One,
                        // four alike give Boom, and two pairs or other mixes fall through to
                        // Invalid.
                        var cardCountMap = CardStyle.cardCountMap(cardIndex);
                        int triCard = -1;
                        int singleCard = -1;
                        int boom = -1;
                        foreach (var kv in cardCountMap)
                        {
                            if (kv.Value == 3) { triCard = kv.Key; }
                            if (kv.Value == 1) { singleCard = kv.Key; }
                            if (kv.Value == 4) { boom = kv.Key; }
                        }
                        //三带1
                        if (triCard > -1 && singleCard > -1)
                        {
                            return new CardStyle(ECardStyle.Triple_One, triCard, triCard, new List<int> { singleCard });
                        }
                        if (boom > -1)
                        {
                            return BoomStyle(boom);
                        }
                    }
                    break;
                case 5:
                    {
                        // Three alike plus a pair of another rank; the pair rank is stored once in
                        // Extra, matching Index's doubling for Triple_Two.
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        int triple = -1;
                        int pair = -1;
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 3) { triple = kv.Key; }
                            if (kv.Value == 2) { pair = kv.Key; }
                        }
                        // 三带二
                        if (triple > -1 && pair > -1)
                        {
                            return new CardStyle(ECardStyle.Triple_Two, triple, triple, new List<int> { pair });
                        }
                    }
                    break;
                case 6:
                    {
                        // A pair is pushed into singles twice, so a quad with a pair qualifies as
                        // Quad_Single just like a quad with two lone cards. Example: 7, 7, 7, 7,
                        // 9, 9 gives boom 7 and singles 9, 9, so Quad_Single 7 with Extra [9, 9].
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        List<int> triples = new List<int>();
                        int boom = -1;
                        List<int> singles = new List<int>();
                        List<int> pairTris = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 4) { boom = kv.Key; }
                            if (kv.Value == 3) { triples.Add(kv.Key); }
                            if (kv.Value == 1) { singles.Add(kv.Key); }
                            if (kv.Value == 2) { singles.Add(kv.Key); singles.Add(kv.Key); pairTris.Add(kv.Key); }
                        }
                        //3连对 3个对牌
                        if (pairTris.Count == 3)
                        {
                            // Three pairs must span exactly three consecutive ranks and must not
                            // end at 12; pairs 3, 4, 5 give Double_Chain 3..5.
                            int startValue = pairTris.First();
                            int endValue = pairTris.Last();
                            if (endValue - startValue == 2 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                        // 飞机不带
                        if (triples.Count == 2)
                        {
                            // Two adjacent triples with nothing else form Triple_Chain_Zero; the
                            // quad test below is reached only when the number of triples is not
                            // two.
                            int startValue = triples.First();
                            int endValue = triples.Last();
                            if (endValue - startValue == 1 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_Zero, triples.First(), triples.Last());
                            }
                        }
                        else if (boom > -1 && singles.Count == 2)
                        {
                            return new CardStyle(ECardStyle.Quad_Single, boom, boom, singles);
                        }
                    }
                    break;
                case 8:
                    {
                        // A quad is entered in booms, in triples and once in singles, so it can
                        // serve as a chained triple whose fourth card becomes a wing. Example: 5,
                        // 5, 5, 6, 6, 6, 6, 9 gives triples 5, 6 and singles 6, 9, so
                        // Triple_Chain_One 5..6 with Extra [6, 9].
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        List<int> triples = new List<int>();
                        List<int> booms = new List<int>();
                        List<int> singles = new List<int>();
                        List<int> pairs = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 3)
                            {
                                triples.Add(kv.Key);
                            }
                            if (kv.Value == 4)
                            {
                                booms.Add(kv.Key);
                                triples.Add(kv.Key);
                                singles.Add(kv.Key);
                            }
                            if (kv.Value == 1) { singles.Add(kv.Key); }
                            if (kv.Value == 2)
                            {
                                singles.Add(kv.Key);
                                singles.Add(kv.Key);
                                pairs.Add(kv.Key);
                            }
                        }
                        // 4带2
                        if (booms.Count == 2)
                        {
                            // Two quads: the later, higher one is the core and the lower one is
                            // recorded as two pairs of its own rank, so Index expands to 4 + 4
                            // cards.
                            return new CardStyle(ECardStyle.Quad_Double, booms[1], booms[1], new List<int> { booms[0], booms[0] });
                        }
                        // 连对 4对牌
                        if (pairs.Count == 4)
                        {
                            // Four pairs must be four consecutive ranks ending below 12.
                            var startValue = pairs.First();
                            var endValue = pairs.Last();
                            if (endValue - startValue == 3 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                        // 飞机带单牌
                        if (triples.Count == 2)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 1 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_One, startValue, endValue, singles);
                            }
                        }
                        else
                        {
                            // 4带2
                            if (booms.Count == 1 && pairs.Count == 2)
                            {
                                // A quad with two pairs: Extra lists each pair rank once, and
                                // Index doubles them to make eight cards.
                                return new CardStyle(ECardStyle.Quad_Double, booms[0], booms[0], pairs);
                            }
                            else if (booms.Count == 2)
                            {
                                return new CardStyle(ECardStyle.Quad_Double, booms[1], booms[1], new List<int> { booms[0], booms[0] });
                            }
                        }
                    }
                    break;
                case 9:
                    {
                        // Every rank must appear exactly three times, otherwise Invalid is
                        // returned at once; three consecutive triples ending below 12 form
                        // Triple_Chain_Zero. Nine-card straights were already caught before the
                        // switch.
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var triples = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value != 3)
                            {
                                return Invalid;
                            }
                            triples.Add(kv.Key);
                        }
                        // 飞机不带
                        if (triples.Count == 3)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 2 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_Zero, startValue, endValue);
                            }
                        }
                    }
                    break;
                case 10:
                    {
                        // Ten cards: five consecutive pairs, or two adjacent triples with two
                        // pairs as wings. Example: 5, 5, 5, 6, 6, 6, 9, 9, 11, 11 gives
                        // Triple_Chain_Two 5..6 with Extra [9, 11].
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var triples = new List<int>();
                        var pairs = new List<int>();
                        var pairAsTriples = new List<int>();
                        foreach (KeyValuePair<int, int> kv in cardMap)
                        {
                            //代表着三牌的值
                            if (kv.Value == 3)
                            {
                                triples.Add(kv.Key);
                            }
                            //代表着对牌的值
                            if (kv.Value == 2)
                            {
                                pairs.Add(kv.Key);
                                pairAsTriples.Add(kv.Key);
                            }
                        }
                        // 连对 5对牌
                        if (pairAsTriples.Count == 5)
                        {
                            var startValue = pairAsTriples.First();
                            var endValue = pairAsTriples.Last();
                            if (endValue - startValue == 4 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                        // 飞机带对牌
                        if (triples.Count == 2 && pairs.Count == 2)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 1 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_Two, startValue, endValue, pairs);
                            }
                        }
                    }
                    break;
                case 12:
                    {
                        // Twelve cards: six consecutive pairs are tried first. A quad counts as a
                        // triple and adds one card to singles, and each pair adds two singles;
                        // CheckTripleChainExtra then trims triples beyond three before the chain
                        // tests.
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var pairs = new List<int>();
                        var triples = new List<int>();
                        var singles = new List<int>();
                        foreach (KeyValuePair<int, int> kv in cardMap)
                        {
                            if (kv.Value == 3)
                            {
                                triples.Add(kv.Key);
                            }
                            else if (kv.Value == 4)
                            {
                                triples.Add(kv.Key);
                                singles.Add(kv.Key);
                            }
                            else if (kv.Value == 1)
                            {
                                singles.Add(kv.Key);
                            }
                            else if (kv.Value == 2)
                            {
                                pairs.Add(kv.Key);
                                singles.Add(kv.Key);
                                singles.Add(kv.Key);
                            }
                        }
                        // 连对 6对牌
                        if (pairs.Count == 6)
                        {
                            var startValue = pairs.First();
                            var endValue = pairs.Last();
                            if (endValue - startValue == 5 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                        //整理三牌角
                        CheckTripleChainExtra(triples, singles, 3);
                        // 飞机不带
                        if (triples.Count == 4)
                        {
                            // Four adjacent triples with no wings: 3..6 passes because 6 - 3 is 3.
                            // The trim step leaves four triples untouched when both ends are
                            // adjacent to their neighbours and no wing card exists.
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 3 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_Zero, startValue, endValue);
                            }
                        }
                        //飞机带单牌
                        if (triples.Count == 3 && singles.Count == 3)
                        {
                            // Three adjacent triples with three wing cards, for example the result
                            // of splitting a stray fourth triple into wings in the trim step.
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 2 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_One, startValue, endValue, singles);
                            }
                        }
                    }
                    break;
                case 14:
                    {
                        // Fourteen cards only match seven consecutive pairs; ranks held other than
                        // twice are not collected, so the pair count falls short and the hand is
                        // Invalid.
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var pairs = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 2)
                            {
                                pairs.Add(kv.Key);
                            }
                        }
                        // 连对 7对牌
                        if (pairs.Count == 7)
                        {
                            var startValue = pairs.First();
                            var endValue = pairs.Last();
                            if (endValue - startValue == 6 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                    }
                    break;
                case 15:
                    {
                        // Fifteen cards: five adjacent triples, or three adjacent triples with
                        // three pairs; each pair rank is stored once, as Triple_Chain_Two expects.
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var triples = new List<int>();
                        var pairs = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 3)
                            {
                                triples.Add(kv.Key);
                            }
                            if (kv.Value == 2)
                            {
                                pairs.Add(kv.Key);
                            }
                        }
                        // 飞机不带
                        if (triples.Count == 5)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 4 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_Zero, startValue, endValue);
                            }
                        }
                        //飞机带对牌
                        if (triples.Count == 3 && pairs.Count == 3)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 2 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_Two, startValue, endValue, pairs);
                            }
                        }
                    }
                    break;
                case 16:
                    {
                        // Sixteen cards: each pair is split into two wing cards,
                        // CheckTripleChainExtra trims the triples to four when a fifth exists, and
                        // then either four triples with four wings or eight consecutive pairs are
                        // accepted.
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var triples = new List<int>();
                        var singles = new List<int>();
                        var pairs = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 3)
                            {
                                triples.Add(kv.Key);
                            }
                            if (kv.Value == 2)
                            {
                                pairs.Add(kv.Key);
                                singles.Add(kv.Key);
                                singles.Add(kv.Key);
                            }
                            if (kv.Value == 1)
                            {
                                singles.Add(kv.Key);
                            }
                        }
                        // 整理三牌角
                        CheckTripleChainExtra(triples, singles, 4);
                        // 飞机带单牌
                        if (triples.Count == 4 && singles.Count == 4)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 3 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_One, startValue, endValue, singles);
                            }
                        }
                        // 连对 8对牌
                        if (pairs.Count == 8)
                        {
                            var startValue = pairs.First();
                            var endValue = pairs.Last();
                            if (endValue - startValue == 7 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                    }
                    break;
                case 18:
                    {
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var pairs = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 2)
                            {
                                pairs.Add(kv.Key);
                            }
                        }
                        // 连对 9对牌
                        if (pairs.Count == 9)
                        {
                            var startValue = pairs.First();
                            var endValue = pairs.Last();
                            if (endValue - startValue == 8 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                    }
                    break;
                case 20:
                    {
                        // Twenty cards: five triples with five wings after trimming, four triples
                        // with four pairs, or ten consecutive pairs, tried in that order.
                        var cardMap = CardStyle.cardCountMap(cardIndex);
                        var triples = new List<int>();
                        var pairs = new List<int>();
                        var singles = new List<int>();
                        foreach (var kv in cardMap)
                        {
                            if (kv.Value == 3)
                            {
                                triples.Add(kv.Key);
                            }
                            if (kv.Value == 2)
                            {
                                pairs.Add(kv.Key);
                                singles.Add(kv.Key);
                                singles.Add(kv.Key);
                            }
                            if (kv.Value == 1)
                            {
                                singles.Add(kv.Key);
                            }
                        }
                        // 整理三牌角
                        CheckTripleChainExtra(triples, singles, 5);
                        // 飞机带单牌
                        if (triples.Count == 5 && singles.Count == 5)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 4 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_One, startValue, endValue, singles);
                            }
                        }
                        // The trim step only acts on more than five triples, so four triples reach
                        // this test unchanged, and their pairs are listed once each.
                        if (triples.Count == 4 && pairs.Count == 4)
                        {
                            var startValue = triples.First();
                            var endValue = triples.Last();
                            if (endValue - startValue == 3 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Triple_Chain_Two, startValue, endValue, pairs);
                            }
                        }
                        // 连对 10对牌
                        if (pairs.Count == 10)
                        {
                            var startValue = pairs.First();
                            var endValue = pairs.Last();
                            if (endValue - startValue == 9 && endValue != 12)
                            {
                                return new CardStyle(ECardStyle.Double_Chain, startValue, endValue);
                            }
                        }
                    }
                    break;
            }
            // Any unmatched shape, including totals without a case, ends as the shared Invalid
            // instance.
            return Invalid;
        }
        /// <summary>
        /// 从牌与牌之间的差值得到牌型（单顺的情况）
        /// </summary>
        public static CardStyle CheckIfLaiziSingleChain(List<int> cardCount, List<int> cards, ref int laiZi)
        {
            // cardCount holds per-index counts of the remaining cards and cards those cards, so
            // the window of searchLen ranks is one longer than the cards held. It starts at the
            // lowest index held once. Example: remaining indices 3, 4, 6, 7 give window 3..7 with
            // four singles and an empty slot at 5, so laiZi becomes 5 and Single_Chain 3..7 is
            // returned.
            int searchStart = cardCount.FindIndex(x => x == 1);
            int searchLen = cards.Count + 1;
            int searchEnd = searchStart + searchLen - 1;
            // Example: held indices 8, 9, 10, 11 would give window 8..12; moving it to 7..11 keeps
            // it within range and finds the empty slot at 7.
            if (searchStart == 8) { searchStart = 7; searchEnd--; }
            if (searchStart >= 0 && searchStart <= 7 && searchEnd <= 11)
            {
                int singleCount = 0;
                for (int i = searchStart; i < searchStart + searchLen; i++)
                {
                    if (cardCount[i] == 1)
                    { singleCount++; }
                    // Each empty slot overwrites laiZi, so the last gap wins, and laiZi is written
                    // even when the window then fails and Invalid is returned.
                    if (cardCount[i] == 0)
                    { laiZi = i; }
                }
                // Exactly one slot may lack a single: any pair, any card outside the window or a
                // second gap lowers the count below searchLen - 1.
                if (singleCount == searchLen - 1)
                { return SingleChainStyle(searchStart, searchStart + searchLen - 1); }
            }
            return Invalid;
        }

        /// <summary>
        /// The caller only calls this for an even total, so cards.Count is odd and (cards.Count +
        /// 1) / 2 is the exact number of ranks. The window starts at the lowest index held once or
        /// twice and must end by 11. Example: remaining 3, 3, 4, 5, 5 give window 3..5 with two
        /// pairs and a single at 4, so laiZi becomes 4 and Double_Chain 3..5 is returned.
        /// </summary>
        public static CardStyle CheckIfLaiziDoubleChain(List<int> cardCount, List<int> cards, ref int laiZi)
        {
            int searchStart = cardCount.FindIndex(x => x == 1 || x == 2);
            int searchLen = (cards.Count + 1) / 2;
            int searchEnd = searchStart + searchLen - 1;
            if (searchStart >= 0 && searchStart <= 9 && searchEnd <= 11)
            {
                int doubleCount = 0;
                int singleCount = 0;
                for (int i = searchStart; i < searchStart + searchLen; i++)
                {
                    if (cardCount[i] == 2)
                    { doubleCount++; }
                    if (cardCount[i] == 1)
                    { laiZi = i; singleCount++; }
                }
                // The single must lie in the window, so no real card is left outside the chain.
                if (doubleCount == searchLen - 1 && singleCount == 1)
                { return DoubleChainStyle(searchStart, searchStart + searchLen - 1); }
            }
            return Invalid;
        }

        /// <summary>
        /// Checks whether the remaining cards plus the removed one form a run of triples with no
        /// wings; the caller uses it for totals divisible by three.
        /// </summary>
        public static CardStyle CheckIfLaiziTripleChainZero(List<int> cardCount, List<int> cards, ref int laiZi)
        {
            // The window length is (real cards + 1) / 3. One rank may hold only 2 cards, and the
            // wild card completes it. That rank is counted as a triple; a second one is not allowed.
            int searchStart = cardCount.FindIndex(x => x == 2 || x == 3);
            int searchLen = (cards.Count + 1) / 3;
            int searchEnd = searchStart + searchLen - 1;
            if (searchStart >= 0 && searchStart <= 10 && searchEnd <= 11)
            {
                int tripleCount = 0;
                int pairCount = 0;
                for (int i = searchStart; i < searchStart + searchLen; i++)
                {
                    if (cardCount[i] == 3)
                    { tripleCount++; }
                    if (cardCount[i] == 2)
                    {
                        laiZi = i;
                        tripleCount++;
                        pairCount++;
                    }
                }
                // Example: remaining 5, 5, 5, 6, 6, 7, 7, 7 give searchLen 3 and window 5..7 with
                // two full triples and a pair at 6, so laiZi becomes 6 and Triple_Chain_Zero 5..7
                // is returned. A single inside the window, or two pairs, leaves the counts unmet.
                if (tripleCount == searchLen && pairCount == 1)
                { return TripleChainZeroStyle(searchStart, searchStart + searchLen - 1); }
            }
            return Invalid;
        }

        public static CardStyle CheckIfLaiziTripleChainOne(List<int> cardCount, List<int> cards, ref int laiZi)
        {
            // Works on a copy of cards, so removing chain ranks below leaves the caller's list
            // intact. chainLen is (remaining + 1) / 4; seven remaining cards give a chain of two.
            List<int> retCards = new List<int>(cards.ToArray());
            int chainLen = (retCards.Count + 1) / 4;
            int searchStart = -1;
            // Tries each candidate start in ascending order, moving past starts whose window fails
            // its counts; once FindIndex finds no further candidate or the window would pass index
            // 11, the else branch returns Invalid.
            while (searchStart <= 10)
            {
                searchStart = cardCount.FindIndex(searchStart + 1, x => x == 2 || x == 3 || x == 4);
                int searchEnd = searchStart + chainLen - 1;
                if (searchStart >= 0 && searchStart <= 10 && searchEnd <= 11)
                {
                    int tripleCount = 0;
                    List<int> pairs = new List<int>();
                    List<int> boom = new List<int>();
                    for (int i = searchStart; i < searchStart + chainLen; i++)
                    {
                        if (cardCount[i] == 3)
                        { tripleCount++; }
                        if (cardCount[i] == 2)
                        { pairs.Add(i); }
                        if (cardCount[i] == 4)
                        {
                            // Four of a kind counts as a triple. The chain's ranks are removed
                            // below, and its fourth card is added back to the extras as a wing.
                            tripleCount++;
                            boom.Add(i);
                        }
                    }
                    // 例如 JJJQQQ1122  54443333 55542234
                    if (tripleCount == chainLen)
                    {
                        // 把牌从列表中移除
                        retCards.RemoveAll(x =>
                        {
                            // Every remaining card whose index falls inside the chain window is
                            // removed, quad cards included; the fourth cards of quads return as
                            // wings through boom.
                            int index = HandCardsFlag.CardValueToIndex(x);
                            return (index >= searchStart && index < searchStart + chainLen);
                        });
                        // With the chain already complete from real cards, laiZi is set to 12, and
                        // Extra holds the leftover real cards plus one entry per quad in the
                        // window.
                        laiZi = 12;
                        List<int> extra = new List<int>();
                        foreach (var ret in retCards)
                        {
                            extra.Add(HandCardsFlag.CardValueToIndex(ret));
                        }
                        extra.AddRange(boom);
                        return TripleChainOneStyle(searchStart, searchStart + chainLen - 1, extra);
                    }
                    else if (tripleCount == (chainLen - 1) && pairs.Count == 1)
                    {
                        // One window rank holds a pair that the removed card completes. Example:
                        // remaining 5, 5, 5, 6, 6, 9, 10 give chainLen 2 and window 5..6; after
                        // removing the 5s and 6s Extra is [9, 10], laiZi is 6, and the result is
                        // Triple_Chain_One 5..6.
                        retCards.RemoveAll(x =>
                        {
                            int index = HandCardsFlag.CardValueToIndex(x);
                            return (index >= searchStart && index < searchStart + chainLen);
                        });
                        List<int> extra = new List<int>();
                        foreach (var ret in retCards)
                        {
                            extra.Add(HandCardsFlag.CardValueToIndex(ret));
                        }
                        extra.AddRange(boom);
                        laiZi = pairs[0];
                        return TripleChainOneStyle(searchStart, searchStart + chainLen - 1, extra);
                    }
                }
                else return Invalid;
            }
            return Invalid;
        }

        public static CardStyle CheckIfLaiziTripleChainTwo(List<int> cardCount, List<int> cards, ref int laiZi)
        {
            // chainLen is (remaining + 1) / 5; nine remaining cards give a chain of two. Unlike
            // the single-wing check, a rank held four times cannot start or fill the window here.
            int chainLen = (cards.Count + 1) / 5;
            int searchStart = -1;
            while (searchStart <= 10)
            {
                searchStart = cardCount.FindIndex(searchStart + 1, x => x == 2 || x == 3);
                int searchEnd = searchStart + chainLen - 1;
                if (searchStart >= 0 && searchStart <= 10 && searchEnd <= 11)
                {
                    int tripleCount = 0;
                    List<int> pairs = new List<int>();
                    for (int i = searchStart; i < searchStart + chainLen; i++)
                    {
                        if (cardCount[i] == 3)
                        { tripleCount++; }
                        if (cardCount[i] == 2)
                        { pairs.Add(i); }
                    }
                    // 四张牌转换为两个对牌 4433334455 555544445577
                    if (tripleCount == chainLen && pairs.Count == 0)
                    {
                        // Branch for a window made of full triples, where the removed card must
                        // complete a pair outside it. Ranks outside the window are sorted by
                        // count: 1 gives a single, 2 a pair, 3 a single plus a pair, 4 two pairs.
                        List<int> extraSingle = new List<int>();
                        List<int> extraPair = new List<int>();
                        List<int> curCardCounts = GetCardCount(cards);
                        for (int i = 0; i < curCardCounts.Count; i++)
                        {
                            if (i >= searchStart && i < searchStart + chainLen)
                            { continue; }
                            if (curCardCounts[i] == 1)
                            { extraSingle.Add(i); }
                            if (curCardCounts[i] == 2)
                            { extraPair.Add(i); }
                            if (curCardCounts[i] == 3)
                            { extraSingle.Add(i); extraPair.Add(i); }
                            if (curCardCounts[i] == 4)
                            { extraPair.Add(i); extraPair.Add(i); }
                        }
                        // Full triples with exactly one lone single: the wild card pairs that
                        // single. Each pair is kept, so a rank that gives two pairs is listed twice.
                        if (extraSingle.Count == 1 && extraPair.Count == chainLen - 1)
                        {
                            // Example: remaining 5, 5, 5, 6, 6, 6, 9, 9, 11 give window 5..6, pair
                            // 9 and single 11, so laiZi becomes 11 and Extra is [11, 9].
                            laiZi = extraSingle[0];
                            return TripleChainTwoStyle(searchStart, searchStart + chainLen - 1, extraSingle.Concat(extraPair).ToList());
                        }
                    }
                    // 例如 9910 99 55 44737877  44555537
                    else if (tripleCount == (chainLen - 1) && pairs.Count == 1)
                    {
                        // 先按原来的牌类型处理
                        List<int> extra = new List<int>();
                        // Branch for one pair inside the window, which the removed card completes
                        // into a triple. Wings must come from ranks outside held twice or four
                        // times, so any single or triple outside makes the length test fail.
                        // Example: remaining 5, 5, 5, 6, 6, 9, 9, 11, 11 give Extra [9, 11] and
                        // laiZi 6.
                        List<int> curCardCounts = GetCardCount(cards);
                        for (int i = 0; i < curCardCounts.Count; i++)
                        {
                            if (i >= searchStart && i < searchStart + chainLen)
                            { continue; }
                            if (curCardCounts[i] == 2)
                            { extra.Add(i); }
                            if (curCardCounts[i] == 4)
                            { extra.Add(i); extra.Add(i); }
                        }
                        if (extra.Count == chainLen)
                        {
                            laiZi = pairs[0];
                            return TripleChainTwoStyle(searchStart, searchStart + chainLen - 1, extra);
                        }
                    }
                }
                else return Invalid;
            }
            return Invalid;
        }
        /// <summary>
        /// 从牌点数到牌的出现次数
        /// </summary>
        public static List<int> GetCardCount(List<int> cards)
        {
            // Returns a 15-slot count list indexed by rank index. Example: values 1 and 2 plus two
            // cards that CardValueToIndex maps to 4 give slot 4 = 2, slot 13 = 1, slot 14 = 1 and
            // zero elsewhere. Values 1 and 2 never go through CardValueToIndex.
            List<int> cardCount = new List<int>(new int[CARD_VALUE_LEN]);
            foreach (int card in cards)
            { //return {index:count}
                if (card == CARD_SMALL_JOKER) //01 代表小王
                {
                    cardCount[13]++;
                }
                else if (card == CARD_LARGE_JOKER)//02 代表大王
                {
                    cardCount[14]++;
                }
                else
                {
                    int index = HandCardsFlag.CardValueToIndex(card);
                    cardCount[index]++;
                }
            }
            return cardCount;
        }
        /// <summary>
        /// 根据牌的点数列表和默认的类型（主要用于癞子）获取牌型
        /// </summary>
        /// <param name="cards">牌的点数列表（含癞子）</param>
        /// <param name="laiZiIndex">被当作癞子的点数</param>
        /// <param name="style">默认的牌型</param>
        /// <returns></returns>
        public static CardStyle FromCardsValueWithLaizi(List<int> cards, ref int laiZiIndex, ECardStyle style)
        {
            // ret starts as the shared Invalid, and every matched path jumps to lb_return, where
            // laiZiIndex is converted before returning. cardCount is the total including the card
            // removed just below, so the helpers' (cards.Count + 1) formulas restore it.
            CardStyle ret = Invalid;
            int cardCount = cards.Count;
            // The first value of 80 or more is the one taken out, and the rest are matched as they
            // are. This edits the caller's list; if no value reaches 80, FindIndex returns -1 and
            // RemoveAt throws ArgumentOutOfRangeException.
            int laiziIndex = cards.FindIndex(x => x >= 80);  //癞子牌的位置
            //删除掉所有癞子
            cards.RemoveAt(laiziIndex);
            List<int> cardCounts = CardStyle.GetCardCount(cards);
            if (cardCount >= 5)
            {
                // The single straight is tried first for five or more cards; for five cards it
                // wins over the Triple_Two forms handled in the switch.
                ret = CheckIfLaiziSingleChain(cardCounts, cards, ref laiZiIndex);
                if (ret.Valid())
                { goto lb_return; }
            }
            if (cardCount > 5) //大于五张牌 
            {
                // Only even totals can be pair chains, so odd totals skip the call.
                if (cardCount % 2 == 0)
                {
                    ret = CheckIfLaiziDoubleChain(cardCounts, cards, ref laiZiIndex);
                    if (ret.Valid())
                    { goto lb_return; }
                }
                // The style argument only steers six- and eight-card totals. A six-card hand is
                // tried as four with two singles unless Triple_Chain_Zero is asked for, in which
                // case it falls through to the run-of-triples test below; likewise
                // Triple_Chain_One keeps an eight-card hand away from the four-with-two-pairs
                // forms.
                if (style != ECardStyle.Triple_Chain_Zero && cardCount == 6) //6 3+3
                {
                    int index = cardCounts.FindIndex(x => x == 4);
                    if (index >= 0)
                    {
                        // A real quad plus one lone card: the removed card matches that lone rank.
                        // Example: 7, 7, 7, 7, 9 gives Quad_Single 7 with Extra [9, 9] and
                        // laiZiIndex 9.
                        laiZiIndex = cardCounts.FindIndex(x => x == 1); //癞子当作1
                        if (laiZiIndex >= 0)
                        {
                            ret = CardStyle.QuadSingleStyle(index, new List<int> { laiZiIndex, laiZiIndex });
                            goto lb_return;
                        }
                    }
                    index = cardCounts.FindIndex(x => x == 3);
                    // Otherwise a real triple is completed to four by the removed card. The
                    // attachments are then either a pair, listed twice, or the two lone cards,
                    // taken as the lowest and the highest single index.
                    laiZiIndex = index; //癞子当作3
                    if (index >= 0)
                    {
                        int dex1 = cardCounts.FindIndex(x => x == 2);
                        if (dex1 >= 0)
                        {
                            ret = CardStyle.QuadSingleStyle(index, new List<int> { dex1, dex1 }); //癞子当作2
                            goto lb_return;
                        }
                        int dex2 = cardCounts.FindIndex(x => x == 1);
                        int dex3 = cardCounts.FindLastIndex(x => x == 1); //找到最后一个1
                        if (dex2 >= 0 && dex3 >= 0)
                        {
                            ret = CardStyle.QuadSingleStyle(index, new List<int> { dex2, dex3 }); //癞子当作2
                            goto lb_return;
                        }
                    }
                }
                else if (style != ECardStyle.Triple_Chain_One && cardCount == 8) //8
                {
                    // Eight-card forms: a real quad plus a pair and a lone card, where the removed
                    // card pairs the lone one, or a real triple completed to four plus two
                    // different pairs. Both attempts run; the second sets laiZiIndex whenever a
                    // triple exists and replaces ret when it also finds two pairs, and the jump
                    // happens only if the final ret is valid.
                    int index = cardCounts.FindIndex(x => x == 4);
                    if (index >= 0)
                    {
                        laiZiIndex = cardCounts.FindIndex(x => x == 1);
                        int dex2 = cardCounts.FindIndex(x => x == 2);
                        if (laiZiIndex >= 0 && dex2 >= 0)
                        {
                            ret = CardStyle.QuadDoubleStyle(index, new List<int> { laiZiIndex, dex2 }); //癞子当作2
                        }
                    }
                    index = cardCounts.FindIndex(x => x == 3);
                    if (index >= 0)
                    {
                        laiZiIndex = index; //癞子当作3
                        int dex1 = cardCounts.FindIndex(x => x == 2);
                        int dex2 = cardCounts.FindLastIndex(x => x == 2);
                        if (dex1 >= 0 && dex2 > dex1)
                        {
                            ret = CardStyle.QuadDoubleStyle(index, new List<int> { dex1, dex2 }); //癞子当作2
                        }
                    }
                    if (ret.Valid())
                    { goto lb_return; }
                }
                else if (cardCount % 3 == 0) //飞机不带
                {
                    // Reached for totals divisible by three, except a six-card total whose style
                    // is not Triple_Chain_Zero.
                    ret = CheckIfLaiziTripleChainZero(cardCounts, cards, ref laiZiIndex);
                    if (ret.Valid())
                    { goto lb_return; }
                }
                //飞机带单牌
                if (cardCount % 4 == 0)
                {
                    // Not chained by else to the branches above, so eight-card totals reach it
                    // whether or not the quad forms were tried, and twelve- or twenty-card totals
                    // reach it after the earlier tests fail.
                    ret = CheckIfLaiziTripleChainOne(cardCounts, cards, ref laiZiIndex);
                    if (ret.Valid())
                    { goto lb_return; }
                }
                //飞机带对牌
                if (cardCount % 5 == 0)
                {
                    // Ten-, fifteen- and twenty-card totals end up here when nothing earlier
                    // matched.
                    ret = CheckIfLaiziTripleChainTwo(cardCounts, cards, ref laiZiIndex);
                    if (ret.Valid())
                    { goto lb_return; }
                }
            }
            // Only totals up to five have cases; larger totals that matched nothing fall through
            // with ret still Invalid. One card has no form and leaves ret as Invalid.
            switch (cardCount)
            {
                case 1:
                    break;
                case 2:
                    {
                        // With a joker as the only real card the pair becomes JokerBoom.
                        // laiZiIndex is set above 100 so that lb_return subtracts 20 instead of
                        // calling the converter: 102 becomes 82 and 101 becomes 81.
                        if (cardCounts[13] == 1)
                        {
                            laiZiIndex = 102; //癞子当作2 //是大王
                            ret = CardStyle.JokerBoom;
                        }
                        else if (cardCounts[14] == 1)
                        {
                            laiZiIndex = 101; //癞子当作1 //是小王
                            ret = CardStyle.JokerBoom;
                        }
                        else
                        {
                            // Otherwise the removed card matches the one real card's rank, giving
                            // a pair.
                            laiZiIndex = cardCounts.FindIndex(x => x == 1);
                            if (laiZiIndex >= 0)
                            {
                                ret = CardStyle.DoubleStyle(laiZiIndex); // 癞子转成两个一样的牌
                            }
                        }
                    } break;
                case 3:
                    {
                        // A real pair plus the removed card forms a plain triple; two different
                        // real cards leave ret Invalid.
                        laiZiIndex = cardCounts.FindIndex(x => x == 2);
                        if (laiZiIndex >= 0)
                        {
                            ret = CardStyle.TripleZeroStyle(laiZiIndex);
                        }
                    } break;
                case 4:
                    {
                        // A real triple becomes a Boom with the removed card as its fourth.
                        // Otherwise a real pair is completed to a triple and the remaining lone
                        // rank is its single; with no pair, ret stays Invalid.
                        int index = cardCounts.FindIndex(x => x == 3);
                        if (index >= 0)
                        {
                            laiZiIndex = index;
                            ret = CardStyle.BoomStyle(laiZiIndex);
                            goto lb_return;
                        }
                        else
                        {
                            int dex1 = cardCounts.FindIndex(x => x == 2);
                            int dex2 = cardCounts.FindIndex(x => x == 1);
                            List<int> extra = new List<int> { dex2 };
                            laiZiIndex = dex1; //癞子当作2
                            if (laiZiIndex >= 0)
                            {
                                ret = CardStyle.TripleOneStyle(laiZiIndex, extra);
                            }
                        }
                    }
                    break;
                case 5:
                    {
                        // A real triple with a lone card: the removed card pairs the lone card.
                        // Example: 7, 7, 7, 9 gives Triple_Two 7 with Extra [9] and laiZiIndex 9.
                        int dex1 = cardCounts.FindIndex(x => x == 3);
                        int dex2;
                        if (dex1 >= 0)
                        {
                            dex2 = cardCounts.FindIndex(x => x == 1); //单2变3 检测到有单牌 都是3*2来的
                            laiZiIndex = dex2; //癞子当作1
                            if (laiZiIndex >= 0)
                            {
                                ret = CardStyle.TripleTwoStyle(dex1, new List<int> { laiZiIndex });
                                goto lb_return;
                            }
                        }
                        else
                        {
                            // Two real pairs: the higher pair becomes the triple with the removed
                            // card, and the lower pair is the attachment. Example: 4, 4, 9, 9
                            // gives Triple_Two 9 with Extra [4] and laiZiIndex 9.
                            dex1 = cardCounts.FindIndex(x => x == 2);
                            dex2 = cardCounts.FindLastIndex(x => x == 2);
                            if (dex1 >= 0 && dex2 > dex1)
                            {
                                laiZiIndex = dex2;
                                ret = CardStyle.TripleTwoStyle(dex2, new List<int> { dex1 });
                            }
                        }
                    }
                    break;
            }
        // Every path ends here. Values above 100, set only for the joker pair, drop by 20; all
        // other values, including the caller's original value when nothing assigned it, go through
        // HandCardsFlag.CardColorIndexToValue with 4 as its first argument.
        lb_return:
            if (laiZiIndex > 100)
            {
                laiZiIndex -= 20;
            }
            else
            {
                laiZiIndex = HandCardsFlag.CardColorIndexToValue(4, laiZiIndex);
            }
            return ret;
        }
        /// <summary>
        /// 比较两个牌型 自身大 则返回 1 相等返回 0 小返回 -1
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public int Compare(CardStyle style)
        {
            // Returns 1, 0 or -1. A Boom beats any non-Boom either way round; between two Booms or
            // two non-Booms only the same style is ordered, and every style mismatch gives 0, as
            // do chains of different lengths. So 0 means either equal or not comparable, and the
            // result alone does not tell which.
            bool isSelfBoom = this.Style == ECardStyle.Boom;
            bool isOtherBoom = style.Style == ECardStyle.Boom; //如果另一个牌型是炸弹
            // Same style and same range count as equal before any Boom check, so two Booms of one
            // rank give 0.
            if (Style == style.Style && StartValue == style.StartValue && EndValue == style.EndValue)
            {
                return 0;
            }
            if (isSelfBoom == isOtherBoom) //如果自己和另一个对象都是或都不是炸弹
            {
                if (this.Style == style.Style)//如果自己和另一个对象牌型一样 根据牌型来比较
                {
                    switch (Style)
                    {
                        case ECardStyle.Single:
                        case ECardStyle.Double:
                        case ECardStyle.Triple_Zero:
                        case ECardStyle.Boom:
                        case ECardStyle.Triple_One:
                        case ECardStyle.Triple_Two:
                        case ECardStyle.Quad_Single:
                        case ECardStyle.Quad_Double:
                            // Fixed-size styles are ordered by StartValue alone; attachments in
                            // Extra never affect the result.
                            if (StartValue > style.StartValue)
                            {
                                return 1;
                            }
                            else
                            {
                                return -1;
                            }

                        case ECardStyle.Single_Chain:
                        case ECardStyle.Triple_Chain_Zero:
                        case ECardStyle.Triple_Chain_One:
                        case ECardStyle.Triple_Chain_Two:
                        case ECardStyle.Double_Chain:
                            // Chains must span the same number of ranks, and then the lower start
                            // loses. Example: Single_Chain 3..7 against 4..8 gives -1, while 3..7
                            // against 3..8 gives 0.
                            if (EndValue - StartValue == style.EndValue - style.StartValue)
                            {
                                if (StartValue > style.StartValue)
                                {
                                    return 1;
                                }
                                else
                                {
                                    return -1;
                                }
                            }
                            return 0;
                    }
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            else if (isSelfBoom)
            {
                // Only one side is a Boom here, so the Boom wins.
                return 1;
            }
            else if (isOtherBoom)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// 计算 该 牌型出现的次数 
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <returns></returns>
        private static Dictionary<int, int> cardCountMap(List<int> cardIndex)
        {
            // Counts how often each index appears, inserting keys in the order they are first met,
            // which after FromCardsValue's sort is ascending. Example: 3, 3, 5, 5, 5 gives {3: 2,
            // 5: 3}.
            Dictionary<int, int> ret = new Dictionary<int, int>();
            foreach (int index in cardIndex)
            {
                int result;
                if (ret.TryGetValue(index, out result))
                {
                    ret[index] = result + 1;
                }
                else
                {
                    ret.Add(index, 1);
                }
            }
            return ret;
        }
        /// <summary>
        /// 返回牌型的长度
        /// </summary>
        /// <returns></returns>
        public int Length()
        {
            // Number of ranks in the range: 1 for single-rank styles, 5 for Single_Chain 3..7. It
            // is not the number of cards, which GetCardsCount gives.
            return EndValue - StartValue + 1;
        }  //返回牌型的长度
        /// <summary>
        /// 判断是否为有效牌型
        /// </summary>
        /// <returns></returns>
        public bool Valid()
        {
            // Only the style decides validity; the range and Extra are not checked.
            return Style != ECardStyle.Invalid;
        } //判断是否为有效牌型

        /// <summary>
        ///   <para>chuan指 得到 该 牌型占 多少张牌（扑克牌中）</para>
        /// </summary>
        /// <returns>
        ///   <para>该牌型占用的扑克牌的数量</para>
        /// </returns>
        public int GetCardsCount()
        {
            // Card count per style from the range and multiplicity alone, without reading Extra.
            // Chains multiply the number of ranks by the cards per rank: Triple_Chain_Two 5..6
            // gives 2 × 5 = 10. Styles not listed, Invalid included, give 0.
            switch (Style)
            {
                case ECardStyle.Single:
                    return 1;
                case ECardStyle.Double:
                    return 2;
                case ECardStyle.Boom:
                    // The joker bomb holds two cards; any other bomb holds four.
                    if (StartValue == CardIndex_JokerBoom)
                        return 2;
                    else return 4;
                case ECardStyle.Quad_Single:
                    return 6;
                case ECardStyle.Quad_Double:
                    return 8;
                case ECardStyle.Triple_Zero:
                    return 3;
                case ECardStyle.Triple_One:
                    return 4;
                case ECardStyle.Triple_Two:
                    return 5;
                case ECardStyle.Double_Chain:
                    return (EndValue - StartValue + 1) * 2;
                case ECardStyle.Triple_Chain_Zero:
                    return (EndValue - StartValue + 1) * 3;
                case ECardStyle.Triple_Chain_One:
                    return (EndValue - StartValue + 1) * 4;
                case ECardStyle.Triple_Chain_Two:
                    return (EndValue - StartValue + 1) * 5;
                case ECardStyle.Single_Chain:
                    return EndValue - StartValue + 1;
                default:
                    return 0;
            }
        }

    }
}
