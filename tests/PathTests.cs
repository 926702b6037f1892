/*
 * Checks how an iterator follows text paths below Top: #n picks among repeated names counting from
 * zero, and * matches any name. Bracketed qualifiers combine with |, & and !, %name reads a
 * variable, and a trailing (attr) is handed back rather than followed. Reach starts each path at a
 * fresh Top and returns the path and value reached, or null when the move fails.
 */
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class PathTests
    {
        private static string Reach(string path)
        {
            FIIterator it = Trees.At(null);
            return it.MoveToChild(path) ? it.CurrentPath + "=" + Trees.Value(it) : null;
        }

        [Fact]
        public void ParsedPathIsFollowedAndHandsBackItsAttribute()
        {
            FIAttribute error = new FIAttribute();
            FIPath path = new FIParser("Blocks.B1.TEMP(uom)").CreatePath(error);
            Assert.True(error.IsNull);
            FIIterator it = Trees.At(null);
            FIAttribute pathattr = new FIAttribute();
            // The (uom) part is not a step: the iterator stops at TEMP and pathattr receives uom.
            Assert.True(it.MoveToChild(path, pathattr));
            Assert.Equal("uom", pathattr.String);
            Assert.Equal("Top.Blocks.B1.TEMP", it.CurrentPath);
            Assert.Equal("C", Trees.Value(it, pathattr.String));
        }

        [Fact]
        public void NamesCountsAndWildcards()
        {
            Assert.Equal("Top.Blocks.B2.TEMP=120", Reach("Blocks.B2.TEMP"));
            // B2#1 is the second B2, shown with its ID in parentheses; *#1 takes the second entry
            // that * matches, B2 after B1.
            Assert.Equal("Top.Blocks.B2(second).TEMP=5", Reach("Blocks.B2#1.TEMP"));
            Assert.Equal("Top.Blocks.B1.PRES=2.5", Reach("Blocks.*.PRES"));
            Assert.Equal("Top.Blocks.B2.NAME=mixer", Reach("Blocks.*#1.NAME"));
            Assert.Null(Reach("Blocks.B2#2"));
            Assert.Null(Reach("Blocks.B9"));
            Assert.Null(Reach("Blocks.B1.TEMP.X"));
        }

        [Fact]
        public void FailedPathLeavesTheIteratorWhereItWas()
        {
            FIIterator it = Trees.At("Blocks");
            // A failed move leaves the iterator at Blocks, not at B1 where the path broke off.
            Assert.False(it.MoveToChild("B1.X"));
            Assert.Equal("Top.Blocks", it.CurrentPath);
        }

        [Fact]
        public void QualifiersSelectTheEntry()
        {
            Assert.Equal("Top.Blocks.B2.TEMP=120", Reach("Blocks.*[NAME=mixer].TEMP"));
            Assert.Equal("Top.Blocks.B2.TEMP=120", Reach("Blocks.*[TEMP=120].TEMP"));
            Assert.Equal("Top.Blocks.B2.PRES=3", Reach("Blocks.B2[PRES].PRES"));
            // [PRES] keeps entries with a PRES child and ![PRES] keeps those without, which picks
            // the second B2.
            Assert.Equal("Top.Blocks.B2(second).TEMP=5", Reach("Blocks.B2![PRES].TEMP"));
            Assert.Equal("Top.Blocks.B2.TEMP=120", Reach("Blocks.*[NAME=none]|[NAME=mixer].TEMP"));
            Assert.Equal("Top.Blocks.B2(second).TEMP=5", Reach("Blocks.*[NAME=spare]&[TEMP=5].TEMP"));
            Assert.Null(Reach("Blocks.*[NAME=spare]&[TEMP=6].TEMP"));
            // A qualifier can read another attribute through (uom); B1 comes first with uom C.
            Assert.Equal("Top.Blocks.B1.TEMP=80", Reach("Blocks.*[TEMP(uom)=C].TEMP"));
            Assert.Equal("Top.Blocks.B2(second).TEMP=5", Reach("Blocks.*&![PRES].TEMP"));
        }

        [Fact]
        public void VariablesGiveIndirectNamesCountsAndValues()
        {
            FIIterator it = Trees.At("Blocks");
            it.SetVar("block", "B2");
            it.SetVar("n", "1");
            it.SetVar("label", "spare");
            // Clones make these moves so it stays at Blocks for the later lookup; %label also
            // works inside quotes.
            Assert.True(it.Clone.MoveToChild("%block#%n.TEMP"));
            FIIterator clone = it.Clone;
            Assert.True(clone.MoveToChild("*[NAME=\"%label\"]"));
            Assert.Equal("second", clone.IDs);
            Assert.True(it.MoveToChild("%block"));
            Assert.Equal("", it.IDs);
        }

        [Fact]
        public void SingleStepsGoDownAndSideways()
        {
            FIAttribute error = new FIAttribute();
            FIIterator it = Trees.At("Blocks");
            // One step down from Blocks reaches the first B2. Each sideways step moves to the next
            // entry matching the step and fails when none is left; B2#1 also fails from the second
            // B2.
            Assert.True(it.SingleStepDown(new FIParser("B2").CreatePath(error)));
            Assert.Equal("", it.IDs);
            Assert.True(it.SingleStepSideways(new FIParser("B2").CreatePath(error)));
            Assert.Equal("second", it.IDs);
            Assert.False(it.SingleStepSideways(new FIParser("B2").CreatePath(error)));
            Assert.False(it.SingleStepSideways(new FIParser("B2#1").CreatePath(error)));
        }

        private class LeafEntry : ExampleEntry
        {
            public LeafEntry() : base("Leaf", "Leaf")
            {
            }

            /// <summary>
            /// With no context Leaf has nothing below it, so Leaf.X fails and the iterator stays at
            /// Top.
            /// </summary>
            public override Context GetContext()
            {
                return null;
            }
        }

        [Fact]
        public void NoStepGoesBelowAnEntryWithoutAContext()
        {
            FIIterator it = Creator.FIIterator(Program.Top(new List<Entry> { new LeafEntry() }), false);
            Assert.False(it.MoveToChild("Leaf.X"));
            Assert.Equal("Top", it.CurrentPath);
        }

        [Theory]
        [InlineData("Blocks[")]
        [InlineData("Blocks#")]
        [InlineData("Blocks.B1[NAME=feed")]
        [InlineData("Blocks.B1[NAME=]")]
        [InlineData("Blocks.B1.TEMP(uom")]
        public void MalformedPathIsRefused(string text)
        {
            FIAttribute error = new FIAttribute();
            // Each text breaks off inside a bracket, count or attribute, or leaves a value empty.
            // The parser puts a Parse error message in the passed attribute, and MoveToChild
            // refuses the same text.
            new FIParser(text).CreatePath(error);
            Assert.StartsWith("Parse error", error.String);
            Assert.False(Trees.At(null).MoveToChild(text));
        }
    }
}
