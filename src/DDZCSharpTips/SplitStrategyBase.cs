/*
 * Protected state for hand-splitting strategies: a hand, a split type, bomb and triple lists, and
 * triple, double and single chain ranges; the empty constructor leaves every field null.
 */
using System.Collections.Generic;

namespace DDZCSharpTips
{
    public class SplitStrategyBase //Base class
    {

        protected HandCards m_cards;
        protected SplitType m_splitType;

        protected List<int> m_booms;
        protected List<int> m_triples;
        protected List<CardRange> m_tripleChains;
        protected List<CardRange> m_doubleChains;
        protected List<CardRange> m_singleChains;

        public SplitStrategyBase(HandCards cards)
        {

        }

        protected void recursivelyFindTwoChain(
			CardRange findRange,
			int findStart
		)
        {
        }
    }
}
