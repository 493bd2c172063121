/*
 * Records one way of splitting a hand into singles, pairs, triples, bombs and single, pair and
 * triple chains, kept as flag row indices or CardRange spans in the order the Add methods receive
 * them. MinStepCount estimates how many plays the split needs by letting triple chains and triples
 * take up singles and pairs as kickers. GetTripleStyle and GetTripleChainStyle build a CardStyle
 * for leading with the first triple or chain plus its kickers. GetLastShotCardStyle returns the
 * style that plays out the hand when the split needs exactly one play.
 */
using System;
using System.Collections.Generic;
namespace DDZCSharpTips
{
    /// <summary>
    /// Holds one way of splitting a hand. Every entry is a flag row index, and the lists keep
    /// insertion order.
    /// </summary>
    public class SplitType
    {
        //最终的牌型拆分结果
        private List<int> Single = new List<int>();
        private List<int> Double = new List<int>();
        private List<int> Triple = new List<int>();
        private List<int> Boom = new List<int>();

        private List<CardRange> SingleChain = new List<CardRange>();
        private List<CardRange> DoubleChain = new List<CardRange>();
        private List<CardRange> TripleChain = new List<CardRange>();
        public override string ToString()
        {
            // Returns an empty string, so printing a split shows none of its lists.
            return string.Empty;
        }
        public SplitType()
        {

        }

        public void AddBoom(int cardIndex)
        {
            Boom.Add(cardIndex);
        }

        public void AddSingle(int cardIndex)
        {
            Single.Add(cardIndex);
        }

        public void AddDouble(int cardIndex)
        {
            Double.Add(cardIndex);
        }

        public void AddTriple(int cardIndex)
        {
            Triple.Add(cardIndex);
        }

        /// <summary>
        /// A chain is stored as its first and last rows; for example, rows 0 to 4 are the run from
        /// 3 to 7.
        /// </summary>
        public void AddSingleChain(int startIndex, int endIndex)
        {
            SingleChain.Add(new CardRange(startIndex, endIndex));
        }

        public void AddDoubleChain(int startIndex, int endIndex)
        {
            DoubleChain.Add(new CardRange(startIndex, endIndex));
        }

        public void AddTripleChain(int startIndex, int endIndex)
        {
            TripleChain.Add(new CardRange(startIndex, endIndex));
        }

        /// <summary>
        /// Builds the triple from Triple[0] and the first single or pair as its kicker. When both
        /// exist it takes whichever has the lower row.
        /// </summary>
        public CardStyle GetTripleStyle()
        {
            if (Triple.Count == 0)
            {
                // Returning before any read keeps Triple[0] from being indexed on an empty list.
                return CardStyle.Invalid;
            }

            CardStyle cardStyle;
            int singleCount = Single.Count;
            int doubleCount = Double.Count;

            if (singleCount > 0)
            {
                if (doubleCount == 0)
                {
                    // With singles and no pairs, the lowest-inserted single is the kicker; for
                    // example, Triple[0] = 5 and Single[0] = 0 gives the triple of 8s with a 3.
                    cardStyle = new CardStyle(ECardStyle.Triple_One, Triple[0], Triple[0], new List<int>() {Single[0]});
                }
                else if (Single[0] < Double[0])
                {
                    cardStyle = new CardStyle(ECardStyle.Triple_One, Triple[0], Triple[0], new List<int>() { Single[0] });
                }
                else
                {
                    // Also reached on a tie: Single[0] = 4 and Double[0] = 4 takes the pair,
                    // because the test above uses a strict less-than.
                    cardStyle = new CardStyle(ECardStyle.Triple_Two, Triple[0], Triple[0], new List<int>() { Double[0] });
                }
            }
            else if (doubleCount > 0)
            {
                cardStyle = new CardStyle(ECardStyle.Triple_Two, Triple[0], Triple[0], new List<int>() { Double[0] });
            }
            else
            {
                // With neither singles nor pairs the triple is played bare.
                cardStyle = new CardStyle(ECardStyle.Triple_Zero, Triple[0], Triple[0]);
            }

            return cardStyle;
        }

