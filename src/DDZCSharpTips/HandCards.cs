/*
 * Holds a hand as a grid of held cells per rank and color (Flags, from the base class) plus two
 * views derived from it, a per-rank count list and a set of encoded card values. UpdateByFlag
 * rebuilds both views from the grid, and almost every query reads the counts, so the grid must be
 * followed by UpdateByFlag after any change; the value constructor and Reset do this. On top of
 * rank-level searches for bombs, triples, pairs, singles and chains, with and without the LaiZi
 * option that lets one missing card be made up, it builds candidate plays. These are opening plays
 * (FindLeastCardPlay, FindLongestPlay, GetMaxCountStyle), plays that answer a previous CardStyle
 * (FindAvailableTake), and completions of a partial click selection (CompleteClickStyle,
 * ForseeStyle). GetCardsByStyle turns a chosen style back into concrete card values taken from the
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DDZCSharpTips
{
    /// <summary>
    /// Calls not defined in this class, such as Flags, ToCardValues, CardValueToIndex,
    /// CardColorIndexToValue and the argument-less chain searches, resolve to HandCardsFlag.
    /// </summary>
    public sealed class HandCards : HandCardsFlag
    {
        /// <summary>
        /// Cards held per rank index, always 15 entries. Indices 0..12 come from value low nibbles
        /// 3..15 (index = nibble - 3) and hold 0..4. Indices 13 and 14 are the jokers and hold only
        /// 0 or 1, because UpdateByFlag reads only column 0 of those rows. Within this class only
        /// UpdateByFlag writes it.
        /// </summary>
        private List<int> CardCount;
        /// <summary>
        /// Encoded values of the held cards: ((color + 1) &lt;&lt; 4) | (index + 3) for ranks
        /// 0..12, and 0x01 and 0x02 for indices 13 and 14. Used for printing, for the whole-hand
        /// style checks, and as the hand's card total when a play is compared against it.
        /// </summary>
        private HashSet<int> CardsSet;

        public HandCards() : base(false)
        {
            // Fifteen zeros, so every rank index can be read safely on an empty hand; Flags is not
            // set here.
            CardCount = new List<int>(new int[15]);
            CardsSet = new HashSet<int>();
        }

        public HandCards(List<int> cardValues, bool updateSet = true) : base(false)
        {
            CardCount = new List<int>(new int[15]);
            // Seeded with the raw input. When updateSet is true, UpdateByFlag clears this and
            // rebuilds it from the grid, so the set ends up listing exactly the cells that were
            // marked.
            CardsSet = new HashSet<int>(cardValues);

            foreach (var cv in cardValues)
            {
                // Values below 16 go to column 0 of row 12 + cv, so 0x01 lands on index 13 and
                // 0x02 on index 14, the same cells UpdateByFlag turns back into 0x01 and 0x02.
                if (cv < 16)
                {
                    Flags[12 + cv, 0] = 1;
                }
                else
                {
                    // Splits the value into color (high nibble) and rank (low nibble). For
                    // example, 0x2A gives color 2 and card 10, so index 7 and the cell Flags[7,
                    // 1].
                    int color = (cv & 0xf0) >> 4;
                    int card = cv & 0xf;
                    int cardIndex = card - 3;

                    Flags[cardIndex, color - 1] = 1;
                }
            }

            // With updateSet false, CardCount stays all zero while Flags is filled. Every
            // count-based query then sees an empty hand until UpdateByFlag runs, for example
            // through Reset.
            if (updateSet)
            {
                UpdateByFlag();
            }
        }

        /// <summary>
        /// Returns the live count list rather than a copy, so a caller writing into it changes what
        /// every query here sees.
        /// </summary>
        public List<int> CardsCount { get { return CardCount; } }

        public override int Count(int cardIndex)
        {
            return CardCount[cardIndex];
        }

        /// <summary>
        /// Inclusive on both ends. With counts 1, 2, 0 at indices 0..2, Count(0, 2) is 3, and
        /// startIndex &gt; endIndex gives 0.
        /// </summary>
        public int Count(int startIndex, int endIndex)
        {
            int count = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                count += Count(i);
            }
            return count;
        }

        /// <summary>
        /// Rebuilds both derived views from Flags. It zeroes all 15 counts, then for indices 0..12
        /// counts the four color cells and re-encodes each held cell. The two joker rows are read
        /// from column 0 only.
        /// </summary>
        private void UpdateByFlag()
        {
            CardsSet.Clear();

            int i, j = 0;

            i = 0;
            for (; i < 15; i++)
            {
                // Counts are reset first because the loops below only assign; without this, a
                // stale count at an index would survive.
                CardCount[i] = 0;
            }

            i = 0;
            for (; i <= 12; i++)
            {
                int current = 0;
                j = 0;
                for (; j < 4; j++)
                {
                    if (Flags[i, j] == 1)
                    {
                        current += 1;
                        // Inverse of the constructor's split. For example, the cell at row 7,
                        // column 1 becomes (2 << 4) | 10 = 0x2A.
                        CardsSet.Add((j + 1) << 4 | (i + 3));
                    }
                }
                CardCount[i] = current;
            }

            if (Flags[13, 0] == 1)
                CardsSet.Add(0x01);
            // The joker counts are copied straight from the grid cell, so they can only be 0 or 1.
            CardCount[13] = Flags[13, 0];
            if (Flags[14, 0] == 1)
                CardsSet.Add(0x02);
            CardCount[14] = Flags[14, 0];
        }

        /// <summary>
        /// Collects up to count concrete values for one rank. It scans colors 0..3 in order and
        /// stops as soon as count held cards are found, returning fewer if the rank holds fewer.
        /// </summary>
        private List<int> GetCardsValue(int cardIndex, int count)
        {
            var list = new List<int>();
            var findC = 0;
            for (int color = 0; color < 4; color++)
            {
                if (Flags[cardIndex, color] == 1)
                {
                    list.Add(CardColorIndexToValue(color, cardIndex));
                    findC++;
                }
                else
                    continue;
                if (findC == count)
                    break;
            }

            return list;
        }

        /// <summary>
        /// Formats the set as, for example, "{0x13,0x2a}". Hex digits are lowercase, and the order
        /// is whatever the HashSet enumerates.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            foreach (var v in CardsSet)
            {
                sb.Append("0x").Append(v.ToString("x")).Append(",");
            }

            // Drops the trailing comma; an empty hand prints "{}".
            if (CardsSet.Count > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append('}');

            return sb.ToString();
        }

        /// <summary>
        /// The base reset changes the grid, so the counts and value set are rebuilt right after it;
        /// otherwise they would still describe the old hand.
        /// </summary>
        public override void Reset(bool createNewCard)
        {
            base.Reset(createNewCard);
            UpdateByFlag();
        }


        /// <summary>
        /// Total cards held, summed over all 15 rank counts, jokers included.
        /// </summary>
        public override int Size()
        {
            int size = 0;
            foreach (var cc in CardCount)
            {
                size += cc;
            }

            return size;
        }

        /// <summary>
        /// Ranks with all four cards, in ascending order. The joker-bomb marker is appended last
        /// when both joker counts are 1; since each is at most 1, a sum of 2 means both jokers are
        /// held.
        /// </summary>
        public override List<int> AvailableBoom()
        {
            var result = new List<int>();

            for (int i = 0; i <= 12; i++)
            {
                if (CardCount[i] == 4)
                {
                    result.Add(i);
                }
            }

            if (CardCount[13] + CardCount[14] == 2)
            {
                result.Add(ECardIndex.CardIndex_JokerBoom);
            }

            return result;
        }

        /// <summary>
        /// Ranks 0..12 with at least three cards, so bomb ranks are included; jokers can never
        /// reach three.
        /// </summary>
        public override List<int> AvailableTriple()
        {
            var result = new List<int>();

            for (int i = 0; i <= 12; i++)
            {
                if (CardCount[i] >= 3)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// Ranks 0..12 with at least two cards, so triple and bomb ranks are included.
        /// </summary>
        public override List<int> AvailableDouble()
        {
            var result = new List<int>();

            for (int i = 0; i <= 12; i++)
            {
                if (CardCount[i] >= 2)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// Every rank index 0..14 with at least one card, so ranks holding pairs, triples or bombs
        /// appear too, as do the jokers.
        /// </summary>
        public override List<int> AvailableSingle()
        {
            var result = new List<int>();

            for (int i = 0; i < 15; i++)
            {
                if (CardCount[i] >= 1)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// Only ranks holding exactly two, strictly above startIndex, so no triple or bomb is
        /// split. Passing -1 scans from index 0.
        /// </summary>
        public List<int> PerfectDouble(int startIndex)
        {
            var data = new List<int>();

            for (int i = startIndex + 1; i <= 12; i++)
            {
                if (CardCount[i] == 2)
                {
                    data.Add(i);
                }
            }

            return data;
        }

        /// <summary>
        /// Ranks with exactly three cards inside the ranges found by AvailableSingleChainRange,
        /// strictly above startIndex. Such a rank can give a pair and still leave one card for the
        /// chain.
        /// </summary>
        public List<int> DoubleStripFromChain(int startIndex)
        {
            var list = new List<int>();

            List<CardRange> ranges = AvailableSingleChainRange();

            foreach (var range in ranges)
            {
                for (int index = range.Start; index <= range.End; index++)
                {
                    if (Count(index) == 3 && index > startIndex)
                    {
                        list.Add(index);
                    }
                }
            }

            return list;
        }
        /// <summary>
        /// Exact triples above startIndex, limited to indices up to 12.
        /// </summary>
        public List<int> PerfectTriple(int startIndex)
        {
            var data = new List<int>();

            for (int i = startIndex + 1; i <= 12; i++)
            {
                if (CardCount[i] == 3)
                {
                    data.Add(i);
                }
            }

            return data;
        }

        /// <summary>
        /// Exact singles above startIndex; the scan runs to index 14, so lone jokers are included.
        /// </summary>
        public List<int> PerfectSingle(int startIndex)
        {
            var data = new List<int>();

            for (int i = startIndex + 1; i <= 14; i++)
            {
                if (CardCount[i] == 1)
                {
                    data.Add(i);
                }
            }

            return data;
        }

        /// <summary>
        /// Ranks with three cards inside double-chain ranges and ranks with two cards inside
        /// single-chain ranges, each leaving exactly what its chain needs after one card is taken.
        /// A rank that lies in both kinds of range can appear twice.
        /// </summary>
        public List<int> SingleStripFromChain(int startIndex)
        {
            var list = new List<int>();

            List<CardRange> ranges = AvailableDoubleChainRange();


            foreach (var range in ranges)
            {
                for (int index = range.Start; index <= range.End; index++)
                {
                    if (Count(index) == 3 && index > startIndex)
                    {
                        list.Add(index);
                    }
                }
            }


            ranges = AvailableSingleChainRange();

            foreach (var range in ranges)
            {
                for (int index = range.Start; index <= range.End; index++)
                {
                    if (Count(index) == 2 && index > startIndex)
                    {
                        list.Add(index);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Filters four-of-a-kind ranks by direction: with bigger, only ranks above cardIndex;
        /// otherwise only ranks below it. The joker bomb is added whenever both jokers are held,
        /// whatever the direction or threshold.
        /// </summary>
        public List<int> AvailableBoom(bool bigger, int cardIndex)
        {
            var result = new List<int>();

            for (int i = 0; i <= 12; i++)
            {
                if (CardCount[i] == 4)
                {
                    if (bigger)
                    {
                        if (i > cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                    else
                    {
                        if (i < cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                }
            }

            if (CardCount[13] == 1 & CardCount[14] == 1)
            {
                result.Add(ECardIndex.CardIndex_JokerBoom);
            }

            return result;
        }

        /// <summary>
        /// Same direction filter over ranks with at least three cards. The scan reaches index 14,
        /// but joker counts never exceed one.
        /// </summary>
        public List<int> AvailableTriple(bool bigger, int cardIndex)
        {
            var result = new List<int>();

            for (int i = 0; i < 15; i++)
            {
                if (CardCount[i] >= 3)
                {
                    if (bigger)
                    {
                        if (i > cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                    else
                    {
                        if (i < cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same direction filter over ranks with at least two cards.
        /// </summary>
        public List<int> AvailableDouble(bool bigger, int cardIndex)
        {
            var result = new List<int>();

            for (int i = 0; i < 15; i++)
            {
                if (CardCount[i] >= 2)
                {
                    if (bigger)
                    {
                        if (i > cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                    else
                    {
                        if (i < cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same direction filter over ranks with at least one card, jokers included.
        /// </summary>
        public List<int> AvailableSingle(bool bigger, int cardIndex)
        {
            var result = new List<int>();

            for (int i = 0; i < 15; i++)
            {
                if (CardCount[i] >= 1)
                {
                    if (bigger)
                    {
                        if (i > cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                    else
                    {
                        if (i < cardIndex)
                        {
                            result.Add(i);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds every start index of a run of len consecutive ranks that each hold at least count
        /// cards. It records as barriers the ranks below 12 that hold too few, appends 12, 13 and
        /// 14, then enumerates start positions in each gap between barriers. For example, with len
        /// 5 and count 1, ranks 0..6 held and rank 7 empty, the first gap is 0..6 and yields starts
        /// 0, 1 and 2. Results come out in ascending order.
        /// </summary>
        public override List<int> AvailableChain(int len, int count)
        {
            var result = new List<int>();
            var trimMap = new List<int>();

            int i = 0;
            for (; i < 12; ++i)
            {
                if (CardCount[i] < count)
                {
                    trimMap.Add(i);
                }
            }
            // Indices 12, 13 and 14 are always barriers, so no chain reaches them and the last gap
            // is always closed.
            trimMap.Add(12);
            trimMap.Add(13);
            trimMap.Add(14);

            int availableUpper;
            int startIndex = 0;
            i = 0;
            for (; i < trimMap.Count; ++i)
            {
                // The gap runs from startIndex to trimMap[i] - 1, so trimMap[i] - startIndex - len
                // is the last start offset that still fits len ranks. A negative value means the
                // gap is too short.
                availableUpper = trimMap[i] - startIndex - len;
                if (availableUpper >= 0)
                {
                    for (availableUpper = 0; availableUpper <= trimMap[i] - startIndex - len; availableUpper++)
                    {
                        result.Add(startIndex + availableUpper);
                    }
                }
                // The next gap begins just past this barrier; consecutive barriers give a gap of
                // length zero, which yields nothing.
                startIndex = trimMap[i] + 1;
            }
            return result;
        }

        /// <summary>
        /// Keeps the chain starts from AvailableChain(len, count) that lie above (bigger) or below
        /// cardIndex, preserving ascending order.
        /// </summary>
        public List<int> AvailableChain(int len, int count, bool bigger, int cardIndex)
        {
            var result = new List<int>();
            var tmp = AvailableChain(len, count);
            foreach (var item in tmp)
            {
                if (bigger)
                {
                    if (item > cardIndex)
                    {
                        result.Add(item);
                    }
                }
                else
                {
                    if (item < cardIndex)
                    {
                        result.Add(item);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Appends to the caller's triples list every exact-triple rank above cardIndex, up to
        /// index 12. It returns true only when hasLaizi is set, no exact triple exists and at least
        /// one exact pair does; in that case the pairs are appended as triples to be completed by
        /// LaiZi. The return value tells callers LaiZi has been spent. Ranks with four cards are
        /// neither triples nor pairs here.
        /// </summary>
        private bool FindAvailableTriple_LaiZi(bool hasLaizi, int cardIndex, List<int> triples)
        {
            List<int> double_ = new List<int>();
            for (int i = cardIndex + 1; i <= 12; i++)
            {
                if (CardCount[i] == 3)
                {
                    triples.Add(i);
                }

                if (CardCount[i] == 2)
                {
                    double_.Add(i);
                }
            }

            bool useLaizi = hasLaizi && triples.Count == 0 && double_.Count != 0;

            if (triples.Count == 0 && double_.Count != 0 && hasLaizi)
            {
                triples.AddRange(double_);
            }

            return useLaizi;
        }

        /// <summary>
        /// Lists chain starts above cardStartIndex where each of len consecutive ranks holds count
        /// cards, except that one rank may hold count - 1 and be made up by LaiZi.
        /// </summary>
        public List<int> AvailableChain_LaiZi(int len, int count, int cardStartIndex, bool ignoreBoom = false)
        {
            List<int> ret = new List<int>();
            // 2只能是从3到A
            int curLen = 0;
            // The condition i + len <= 12 keeps the chain's last rank at index 11 or below.
            for (int i = cardStartIndex + 1; i + len <= 12; i++)
            {
                curLen = 0;
                bool useLaizi = false;
                for (int j = i; j < i + len; j++)
                {
                    // With ignoreBoom, a four-card rank is skipped entirely. It then counts
                    // neither as full nor as short, so a window containing one can pass only if
                    // LaiZi covers another shortfall.
                    if (ignoreBoom && CardCount[j] == 4)
                    {
                        continue;
                    }
                    if (CardCount[j] >= count)
                    {
                        curLen++;
                    }
                    else if (CardCount[j] >= count - 1)
                    {
                        // A rank one card short only raises the flag and is not counted, so a
                        // window with two short ranks reaches at most len - 2 and fails. With
                        // count 1, any rank, even an empty one, passes the count - 1 test.
                        useLaizi = true;
                    }
                }

                // For example, with len 5, count 1 and counts 1, 1, 0, 1, 1 in the window, curLen
                // is 4 and the flag is set, so 4 >= len - 1 accepts the start.
                if ((useLaizi && curLen >= (len - 1)) || curLen >= len)
                {
                    ret.Add(i);
                }
            }

            return ret;
        }

        /// <summary>
        /// The argument order is (start, length) here but (length, count, start) in
        /// AvailableChain_LaiZi; these wrappers only fix count at 1, 2 or 3.
        /// </summary>
        public List<int> AvailableSingleChain_LaiZi(int cardStartIndex, int len)
        {
            return AvailableChain_LaiZi(len, 1, cardStartIndex);
        }

        public List<int> AvailableDoubleChain_LaiZi(int cardStartIndex, int len)
        {
            return AvailableChain_LaiZi(len, 2, cardStartIndex);
        }

        public List<int> AvailableTripleChain_LaiZi(int cardStartIndex, int len)
        {
            return AvailableChain_LaiZi(len, 3, cardStartIndex);
        }

        /// <summary>
        /// Lists the ranks 0..12 that hold cards and are not covered by any chain. It treats each
        /// single-chain start as covering five ranks, each double-chain start three and each
        /// triple-chain start two. Jokers are added only when exactly one of them is held, so a
        /// held pair of jokers is never reported as isolated.
        /// </summary>
        public List<int> IsolateCards()
        {
            var removal = new HashSet<int>();

            var ranges = AvailableSingleChain();
            foreach (var chainStart in ranges)
            {
                for (int i = 0; i < 5; i++)
                {
                    removal.Add(chainStart + i);
                }
            }

            var ranges2 = AvailableDoubleChain();
            foreach (var chainStart in ranges2)
            {
                for (int i = 0; i < 3; i++)
                {
                    removal.Add(chainStart + i);
                }
            }

            var ranges3 = AvailableTripleChain();
            foreach (var chainStart in ranges3)
            {
                for (int i = 0; i < 2; i++)
                {
                    removal.Add(chainStart + i);
                }
            }

            List<int> results = new List<int>();

            for (int i = 0; i <= 12; ++i)
            {
                if (CardCount[i] > 0 && !removal.Contains(i))
                {
                    results.Add(i);
                }
            }

            if (Count(13) == 0 || Count(14) == 0)
            {
                if (Count(13) > 0)
                {
                    results.Add(13);
                }
                if (Count(14) > 0)
                {
                    results.Add(14);
                }
            }

            return results;
        }

        /// <summary>
        /// Chooses ranks to attach as single cards. First choice: isolated lone cards, chain-start
        /// ranks holding two cards (one spare) and double-chain-start ranks holding three. If none
        /// exist, isolated pairs are used; if still none, every exact single. The ranks in
        /// excludeIndex are removed from whichever list wins, and the result may be shorter than
        /// count.
        /// </summary>
        public List<int> RequireSingle(int count, List<int> excludeIndex, bool hasLaiZi)
        {
            var data = PerfectSingle(-1);
            // With no exact single in hand and two or more singles wanted, it gives up at once and
            // returns an empty list.
            if (data.Count == 0 && count >= 2)
            {
                return new List<int>();
            }

            var cpy = new List<int>();

            var preferRemove = IsolateCards();
            foreach (var idx in preferRemove)
            {
                if (CardCount[idx] == 1)
                {
                    cpy.Add(idx);
                }
            }
            // A single-chain start rank with two cards can spare one card and keep the chain
            // intact; the same reasoning applies to a double-chain start with three.
            var single_chains = AvailableSingleChain();
            foreach (int idx in single_chains)
            {
                if (CardsCount[idx] == 2)
                {
                    cpy.Add(idx);
                }
            }
            var double_chains = AvailableDoubleChain();
            foreach (int idx in double_chains)
            {
                if (CardsCount[idx] == 3)
                {
                    cpy.Add(idx);
                }
            }


            // Pairs are broken only when nothing better turned up.
            if (cpy.Count == 0)
            {
                foreach (var idx in preferRemove)
                {
                    if (CardCount[idx] == 2)
                    {
                        cpy.Add(idx);
                    }
                }
            }

            if (cpy.Count == 0)
            {
                return data.Except(excludeIndex).ToList();
            }
            else
            {
                return cpy.Except(excludeIndex).ToList();
            }
        }

        /// <summary>
        /// Chooses ranks to attach as pairs. First choice: isolated exact pairs plus single-chain
        /// starts that hold three cards. If those, minus excludeIndex, number at least count, they
        /// are returned as they are. Otherwise every rank with two or more cards outside
        /// excludeIndex is considered, and exact pairs are moved to the front.
        /// </summary>
        public List<int> RequireDouble(int count, List<int> excludeIndex, bool hasLaiZi)
        {
            var preferRemove = IsolateCards();
            preferRemove.RemoveAll((x) =>
            {
                return CardsCount[x] != 2;
            });

            var single_chains = AvailableSingleChain();
            foreach (int idx in single_chains)
            {
                if (CardsCount[idx] == 3)
                {
                    preferRemove.Add(idx);
                }
            }

            preferRemove = preferRemove.Except(excludeIndex).ToList();

            if (preferRemove.Count >= count)
            {
                return preferRemove;
            }

            var all = AvailableDouble();

            var possible = new List<int>(all.Except(excludeIndex));

            // When pairs are still short and LaiZi is available, lone ranks 0..12 are added, since
            // LaiZi can complete one of them into a pair.
            if (possible.Count < count && hasLaiZi)
            {
                for (int i = 0; i <= 12; i++)
                {
                    if (CardCount[i] == 1)
                    {
                        possible.Add(i);
                    }
                }
            }

            List<int> top = new List<int>();

            foreach (var p in possible)
            {
                if (CardCount[p] == 2)
                {
                    top.Add(p);
                }
            }

            // With no exact pair among the candidates, the list is returned unreordered. Otherwise
            // SortPriority appends the rest after the exact pairs, so a triple or bomb is broken
            // only after every clean pair.
            if (top.Count == 0)
            {
                return possible;
            }

            SortPriority(possible, top);

            return top;
        }

        /// <summary>
        /// Appends to top, in place, the entries of all that top lacks, keeping their order; a
        /// value repeated in all is appended only once.
        /// </summary>
        public void SortPriority(List<int> all, List<int> top)
        {
            var except = all.Except(top);
            top.AddRange(except);
        }

        /// <summary>
        /// Builds alternative attachment sets from the first few candidates. For len 2 it makes the
        /// three pairings of extra[0..2]; for len 3 it makes the four ways of leaving one of
        /// extra[0..3] out. Any other length gives an empty list. Callers use it only when extra
        /// holds more than len entries, which guarantees enough elements.
        /// </summary>
        public List<int[]> ListTripleChainExtra(List<int> extra, int len)
        {
            List<int[]> ret;
            if (len == 2)
            {
                ret = new List<int[]>();
                ret.Add(new int[] { extra[0], extra[1] });
                ret.Add(new int[] { extra[1], extra[2] });
                ret.Add(new int[] { extra[0], extra[2] });

                return ret;
            }
            else if (len == 3)
            {
                ret = new List<int[]>();
                ret.Add(new int[] { extra[0], extra[1], extra[2] });
                ret.Add(new int[] { extra[1], extra[2], extra[3] });
                ret.Add(new int[] { extra[0], extra[2], extra[3] });
                ret.Add(new int[] { extra[0], extra[1], extra[3] });

                return ret;
            }

            return new List<int[]>();
        }

        /// <summary>
        /// Returns the end - start elements that begin at start. When that count equals the list
        /// size, the same list instance comes back instead of a copy. start + (end - start) must
        /// not exceed input.Count, or CopyTo throws.
        /// </summary>
        public List<int> TrimList(List<int> input, int start, int end)
        {
            int len = end - start;
            if (len == input.Count)
            {
                return input;
            }
            else
            {
                var arr = new int[len];
                input.CopyTo(start, arr, 0, len);
                return new List<int>(arr);
            }
        }

        /// <summary>
        /// Builds a second hand without every card of the ranks in tripleList, fourth cards
        /// included. It then asks that remainder for one attachment per rank of the range: pairs
        /// when isDouble, otherwise singles. This way the chain's own ranks are never offered as
        /// attachments.
        /// </summary>
        public List<int> FindBestTripleExtra(bool isDouble, CardRange tripleList, bool hasLaiZi)
        {
            var aftercpy = ToCardValues();
            aftercpy.RemoveAll((x) =>
            {
                return tripleList.In(CardValueToIndex(x));
            });

            var afterCards = new HandCards(aftercpy);

            var len = tripleList.Length();

            if (isDouble)
            {
                return afterCards.RequireDouble(len, new List<int>(), hasLaiZi);
            }
            else
            {
                return afterCards.RequireSingle(len, new List<int>(), hasLaiZi);
            }
        }

        /// <summary>
        /// Proposes opening plays. If the whole hand, plus a LaiZi card when allowed, forms one
        /// valid style, that style is the only proposal. Otherwise it collects the first single
        /// chain, the first double chain, the first triple chain with attachments, and triples with
        /// isolated cards. It then adds isolated singles and pairs, and a bomb only as a last
        /// resort. The list is sorted with bombs last, and with LaiZi a play that uses the whole
        /// hand is raised one level.
        /// </summary>
        public List<CardStyle> FindLeastCardPlay(bool hasLaizi)
        {
            if (hasLaizi)
            {
                var value = CardsSet.ToList();
                // The value 0x50 is appended alongside the real values before
                // FromCardsValueWithLaizi evaluates the hand.
                value.Add(0x50);
                int best = 0;
                var style = CardStyle.FromCardsValueWithLaizi(value, ref best, ECardStyle.Invalid);
                if (style.Valid())
                {
                    return new List<CardStyle> { style };
                }
            }
            else
            {
                var style = CardStyle.FromCardsValue(CardsSet.ToList());
                if (style.Valid())
                {
                    return new List<CardStyle> { style };
                }
            }

            var result = new List<CardStyle>();

            var booms = AvailableBoom();
            var tripleChains = AvailableTripleChainRange(hasLaizi);
            var doubleChains = AvailableDoubleChainRange(hasLaizi);
            var singleChains = AvailableSingleChainRange(hasLaizi);

            // A triple chain must not swallow a bomb rank. When a bomb falls inside the range, the
            // shorter side is cut off.
            foreach (var t in tripleChains)
            {
                foreach (var b in booms)
                {
                    if (b >= t.Start && b <= t.End)
                    {
                        // For example, in range 2..6 with a bomb at 5, 5 - 2 = 3 > 6 - 5 = 1, so
                        // End becomes 4. With the bomb at 3, 1 > 3 fails, so Start becomes 4.
                        if (b - t.Start > t.End - b)
                        {
                            t.End = b - 1;
                        }
                        else
                        {
                            t.Start = b + 1;
                        }
                    }
                }
            }
            // After trimming, triple chains shorter than two ranks are dropped, and double chains
            // shorter than three (below).
            tripleChains.RemoveAll((x) =>
            {
                return x.Length() < 2;
            });

            foreach (var d in doubleChains)
            {
                foreach (var b in booms)
                {
                    if (b >= d.Start && b <= d.End)
                    {
                        if (b - d.Start > d.End - b)
                        {
                            d.End = b - 1;
                        }
                        else
                        {
                            d.Start = b + 1;
                        }
                    }
                }
            }
            doubleChains.RemoveAll((x) => { return x.Length() < 3; });

            // Isolated ranks split by count; isolated ranks with three or four cards fall into
            // neither list.
            var isolate = IsolateCards();
            var ones = new List<int>();
            var twos = new List<int>();
            foreach (var idx in isolate)
            {
                switch (CardCount[idx])
                {
                    case 1: ones.Add(idx);
                        break;
                    case 2: twos.Add(idx);
                        break;
                }
            }

            var triples = PerfectTriple(-1);

            // Only the first range of each chain kind is offered.
            if (singleChains.Count > 0)
            {
                result.Add(CardStyle.SingleChainStyle(singleChains[0].Start, singleChains[0].End));
            }

            if (doubleChains.Count > 0)
            {
                result.Add(CardStyle.DoubleChainStyle(doubleChains[0].Start, doubleChains[0].End));
            }

            // Attachments come from the hand minus the chain's ranks. sel holds single candidates
            // and selPair pair candidates; for each chain length, every combination that fits is
            // offered.
            if (tripleChains.Count > 0)
            {
                var sel = FindBestTripleExtra(false, tripleChains[0], hasLaizi);
                var selPair = FindBestTripleExtra(true, tripleChains[0], hasLaizi);
                var len = tripleChains[0].Length();
                if (len == 2)
                {
                    if (sel.Count >= 2)
                    {
                        result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, TrimList(sel, 0, len)));
                    }
                    if (selPair.Count >= 1)
                    {
                        // A pair rank listed twice supplies both attachments of a two-rank chain.
                        result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, new List<int> { selPair[0], selPair[0] }));
                    }
                }
                else if (len == 3)
                {
                    if (sel.Count >= 3)
                    {
                        result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, TrimList(sel, 0, len)));
                    }
                    else
                    {
                        if (selPair.Count >= 1 && sel.Count >= 1)
                        {
                            result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, new List<int> { sel[0], selPair[0], selPair[0] }));
                        }
                    }
                }
                else if (len == 4)
                {
                    if (sel.Count >= 4)
                    {
                        result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, TrimList(sel, 0, len)));
                    }

                    if (selPair.Count >= 1 && sel.Count >= 2)
                    {
                        result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, new List<int> { selPair[0], selPair[0], sel[0], sel[1] }));
                    }

                    if (selPair.Count >= 2)
                    {
                        result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, new List<int> { selPair[0], selPair[0], selPair[1], selPair[1] }));
                    }
                }

                // When singles plus pairs (two cards each) cannot cover one attachment per rank,
                // the bare chain is offered as well.
                if (selPair.Count * 2 + sel.Count < len)
                {
                    result.Add(CardStyle.TripleChainZeroStyle(tripleChains[0].Start, tripleChains[0].End));
                }
            }

            // Every exact triple is offered with the lowest isolated single, and with the lowest
            // isolated pair below.
            if (ones.Count > 0)
            {
                foreach (var trib in triples)
                {
                    result.Add(CardStyle.TripleOneStyle(trib, new List<int> { ones[0] }));
                }
            }

            if (twos.Count > 0)
            {
                foreach (var trib in triples)
                {
                    result.Add(CardStyle.TripleTwoStyle(trib, new List<int> { twos[0] }));
                }
            }

            // Bare triples are offered only when no isolated single or pair exists to attach.
            if (twos.Count + ones.Count == 0)
            {
                foreach (var t in triples)
                {
                    result.Add(CardStyle.TripleZeroStyle(t));
                }
            }

            // When the hand has exactly one triple and exactly one isolated single, the single is
            // offered only as the triple's attachment, not alone; pairs follow the same rule
            // below.
            if (triples.Count != 1 || ones.Count != 1)
            {
                foreach (var o in ones)
                {
                    result.Add(CardStyle.SingleStyle(o));
                }
            }

            if (triples.Count != 1 || twos.Count != 1)
            {
                foreach (var t in twos)
                {
                    result.Add(CardStyle.DoubleStyle(t));
                }
            }

            // A bomb is proposed only when nothing else was found, and then only the lowest.
            if (result.Count == 0 && booms.Count > 0)
            {
                result.Add(CardStyle.BoomStyle(booms[0]));
            }

            // Three-way comparison: -1, 0 or 1.
            int greaterOrEqual(int a, int b)
            {
                if (a < b)
                {
                    return -1;
                }
                else if (a == b)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }

            // Bombs go after every other play and are ordered among themselves by StartValue.
            // Otherwise plays are ordered by StartValue, and equal starts put plays with more
            // cards first.
            result.Sort((a, b) =>
            {
                if (a.Style == ECardStyle.Boom)
                {
                    if (b.Style == ECardStyle.Boom)
                    {
                        return greaterOrEqual(a.StartValue, b.StartValue);
                    }
                    else
                    {
                        return 1;
                    }
                }
                if (b.Style == ECardStyle.Boom)
                {
                    if (a.Style == ECardStyle.Boom)
                    {
                        return greaterOrEqual(a.StartValue, b.StartValue);
                    }
                    else
                    {
                        return -1;
                    }
                }
                // triple zero, double, single
                if (a.Style == b.Style || (int)a.Style + (int)b.Style == (int)ECardStyle.Triple_Zero + (int)ECardStyle.Double || (int)a.Style + (int)b.Style == (int)ECardStyle.Triple_Zero + (int)ECardStyle.Single || (int)a.Style + (int)b.Style == (int)ECardStyle.Triple_Zero + (int)ECardStyle.Boom)
                {
                    // Plays that match on style, or on one of the listed style-value sums, and
                    // that share start and end are ordered by their lowest attachment. Only a's
                    // Extra is checked for emptiness, so b's Extra is expected to be non-empty in
                    // that case.
                    if (a.StartValue == b.StartValue && a.EndValue == b.EndValue && a.Extra != null && a.Extra.Count > 0)
                    {
                        int minA = a.Extra.Min();
                        int minB = b.Extra.Min();
                        return greaterOrEqual(minA, minB);
                    }
                }
                // Lower starting rank first.
                if (a.StartValue < b.StartValue)
                {
                    return -1;
                }
                else if (a.StartValue == b.StartValue)
                {
                    // On a tie, the play using more cards comes first, so a longer play from the
                    // same rank is preferred.
                    var lenA = a.GetCardsCount();
                    var lenB = b.GetCardsCount();
                    if (lenA < lenB)
                    {
                        return 1;
                    }
                    else if (lenA == lenB)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return 1;
                }
            });

            // With LaiZi, a play that uses every held card gets the LaiZi card added. A single
            // becomes a pair (or the joker bomb for index 13 or 14), a pair becomes a triple, and
            // a bare triple becomes a bomb.
            if (hasLaizi)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    var s = result[i];
                    if (s.GetCardsCount() == CardsSet.Count)
                    {
                        switch (s.Style)
                        {
                            case ECardStyle.Single:
                                if (s.StartValue >= 13) result[i] = CardStyle.JokerBoom;
                                else
                                    result[i] = CardStyle.DoubleStyle(s.StartValue);
                                break;
                            case ECardStyle.Double:
                                result[i] = CardStyle.TripleZeroStyle(s.StartValue);
                                break;
                            case ECardStyle.Triple_Zero:
                                result[i] = CardStyle.BoomStyle(s.StartValue);
                                break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Proposes plays that shed many cards, without LaiZi. It offers the first triple chain
        /// with exact singles or pairs (or bare), the first double and single chains, and each
        /// exact triple outside that chain with the lowest single and pair. If none of these exist,
        /// every exact single and pair is offered; if still none, the bombs. Results are sorted by
        /// StartValue.
        /// </summary>
        public List<CardStyle> FindLongestPlay()
        {
            var result = new List<CardStyle>();

            var booms = AvailableBoom();
            var tripleChains = AvailableTripleChainRange();
            var doubleChains = AvailableDoubleChainRange();
            var singleChains = AvailableSingleChainRange();

            var triples = PerfectTriple(-1);
            var doubles = PerfectDouble(-1);
            var singles = PerfectSingle(-1);

            var tribleExist = triples.Count;
            var doubleExist = doubles.Count;
            var singleExist = singles.Count;

            var tripleChainExist = tripleChains.Count;
            var doubleChainExist = doubleChains.Count;
            var singleChainExist = singleChains.Count;

            if (tripleChainExist > 0)
            {
                int chainCount = tripleChains[0].Length();
                bool succeed = false;
                // Singles and pairs each get their own proposal when there are enough of them; the
                // bare chain appears only when neither does.
                if (singleExist >= chainCount)
                {
                    succeed = true;
                    var extra = TrimList(singles, 0, chainCount);
                    result.Add(CardStyle.TripleChainOneStyle(tripleChains[0].Start, tripleChains[0].End, extra));
                }
                if (doubleExist >= chainCount)
                {
                    succeed = true;
                    var extra = TrimList(doubles, 0, chainCount);
                    result.Add(CardStyle.TripleChainTwoStyle(tripleChains[0].Start, tripleChains[0].End, extra));
                }
                if (!succeed)
                {
                    result.Add(CardStyle.TripleChainZeroStyle(tripleChains[0].Start, tripleChains[0].End));
                }
            }

            if (doubleChainExist > 0)
            {
                result.Add(CardStyle.DoubleChainStyle(doubleChains[0].Start, doubleChains[0].End));
            }

            if (singleChainExist > 0)
            {
                result.Add(CardStyle.SingleChainStyle(singleChains[0].Start, singleChains[0].End));
            }

            if (tribleExist > 0)
            {
                foreach (var t in triples)
                {
                    // Triples already used by the first triple chain are not offered again on
                    // their own.
                    if (tripleChains.Count > 0 && t >= tripleChains[0].Start && t <= tripleChains[0].End)
                    {
                        continue;
                    }
                    bool succeed = false;
                    if (singleExist >= 1)
                    {
                        succeed = true;
                        var extra = TrimList(singles, 0, 1);
                        result.Add(CardStyle.TripleOneStyle(t, extra));
                    }
                    if (doubleExist >= 1)
                    {
                        succeed = true;
                        var extra = TrimList(doubles, 0, 1);
                        result.Add(CardStyle.TripleTwoStyle(t, extra));
                    }
                    if (!succeed)
                    {
                        result.Add(CardStyle.TripleZeroStyle(t));
                    }
                }
            }

            // Singles and pairs are merged and sorted so they come out in rank order; a rank's
            // count decides which style it gets.
            if (result.Count == 0)
            {
                doubles.AddRange(singles);
                doubles.Sort();

                foreach (var id in doubles)
                {
                    if (CardCount[id] == 1)
                    {
                        result.Add(CardStyle.SingleStyle(id));
                    }
                    if (CardCount[id] == 2)
                    {
                        result.Add(CardStyle.DoubleStyle(id));
                    }
                }
            }

            // Bombs are offered only when the hand holds nothing else this method recognises.
            if (result.Count == 0)
            {
                foreach (var b in booms)
                {
                    result.Add(CardStyle.BoomStyle(b));
                }
            }
            // The sort compares StartValue only; List.Sort is not stable, so plays with equal
            // starts may change order.
            result.Sort((x, y) =>
            {
                if (x.StartValue == y.StartValue)
                {
                    return 0;
                }
                else if (x.StartValue < y.StartValue)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            });
            return result;
        }

        /// <summary>
        /// Lists plays that beat lastStyle, or opening plays when lastStyle is Invalid. Each style
        /// has its own search, mostly ranks or chain starts above lastStyle.StartValue with the
        /// same shape, with LaiZi variants when hasLaiZi is set. Bombs are then added after or
        /// among the results.
        /// </summary>
        public List<CardStyle> FindAvailableTake(CardStyle lastStyle, bool hasLaiZi)
        {
            var result = new List<CardStyle>();
            List<int> booms;
            // Only a bomb must start above the previous play; any bomb beats another style.
            int boomAbove = lastStyle.Style == ECardStyle.Boom ? lastStyle.StartValue : -1;

            if (hasLaiZi)
            {
                // With the wild card, any triple can become a bomb and a lone joker can pair with
                // the wild card, so those count as bombs too. Both jokers are already listed.
                booms = AvailableBoom(true, boomAbove);
                booms.AddRange(AvailableTriple(true, boomAbove));
                booms = booms.Distinct().ToList();

                if (CardCount[14] + CardCount[13] == 1)
                {
                    booms.Add(ECardIndex.CardIndex_JokerBoom);
                }
            }
            else
            {
                booms = AvailableBoom(true, boomAbove);
            }

            if (lastStyle.Style != ECardStyle.Invalid && booms.Count == 0)
            {
                // The LaiZi card counts toward the hand size. For example, facing a five-card play
                // with four cards, no bomb and no LaiZi, nothing can match, so an empty list is
                // returned at once.
                int cardCount = Size() + ((hasLaiZi) ? 1 : 0);
                if (cardCount < lastStyle.GetCardsCount())
                {
                    return result;
                }
            }

            switch (lastStyle.Style)
            {
                case ECardStyle.Invalid:
                    {
                        result.AddRange(FindLeastCardPlay(hasLaiZi));
                        return result;
                    }

                case ECardStyle.Boom:
                    {
                        foreach (var i in booms)
                        {
                            result.Add(CardStyle.BoomStyle(i));
                        }
                    }
                    break;

                case ECardStyle.Triple_One:
                    {
                        List<int> availableTriple = new List<int>();
                        // Candidates are exact triples above the last one, or pairs to be
                        // completed by LaiZi; usedLaizi records whether LaiZi went to that.
                        bool usedLaizi = FindAvailableTriple_LaiZi(hasLaiZi, lastStyle.StartValue, availableTriple);

                        foreach (var triple in availableTriple)
                        {
                            // LaiZi is passed on to the attachment search only if the triple did
                            // not already use it. Each returned single yields its own play.
                            var extra = FindBestTripleExtra(false, new CardRange(triple, triple), hasLaiZi && usedLaizi == false);
                            if (extra.Count > 0)
                            {
                                foreach (var i in extra)
                                {
                                    result.Add(CardStyle.TripleOneStyle(triple, new List<int> { i }));
                                }
                            }
                        }
                    }
                    break;

                case ECardStyle.Triple_Two:
                    {
                        List<int> availableTriple = new List<int>();
                        bool usedLaizi = FindAvailableTriple_LaiZi(hasLaiZi, lastStyle.StartValue, availableTriple);

                        foreach (var triple in availableTriple)
                        {
                            // As for Triple_One, but each attachment is a pair rank.
                            var extra = FindBestTripleExtra(true, new CardRange(triple, triple), hasLaiZi && usedLaizi == false);
                            if (extra.Count > 0)
                            {
                                foreach (var i in extra)
                                {
                                    result.Add(CardStyle.TripleTwoStyle(triple, new List<int> { i }));
                                }
                            }
                        }
                    }
                    break;

                case ECardStyle.Triple_Zero:
                    {
                        List<int> availableTriple = new List<int>();
                        bool usedLaizi = FindAvailableTriple_LaiZi(hasLaiZi, lastStyle.StartValue, availableTriple);
                        foreach (var triple in availableTriple)
                        {
                            result.Add(CardStyle.TripleZeroStyle(triple));
                        }
                    }
                    break;

                case ECardStyle.Double:
                    {
                        // Exact pairs come first, then pairs taken from triples that sit in single
                        // chains, sorted. After that come any remaining ranks with two or more
                        // cards above the last pair, so triples and bombs are broken last.
                        var doubles = PerfectDouble(lastStyle.StartValue);
                        doubles.AddRange(DoubleStripFromChain(lastStyle.StartValue));
                        doubles.Sort();
                        var avalDoubles = AvailableDouble(true, lastStyle.StartValue);
                        foreach (var d in avalDoubles)
                        {
                            if (!doubles.Contains(d))
                            {
                                doubles.Add(d);
                            }
                        }

                        // With no pair at all and LaiZi available, any lone rank up to 12 above
                        // the last pair can be completed; jokers are left out.
                        if (doubles.Count == 0 && hasLaiZi)
                        {
                            avalDoubles = AvailableSingle(true, lastStyle.StartValue);
                            foreach (var s in avalDoubles)
                            {
                                if (s <= 12)
                                {
                                    doubles.Add(s);
                                }
                            }
                        }

                        foreach (var i in doubles)
                        {
                            result.Add(CardStyle.DoubleStyle(i));
                        }
                    }
                    break;

                case ECardStyle.Single:
                    {
                        // Exact singles, then cards that chains can spare, sorted, then any other
                        // rank above, so larger groups are broken last.
                        var singles = PerfectSingle(lastStyle.StartValue);

                        singles.AddRange(SingleStripFromChain(lastStyle.StartValue));
                        singles.Sort();

                        var ss = AvailableSingle(true, lastStyle.StartValue);
                        foreach (var i in ss)
                        {
                            if (!singles.Contains(i))
                            {
                                singles.Add(i);
                            }
                        }

                        foreach (var i in singles)
                        {
                            result.Add(CardStyle.SingleStyle(i));
                        }
                    }
                    break;

                case ECardStyle.Single_Chain:
                    {
                        // Chains of the same length that start above the last one, plus
                        // LaiZi-completed starts not already listed.
                        var singleChains = AvailableSingleChain(true, lastStyle.StartValue, lastStyle.Length());

                        if (hasLaiZi)
                        {
                            var tmp = AvailableSingleChain_LaiZi(lastStyle.StartValue, lastStyle.Length());
                            foreach (var sv in tmp)
                            {
                                if (!singleChains.Contains(sv))
                                {
                                    singleChains.Add(sv);
                                }
                            }
                        }

                        foreach (var i in singleChains)
                        {
                            // The end keeps the last chain's span. For example, facing 2..6, a
                            // start of 4 gives 4..8.
                            result.Add(CardStyle.SingleChainStyle(i, i + lastStyle.EndValue - lastStyle.StartValue));
                        }
                    }
                    break;

                case ECardStyle.Double_Chain:
                    {
                        var doubleChains = AvailableDoubleChain(true, lastStyle.StartValue, lastStyle.Length());

                        if (hasLaiZi)
                        {
                            var tmp = AvailableDoubleChain_LaiZi(lastStyle.StartValue, lastStyle.Length());
                            foreach (var sv in tmp)
                            {
                                if (!doubleChains.Contains(sv))
                                {
                                    doubleChains.Add(sv);
                                }
                            }
                        }

                        foreach (var i in doubleChains)
                        {
                            result.Add(CardStyle.DoubleChainStyle(i, i + lastStyle.EndValue - lastStyle.StartValue));
                        }
                    }
                    break;

                case ECardStyle.Triple_Chain_Zero:
                    {
                        // With LaiZi, natural chains come first, followed by LaiZi starts not
                        // already found.
                        var chains = AvailableTripleChain(true, lastStyle.StartValue, lastStyle.Length());
                        if (hasLaiZi)
                        {
                            var tmp = AvailableTripleChain_LaiZi(lastStyle.StartValue, lastStyle.Length());

                            var allChains = new List<int>();
                            allChains.AddRange(chains);
                            allChains.AddRange(tmp.Except(chains));

                            foreach (var i in allChains)
                            {
                                result.Add(CardStyle.TripleChainZeroStyle(i, i + lastStyle.EndValue - lastStyle.StartValue));
                            }
                        }
                        else
                        {
                            foreach (var i in chains)
                            {
                                result.Add(CardStyle.TripleChainZeroStyle(i, i + lastStyle.EndValue - lastStyle.StartValue));
                            }
                        }
                    }
                    break;

                case ECardStyle.Triple_Chain_One:
                    {
                        var chains = AvailableTripleChain(true, lastStyle.StartValue, lastStyle.Length());
                        bool usingLaizi = false;
                        // The LaiZi chain search is used only when no natural chain exists;
                        // usingLaizi then keeps LaiZi away from the attachments.
                        if (chains.Count == 0 && hasLaiZi)
                        {
                            usingLaizi = true;
                            chains = AvailableTripleChain_LaiZi(lastStyle.StartValue, lastStyle.Length());
                        }

                        int len = lastStyle.Length();
                        foreach (var i in chains)
                        {
                            var extra = FindBestTripleExtra(false, new CardRange(i, i + len - 1), hasLaiZi && usingLaizi == false);

                            int extraCount = extra.Count;
                            // One attachment per chain rank: an exact count is used directly, a
                            // surplus is expanded into the alternatives from ListTripleChainExtra,
                            // and a shortfall is handled below with pairs.
                            if (extraCount == len)
                            {
                                result.Add(CardStyle.TripleChainOneStyle(i, i + lastStyle.EndValue - lastStyle.StartValue, extra));
                            }
                            else if (extraCount > len)
                            {
                                var lists = ListTripleChainExtra(extra, len);
                                foreach (var l in lists)
                                {
                                    result.Add(CardStyle.TripleChainOneStyle(i, i + lastStyle.EndValue - lastStyle.StartValue, new List<int>(l)));
                                }
                            }
                            else
                            {
                                if (len == 2)
                                {
                                    // For two ranks, a pair split into two singles can supply both
                                    // attachments; LaiZi is not offered here.
                                    var double_single = FindBestTripleExtra(true, new CardRange(i, i + len - 1), false);
                                    foreach (var d in double_single)
                                    {
                                        result.Add(CardStyle.TripleChainOneStyle(i, i + lastStyle.EndValue - lastStyle.StartValue, new List<int> { d, d }));
                                    }
                                }

                                if (len == 3)
                                {
                                    // For three ranks, one pair plus the first single, or, with no
                                    // single, two cards of rest[0] plus one of rest[1].
                                    var rest = FindBestTripleExtra(true, new CardRange(i, i + len - 1), false);
                                    if (extra.Count > 0)
                                    {
                                        foreach (var r in rest)
                                        {
                                            result.Add(CardStyle.TripleChainOneStyle(i, i + lastStyle.EndValue - lastStyle.StartValue, new List<int> { r, r, extra[0] }));
                                        }
                                    }
                                    else if (rest.Count >= 2)
                                    {
                                        result.Add(CardStyle.TripleChainOneStyle(i, i + lastStyle.EndValue - lastStyle.StartValue, new List<int> { rest[0], rest[0], rest[1] }));
                                    }
                                }
                            }
                        }
                    }
                    break;

                case ECardStyle.Triple_Chain_Two:
                    {
                        // Same shape as Triple_Chain_One, but only exact or surplus pair
                        // attachments produce plays; a shortfall produces nothing.
                        var chains = AvailableTripleChain(true, lastStyle.StartValue, lastStyle.Length());

                        bool usingLaizi = false;
                        if (chains.Count == 0 && hasLaiZi)
                        {
                            usingLaizi = true;
                            chains = AvailableTripleChain_LaiZi(lastStyle.StartValue, lastStyle.Length());
                        }

                        int len = lastStyle.Length();
                        foreach (var i in chains)
                        {
                            var extra = FindBestTripleExtra(true, new CardRange(i, i + len - 1), hasLaiZi && usingLaizi == false);

                            int extraCount = extra.Count;
                            if (extraCount == lastStyle.Length())
                            {
                                result.Add(CardStyle.TripleChainTwoStyle(i, i + lastStyle.EndValue - lastStyle.StartValue, extra));
                            }
                            else if (extraCount > lastStyle.Length())
                            {
                                var lists = ListTripleChainExtra(extra, lastStyle.Length());
                                foreach (var l in lists)
                                {
                                    result.Add(CardStyle.TripleChainTwoStyle(i, i + lastStyle.EndValue - lastStyle.StartValue, new List<int>(l)));
                                }
                            }
                        }
                    }
                    break;

                default:
                    break;
            }

            // Bombs are added for any valid non-bomb last play; the Boom case above has already
            // listed its own.
            if (lastStyle.Valid() && lastStyle.Style != ECardStyle.Boom)
            {
                if (hasLaiZi)
                {
                    // With LaiZi, any triple rank can become a bomb, and holding one or both
                    // jokers offers the joker bomb.
                    booms = AvailableTriple();
                    if (CardsCount[14] + CardsCount[13] >= 1)
                    {
                        booms.Add(ECardIndex.CardIndex_JokerBoom);
                    }
                }
                else
                {
                    booms = AvailableBoom();
                }

                // For single, pair and bare-triple answers, a bomb is placed just before the first
                // play of its own rank, so breaking that rank is shown first as a bomb. Bombs with
                // no such play are appended; for other styles all bombs go at the end.
                if (lastStyle.Style == ECardStyle.Single || lastStyle.Style == ECardStyle.Double || lastStyle.Style == ECardStyle.Triple_Zero)
                {
                    foreach (var b in booms)
                    {
                        bool found = false;
                        for (int i = 0; i < result.Count; i++)
                        {
                            var currentStyle = result[i];
                            if (currentStyle.StartValue == b)
                            {
                                result.Insert(i, CardStyle.BoomStyle(b));
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            result.Add(CardStyle.BoomStyle(b));
                        }
                    }
                }
                else
                {
                    foreach (var b in booms)
                    {
                        result.Add(CardStyle.BoomStyle(b));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Grows a few clicked cards into a full play. One card can become a pair, triple or bomb
        /// that beats the last play. Two adjacent singles, or one pair, can be extended into a
        /// chain when opening, or matched to an available chain answer. Three plus one can become a
        /// triple with a pair when answering Triple_Two. Anything else gives Invalid.
        /// </summary>
        public CardStyle CompleteClickStyle(int[] selectCard, CardStyle lastCardStyle, bool hasLaiZi)
        {
            int count = selectCard.Length;

            Dictionary<int, int> counter = new Dictionary<int, int>();
            foreach (var sc in selectCard)
            {
                int cardIndex = CardValueToIndex(sc);
                int existCount = 0;
                if (counter.TryGetValue(cardIndex, out existCount))
                {
                    existCount++;
                    counter[cardIndex] = existCount;
                }
                else
                {
                    counter.Add(cardIndex, 1);
                }
            }

            // first and last follow the dictionary's enumeration order. selectCard must not be
            // empty, because Last() and First() throw on an empty dictionary.
            var last = counter.Last();
            var first = counter.First();

            switch (count)
            {
                case 1:
                    {
                        int cardIndex = first.Key;
                        var availableTakes = FindAvailableTake(lastCardStyle, hasLaiZi);
                        // When every available answer is a bomb (also true when there are none), a
                        // bomb at the clicked rank is returned if one is listed.
                        if (availableTakes.All((sty) =>
                        {
                            return sty.Style == ECardStyle.Boom;
                        }))
                        {
                            var found = availableTakes.Find((x) => { return x.StartValue == cardIndex; });
                            if (found != null)
                            {
                                return found;
                            }
                        }
                        switch (lastCardStyle.Style)
                        {
                            case ECardStyle.Double:
                                {
                                    // A rank holding two or three cards above the last pair yields
                                    // a pair of that rank.
                                    var count2 = Count(cardIndex);
                                    if ((count2 == 2 || count2 == 3) && cardIndex > lastCardStyle.StartValue)
                                    {
                                        return CardStyle.DoubleStyle(cardIndex);
                                    }
                                }
                                break;
                            case ECardStyle.Triple_Zero:
                            case ECardStyle.Triple_One:
                            case ECardStyle.Triple_Two:
                                // Any triple-based last play is answered here with a bare triple
                                // of exactly three cards.
                                if (Count(cardIndex) == 3 && cardIndex > lastCardStyle.StartValue)
                                {
                                    return CardStyle.TripleZeroStyle(cardIndex);
                                }

                                break;
                            case ECardStyle.Boom:
                                // Clicking a joker gives the joker bomb when both are held;
                                // otherwise a four-card rank above the last bomb is needed.
                                if (cardIndex >= 13)
                                {
                                    if (Count(13) == 1 && Count(14) == 1)
                                    {
                                        return CardStyle.JokerBoom;
                                    }
                                }
                                else if (Count(cardIndex) == 4 && cardIndex > lastCardStyle.StartValue)
                                {
                                    return CardStyle.BoomStyle(cardIndex);
                                }
                                break;
                        }
                    }
                    break;
                case 2:
                    {
                        // Two different, adjacent ranks with equal selected counts (one card each
                        // when the total is two).
                        if (counter.Count == 2 && last.Value == first.Value && last.Key - first.Key == 1)
                        {
                            if (lastCardStyle.Style == ECardStyle.Invalid || first.Key > lastCardStyle.StartValue)
                            {
                                if (first.Value == 1)
                                {
                                    if (lastCardStyle.Style == ECardStyle.Invalid)
                                    {
                                        // Walks upward from the rank after the pair, up to index
                                        // 11. Within four ranks of the first, any held card
                                        // extends the chain; beyond that, only a rank holding
                                        // exactly one card does, so pairs further up are not
                                        // broken. The walk stops at the first gap.
                                        int forward = 0;
                                        for (int i = last.Key + 1; i <= 11; i++)
                                        {
                                            int input = Count(i);
                                            if (i - first.Key <= 4)
                                            {
                                                if (input >= 1)
                                                {
                                                    forward++;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                if (input == 1)
                                                {
                                                    forward++;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // Three more ranks give at least five. For example,
                                        // clicking ranks 2 and 3 with cards at 4, 5 and 6, and two
                                        // cards at 7 (more than four past 2), stops at 7 and
                                        // yields 2..6.
                                        if (forward >= 3)
                                        {
                                            return CardStyle.SingleChainStyle(first.Key, last.Key + forward);
                                        }
                                    }
                                    else if (lastCardStyle.Style == ECardStyle.Single_Chain)
                                    {
                                        var cp = FindAvailableTake(lastCardStyle, hasLaiZi);

                                        foreach (var c in cp)
                                        {
                                            if (c.StartValue == first.Key)
                                            {
                                                return c;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Both cards are one rank, so first and last are the same entry; the chain
                        // grows upward through ranks holding exactly two.
                        if (last.Value == 2)
                        {
                            if (lastCardStyle.Style == ECardStyle.Invalid)
                            {
                                int forward = 0;
                                for (int i = last.Key + 1; i <= 11; i++)
                                {
                                    if (Count(i) == 2)
                                    {
                                        forward++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                // Two more pairs give a three-pair chain at least.
                                if (forward >= 2)
                                {
                                    return CardStyle.DoubleChainStyle(first.Key, last.Key + forward);
                                }
                            }
                            else if (lastCardStyle.Style == ECardStyle.Double_Chain)
                            {
                                var cp = FindAvailableTake(lastCardStyle, hasLaiZi);

                                foreach (var c in cp)
                                {
                                    if (c.StartValue == first.Key)
                                    {
                                        return c;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case 4:
                    // The three-card rank may be either dictionary entry, and the other rank must
                    // hold exactly two cards in the hand, so the attachment is a full pair.
                    if (lastCardStyle.Style == ECardStyle.Triple_Two)
                    {
                        if (first.Value == 3 && Count(last.Key) == 2)
                        {
                            return CardStyle.TripleTwoStyle(first.Key, new List<int> { last.Key });
                        }
                        else if (last.Value == 3 && Count(first.Key) == 2)
                        {
                            return CardStyle.TripleTwoStyle(last.Key, new List<int> { first.Key });
                        }
                    }
                    break;
            }
            return CardStyle.Invalid;
        }

        /// <summary>
        /// Sums, over all 15 ranks, the absolute difference between cards held and cards the style
        /// uses. This counts both leftovers and shortfalls. For example, holding two of rank 5 and
        /// one of rank 7 against a single at 5 gives |2 - 1| + |1 - 0| = 2.
        /// </summary>
        public int GetExceedCountByStyle(CardStyle style)
        {
            int count = 0;
            List<int> sty = GetCardsValueByStyle(style);
            for (int i = 0; i <= 14; ++i)
            {
                var left = Math.Abs(Count(i) - sty[i]);
                if (left > 0)
                {
                    count += (left);
                }
            }
            return count;
        }

        /// <summary>
        /// Per-rank card counts a style uses, as 15 entries. Attachments are added with +=, so
        /// several attachments at one rank accumulate.
        /// </summary>
        public List<int> GetCardsValueByStyle(CardStyle style)
        {
            List<int> result = new List<int>(new int[15]);
            switch (style.Style)
            {
                case ECardStyle.Boom:
                    result[style.StartValue] = 4;
                    // For the joker bomb, indices 13 and 14 are also set to one card each.
                    if (style.StartValue == ECardIndex.CardIndex_JokerBoom)
                    {
                        result[13] = 1;
                        result[14] = 1;
                    }
                    break;

                case ECardStyle.Single:
                    result[style.StartValue] = 1; break;
                case ECardStyle.Double:
                    result[style.StartValue] = 2; break;
                case ECardStyle.Triple_Zero:
                    result[style.StartValue] = 3; break;
                case ECardStyle.Triple_One:
                    result[style.StartValue] = 3;
                    // Triple_One and Triple_Two read only Extra[0]; the Quad styles read Extra[0]
                    // and Extra[1].
                    result[style.Extra[0]] += 1;
                    break;
                case ECardStyle.Triple_Two:
                    result[style.StartValue] = 3;
                    result[style.Extra[0]] += 2;
                    break;
                case ECardStyle.Triple_Chain_Zero:
                    for (int i = style.StartValue; i <= style.EndValue; i++)
                    {
                        result[i] = 3;
                    }
                    break;
                case ECardStyle.Triple_Chain_One:
                    for (int i = style.StartValue; i <= style.EndValue; i++)
                    {
                        result[i] = 3;
                    }

                    foreach (var index in style.Extra)
                    {
                        result[index] += 1;
                    }
                    break;
                case ECardStyle.Triple_Chain_Two:
                    for (int i = style.StartValue; i <= style.EndValue; i++)
                    {
                        result[i] = 3;
                    }

                    foreach (var index in style.Extra)
                    {
                        result[index] += 2;
                    }
                    break;
                case ECardStyle.Single_Chain:
                    for (int i = style.StartValue; i <= style.EndValue; i++)
                    {
                        result[i] = 1;
                    }
                    break;
                case ECardStyle.Double_Chain:
                    for (int i = style.StartValue; i <= style.EndValue; i++)
                    {
                        result[i] = 2;
                    }
                    break;
                case ECardStyle.Quad_Single:
                    result[style.StartValue] = 4;

                    result[style.Extra[0]] += 1;
                    result[style.Extra[1]] += 1;
                    break;
                case ECardStyle.Quad_Double:
                    result[style.StartValue] = 4;

                    result[style.Extra[0]] += 2;
                    result[style.Extra[1]] += 2;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Picks concrete card values for a style. Cards in existCard whose rank is still needed
        /// are taken first and removed from that list, which the caller owns. Remaining needs are
        /// filled from the grid, color 0 first.
        /// </summary>
        public List<int> GetCardsByStyle(CardStyle style, List<int> existCard = null)
        {
            List<int> needCards = new List<int>();
            var excards = GetCardsValueByStyle(style);
            if (existCard != null)
            {
                foreach (var c in existCard)
                {
                    int index = CardValueToIndex(c);
                    if (excards[index] > 0)
                    {
                        excards[index]--;
                        needCards.Add(c);
                    }
                }

                // Each taken value is removed from existCard by its first occurrence, so the
                // caller's list is changed in place.
                foreach (var need in needCards)
                {
                    existCard.Remove(need);
                }
            }
            for (int i = 0; i < 15; i++)
            {
                var hold = new int[] { Flags[i, 0], Flags[i, 1], Flags[i, 2], Flags[i, 3] };
                for (int color = 0; color < 4; color++)
                {
                    int cardValue = CardColorIndexToValue(color, i);
                    if (excards[i] <= 0)
                        continue;
                    // Only values above 16 are taken in this loop, and none already chosen; the
                    // joker values 0x01 and 0x02 are added after it.
                    if (hold[color] == 1 && cardValue > 16 && !needCards.Contains(cardValue))
                    {
                        excards[i]--;
                        needCards.Add(cardValue);
                    }
                }
            }

            // A joker is added when the style still needs one here and the hand holds it.
            if (excards[13] == 1 && CardCount[13] == 1)
            {
                needCards.Add(0x01);
            }

            if (excards[14] == 1 && CardCount[14] == 1)
            {
                needCards.Add(0x02);
            }

            return needCards;
        }

        /// <summary>
        /// Finds the lowest play of the same kind that starts below style. For triples it returns a
        /// bare triple, and for chains the first start found by AvailableChain with the same
        /// length. Invalid means nothing lower exists.
        /// </summary>
        public CardStyle FindLessCardStyle(CardStyle style)
        {
            switch (style.Style)
            {
                case ECardStyle.Single:
                    for (int i = 0; i < style.StartValue; i++)
                    {
                        if (CardCount[i] > 0)
                        {
                            return new CardStyle(ECardStyle.Single, i);
                        }
                    }
                    break;
                case ECardStyle.Boom:
                    for (int i = 0; i < style.StartValue; i++)
                    {
                        if (CardCount[i] > 3)
                        {
                            return new CardStyle(ECardStyle.Boom, i);
                        }
                    }
                    break;
                case ECardStyle.Double:
                    for (int i = 0; i < style.StartValue; i++)
                    {
                        if (CardCount[i] > 1)
                        {
                            return new CardStyle(ECardStyle.Double, i);
                        }
                    }
                    break;
                case ECardStyle.Triple_Zero:
                case ECardStyle.Triple_One:
                case ECardStyle.Triple_Two:
                    for (int i = 0; i < style.StartValue; i++)
                    {
                        if (CardCount[i] > 2)
                        {
                            return new CardStyle(ECardStyle.Triple_Zero, i);
                        }
                    }
                    break;
                case ECardStyle.Single_Chain:
                    {
                        int length = style.EndValue - style.StartValue + 1;
                        // Only the lowest chain start is checked; if even that isn't below
                        // style.StartValue, none is.
                        List<int> singleChain = AvailableChain(length, 1);
                        if (singleChain.Count > 0 && singleChain[0] < style.StartValue)
                        {
                            return new CardStyle(ECardStyle.Single_Chain, singleChain[0], singleChain[0] + length - 1);
                        }
                    }
                    break;
                case ECardStyle.Double_Chain:
                    {
                        int length = style.EndValue - style.StartValue + 1;
                        List<int> doubleChain = AvailableChain(length, 2);
                        if (doubleChain.Count > 0 && doubleChain[0] < style.StartValue)
                        {
                            return new CardStyle(ECardStyle.Double_Chain, doubleChain[0], doubleChain[0] + length - 1);
                        }
                    }
                    break;
                case ECardStyle.Triple_Chain_Zero:
                case ECardStyle.Triple_Chain_One:
                case ECardStyle.Triple_Chain_Two:
                    {
                        int length = style.EndValue - style.StartValue + 1;
                        List<int> tripleChain = AvailableChain(length, 3);
                        if (tripleChain.Count > 0 && tripleChain[0] < style.StartValue)
                        {
                            return new CardStyle(ECardStyle.Triple_Chain_Zero, tripleChain[0], tripleChain[0] + length - 1);
                        }
                    }
                    break;
            }

            return CardStyle.Invalid;
        }

        /// <summary>
        /// Returns the first range with the greatest Length, since the strict &gt; keeps the
        /// earliest on ties, or null when the function returns no ranges.
        /// </summary>
        public CardRange GetLongestChain(Func<List<CardRange>> AvailableChainRangeFunc)
        {
            var ranges = AvailableChainRangeFunc();
            if (ranges.Count == 0)
            {
                return null;
            }
            int result = -1;
            int length = 0;
            for (int i = 0; i < ranges.Count; i++)
            {
                CardRange range = ranges[i];
                if (range.Length() > length)
                {
                    length = range.Length();
                    result = i;
                }
            }
            return ranges[result];
        }

        /// <summary>
        /// Merges chain starts into ranges of ranks. Each start is treated as covering two ranks,
        /// start and start + 1, as in the length-2 LaiZi search. Runs of consecutive starts before
        /// a break are added as they are. The final run is narrowed so it holds at most one rank
        /// with exactly two cards, the one LaiZi can complete.
        /// </summary>
        public List<CardRange> AvailableTripleChainRange(bool hasLaiZi = false)
        {
            var ret = new List<CardRange>();
            List<int> chains;
            if (hasLaiZi)
            {
                chains = AvailableTripleChain_LaiZi(-1, 2);
            }
            else
            {
                chains = AvailableTripleChain();
            }

            if (chains.Count > 0)
            {
                var start = chains[0];
                var current = start;

                // For example, starts 3, 4, 5, 8 give the range 3..6 when 8 arrives, and then 8
                // alone becomes the final run. The first element equals current and changes
                // nothing.
                foreach (int i in chains)
                {
                    if (i - current > 1)
                    {
                        ret.Add(new CardRange(start, current + 1));
                        start = i;
                        current = i;
                    }

                    if (i - current == 1)
                    {
                        current = i;
                    }
                }

                // A final run of one start gives the plain two-rank range.
                if (start == current)
                {
                    ret.Add(new CardRange(start, start + 1));
                }
                else
                {
                    int optiStart = start;
                    int optiEnd = current + 1;
                    // A two-card rank at either end is cut off.
                    if (CardCount[optiStart] == 2)
                    {
                        optiStart += 1;
                    }
                    if (CardCount[optiEnd] == 2)
                    {
                        optiEnd -= 1;
                    }

                    // Scanning from the run's first start, the second two-card rank ends the range
                    // just before it. For example, counts 3, 2, 3, 2, 3 at ranks 3..7 give 3..5.
                    int duble = 0;
                    for (int i = start; i <= optiEnd; ++i)
                    {
                        if (CardCount[i] == 2)
                        {
                            duble++;
                        }
                        if (duble == 2)
                        {
                            optiEnd = i - 1;
                            break;
                        }
                    }

                    ret.Add(new CardRange(optiStart, optiEnd));
                }
            }
            return ret;
        }

        /// <summary>
        /// Same merging for pair chains: each start covers three ranks, and the final run is
        /// narrowed to at most one rank holding a single card.
        /// </summary>
        public List<CardRange> AvailableDoubleChainRange(bool hasLaiZi = false)
        {
            var ret = new List<CardRange>();
            List<int> chains;
            if (hasLaiZi)
            {
                chains = AvailableDoubleChain_LaiZi(-1, 3);
            }
            else
            {
                chains = AvailableDoubleChain();
            }

            if (chains.Count > 0)
            {
                var start = chains[0];
                var current = start;

                foreach (int i in chains)
                {
                    if (i - current > 1)
                    {
                        ret.Add(new CardRange(start, current + 2));
                        start = i;
                        current = i;
                    }

                    if (i - current == 1)
                    {
                        current = i;
                    }
                }

                if (start == current)
                {
                    ret.Add(new CardRange(start, start + 2));
                }
                else
                {
                    int optiStart = start;
                    int optiEnd = current + 2;

                    if (CardCount[optiStart] == 1)
                    {
                        optiStart += 1;
                    }
                    if (CardCount[optiEnd] == 1)
                    {
                        optiEnd -= 1;
                    }

                    int single = 0;
                    for (int i = start; i <= optiEnd; ++i)
                    {
                        if (CardCount[i] == 1)
                        {
                            single++;
                        }
                        if (single == 2)
                        {
                            optiEnd = i - 1;
                            break;
                        }
                    }

                    ret.Add(new CardRange(optiStart, optiEnd));
                }
            }
            return ret;
        }

        /// <summary>
        /// Same merging for single chains: each start covers five ranks, and the final run is
        /// narrowed to at most one empty rank.
        /// </summary>
        public List<CardRange> AvailableSingleChainRange(bool hasLaiZi = false)
        {
            var ret = new List<CardRange>();
            List<int> chains;
            if (hasLaiZi)
            {
                chains = AvailableSingleChain_LaiZi(-1, 5);
            }
            else
            {
                chains = AvailableSingleChain();
            }


            if (chains.Count > 0)
            {
                var start = chains[0];
                var current = start;

                foreach (int i in chains)
                {
                    if (i - current > 1)
                    {
                        ret.Add(new CardRange(start, current + 4));
                        start = i;
                        current = i;
                    }

                    if (i - current == 1)
                    {
                        current = i;
                    }
                }

                if (start == current)
                {
                    ret.Add(new CardRange(start, start + 4));
                }
                else
                {
                    int optiStart = start;
                    int optiEnd = current + 4;
                    if (CardCount[optiStart] == 0)
                    {
                        optiStart += 1;
                    }
                    if (CardCount[optiEnd] == 0)
                    {
                        optiEnd -= 1;
                    }

                    int zero = 0;
                    for (int i = start; i <= optiEnd; ++i)
                    {
                        if (CardCount[i] == 0)
                        {
                            zero++;
                        }
                        if (zero == 2)
                        {
                            optiEnd = i - 1;
                            break;
                        }
                    }

                    ret.Add(new CardRange(optiStart, optiEnd));
                }
            }
            return ret;
        }

        /// <summary>
        /// For chain answers only, it matches the selected ranks to an available answer. An answer
        /// starting at the lowest selected rank is returned at once. Otherwise, for each count of
        /// selected ranks (above one) that fall inside an answer's range, one answer is kept, and
        /// the one covering the most selected ranks wins. selectCards must not be empty.
        /// </summary>
        public CardStyle ForseeStyle(CardStyle lastStyle, int[] selectCards, bool hasLaiZi)
        {
            if (lastStyle.Style == ECardStyle.Single_Chain ||
                lastStyle.Style == ECardStyle.Double_Chain ||
                lastStyle.Style == ECardStyle.Triple_Chain_Zero ||
                lastStyle.Style == ECardStyle.Triple_Chain_One ||
                lastStyle.Style == ECardStyle.Triple_Chain_Two)
            {
                var availableCps = FindAvailableTake(lastStyle, hasLaiZi);

                HashSet<int> selected = new HashSet<int>();

                foreach (var sidx in selectCards)
                {
                    selected.Add(CardValueToIndex(sidx));
                }

                var sorted = selected.ToList();
                sorted.Sort();


                var matches = new Dictionary<int, CardStyle>();

                var si = sorted.First();

                foreach (var cps in availableCps)
                {
                    if (cps.StartValue == si)
                    {
                        return cps;
                    }

                    int len = 0;
                    foreach (var scv in selected)
                    {
                        if (cps.StartValue <= scv && cps.EndValue >= scv)
                        {
                            len++;
                        }
                    }

                    if (len > 1)
                    {
                        if (matches.ContainsKey(len))
                        {
                            // Both sides subtract the same EndValue, so this replaces the stored
                            // answer whenever the lowest selected rank is above its StartValue.
                            if (sorted.First() - cps.EndValue > matches[len].StartValue - cps.EndValue)
                            {
                                matches[len] = cps;
                            }
                        }
                        else
                        {
                            matches.Add(len, cps);
                        }
                    }
                }

                if (matches.Count > 0)
                {
                    // The answer with the most selected ranks inside it wins.
                    return matches[matches.Keys.Max()];
                }
            }
            return CardStyle.Invalid;
        }

        /// <summary>
        /// Picks the one play that sheds the most cards. It tries the whole hand, then the longest
        /// single or double chain, then the longest triple chain with attachments, then the highest
        /// bomb, a triple, a pair or a single, adding LaiZi where allowed.
        /// </summary>
        public CardStyle GetMaxCountStyle(bool useLaiZi)
        {
            if (useLaiZi)
            {
                var value = CardsSet.ToList();
                value.Add(0x50);
                int best = 0;
                var style = CardStyle.FromCardsValueWithLaizi(value, ref best, ECardStyle.Invalid);
                if (style.Valid())
                {
                    return style;
                }
            }
            else
            {
                var style = CardStyle.FromCardsValue(CardsSet.ToList());
                if (style.Valid())
                {
                    return style;
                }
            }

            var longestSingleRange = GetLongestChain(() => { return AvailableSingleChainRange(useLaiZi); });
            var longestDoubleRange = GetLongestChain(() => { return AvailableDoubleChainRange(useLaiZi); });

            if (longestSingleRange != null && longestDoubleRange != null)
            {
                // Compares card counts: a single chain uses one card per rank and a double chain
                // two. For example, five single ranks against three pair ranks gives 5 < 6, so the
                // double chain wins.
                if (longestSingleRange.Length() < 2 * longestDoubleRange.Length())
                {
                    return CardStyle.DoubleChainStyle(longestDoubleRange.Start, longestDoubleRange.End);
                }
            }

            if (longestSingleRange != null)
            {
                return CardStyle.SingleChainStyle(longestSingleRange.Start, longestSingleRange.End);
            }
            if (longestDoubleRange != null)
            {
                return CardStyle.DoubleChainStyle(longestDoubleRange.Start, longestDoubleRange.End);
            }

            // AvailableSingle lists every held rank, and AvailableDouble every rank with two or
            // more, so pair ranks also appear among the singles.
            var booms = AvailableBoom();
            var triples = AvailableTriple();
            var doubles = AvailableDouble();
            var singles = AvailableSingle();

            var longestTripleRange = GetLongestChain(() => { return AvailableTripleChainRange(useLaiZi); });
            if (longestTripleRange != null)
            {
                var count = longestTripleRange.Length();
                // One pair or single per triple, from ranks outside the chain.
                doubles.RemoveAll(longestTripleRange.In);
                singles.RemoveAll(longestTripleRange.In);
                if (doubles.Count >= count)
                {
                    return CardStyle.TripleChainTwoStyle(longestTripleRange.Start, longestTripleRange.End, TrimList(doubles, 0, count));
                }
                else if (singles.Count >= count)
                {
                    return CardStyle.TripleChainOneStyle(longestTripleRange.Start, longestTripleRange.End, TrimList(singles, 0, count));
                }
                else
                {
                    return CardStyle.TripleChainZeroStyle(longestTripleRange.Start, longestTripleRange.End);
                }
            }

            // The last entry is the highest; when both jokers are held it is the joker bomb, which
            // is appended last.
            if (booms.Count > 0)
            {
                return CardStyle.BoomStyle(booms.Last());
            }

            // Any four-card rank has already returned as a bomb, so these triples hold exactly
            // three cards.
            if (triples.Count > 0)
            {
                if (useLaiZi)
                {
                    return CardStyle.BoomStyle(triples.Last());
                }

                // The triple's own rank is no attachment.
                doubles.Remove(triples[0]);
                singles.Remove(triples[0]);
                if (doubles.Count > 0 || singles.Count > 0)
                {
                    if (singles.Count > 0)
                    {
                        // Every pair rank is also in singles, so singles[0] <= doubles[0]; a tie
                        // goes to the pair, and a strictly lower single goes as a single.
                        if (doubles.Count == 0 || doubles[0] > singles[0])
                        {
                            return CardStyle.TripleOneStyle(triples[0], new List<int> { singles[0] });
                        }
                        else
                        {
                            return CardStyle.TripleTwoStyle(triples[0], new List<int> { doubles[0] });
                        }
                    }
                    else if (doubles.Count > 0)
                    {
                        return CardStyle.TripleTwoStyle(triples[0], new List<int> { doubles[0] });
                    }
                }
                // With nothing else to attach, the highest triple is played bare, though
                // triples[0] was used above.
                return CardStyle.TripleZeroStyle(triples.Last());
            }

            // Triple and bomb ranks would have returned earlier, so these are exact pairs; with
            // LaiZi the highest becomes a triple.
            if (doubles.Count > 0)
            {
                if (useLaiZi)
                {
                    return CardStyle.TripleZeroStyle(doubles.Last());
                }
                return CardStyle.DoubleStyle(doubles.Last());
            }

            if (singles.Count > 0)
            {
                if (useLaiZi)
                {
                    // With LaiZi, a lone highest joker becomes the joker bomb, and any other
                    // highest single becomes a pair.
                    if (singles.Last() >= 13)
                    {
                        return CardStyle.JokerBoom;
                    }

                    return CardStyle.DoubleStyle(singles.Last());
                }

                return CardStyle.SingleStyle(singles.Last());
            }

            return CardStyle.Invalid;
        }
    }

}
