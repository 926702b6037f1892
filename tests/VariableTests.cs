/*
 * Checks iterator variables kept in frames tied to tree levels. A lookup searches from the current
 * level up through its ancestors, so a deeper value hides a shallower one. Leaving a level drops
 * its frame, and moving to a sibling starts without the old level's variables.
 */
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class VariableTests
    {
        [Fact]
        public void VariablesAreSeenFromDeeperLevelsAndDumped()
        {
            FIIterator it = Trees.At("Blocks");
            it.SetVar("unit", "C");
            it.SetVar(new FIAttribute("count"), new FIAttribute(3));
            Assert.True(it.MoveToChild("B1"));
            it.SetVar("unit", new FIAttribute("K"));
            Assert.True(it.MoveToChild("TEMP"));
            FIAttribute value = new FIAttribute();
            Assert.True(it.GetVar("unit", ref value));
            Assert.Equal("K", value.String);
            Assert.True(it.GetVar(new FIAttribute("count"), ref value));
            Assert.Equal(3, value.Int);
            Assert.False(it.GetVar("missing", ref value));
            Assert.True(value.IsNull);

            FIAttribute dump = new FIAttribute();
            it.DumpVars(dump);
            // The dump lists count from Blocks and unit K from B1, but not the hidden unit C, and
            // dumping leaves lookups unchanged.
            Assert.Equal("Frame\tVariable\t\tType\tValue\n" +
                "1\tcount\t\tINT\t\"3\"\n" +
                "2\tunit\t\tSTRING\t\"K\"\n", dump.String);
            Assert.True(it.GetVar("unit", ref value));
            Assert.Equal("K", value.String);

            Assert.True(it.MoveToParent() && it.MoveToParent());
            Assert.True(it.GetVar("unit", ref value));
            Assert.Equal("C", value.String);
            // Setting a variable to a null FIAttribute makes the lookup fail.
            it.SetVar("unit", new FIAttribute());
            Assert.False(it.GetVar("unit", ref value));
        }

        [Fact]
        public void MovingToASiblingStartsWithNoVariables()
        {
            FIIterator it = Trees.At("Blocks.B1");
            it.SetVar("mark", "x");
            FIAttribute value = new FIAttribute();
            Assert.True(it.MoveToNextSibling());
            Assert.False(it.GetVar("mark", ref value));
        }
    }
}