        /// <summary>
        /// 在战斗张数前提下,应该带几张牌
        /// </summary>
        /// <returns></returns>
        public CardStyle GetTripleChainStyle()
        {
            if (TripleChain.Count == 0)
            {
                return CardStyle.Invalid;
            }

            CardStyle cardStyle;
            // chainLen is the number of triples in the first chain, and one kicker is needed for
            // each.
            int chainLen = TripleChain[0].Length();
            int singleLen = Single.Count;
            int doubleLen = Double.Count;

            // Takes the first chainLen singles or pairs as kickers, one per triple in the chain.
            if (singleLen >= chainLen)
            {
                if (doubleLen < chainLen)
                {
                    int[] values = new int[chainLen];
                    // Copies the first chainLen singles in insertion order, not the lowest rows.
                    Single.CopyTo(0, values, 0, chainLen);
                    cardStyle = new CardStyle(ECardStyle.Triple_Chain_One, TripleChain[0].Start,
                        TripleChain[0].End,
                        new List<int>(values));

                }
                else if (Single[0] + Single[1] < Double[0] + Double[1])
                {
                    // Both lists hold at least chainLen entries here, and only the first two rows
                    // of each are summed; for example, singles 0 and 1 (sum 1) against pairs 2 and
                    // 3 (sum 5) picks the singles.
                    int[] values = new int[chainLen];
                    Single.CopyTo(0, values, 0, chainLen);
                    cardStyle = new CardStyle(ECardStyle.Triple_Chain_One, TripleChain[0].Start,
                        TripleChain[0].End,
                        new List<int>(values));
                }
                else
                {
                    // A tie in the sums, such as 1 + 4 against 2 + 3, picks the pairs.
                    int[] values = new int[chainLen];
                    Double.CopyTo(0, values, 0, chainLen);
                    cardStyle = new CardStyle(ECardStyle.Triple_Chain_Two, TripleChain[0].Start,
                        TripleChain[0].End,
                        new List<int>(values));
                }
            }
            else if (doubleLen >= chainLen)
            {
                int[] values = new int[chainLen];
                Double.CopyTo(0, values, 0, chainLen);
                cardStyle = new CardStyle(ECardStyle.Triple_Chain_Two, TripleChain[0].Start,
                    TripleChain[0].End,
                    new List<int>(values));
            }
            else
            {
                // When neither list can give every triple a kicker, the chain goes out bare even
                // if some singles or pairs exist.
                cardStyle = new CardStyle(ECardStyle.Triple_Chain_Zero, TripleChain[0].Start, TripleChain[0].End);
            }

            return cardStyle;
        }

        //最小出牌数记录
        public int MinStepCount(bool exceptBoom = false)
        {
            // These are working counts that the loop below reduces as chains use up kickers; the
            // lists themselves are left unchanged.
            int singleCount = Single.Count;
            int doubleCount = Double.Count;

            // Each chain takes tripleLen singles if there are enough, else tripleLen pairs;
            // failing both, a two-triple chain can take one pair as its two single kickers. For
            // example, a chain of 2 with 1 single and 1 pair uses the third branch, leaving 1
            // single and 0 pairs.
            foreach (CardRange item in TripleChain)
            {
                int tripleLen = item.End - item.Start + 1;
                if (tripleLen <= singleCount)
                {
                    singleCount -= tripleLen;
                }
                else if (tripleLen <= doubleCount)
                {
                    doubleCount -= tripleLen;
                }
                else if (tripleLen == 2 && doubleCount > 0)
                {
                    doubleCount--;
                }
            }
            // Each singles or pairs entry still left is counted as one play, whether it goes alone
            // or rides on a triple.
            int otherCount = singleCount + doubleCount;
            int tripleCount = Triple.Count;
            // A triple beyond the leftover kickers counts as a play on its own; a negative value
            // means every triple found a kicker.
            int leftCount = tripleCount - otherCount;
            if (leftCount < 0)
            {
                leftCount = 0;
            }

            // For example, 2 triples, 1 single and no other groups give otherCount 1 and leftCount
            // 1, so 2 plays: one triple with the single, one bare.
            int intCount = TripleChain.Count + SingleChain.Count + DoubleChain.Count + Boom.Count + otherCount
                           + leftCount;
            if (exceptBoom)
            {
                // With exceptBoom set, bombs do not count toward the step total.
                intCount -= Boom.Count;
            } 


            return intCount;
        }

