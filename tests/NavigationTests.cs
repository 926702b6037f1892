using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void IteratorMovesThroughTheTree()
        {
            FIIterator it = Trees.At(null);
            Assert.Equal("Top", it.Name);
            Assert.Equal(0, it.Level);
            Assert.Equal(2, it.ChildCount);
            Assert.True(it.MoveToFirstChild());
            Assert.Equal("Blocks", it.Name);
            Assert.True(it.AtBegin);
            // Child indices count from zero below Blocks: 2 is the second B2, whose previous
            // sibling is the first B2 with empty IDs.
            Assert.True(it.MoveToChild(2));
            Assert.Equal("B2", it.Name);
            Assert.Equal(2, it.Level);
            Assert.True(it.MoveToPreviousSibling());
            Assert.Equal("B2", it.Name);
            Assert.Equal("", it.IDs);
            Assert.True(it.MoveToFirstSibling());
            Assert.Equal("B1", it.Name);
            Assert.False(it.MoveToPreviousSibling());
            Assert.True(it.MoveToLastSibling());
            Assert.Equal("second", it.IDs);
            Assert.Equal("Top.Blocks.B2(second)", it.CurrentPath);
            Assert.True(it.MoveToLastChild());
            Assert.Equal("NAME", it.Name);
            Assert.False(it.HasChildren);
            Assert.False(it.MoveToNextSibling());
            Assert.True(it.AtEnd);
            Assert.True(it.MoveToParent());
            Assert.True(it.MoveToChild("TEMP"));
            Assert.Equal("Top.Blocks.B2(second).TEMP", it.CurrentPath);
            // Three steps up from TEMP reach Top. A fourth fails.
            Assert.True(it.MoveToParent() && it.MoveToParent() && it.MoveToParent());
            Assert.False(it.MoveToParent());
            // Top has two children, so index 5 fails.
            Assert.False(it.MoveToChild(5));
        }

        [Fact]
        public void CloneMovesOnItsOwn()
        {
            FIIterator a = Trees.At("Blocks.B1.TEMP");
            FIIterator b = a.Clone;
            // A clone starts equal but moves on its own.
            Assert.Equal(0, a.CompareTo(b));
            Assert.True(b.MoveToNextSibling());
            Assert.True(a.MoveToNextSibling());
            Assert.Equal("PRES", a.Name);
            Assert.True(b.MoveToNextSibling());
            Assert.Equal("NAME", b.Name);
            Assert.Equal("PRES", a.Name);
        }

        [Fact]
        public void CompareToOrdersByTheEntriesOnThePath()
        {
            TopEntry top = Program.BuildTree();
            FIIterator b1 = Creator.FIIterator(top, false);
            FIIterator b2 = Creator.FIIterator(top, false);
            b1.MoveToChild("Blocks.B1");
            b2.MoveToChild("Blocks.B2");
            Assert.True(b1.CompareTo(b2) < 0);
            Assert.True(b2.CompareTo(b1) > 0);
            FIIterator deeper = b1.Clone;
            deeper.MoveToFirstChild();
            // An ancestor compares -1 to its descendant, and the descendant compares 1 back.
            Assert.Equal(-1, b1.CompareTo(deeper));
            Assert.Equal(1, deeper.CompareTo(b1));
            Assert.True(b2.CompareTo(deeper) > 0);
            Assert.True(deeper.CompareTo(b2) < 0);
            // Comparing with something that is not an iterator gives -2.
            Assert.Equal(-2, b1.CompareTo("B1"));
        }

        [Fact]
        public void RecursionIntoAnEntryOnThePathIsRefusedUnlessAllowed()
        {
            ExampleEntry loop = new ExampleEntry("Loop", "Folder");
            // The entry contains itself. Without recursion allowed, the repeated entry shows no
            // children because it is already on the path. With true, the walk goes three levels
            // deep.
            loop.Add(loop);
            TopEntry top = Program.Top(new System.Collections.Generic.List<Entry> { loop });
            FIIterator guarded = Creator.FIIterator(top, false);
            Assert.True(guarded.MoveToChild("Loop.Loop"));
            Assert.False(guarded.HasChildren);
            Assert.False(guarded.MoveToFirstChild());
            FIIterator free = Creator.FIIterator(top, true);
            Assert.True(free.MoveToChild("Loop.Loop.Loop"));
            Assert.Equal(3, free.Level);
        }
    }
}
