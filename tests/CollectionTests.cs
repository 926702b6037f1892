/*
 * Checks how collections behave: walking members in order, moving and inserting through the
 * collection iterator, removing and cloning, attribute reads and writes across all members,
 * reacquiring entries after Invalidate, and forwarding entry events. Walk is the shared helper
 * that turns a collection into a comma-joined list of member paths, and BackupTests uses it too.
 */
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class CollectionTests
    {
        /// <summary>
        /// Starts with Reset and calls Next until it returns false. An empty collection therefore
        /// gives "", because Reset already returns false.
        /// </summary>
        internal static string Walk(IASMNCollection collection)
        {
            List<string> names = new List<string>();
            IASMNCollectionIterator ci = collection.Iterator;
            for (bool more = ci.Reset(); more; more = ci.Next())
                names.Add(((FIIterator)ci.Iterator).CurrentPath);
            return string.Join(",", names);
        }

        /// <summary>
        /// Moves a clone so that the caller's top iterator stays where it is. The move must succeed
        /// before any children are taken.
        /// </summary>
        private static FICollection ChildrenOf(FIIterator top, string path)
        {
            FIIterator it = top.Clone;
            Assert.True(it.MoveToChild(path));
            return Creator.CreateCollectionFromChildren(it);
        }

        [Fact]
        public void CollectionOfChildrenIsWalkedInOrder()
        {
            FIIterator b1 = Trees.At("Blocks.B1");
            FICollection collection = Creator.CreateCollectionFromChildren(b1);
            Assert.Equal(3, collection.Count);
            Assert.Equal("Top.Blocks.B1.TEMP,Top.Blocks.B1.PRES,Top.Blocks.B1.NAME", Walk(collection));
            // Building from the iterator's own CreateCollectionOfChildren gives the same walk.
            Assert.Equal(Walk(collection), Walk(b1.CreateCollectionOfChildren()));
            Assert.Equal("Top", collection.AtTop.Name);
            Assert.Equal("Top", ((FIIterator)collection.Top).Name);

            IASMNCollectionIterator ci = collection.Iterator;
            // A new iterator already rests on the first member.
            Assert.True(ci.AtBegin && ci.Current());
            // Last lands on NAME, and Prev goes back to PRES, whose value is 2.5.
            Assert.True(ci.Last());
            Assert.Equal("NAME", ((FIIterator)ci.Iterator).Name);
            Assert.True(ci.Prev());
            FIAttribute value = new FIAttribute();
            Assert.Equal("2.5", ci.GetNamedAttribute("value", ref value).String);
            FIError error = new FIError();
            // A write through the collection iterator reaches the entry itself, as reading the
            // member's iterator shows.
            ci.SetNamedAttribute("value", 4.0, ref error);
            Assert.Equal(4.0, ((FIIterator)ci.Iterator).GetAttributeValue("value").Double);
            Assert.Equal(5, ci.Attributes.CreateAttributeCursor(null).Count);
            // A successful write returns a Null FIError. The unit "psi" is accepted, while "xyz"
            // is rejected with its name in the message.
            Assert.True(ci.SetValueAttribute(4.5, ref error).IsNull);
            Assert.True(ci.SetValueAndUnitsAttributes(60.0, "psi", ref error).IsNull);
            Assert.Equal("psi", ci.GetNamedAttribute("uom", ref value).String);
            Assert.Equal("Unit not supported: xyz", ci.SetValueAndUnitsAttributes(1.0, "xyz", ref error).String);
            Assert.StartsWith("Attribute: nothing", ci.SetNamedAttribute("nothing", 1, ref error).String);
            // SetApplicationUnit fails, and the same "Not Supported" text is both returned and
            // left in the ref error.
            Assert.Equal("Not Supported", ci.SetApplicationUnit("bar", ref error).String);
            Assert.Equal("Not Supported", error.String);
            ci.SetDisplayUnit("bar", ref error);
            // The display unit lands on the current member's value attribute, seen as an
            // IASMNNodeContainer. Index 1 is PRES, where the iterator rests.
            Assert.Equal("bar", ((IASMNNodeContainer)collection.GetAttribute("value")[1]).Unit);
            // From PRES, the first Next reaches NAME and the second fails. After that, writes
            // report "No entry".
            Assert.False(ci.Next() && ci.Next());
            Assert.True(ci.AtEnd);
            Assert.Equal("No entry", ci.SetNamedAttribute("value", 1, ref error).String);
        }

        [Fact]
        public void CollectionOfOneAndEmptyCollection()
        {
            FIIterator temp = Trees.At("Blocks.B2.TEMP");
            // A collection of a single leaf holds that leaf at index 0.
            IASMNCollection self = temp.CreateCollectionSelf();
            Assert.Equal(1, self.Count);
            Assert.Equal("Top.Blocks.B2.TEMP", Walk(self));
            Assert.Equal(0, self.IndexOf(temp));
            // A new empty collection: Reset fails, a clone walks to "", IndexOf gives -1, Remove
            // gives false, and AtTop is null.
            FICollection empty = Creator.FICollection();
            Assert.Equal(0, empty.Count);
            Assert.False(empty.Iterator.Reset());
            Assert.Equal("", Walk(empty.Clone));
            Assert.Equal(-1, empty.IndexOf(temp));
            Assert.False(empty.Remove(temp));
            Assert.Null(empty.AtTop);
        }

        [Fact]
        public void ElementsAreInsertedBeforeOrAfterTheCurrentLeaf()
        {
            FIIterator temp = Trees.At("Blocks.B1.TEMP");
            FIIterator pres = temp.Clone;
            pres.MoveToNextSibling();
            FIIterator name = pres.Clone;
            name.MoveToNextSibling();
            FICollection collection = Creator.FICollection();
            IASMNCollectionIterator ci = collection.Iterator;
            // An AFTER insert into an empty collection still succeeds.
            Assert.True(ci.InsertElement(name, eInsertLocation.AFTER));
            ci.Reset();
            // The iterator stays on NAME across both BEFORE inserts, so TEMP and then PRES each go
            // in front of NAME, giving TEMP, PRES, NAME.
            Assert.True(ci.InsertElement(temp, eInsertLocation.BEFORE));
            Assert.True(ci.InsertElement(pres, eInsertLocation.BEFORE));
            // Inserting PRES again returns false and leaves three members.
            Assert.False(ci.InsertElement(pres, eInsertLocation.AFTER));
            Assert.Equal("Top.Blocks.B1.TEMP,Top.Blocks.B1.PRES,Top.Blocks.B1.NAME", Walk(collection));
            Assert.Equal(2, collection.IndexOf(name));
            Assert.Equal(-1, collection.IndexOf(Trees.At("Blocks.B2.TEMP")));
        }

        [Fact]
        public void CollectionIsInsertedAndCloned()
        {
            FIIterator top = Trees.At(null);
            FICollection blocks = ChildrenOf(top, "Blocks.B1");
            FICollection streams = ChildrenOf(top, "Streams");
            IASMNCollectionIterator ci = blocks.Iterator;
            // The stream children go after the current TEMP, and the inserted collection itself is
            // left unchanged.
            Assert.True(ci.InsertCollection(streams, eInsertLocation.AFTER));
            Assert.Equal(4, blocks.Count);
            Assert.Equal("Top.Blocks.B1.TEMP,Top.Streams.S1,Top.Blocks.B1.PRES,Top.Blocks.B1.NAME", Walk(blocks));
            Assert.Equal("Top.Streams.S1", Walk(streams));
            ci.Last();
            // Last moves to NAME, so B2's three children go in front of it, giving 7 members.
            ci.InsertCollection(ChildrenOf(top, "Blocks.B2"), eInsertLocation.BEFORE);
            Assert.Equal(7, blocks.Count);
            Assert.Equal("Top.Blocks.B1.TEMP,Top.Streams.S1,Top.Blocks.B1.PRES,Top.Blocks.B2.TEMP," +
                "Top.Blocks.B2.PRES,Top.Blocks.B2.NAME,Top.Blocks.B1.NAME", Walk(blocks));

            IASMNCollection clone = blocks.Clone;
            Assert.Equal(7, clone.Count);
            Assert.Equal(Walk(blocks), Walk(clone));
            // Removing from the clone leaves the original at 7 members, so the two do not share
            // their member list.
            Assert.True(clone.RemoveAt(0));
            Assert.Equal(7, blocks.Count);
            // Inserting a null collection is refused.
            Assert.False(ci.InsertCollection(null, eInsertLocation.AFTER));
        }

        [Fact]
        public void RemovedLeafLeavesItsNeighboursLinked()
        {
            FIIterator top = Trees.At(null);
            FICollection collection = ChildrenOf(top, "Blocks.B1");
            FIIterator pres = top.Clone;
            pres.MoveToChild("Blocks.B1.PRES");
            // A separately moved iterator is found by its position in the tree, here index 1.
            Assert.Equal(1, collection.IndexOf(pres));
            Assert.True(collection.Remove(pres));
            Assert.Equal(2, collection.Count);
            Assert.Equal("Top.Blocks.B1.TEMP,Top.Blocks.B1.NAME", Walk(collection));
            Assert.Equal(-1, collection.IndexOf(pres));
            // Removing a leaf that is already gone returns false.
            Assert.False(collection.Remove(pres));
            Assert.True(collection.RemoveAt(0));
            Assert.Equal("Top.Blocks.B1.NAME", Walk(collection));
            // Moving pres to NAME finds that leaf at index 0 once TEMP and PRES are gone. RemoveAt
            // past the end returns false.
            pres.MoveToNextSibling();
            Assert.Equal(0, collection.IndexOf(pres));
            Assert.False(collection.RemoveAt(3));
            collection.Clear();
            Assert.Equal(0, collection.Count);
            Assert.Equal("", Walk(collection));
        }

        [Fact]
        public void AttributesAreReadAndWrittenAcrossTheLeaves()
        {
            FICollection collection = ChildrenOf(Trees.At(null), "Blocks.B1");
            // The attribute names are compared after sorting into a fixed order, because the test
            // does not rely on the order AttributeList returns. The list is the set of names
            // across all members, 5 in all.
            Assert.Equal(new[] { "id", "type", "value", "uom", "path" }, SortedLike(collection.AttributeList));
            Assert.Equal(5, collection.AttributeCount);
            Assert.Equal(new[] { "80", "2.5", "feed" }, Strings(collection.GetAttributeValue("value")));
            // Values are grouped by filter: all ids first, then all units. NAME has no unit and
            // gives "".
            Assert.Equal(new[] { "TEMP", "PRES", "NAME", "C", "bar", "" },
                Strings(collection.GetAttributeValues(new[] { "id", "uom" })));
            IASMNAttribute[] units = collection.GetAttribute("uom");
            Assert.Equal("bar", units[1].StringVal);
            // GetAttribute keeps one slot per member and leaves null where a member lacks the
            // attribute.
            Assert.Null(units[2]);
            // A null filter gives every attribute name for every member, 5 names times 3 members,
            // which is 15 slots.
            Assert.Equal(15, collection.GetAttributes(null).Length);

            // values[i] goes to member i. The implicit operators turn 1, 2 and "three" into
            // FIAttributes.
            collection.SetAttribute("value", new FIAttribute[] { 1, 2, "three" });
            Assert.Equal(new[] { "1", "2", "three" }, Strings(collection.GetAttributeValue("value")));
            // Offsets 2 and 0 put "four" on NAME and 5 on TEMP, and PRES keeps 2.
            collection.SetSpecificAttributes(new[] { "value", "value" }, new[] { 2, 0 },
                new FIAttribute[] { "four", 5 });
            Assert.Equal(new[] { "5", "2", "four" }, Strings(collection.GetAttributeValue("value")));
        }

        [Fact]
        public void InvalidatedCollectionReacquiresItsEntriesByName()
        {
            List<Entry> blocks = new List<Entry> { new ExampleEntry("B1", "Block", 1) };
            TopEntry top = Program.Top(blocks);
            FICollection collection = Creator.CreateCollectionFromChildren(Creator.FIIterator(top, false));
            // The list slot is swapped for a new entry with the same name. After Invalidate, the
            // iterator reacquires it by name and reads 2.
            blocks[0] = new ExampleEntry("B1", "Block", 2);
            collection.Invalidate();
            IASMNCollectionIterator ci = collection.Iterator;
            Assert.Equal(2, ((FIIterator)ci.Iterator).GetAttributeValue("value").Int);
            // A later swap is not seen without another Invalidate, so the value still reads 2.
            blocks[0] = new ExampleEntry("B1", "Block", 3);
            FIAttribute value = new FIAttribute();
            Assert.Equal(2, ci.GetNamedAttribute("value", ref value).Int);
        }

        [Fact]
        public void EntryEventsArePassedOnByTheCollection()
        {
            ExampleEntry temp = new ExampleEntry("TEMP", "Temperature", 1.0, "C");
            TopEntry top = Program.Top(new List<Entry> { temp });
            FICollection collection = Creator.CreateCollectionFromChildren(Creator.FIIterator(top, false));
            object changed = null, deleted = null;
            collection.DataChanged += (s, e) => changed = s;
            collection.Deleted += (s, e) => deleted = s;
            // The entry's Changed and Delete calls reach the collection's DataChanged and Deleted
            // events, with the collection itself as the sender.
            temp.Changed();
            temp.Delete();
            Assert.Same(collection, changed);
            Assert.Same(collection, deleted);
        }

        private static string[] Strings(FIAttribute[] values)
        {
            return System.Array.ConvertAll(values, v => v.String);
        }

        /// <summary>
        /// Sorts names by their position in a fixed order. The sort happens in place and returns
        /// the same array.
        /// </summary>
        private static string[] SortedLike(string[] names)
        {
            string[] order = { "id", "type", "value", "uom", "path" };
            System.Array.Sort(names, (a, b) => System.Array.IndexOf(order, a) - System.Array.IndexOf(order, b));
            return names;
        }
    }
}
