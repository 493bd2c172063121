/*
 * Tracks which of the 54 Dou Dizhu cards a hand holds as a 15×4 grid of 0/1 flags. Rows are rank
 * indices 0–14 and columns are colors 0–3, and the two jokers sit in rows 13 and 14 under color 0.
 * Static helpers convert between packed card values (color in the high nibble, rank in the low
 * nibble) and grid positions. The add and remove methods set single cells or strip whole card
 * styles. Size, Count and the Available* queries read the grid and return rank indices; fill the
 * grid with Reset before querying it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DDZCSharpTips
{
    /// <summary>
    /// 手牌标记
    /// </summary>
    public class HandCardsFlag
    {
        /// <summary>
        /// Rank rows run from index 0 (value nibble 3) up to index 12 (nibble 15), and rows 13 and
        /// 14 hold the two jokers.
        /// </summary>
        public const int CARD_VALUE_LEN = 15;// 斗地主: 3_2_1_J_Q_K__A 一共15张

        /// <summary>
        /// 卡片数量
        /// </summary>
        public int[, ] Flags;
        
        /// <summary>
        /// Allocates an all-zero grid, which is an empty hand; Reset(true) turns it into a full
        /// deck.
        /// </summary>
        public HandCardsFlag(bool createNewCards = true)
        {
            Flags = new int[CARD_VALUE_LEN, 4];
        }

        
        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="createNewCard">是否生成新的卡牌</param>
        public virtual void Reset(bool createNewCard)
        {
            // A full deck is every rank 0–12 in all four colors plus one card in each joker row:
            // 13×4+2 = 54 cards.
            if (createNewCard)
            {
                //  3-Joker 添加
                //无王 id: 13 , 14
                int i = 0, j = 0;
                for (i = 0; i < CARD_VALUE_LEN; i++)
                {
                    for (j = 0; j < 4; j++)
                    {
                        Flags[i, j] = 1;
                    }
                }

                // Joker rows keep only color 0, which is where CardValueToColorIndex places joker
                // values.
                for (i = 13; i < CARD_VALUE_LEN; i++)
                {
                    for (j = 1; j < 4; j++)
                    {
                        Flags[i, j] = 0;
                    }
                }
            }

            else
            {
                //  什么牌都不添加,以后用的话就得 加牌了
                int i = 0, j = 0;
                // Clearing every cell makes Size() return 0.
                for (i = 0; i < CARD_VALUE_LEN; i++)
                {
                    for (j = 0; j < 4; j++)
                    {
                        Flags[i, j] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 获取标记
        /// </summary>
        /// <param name="cardIndex">目标卡片</param>
        /// <param name="color">花色</param>
        /// <returns></returns>
        public int GetFlag(int cardIndex, int color)
        {
            // There is no bounds check here: cardIndex must be 0–14 and color 0–3, or the array
            // access throws IndexOutOfRangeException.
            return Flags[cardIndex, color];
        }
        /// <summary>
        ///  由 扑克的 value 转化为  标记 的索引值
        /// </summary>
        /// <param name="cardValue">扑克值</param>
        /// <returns>标记对应的索引值</returns>
        public static int CardValueToIndex(int cardValue)
        {
            // Only the low nibble carries the rank; the color nibble is masked off.
            int index = cardValue & 15;

            // Nibbles 1 and 2 are the jokers and are placed after the ranks: 1 → 13 and 2 → 14;
            // nibble 0 would map to 12.
            if (index < 3)
            {
                return index + 12; 
            }

            else
            {
                // Nibbles 3–15 map to 0–12, e.g. 0x38 → 8 − 3 = 5.
                return index - 3;
            }
        }
        /// <summary>
        ///  由 扑克的 value 转化为 颜色和 标记 的索引值
        /// </summary>
        /// <param name="cardValue">扑克值</param>
        /// <param name="color">颜色 （0~3）</param>
        /// <param name="index">标记的索引值</param>
        public static void CardValueToColorIndex(int cardValue, out int color, out int index)
        {
            // Uses the same rank mapping as CardValueToIndex and takes the color from the high
            // nibble: 0x38 gives index 5 and color 3 − 1 = 2.
            int tempIndex = cardValue & 15;
            if (tempIndex < 3)
            {
                index = tempIndex + 12;
            }
            else
            {
                index = (cardValue & 15) - 3;
            }

            // A joker value has no color nibble; both jokers live in color 0, as the HandCards
            // constructor stores them.
            color = index > 12 ? 0 : ((cardValue & 0xF0) >> 4) - 1;
        }

        /// <summary>
        ///  由 扑克的颜色和 标记 转化为 value 
        /// </summary>
        /// <param name="color"></param>
        /// <param name="index"></param>
        /// <returns>扑克值</returns>
        public static int CardColorIndexToValue(int color, int index)
        {
            // Joker rows drop the color, so a joker value has no high nibble; CardValueToColorIndex
            // maps it back to color 0.
            if (index > 12)
            {
                // Row 13 gives value 1 and row 14 gives value 2.
                return (index - 12);
            }

            // Color goes into the high nibble offset by one, so that nibble is 1–4 for normal
            // cards and 0 only for jokers: color 2, index 5 → (3 << 4) | 8 = 0x38, which
            // CardValueToColorIndex turns back into (2, 5).
            return ((color + 1) << 4 | (index + 3));
        }

        /// <summary>
        /// 卡牌的数量
        /// </summary>
        /// <returns></returns>
        public virtual int Size()
        {
            // Adds the raw flags, so the total equals the card count only while every cell is 0 or
            // 1, which every add and remove method here keeps.
            int size = 0;
            for (int i = 0; i < CARD_VALUE_LEN; i++)
            {
                for (int c = 0; c < 4; c++)
                {
                    size += Flags[i, c];
                }
            }

            return size;
        }

        /// <summary>
        /// 手牌标记打印
        /// </summary>
        /// <returns></returns>
        public string FlagString()
        {
            // Writes all 60 cells as "[ rank,color=flag ]", putting each rank's four colors on one
            // line.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < CARD_VALUE_LEN; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    sb.Append("[ ");
                    sb.Append(i);
                    sb.Append(',');
                    sb.Append(j);
                    sb.Append('=');
                    sb.Append(Flags[i, j]);
                    sb.Append(" ]");
                }
                sb.Append("\n");
            }
            return sb.ToString();
        }

        /// <summary>
        ///  在某个标记位置上的牌数
        /// </summary>
        /// <param name="cardIndex">扑克索引</param>
        /// <returns>张数</returns>
        public virtual int Count(int cardIndex)
        {
            // Gives the number of colors held at this rank: 0–4 for normal ranks, and 0–1 for
            // joker rows when filled by Reset or by value-based adds.
            return Flags[cardIndex, 0] + Flags[cardIndex, 1] + Flags[cardIndex, 2] + Flags[cardIndex, 3];
        }

        /// <summary>
        ///  得到扑克牌  值集合
        /// </summary>
        public List<int> ToCardValues()
        {
            // Values come out ordered by rank index, then by color; for example, colors 0 and 2 at
            // index 5 yield 0x18 and then 0x38.
            List<int> cards = new List<int>();
            for (int i = 0; i < CARD_VALUE_LEN; i++)
            {
                for (int c = 0; c < 4; c++)
                {
                    // A cell counts as held only when it is exactly 1.
                    if (Flags[i, c] == 1)
                    {
                        cards.Add(CardColorIndexToValue(c, i));
                    }
                }
            }

            return cards;
        }

        /// <summary>
        /// 删除 连续牌(长度任意None -2  长牌  || none-none-3 ,  none-none-4 长牌)
        /// </summary>
        public void RemoveChain(int startIndex, int endIndex, int count)
        {
            // startIndex and endIndex are both inclusive; at each rank, up to count cards are
            // cleared, lowest color first.
            for (int i = startIndex; i <= endIndex; i++)
            {
                int len = 0;
                for (int j = 0; j < 4; j++)
                {
                    // This check runs before the cell test, so count 0 clears nothing; a rank
                    // holding fewer than count cards just loses all it has, with no error.
                    if (len == count)
                        break;

                    if (Flags[i, j] == 1)
                    {
                        len++;
                        Flags[i, j] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// 从索引中删除
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="count"></param>
        public void RemoveIndex(int cardIndex, int count)
        {
            // Follows the same rule as one step of RemoveChain: clears up to count cards at this
            // rank, lowest color first.
            int len = 0;
            for (int j = 0; j < 4; j++)
            {
                if (len == count)
                    break;

                if (Flags[cardIndex, j] == 1)
                {
                    len++;
                    Flags[cardIndex, j] = 0;
                }
            }
        }

        public void RemoveCard(int cardValue)
        {
            int color;
            int index;
            CardValueToColorIndex(cardValue, out color, out index);
            // Clears the exact color encoded in the value, while the style-based removal picks the
            // colors itself.
            Flags[index, color] = 0;
        }

        public void RemoveCard(CardStyle style)
        {
            // Turns a played style back into cells to clear; StartValue, EndValue and Extra are
            // read as rank indices, not packed card values.
            switch (style.Style)
            {
                case ECardStyle.Invalid:
                    break;

                case ECardStyle.Single:
                {
                    RemoveIndex(style.StartValue, 1);
                }break;

                case ECardStyle.Double:
                {
                    RemoveIndex(style.StartValue, 2);
                }break;

                case ECardStyle.Triple_Zero:
                {
                    RemoveIndex(style.StartValue, 3);
                } break;


                case ECardStyle.Triple_One:
                {
                    RemoveIndex(style.StartValue, 3);
                    // Only Extra[0] is read for the attached single.
                    RemoveIndex(style.Extra[0], 1);
                }break;

                case ECardStyle.Triple_Two:
                {

                    RemoveIndex(style.StartValue, 3);
                    // Extra[0] is the rank of the attached pair.
                    RemoveIndex(style.Extra[0], 2);
                }break;

                case ECardStyle.Triple_Chain_Zero:
                {
                    RemoveChain(style.StartValue, style.EndValue, 3);
                } break;

                case ECardStyle.Triple_Chain_One:
                {
                    RemoveChain(style.StartValue, style.EndValue, 3);
                    // Each Extra entry removes one card, so a rank listed twice loses two cards.
                    foreach (int e in style.Extra)
                    {
                        RemoveIndex(e, 1);
                    }
                } break;

                case ECardStyle.Triple_Chain_Two:
                {
                    RemoveChain(style.StartValue, style.EndValue, 3);
                    foreach (int e in style.Extra)
                    {
                        // Removes one pair per Extra entry.
                        RemoveIndex(e, 2);
                    }
                } break;

                case ECardStyle.Single_Chain:
                {
                    RemoveChain(style.StartValue, style.EndValue, 1);
                } break;

                case ECardStyle.Double_Chain:
                {
                    RemoveChain(style.StartValue, style.EndValue, 2);
                } break;

                case ECardStyle.Boom:
                {
                    // The joker pair is stored as one card in each of rows 13 and 14, so it is
                    // removed one card per row instead of four cards at one rank.
                    if (style.StartValue == ECardIndex.CardIndex_JokerBoom)
                    {
                        RemoveIndex(13, 1);
                        RemoveIndex(14, 1);
                    }
                    else
                    {
                        // An ordinary bomb takes all four colors of its rank.
                        RemoveIndex(style.StartValue, 4);
                    }
                }break;

                default:
                {

                }break;
            }
        }

        /// <summary>
        /// 删除卡片
        /// </summary>
        /// <param name="color">花色0,1,2,3 </param>
        /// <param name="cardIndex">卡牌的标记索引</param>
        public void RemoveCard(int color, int cardIndex)
        {
            // color and cardIndex are grid positions here, not a packed value.
            Flags[cardIndex, color] = 0;
        }
       

        /// <summary>
        /// 放回卡片
        /// </summary>
        /// <param name="color">花色0,1,2,3 </param>
        /// <param name="cardIndex">卡牌的标记索引</param>
        public void AddCard(int color, int cardIndex)
        {
            Flags[cardIndex, color] = 1;
        }
        /// <summary>
        ///   添 扑克牌  by value
        /// </summary>
        /// <param name="cardValue"></param>
        public void AddCard(int cardValue)
        {
            int color;
            int index;
            CardValueToColorIndex(cardValue, out color, out index);
            // Jokers always land in color 0, through CardValueToColorIndex.
            Flags[index, color] = 1;
        }

        /// <summary>
        ///  添加 扑克牌 by values
        /// </summary>
        /// <param name="cardValues"></param>
        public void AddCards(List<int> cardValues)
        {
            // Values are added one at a time, and a duplicate value only sets the same cell again.
            foreach (var value in cardValues)
            {
                AddCard(value);
            }
        }

        /// <summary>
        /// 查找出所有炸弹
        /// </summary>
        /// <returns></returns>
        public virtual List<int> AvailableBoom()
        {
            List<int> result = new List<int>();

            for (int i = 0; i < CARD_VALUE_LEN; i++)
            {
                // Only four cards at one rank qualify; the joker rows never reach 4 under Reset or
                // value-based adds, so the joker pair is not listed here.
                if (Count(i) == 4)
                    result.Add(i);
            }
            return result;
        }
        /// <summary>
        /// 可用的3条 
        /// </summary>
        /// <returns></returns>
        public virtual List<int> AvailableTriple()
        {
            List<int> result = new List<int>();

            for (int i = 0; i < CARD_VALUE_LEN; i++)
            {
                // The test is at least three, so a four-of-a-kind also counts as a triple, and
                // likewise as a pair and a single below.
                if (Count(i) >= 3)
                    result.Add(i);
            }
            return result;
        }
        /// <summary>
        /// 可用的对
        /// </summary>
        /// <returns></returns>
        public virtual List<int> AvailableDouble()
        {
            List<int> result = new List<int>();

            for (int i = 0; i < CARD_VALUE_LEN; i++)
            {
                if (Count(i) >= 2)
                    result.Add(i);
            }
            return result;
        }
        /// <summary>
        /// 可用的单
        /// </summary>
        /// <returns></returns>
        public virtual List<int> AvailableSingle()
        {
            List<int> result = new List<int>();

            for (int i = 0; i < CARD_VALUE_LEN; i++)
            {
                // Jokers at indices 13 and 14 qualify here, which they never do in the chain
                // searches.
                if (Count(i) >= 1)
                    result.Add(i);
            }
            return result;
        }
        /// <summary>
        ///  可以档次牌型 
        /// </summary>
        /// <param name="len">链长</param>
        /// <param name="count"></param>
        /// <returns></returns>

        public virtual List<int> AvailableChain(int len, int count)
        {
            // Returns each start index s for which ranks s … s+len−1 all hold at least count
            // cards; each chain runs for exactly len ranks from its returned start.
            List<int> cards = new List<int>();

            //对链没有王
            List<int> values = new List<int>();
            int i = 0;
            // Collects, in ascending order, the ranks that break a chain: any of 0–11 with fewer
            // than count cards, plus 12–14 always, so no chain reaches index 12 or the jokers.
            for (; i < 12; i++)
            {
                if (Count(i) < count)
                    values.Add(i);
            }
            values.Add(12);
            values.Add(13);
            values.Add(14);

            int last = 0;
            int c = 0;
            // last is the first rank after the previous blocker, so cur − last is the length of
            // the unbroken run that ends just before cur.
            for (int idx = 0, l = values.Count; idx < l; idx++)
            {
                int cur = values[idx];
                // A run of length cur − last fits c + 1 starts. For example, with len 5, count 1,
                // ranks 0–6 held and rank 7 missing, the first blocker is 7, so c = 7 − 0 − 5 = 2,
                // giving starts 0, 1 and 2.
                c = cur - last - len;
                if (c >= 0)
                {
                    for (int j = 0; j <= c; j++)
                    {
                        cards.Add(last + j);
                    }
                }
                // Moves past the blocker; the trailing 13 and 14 give a negative c and add
                // nothing.
                last = cur + 1;
            }
            return cards;
        }

        /// <summary>
        /// Runs the same search as AvailableChain(len, count) but keeps only starts strictly above
        /// cardIndex (isBigger) or strictly below it; a start equal to cardIndex is never returned.
        /// </summary>
        public virtual List<int> AvailableChain(bool isBigger, int cardIndex, int len, int count)
        {
            List<int> cards = new List<int>();

            //对链没有王
            List<int> values = new List<int>();
            int i = 0;
            for (; i < 12; i++)
            {
                if (Count(i) < count)
                    values.Add(i);
            }
            values.Add(12);
            values.Add(13);
            values.Add(14);

            int last = 0;
            int c = 0;
            for (int idx = 0, l = values.Count; idx < l; idx++)
            {
                int cur = values[idx];
                c = cur - last - len;
                if (c >= 0)
                {
                    for (int j = 0; j <= c; j++)
                    {
                        int canUseIndex = last + j;

                        if (isBigger)
                        {
                            // For example, starts 0, 1 and 2 with cardIndex 1 and isBigger set
                            // yield only 2.
                            if (canUseIndex > cardIndex) cards.Add(canUseIndex);
                        }
                        else
                        {
                            if (canUseIndex < cardIndex) cards.Add(canUseIndex);
                        }
                    }
                }
                last = cur + 1;
            }
            return cards;
        }

        /// <summary>
        /// 可用的顺子
        /// </summary>
        /// <returns></returns>
        public List<int> AvailableSingleChain()
        {
            // Finds runs of five ranks that each hold at least one card.
            return AvailableChain(5, 1);
        }
        /// <summary>
        /// 可用的连对
        /// </summary>
        /// <returns></returns>
        public List<int> AvailableDoubleChain()
        {
            // Finds three consecutive ranks that each hold a pair.
            return AvailableChain(3, 2);
        }
        /// <summary>
        ///  可用的飞机
        /// </summary>
        /// <returns></returns>
        public List<int> AvailableTripleChain()
        {
            // Finds two consecutive ranks that each hold three cards.
            return AvailableChain(2, 3);
        }

        /// <summary>
        ///中间函数
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        public List<int> AvailableSingleChain(bool isBigger, int cardStartIndex, int len)
        {
            // len is the chain length to match, and cardStartIndex is the start index compared
            // against.
            return AvailableChain(isBigger, cardStartIndex, len, 1);
        }

        /// <summary>
        ///中间函数
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        public List<int> AvailableDoubleChain(bool isBigger,int cardStartIndex, int len)
        {
            return AvailableChain(isBigger, cardStartIndex, len, 2);
        }

        /// <summary>
        ///中间函数
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        public List<int> AvailableTripleChain(bool isBigger,int cardStartIndex, int len)
        {
            return AvailableChain(isBigger, cardStartIndex, len, 3);
        }
    }
}