        //最后打牌的牌型
        public bool GetLastShotCardStyle(out CardStyle r)
        {
            // Only a split that can be played out in one move yields a style; an empty split
            // counts 0 steps and falls through to Invalid.
            if (MinStepCount() == 1)
            {
                if (TripleChain.Count > 0)
                {
                    // One single per triple uses every single as a kicker.
                    if (Single.Count == TripleChain[0].Length())
                    {
                        r = new CardStyle(ECardStyle.Triple_Chain_One, TripleChain[0].Start,
                            TripleChain[0].End, Single);
                        return true;
                    }
                    else if (Double.Count == TripleChain[0].Length())
                    {
                        r = new CardStyle(ECardStyle.Triple_Chain_Two, TripleChain[0].Start,
                            TripleChain[0].End, Double);
                        return true;
                    }
                    else if (Double.Count * 2 == TripleChain[0].Length())
                    {
                        // For a two-triple chain and a single pair at row 5, the kicker list is
                        // row 5 twice, so the pair is split into two single kickers.
                        r = new CardStyle(ECardStyle.Triple_Chain_One, TripleChain[0].Start,
                            TripleChain[0].End, new List<int>() { Double[0], Double[0] });
                        return true;
                    }
                    else
                    {
                        // Any other kicker mix leaves the chain bare.
                        r = new CardStyle(ECardStyle.Triple_Chain_Zero, TripleChain[0].Start, TripleChain[0].End);

                        return true;
                    }
                }
                else if (DoubleChain.Count > 0)
                {
                    r = new CardStyle(ECardStyle.Double_Chain, DoubleChain[0].Start, DoubleChain[0].End);
                    return true;
                }
                else if (SingleChain.Count > 0)
                {
                    r = new CardStyle(ECardStyle.Single_Chain, SingleChain[0].Start, SingleChain[0].End);
                    return true;
                }
                else if (Boom.Count > 0)
                {
                    // Row 13 in Boom stands for the joker pair, as it does in
                    // HandCardsFlag.RemoveCard.
                    if (Boom[0] == ECardIndex.CardIndex_JokerBoom)
                    {
                        r = CardStyle.JokerBoom;
                    }
                    else
                    {
                        r = new CardStyle(ECardStyle.Boom, Boom[0]);
                    }

                    return true;
                }
                else if (Triple.Count > 0)
                {
                    if (Single.Count > 0)
                    {
                        // Passes the whole Single list as the kicker list, not just Single[0].
                        r = new CardStyle(ECardStyle.Triple_One, Triple[0], Single);
                        return true;
                    }
                    else if (Double.Count > 0)
                    {
                        // Likewise passes the whole Double list as the kicker list.
                        r = new CardStyle(ECardStyle.Triple_Two, Triple[0], Double);
                        return true;
                    }
                    else
                    {
                        r = new CardStyle(ECardStyle.Triple_Zero, Triple[0]);
                        return true;
                    }
                }
                else if (Double.Count > 0)
                {
                    r = new CardStyle(ECardStyle.Double, Double[0]);
                    return true;
                }
                else if (Single.Count > 0)
                {
                    r = new CardStyle(ECardStyle.Single, Single[0]);
                    return true;
                }
            }

            // Invalid with false covers both a split that needs more than one play and one that
            // matched no branch.
            r = CardStyle.Invalid;
            return false;
        }
    }
}
