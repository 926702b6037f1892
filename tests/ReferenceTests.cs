/*
 * Checks FIReference, the handle an iterator gives for the entry it stands on. The reference keeps
 * describing that entry after the iterator moves, and it reads and writes the entry's attributes
 * and variables. It compares by entry and position, and it passes on the entry's change and delete
 * events.
 */
using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class ReferenceTests
    {
        [Fact]
        public void ReferenceShowsTheEntryItWasTakenAt()
        {
            FIIterator it = Trees.At("Blocks.B2#1");
            FIReference reference = it.Reference;
            // The iterator moves to Blocks before the checks, so each value below comes from the
            // reference, not from the iterator's current place.
            it.MoveToParent();
            Assert.Equal("B2", reference.Name);
            // Level counts Top as 0, so B2 under Blocks is at 2; ChildCount is 2 because this B2
            // has no PRES.
            Assert.Equal(2, reference.Level);
            Assert.Equal("Top.Blocks.B2(second)", reference.Path);
            Assert.Equal("second", reference.IDs);
            Assert.True(reference.HasChildren);
            Assert.Equal(2, reference.ChildCount);
            Assert.Equal("B2", ((FIIterator)reference.Iterator).Name);
            Assert.Equal("Block", reference.GetAttributeValue("type").String);
            Assert.True(reference.SetAttributeValue("value", "x"));
            FIAttribute value = new FIAttribute();
            Assert.Equal("x", reference.GetNamedAttribute("value", ref value).String);
            FIError error = new FIError();
            // A refused write returns a non-null FIAttribute instead of throwing.
            Assert.False(reference.SetNamedAttribute("id", "y", ref error).IsNull);
            Assert.Equal(4, reference.Attributes.Count);
            Assert.Contains("<Node id=\"B2\" type=\"Block\">", reference.XML(GetXmlAttributes.ATTRINCLUDES, new[] { "type" }));
            reference.SetVar("mark", "1");
            Assert.True(reference.GetVar("mark", new FIAttribute()));
            Assert.False(reference.GetVar(new FIAttribute("none"), new FIAttribute()));
        }

        [Fact]
        public void ReferencesToOneEntryCompareEqual()
        {
            FIIterator a = Trees.At("Blocks.B1");
            FIReference first = a.Reference;
            Assert.Equal(0, first.CompareTo(a.Reference));
            // CompareTo gives 0 for references to one entry, a clone included, and a negative
            // value against a later sibling.
            Assert.Equal(0, first.CompareTo(first.Clone()));
            a.MoveToNextSibling();
            Assert.True(first.CompareTo(a.Reference) < 0);
        }

        [Fact]
        public void ReferenceDisplayUnitIsCheckedByTheEntry()
        {
            FIReference reference = Trees.At("Blocks.B1.PRES").Reference;
            Assert.True(reference.SetDisplayUnit("psi", new FIError()).IsNull);
            Assert.Equal("psi", reference.Unit);
            // psi is accepted and becomes Unit, m is refused with a message, and the application
            // unit cannot be set at all.
            Assert.Equal("Unit not supported by application node", reference.SetDisplayUnit("m", new FIError()).String);
            Assert.Equal("Not Supported", reference.SetApplicationUnit("bar", new FIError()).String);
            FIError error = new FIError();
            Assert.True(reference.SetValueAttribute(4.0, ref error).IsNull);
            Assert.True(reference.SetValueAndUnitsAttributes(60.0, "psi", ref error).IsNull);
            Assert.Equal(60.0, reference.GetAttributeValue("value").Double);
        }

        [Fact]
        public void EntryEventsArePassedOnByTheReference()
        {
            ExampleEntry temp = new ExampleEntry("TEMP", "Temperature", 1.0, "C");
            ExampleEntry block = new ExampleEntry("B1", "Block").Add(temp);
            TopEntry top = Program.Top(new System.Collections.Generic.List<Entry> { block });
            FIIterator it = Creator.FIIterator(top, false);
            it.MoveToChild("B1.TEMP");
            FIReference reference = it.Reference;
            object changed = null, deleted = null;
            // Changed and Delete first run with no handler attached, which must not throw. Once
            // handlers are attached, each handler receives the reference itself as sender, not the
            // entry.
            temp.Changed();
            temp.Delete();
            reference.DataChanged += (s, e) => changed = s;
            reference.Deleted += (s, e) => deleted = s;
            temp.Changed();
            temp.Delete();
            Assert.Same(reference, changed);
            Assert.Same(reference, deleted);
        }
    }
}
