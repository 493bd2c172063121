/*
 * Sorts integer card codes ascending, reading bits 0xF0 as suit and bits 0xF as value. Codes with
 * no suit bits go after every suited code, and suited codes order by value before suit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DDZCSharpTips
{
    /// <summary>
    /// 牌值比较器
    /// </summary>
    public class CardSetCompare : IComparer<int>
    {
        public CardSetCompare()
        {
        }
        
        // from small to large
        public int Compare(int lhs, int rhs)
        {
            int suitL = lhs & 0xF0;
            int valueL = lhs & 0xF;

            int suitR = rhs & 0xF0;
            int valueR = rhs & 0xF;

            // Suitless codes compare only by value among themselves, e.g. 0x0E vs 0x0F gives -1;
            // against any suited code they return 1.
            if (suitL == 0)
            {
                if (suitR == 0)
                {
                    if (valueL < valueR)
                    {
                        return -1;
                    }
                    else if (valueL == valueR)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }

            if (suitR == 0)
            {
                return -1;
            }
            
            // Value decides first and suit only breaks ties: 0x23 vs 0x14 gives -1, and 0x13 vs
            // 0x23 gives -1.
            if (valueL < valueR)
            {
                return -1;
            }
            else if (valueL == valueR)
            {
                if (suitL < suitR)
                {
                    return -1;
                }
                else if (suitL == suitR)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }
    }
    
}
