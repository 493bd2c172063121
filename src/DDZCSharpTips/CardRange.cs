/*
 * Holds an inclusive integer range: Length counts both ends, so Start 3 and End 5 give 3, and In
 * accepts both endpoints.
 */
using System;
using System.Linq.Expressions;

namespace DDZCSharpTips {
    public class CardRange {
        public int Start;
        public int End;
        public CardRange(int A, int B) {
            Start = A;
            End = B;
        }

        public int Length() {
            return (End - Start) + 1;
        }

        public bool In(int Index) {
            return (Start <= Index) && (End >= Index);
        }
    }
}
