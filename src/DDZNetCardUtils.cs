/*
 * Converts touch gestures and card values into the cards to raise, suggests plays, and checks
 * outgoing plays, leaving the game rules to HandCards and CardStyle. Hints, GetMaxCardsVal, Forsee
 * and Swipe drop the first wildcard value (80 or above) from the hand and build a HandCards from
 * the rest before asking for matching cards. OperationCards turns position/value pairs into
 * CardPos lists for Swipe. Swipe classifies the gesture into the shared CurrentSwipeOp and
 * dispatches to Reset, SwipeUpDown, ClickUp or ReSwipeUp. A style that is one card short can be
 * completed with the wildcard.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DDZCSharpTips;

public class DDZNetCardUtils {
    /// <summary>
    /// Equality looks only at Pos, so Contains and Except in the gesture code match cards by
    /// position, and equal values at different positions stay distinct.
    /// </summary>
    public struct CardPos {
        public int Pos;
        public int Value;
        public CardPos(int pos, int value) {
            Pos = pos;
            Value = value;
        }
        public override bool Equals(object obj) {
            CardPos temp = (CardPos)obj;
            return this.Pos == temp.Pos;
        }
        public override int GetHashCode() {
            var hashCode = 948161019;
            hashCode += hashCode * -1521134295 + Pos.GetHashCode();
            hashCode += hashCode * -34295 + Value.GetHashCode();
            return hashCode;
        }
    }

    /// <summary>
    /// Invalid means not yet classified; Swipe replaces it with SwipeUpDown before dispatching.
    /// </summary>
    public enum SwipeOp {
        Invalid,
        SwipeUpDown, ClickUp, ClickDown, Reset, ReSwipeUp
    }
    /// <summary>
    /// Shared static state: each Swipe call with a non-empty gesture copies CurrentSwipeOp into
    /// LastSwipeOp and then reclassifies.
    /// </summary>
    public static SwipeOp LastSwipeOp, CurrentSwipeOp;

    public static List<int> ToCardValueList(List<CardPos> input) {
        List<int> output = new List<int>();
        foreach (CardPos item in input) {
            output.Add(item.Value);
        }
        return output;
    }

    /// <summary>
    /// Values of 80 or above count as the wildcard; FindIndex finds only the first one, so at most
    /// one is removed per call.
    /// </summary>
    static System.Predicate<int> Laizi = (x) => { return x >= 80; };
    /// <summary>
    /// With no previous play, takes the largest style among the non-wildcard values and keeps it
    /// only if GetExceedCountByStyle reports at most 2. When responding, a Boom is kept as given;
    /// otherwise ForseeStyle picks a style that answers the previous play. Matching cards come from
    /// the full hand, and on any miss the input list is returned unchanged.
    /// </summary>
    public static List<int> ReSwipeUp(DDZCSharpTips.CardStyle preCardStyle,
        DDZCSharpTips.HandCards handCards, List<int> allSelectedValues, bool hasLaizi) {
        // The copy loses its wildcard for style detection, while allSelectedValues, wildcard
        // included, still goes to FromCardsValue and GetCardsByStyle.
        var allSelectedVals = new List<int>(allSelectedValues.ToArray());
        int laiziIndex = allSelectedVals.FindIndex((x) => { return x >= 80; });
        if (laiziIndex > -1)
            allSelectedVals.RemoveAt(laiziIndex);

        DDZCSharpTips.HandCards newHandCards = new DDZCSharpTips.HandCards(allSelectedVals, true);
        if (preCardStyle.Style == ECardStyle.Invalid) {
            var usableMaxStyle = newHandCards.GetMaxCountStyle(hasLaizi);
            if (usableMaxStyle.Style != ECardStyle.Invalid) {
                Debug.LogWarning(usableMaxStyle);
                int exceedCount = newHandCards.GetExceedCountByStyle(usableMaxStyle);
                Debug.LogWarning("exceedCount="+exceedCount);
                if (exceedCount <= 2)
                {
                    var ret = handCards.GetCardsByStyle(usableMaxStyle, allSelectedValues);
                    if (ret.Count > 0) return FillLaiZi(usableMaxStyle, ret, hasLaizi);
                }
            }
        }
        else {
            var newStyle = CardStyle.FromCardsValue(allSelectedValues);
            if (newStyle.Style == ECardStyle.Boom) {
                return allSelectedValues;
            }
            DDZCSharpTips.CardStyle style = handCards.ForseeStyle(preCardStyle, allSelectedValues.ToArray(), hasLaizi);

            var ret = handCards.GetCardsByStyle(style, allSelectedValues);
            if (ret.Count > 0) return FillLaiZi(style, ret, hasLaizi);
        }

        return allSelectedValues;
    }

    /// <summary>
    /// CompleteClickStyle derives a style from the non-wildcard values and the previous play. An
    /// Invalid result returns the selection unchanged; otherwise the matching hand cards are
    /// returned, possibly completed by FillLaiZi.
    /// </summary>
    public static List<int> ClickUp(DDZCSharpTips.CardStyle preCardStyle, DDZCSharpTips.HandCards handCards, List<int> allSelectedValues, bool hasLaizi) {
        var allSelectedVals = new List<int>(allSelectedValues.ToArray());
        // 取掉癞子
        int laiziIndex = allSelectedVals.FindIndex((x) => { return x >= 80; });
        if (laiziIndex > -1) {
            // A lone wildcard is returned as is, since removing it would leave nothing to build a
            // style from.
            if (allSelectedValues.Count == 1) {
                return allSelectedValues;
            }
            allSelectedVals.RemoveAt(laiziIndex);
        }

        var style = handCards.CompleteClickStyle(allSelectedVals.ToArray(), preCardStyle, hasLaizi);
        if (style.Style == ECardStyle.Invalid) {
            return allSelectedValues;
        }

        var ret = handCards.GetCardsByStyle(style, allSelectedValues);
        return FillLaiZi(style, ret, hasLaizi);
    }

    /// <summary>
    /// Acts only when hasLaizi is set and ret is exactly one card short of sty.GetCardsCount(): it
    /// appends 80, then the value FromCardsValueWithLaizi reports through pair, so ret grows by
    /// two. Example: 4 cards for a 5-card style give comCount 1, and ret becomes the 4 cards, then
    /// 80, then pair. ret is changed in place.
    /// </summary>
    public static List<int> FillLaiZi(DDZCSharpTips.CardStyle sty, List<int> ret, bool hasLaizi) {
        if (hasLaizi) {
            int comCount = sty.GetCardsCount() - ret.Count;
            if (comCount == 1) {
                int pair = 0;
                ret.Add(80);
                DDZCSharpTips.CardStyle.FromCardsValueWithLaizi(ret, ref pair, sty.Style);
                ret.Add(pair);
            }
        }
        return ret;
    }

    /// <summary>
    /// 都选 如果currentSelectCard选中牌越界 那么纠正选择区间
    /// </summary>
    public static List<int> Reset(List<CardPos> selectedCard, List<CardPos> currentSelectCard) {
        // Trims one card from either end of currentSelectCard, in place, where its end position
        // differs from selectedCard's; both lists must be non-empty. Example: raised positions
        // {3,4,6} and a gesture over 2..6 trim position 2, leaving 4 cards against 3, so the value
        // at position 5 is returned. Any other count gap gives an empty list.
        if (currentSelectCard.First().Pos != selectedCard.First().Pos) {
            currentSelectCard.RemoveAt(0);
        }

        if (currentSelectCard.Last().Pos != selectedCard.Last().Pos) {
            currentSelectCard.RemoveAt(currentSelectCard.Count - 1);
        }

        if (currentSelectCard.Count - selectedCard.Count == 1) {
            var differ = currentSelectCard.Except(selectedCard);
            return ToCardValueList(differ.ToList());
        }

        return new List<int>();
    }

    // 上下滑
    public static List<int> SwipeUpDown(List<CardPos> selectedCard, List<CardPos> currentSelectCard) {
        // Symmetric difference by Pos: newly covered cards come first, then raised cards the
        // gesture missed. Example: raised 5..8 and a gesture over 6..7 return the values at 5 and
        // 8.
        var temp = currentSelectCard.Except(selectedCard).ToList();
        temp.AddRange(selectedCard.Except(currentSelectCard));
        return ToCardValueList(temp);
    }

    /// <summary>
    /// selectedCard holds the raised cards and currentSelectCard those under the gesture. The first
    /// wildcard is removed from handCardVals in place, and a null or empty preCardsVal means there
    /// is no previous play.
    /// </summary>
    public static List<int> Swipe(List<int> handCardVals, List<int> preCardsVal,
            List<CardPos> selectedCard, List<CardPos> currentSelectCard, bool hasLaizi) {

        // Both swipe-state fields are left untouched on this path.
        if (currentSelectCard.Count == 0)  // 滑动区间内无牌 直接返回
            return new List<int>();

        LastSwipeOp = CurrentSwipeOp;
        CurrentSwipeOp = SwipeOp.Invalid;

        int laiziIndex = handCardVals.FindIndex((x) => { return x >= 80; });
        if (laiziIndex > -1)
            handCardVals.RemoveAt(laiziIndex);
        DDZCSharpTips.HandCards newHandCards = new DDZCSharpTips.HandCards(handCardVals, true);
        DDZCSharpTips.CardStyle sty = null;
        if (preCardsVal == null || preCardsVal.Count <= 0)
            sty = DDZCSharpTips.CardStyle.Invalid;
        else
            sty = DDZCSharpTips.CardStyle.FromCardsValue(preCardsVal);

        if (currentSelectCard.Count == 1)  // len(curSel) = 1
        {
            // if selectedCard contains the single card then deselect such card
            if (selectedCard.Contains(currentSelectCard[0]))
                CurrentSwipeOp = SwipeOp.ClickDown;
            else
                CurrentSwipeOp = SwipeOp.ClickUp; //curSel里只有一个Pos 设置为点击
        } else if (selectedCard.Count == 0) {
            CurrentSwipeOp = SwipeOp.ReSwipeUp; // 只有滑动
        } else  // len(curSel) > 1
        {
            // diffFront counts the positions the gesture starts before the raised span, and
            // diffEnd the positions it runs past it; a negative value means it starts or ends
            // inside.
            int diffFront = selectedCard.First().Pos - currentSelectCard.First().Pos;
            int diffEnd = currentSelectCard.Last().Pos - selectedCard.Last().Pos;
            // Later checks override earlier ones. Reset needs both overhangs at 0 or 1 with more
            // than two raised cards, while option 2 needs an overhang of 2 or more, so they never
            // both hold. Example: raised 5..8 and gesture 2..8 give diffFront 3 and diffEnd 0,
            // which is ReSwipeUp.
            if (selectedCard.Count > 2 && (diffFront >= 0 && diffFront <= 1) && (diffEnd >= 0 && diffEnd <= 1)) {
                // option 1
                CurrentSwipeOp = SwipeOp.Reset;
            }
            if ((diffFront >= 2 && diffEnd >= 0) || (diffFront >= 0 && diffEnd >= 2)) {
                // option 2
                CurrentSwipeOp = SwipeOp.ReSwipeUp;
            }
            // Example: raised position 4 and gesture 3..5 give overhangs of 1 and 1, which neither
            // check above accepts because Reset needs more than two raised cards.
            if (selectedCard.Count == 1 && currentSelectCard.Count >= 3) {
                // 找到的指定牌在中间 是第2,3张牌之类的
                // this is a special condition, for it's not mutual
                if (currentSelectCard.First().Pos <= selectedCard[0].Pos && currentSelectCard.Last().Pos >= selectedCard[0].Pos) {
                    CurrentSwipeOp = SwipeOp.ReSwipeUp;
                }
            }
        }

        // Gestures that start or end inside the raised span land here.
        if (CurrentSwipeOp == SwipeOp.Invalid) {
            CurrentSwipeOp = SwipeOp.SwipeUpDown;
        }

        var selectedCardVal = ToCardValueList(selectedCard);
        var currentswCardVal = ToCardValueList(currentSelectCard);
        // Values at positions in both lists appear twice. Only ClickUp uses this list; ReSwipeUp
        // gets just the gestured values.
        var allSelectedValues = new List<int>(selectedCardVal);
        allSelectedValues.AddRange(currentswCardVal);
        Debug.LogWarning(CurrentSwipeOp);
        switch (CurrentSwipeOp) {
            case SwipeOp.Reset: return Reset(selectedCard, currentSelectCard);
            case SwipeOp.ClickDown:
            // Matches by value, removing the first raised card with the tapped value.
            selectedCardVal.Remove(currentSelectCard[0].Value);
            return selectedCardVal;
            case SwipeOp.ClickUp:{
            return ClickUp(sty, newHandCards, allSelectedValues, hasLaizi);
            }
            case SwipeOp.ReSwipeUp: {
            return ReSwipeUp(sty, newHandCards, currentswCardVal, hasLaizi);
            }
            case SwipeOp.SwipeUpDown: {
            return SwipeUpDown(selectedCard, currentSelectCard);
            }
            default:
            return ToCardValueList(currentSelectCard);
        }
    }

    /// <summary>
    /// isLaizi is overwritten by whether the hand holds a wildcard, and a previous play containing
    /// one is parsed with FromCardsValueWithLaizi. On an exception the warning is logged and
    /// targets is returned as is: empty if FindAvailableTake was not reached, otherwise with null
    /// entries for suggestions not yet built.
    /// </summary>
    public static int[][] Hints(int[] handCardVals, int[] preCardsVal = null, bool isLaizi = false) {
        int[][] targets = new int[0][];
        try {
            List<int> cardVals = handCardVals.ToList();
            int laiziIndex = cardVals.FindIndex(Laizi);
            if (laiziIndex > -1) {
                isLaizi = true;
                cardVals.RemoveAt(laiziIndex);
            }else {
                isLaizi = false;
            }

            var myCards = new HandCards(cardVals, true);
            CardStyle preCardStyle = null;

            if (preCardsVal == null || preCardsVal.Length <= 0) {
                preCardStyle = CardStyle.Invalid;
            }else {
                var preCardValslist = preCardsVal.ToList();
                laiziIndex = preCardValslist.FindIndex(Laizi);
                if (laiziIndex > -1) {
                    int afterLaizi = 0;
                    preCardStyle = DDZCSharpTips.CardStyle.FromCardsValueWithLaizi(
                         preCardValslist, ref afterLaizi, ECardStyle.Invalid);
                }
                else
                {
                    preCardStyle = DDZCSharpTips.CardStyle.FromCardsValue(preCardValslist);
                }
            }

            var takes = myCards.FindAvailableTake(preCardStyle, isLaizi);
            targets = new int[takes.Count][];

            for (int n = 0; n < takes.Count; ++n) {
                var card = myCards.GetCardsByStyle(takes[n], null);
                // When one card is short, 80 is appended along with the value reported through
                // pair, as FillLaiZi does, but with the previous play's style as the hint.
                bool fit = (card.Count + 1 == takes[n].GetCardsCount());
                if (fit) {
                    int pair = 0;
                    card.Add(80);
                    DDZCSharpTips.CardStyle.FromCardsValueWithLaizi(card, ref pair, preCardStyle.Style);
                    card.Add(pair);
                }
                // 提示过来的牌没有用到癞子
                else if (isLaizi) { 
                    // With a single full suggestion, takes one card at the highest CardsCount
                    // index with a nonzero count. If the suggestion holds that value and the
                    // previous play is not Single, that card is swapped for a wildcard value.
                    if (takes.Count == 1 && takes[0].GetCardsCount() == card.Count) {
                        int maxNormalIndex = myCards.CardsCount.FindLastIndex((x)=>{ return x > 0;});
                        var getNormal = myCards.GetCardsByStyle(CardStyle.SingleStyle(maxNormalIndex), null);
                        int normalVal = getNormal.First();
               
                        maxNormalIndex = -1;
                        for(int m = 0; m < card.Count; m++)
                        {
                            if(card[m] == normalVal)
                            {
                                maxNormalIndex = m;
                                break;
                            }
                        }
                        // 如果这手想出的不是单张
                        if (preCardStyle.Style != ECardStyle.Single && maxNormalIndex >= 0) {
                            // Keeps the card's low four bits above 80: normalVal 35 gives 15 & 35
                            // = 3, so 83, which Laizi matches.
                            card[maxNormalIndex] = (80 + (15 & normalVal));  // 把最顶上那张换成癞子 准备大人
                        }
                    }
                }
                targets[n] = card.ToArray();
            }
        } catch (System.Exception e) {
            Debug.LogWarning(handCardVals + ":" + e);
        }

        return targets;
    }

    /// <summary>
    /// Unlike FillLaiZi, a result one card short gets only 80 appended, with no partner value. An
    /// Invalid style or an exception gives an empty array.
    /// </summary>
    public static int[] GetMaxCardsVal(int[] handCardVals) {
        try {
            var cardVals = handCardVals.ToList();
            bool isLazi = false;
            int laiziIndex = cardVals.FindIndex(Laizi);
            if (laiziIndex > -1) {
                isLazi = true;
                cardVals.RemoveAt(laiziIndex);
            } else {
                isLazi = false;
            }

            var myCards = new HandCards(cardVals, true);

            var maxStyleInfo = myCards.GetMaxCountStyle(isLazi);
            if (maxStyleInfo.Style != ECardStyle.Invalid) {
                var getCards = myCards.GetCardsByStyle(maxStyleInfo, null);
                bool fit = (getCards.Count + 1 == maxStyleInfo.GetCardsCount());
                if (fit) {
                    getCards.Add(80);
                }
                return getCards.ToArray();
            }
        } catch (System.Exception e) {
            Debug.LogWarning(handCardVals + ":" + e);
        }
        return new int[0];
    }

    // 预headCards的前selectedCards一张牌 看是否可以组成某一张规则
    public static int[] Forsee(int[] handCardVals, int[] lastCard, int[] selectCard) {
        try {
            CardStyle style = CardStyle.FromCardsValue(new List<int>(lastCard));
            var cardVals = handCardVals.ToList();
            bool isLazi = false;
            int laiziIndex = cardVals.FindIndex(Laizi);
            if (laiziIndex > -1) {
                isLazi = true;
                cardVals.RemoveAt(laiziIndex);
            } else {
                isLazi = false;
            }

            var myCards = new HandCards(cardVals, true);
            var forseeStyle = myCards.ForseeStyle(style, selectCard, isLazi);
            return FillLaiZi(forseeStyle, myCards.GetCardsByStyle(forseeStyle, selectCard.ToList()), isLazi).ToArray();
        } catch (System.Exception e) {
            Debug.LogWarning(handCardVals + ":" + e);
        }
        return new int[0];
    }

    // 检测出牌有效性
    public static int[] CheckCardOut(int[] outCardVals, int[] preCardsVal = null) {
        // Returns outCardVals only for a valid style when there is no previous play or when
        // Compare ranks it above the previous play; everything else, exceptions included, returns
        // null. The wildcard stays in cardVals, and the value reported through pair overwrites it
        // in the caller's outCardVals even when null follows.
        try {
            var cardVals = outCardVals.ToList();
            bool isLaizi = false;
            int laiziIndex = cardVals.FindIndex(Laizi);
            if (laiziIndex > -1) {
                isLaizi = true;
            } else {
                isLaizi = false;
            }
        
            CardStyle preCardStyle = CardStyle.Invalid;
            if(preCardsVal != null && preCardsVal.Length > 0)
            {
                preCardStyle = CardStyle.FromCardsValue(preCardsVal.ToList());
            }

            CardStyle outCardStyle;
            if (isLaizi) {
                int pair = 0;
                outCardStyle = DDZCSharpTips.CardStyle.FromCardsValueWithLaizi(cardVals, ref pair, preCardStyle.Style);
                // laiziIndex is still valid here because cardVals keeps the wildcard, unlike the
                // other methods.
                outCardVals[laiziIndex] = pair;
            }
            else {
                outCardStyle = DDZCSharpTips.CardStyle.FromCardsValue(cardVals);
            }
            if (outCardStyle.Style == DDZCSharpTips.ECardStyle.Invalid) {
                return null;
            } else {
                if (preCardStyle.Style == DDZCSharpTips.ECardStyle.Invalid) {
                    return outCardVals;
                } else {
                    if (outCardStyle.Compare(preCardStyle) > 0) {
                        return outCardVals;
                    }
                }
            }
        } catch (System.Exception e) {
            Debug.LogWarning(outCardVals + ":" + e);
        }
        return null;
    }

    // 是否是牌值
    public static bool IsValidStyle(List<int> cardVals) {
        // An exception is logged and counts as not valid.
        try {
            var style = DDZCSharpTips.CardStyle.FromCardsValue(cardVals);
            return !(style.Style == DDZCSharpTips.ECardStyle.Invalid);
        } catch (System.Exception e) {
            Debug.LogWarning(cardVals + ":" + e);
        }
        return false;
    }

    /// <summary>
    /// Each row of selectedCards and operationCards is read as [position, value]. handCardsList is
    /// a copy, so the wildcard that Swipe removes stays in handCards. A null preOuts or a short row
    /// throws inside the try and yields an empty array.
    /// </summary>
    public static int[] OperationCards(int[] handCards, int[][] selectedCards, int[][] operationCards, int[] preOuts) {
        int[] result = new int[0];
        try {
            bool hasLaizi = false;
            List<int> handCardsList = handCards.ToList();
            int laiziIndex = handCardsList.FindIndex(Laizi);
            if (laiziIndex > -1) {
                hasLaizi = true;
            }

            // 点击滑动相关
            List<DDZNetCardUtils.CardPos> selectedCardPos = new List<DDZNetCardUtils.CardPos>();
            for (int i = 0; i < selectedCards.Length; i++) {
                var o = new DDZNetCardUtils.CardPos {
                    Pos = selectedCards[i][0],
                    Value = selectedCards[i][1]
                };
                selectedCardPos.Add(o);
            }

            List<DDZNetCardUtils.CardPos> operationCardPos = new List<DDZNetCardUtils.CardPos>();
            for (int i = 0; i < operationCards.Length; i++) {
                var o = new DDZNetCardUtils.CardPos {
                    Pos = operationCards[i][0],
                    Value = operationCards[i][1]
                };
                operationCardPos.Add(o);
            }
            var operationCardVal = DDZNetCardUtils.Swipe(handCardsList, preOuts.ToList(),
                selectedCardPos, operationCardPos, hasLaizi);
            if (operationCardVal != null)
                result = operationCardVal.ToArray();
        } catch (System.Exception e) {
            Debug.LogWarning("OperaitonCards 操作失败" + e);
        }
        return result;
    }
}
