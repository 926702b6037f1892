/*
 * Exercises FIMessageChain as an ordered list read through a Reset/Next cursor, and
 * FIMessageFilter as rules per destination that drop matching messages. Chain builds three
 * messages whose severity, system and number rise together (1/10/100, 2/20/200, 3/30/300). A rule
 * value of 2, 20 or 200 therefore picks out the same middle message, whichever field it tests.
 */
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Two distinct destinations, so a rule set for one can be shown not to touch the other.
        /// </summary>
        private static readonly ZALDETIAFilterDestination Log = (ZALDETIAFilterDestination)1;
        private static readonly ZALDETIAFilterDestination Screen = (ZALDETIAFilterDestination)2;

        private static FIMessageChain Chain()
        {
            FIMessageChain chain = new FIMessageChain();
            for (int i = 1; i <= 3; i++)
                chain.Add((FIMessageSeverity)i, 10 * i, 100 * i, "m" + i);
            return chain;
        }

        private static string Texts(FIMessageChain chain)
        {
            string texts = "";
            string text;
            // Reset must come before Next so reading starts at the first message; Next returns
            // false once the chain is used up.
            chain.Reset();
            while (chain.Next(out text))
                texts += text;
            return texts;
        }

        [Fact]
        public void ChainHoldsMessagesInOrder()
        {
            FIMessageChain chain = Chain();
            chain.Add((FIMessageSeverity)4, "m4");
            Assert.Equal(4, chain.Count);
            Assert.Equal("m1m2m3m4", Texts(chain));
            Assert.Equal((FIMessageSeverity)2, chain.Severity(1));
            Assert.Equal(20, chain.System(1));
            Assert.Equal(200, chain.Number(1));
            Assert.Equal("m2", chain.GetAt(1).Text);
            // m4 was added without system and number, and its number reads -1.
            Assert.Equal(-1, chain.Number(3));
            chain.RemoveAt(0);
            Assert.Equal("m2", chain.Text(0));
            // An index past the end gives FI_MSG_NULL, 0, 0 and null instead of throwing.
            Assert.Equal(FIMessageSeverity.FI_MSG_NULL, chain.Severity(9));
            Assert.Equal(0, chain.Number(9));
            Assert.Equal(0, chain.System(9));
            Assert.Null(chain.Text(9));
            chain.Clear();
            Assert.Equal(0, chain.Count);
            string text;
            Assert.False(chain.Next(out text));
        }

        [Theory]
        [InlineData(ZALDETIAFilterSuppress.ZALDETIAFilterIfGreater, "m2m3")]
        [InlineData(ZALDETIAFilterSuppress.ZALDETIAFilterIfLess, "m1m2")]
        [InlineData(ZALDETIAFilterSuppress.ZALDETIAFilterIfEqual, "m1m3")]
        public void FiltersCompareSeverityNumberAndSystem(ZALDETIAFilterSuppress action, string kept)
        {
            FIMessageFilter severity = new FIMessageFilter();
            severity.FilterSeverity((FIMessageSeverity)2, action, Log);
            FIMessageFilter number = new FIMessageFilter();
            number.FilterNumber(200, action, Log);
            FIMessageFilter system = new FIMessageFilter();
            system.FilterSystem(20, action, Log);
            // The rule's value is compared against each message: IfGreater drops m1 because 2 > 1,
            // IfLess drops m3 because 2 < 3, and IfEqual drops m2. The Screen chain keeps all
            // three.
            foreach (FIMessageFilter filter in new[] { severity, number, system })
            {
                Assert.Equal(kept, Texts(filter.Filter(Log, Chain())));
                Assert.Equal("m1m2m3", Texts(filter.Filter(Screen, Chain())));
            }
        }

        [Fact]
        public void SuppressAllAndClear()
        {
            FIMessageChain chain = Chain();
            FIMessageFilter filter = new FIMessageFilter();
            // An empty filter hands back the very chain it got; after suppressing, the result is a
            // separate chain, and the input still answers GetAt.
            Assert.Same(chain, filter.Filter(Log, chain));
            filter.SuppressAll(Screen);
            Assert.Equal(0, filter.Filter(Screen, chain).Count);
            Assert.True(filter.Filtered(Screen, chain.GetAt(0)));
            Assert.False(filter.Filtered(Log, chain.GetAt(0)));
            filter.Clear(Screen);
            Assert.Same(chain, filter.Filter(Screen, chain));
            filter.SuppressAll(Log);
            filter.SuppressAll(Screen);
            // Clearing Screen leaves the Log rule set by SuppressAll in place.
            filter.Clear(Screen);
            Assert.True(filter.Filtered(Log, chain.GetAt(0)));
            Assert.False(filter.Filtered(Screen, chain.GetAt(0)));
        }
    }
}
