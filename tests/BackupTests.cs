/*
 * Checks that a collection's XML backup restores to the same leaves in the same order. A restore
 * replaces whatever the target held, and malformed XML leaves it empty. Also checks that
 * collections are built from slash-separated path lists, read directly or from the clipboard under
 * the "ZALDETIA Format" key.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Example;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
using Xunit;

namespace Belnelia.ZALDETIA.FastIterator.Tests
{
    public class BackupTests
    {
        /// <summary>
        /// Two slash-separated paths in the list form that both the path-list reader and the
        /// clipboard reader accept.
        /// </summary>
        private const string Paths = "<Paths><Path>Blocks/B1/TEMP</Path><Path>Streams/S1</Path></Paths>";

        /// <summary>
        /// Joins the String form of each member's value attribute in collection order, so
        /// "80,2.5,feed" lists one value per leaf.
        /// </summary>
        private static string Values(IASMNCollection collection)
        {
            return string.Join(",", System.Array.ConvertAll(collection.GetAttributeValue("value"), v => v.String));
        }

        [Fact]
        public void RestoreGivesBackTheSameLeavesOnTheSameEntries()
        {
            FIIterator top = Trees.At(null);
            FIIterator b1 = top.Clone;
            b1.MoveToChild("Blocks.B1");
            FICollection collection = Creator.CreateCollectionFromChildren(b1);
            string xml = collection.Backup();
            // The backup XML records the TEMP leaf as a Pathnode element.
            Assert.Contains("<Pathnode id=\"TEMP\" loc=\"0\"/>", xml);

            FICollection restored = Creator.FICollection();
            // The restore is resolved from the top iterator, not from B1, and still finds the same
            // three leaves.
            restored.Restore(top, xml);
            Assert.Equal(3, restored.Count);
            Assert.Equal(CollectionTests.Walk(collection), CollectionTests.Walk(restored));
            Assert.Equal("80,2.5,feed", Values(restored));
            // Backing up the restored collection gives exactly the original XML, so the round trip
            // is stable.
            Assert.Equal(xml, restored.Backup());
            // Moving the B1 iterator to PRES shows that the restored collection matches members by
            // position in the tree: PRES is found at index 1.
            b1.MoveToChild("PRES");
            Assert.Equal(1, restored.IndexOf(b1));
        }

        [Fact]
        public void RestoreKeepsTheLeafOrderOfTheBackup()
        {
            FIIterator top = Trees.At(null);
            FICollection collection = Creator.FICollection();
            IASMNCollectionIterator ci = collection.Iterator;
            // Leaves from different branches are inserted in the list's order. The check is only
            // that the restored walk keeps the backup's order.
            foreach (string path in new[] { "Streams.S1", "Blocks.B2.NAME", "Blocks.B1.TEMP" })
            {
                FIIterator it = top.Clone;
                it.MoveToChild(path);
                ci.InsertElement(it, eInsertLocation.BEFORE);
            }
            FICollection restored = Creator.FICollection();
            restored.Restore(top, collection.Backup());
            Assert.Equal("Top.Streams.S1,Top.Blocks.B2.NAME,Top.Blocks.B1.TEMP", CollectionTests.Walk(restored));
        }

        [Fact]
        public void RestoreReplacesTheCollection()
        {
            // The ampersand in "A&B" has to be escaped in the XML backup and come back unchanged
            // on restore.
            TopEntry top = Program.Top(new List<Entry> { new ExampleEntry("A&B", "Block", 1), new ExampleEntry("C", "Block", 2) });
            FIIterator it = Creator.FIIterator(top, false);
            FICollection collection = Creator.CreateCollectionFromChildren(it);
            FICollection restored = Creator.FICollection();
            restored.Restore(it, collection.Backup());
            Assert.Equal("Top.A&B,Top.C", CollectionTests.Walk(restored));
            // Each Restore replaces the previous contents instead of appending, so the counts fall
            // from 2 to 1 to 0.
            collection.RemoveAt(1);
            restored.Restore(it, collection.Backup());
            Assert.Equal(1, restored.Count);
            Assert.Equal("Top.A&B", CollectionTests.Walk(restored));
            collection.RemoveAt(0);
            restored.Restore(it, collection.Backup());
            Assert.Equal(0, restored.Count);
        }

        [Fact]
        public void MalformedBackupRestoresNothing()
        {
            FICollection restored = Creator.FICollection();
            // An unclosed element leaves the collection empty, and no exception reaches the
            // caller.
            restored.Restore(Trees.At(null), "<CollectionBackup><Pathnode id=\"Top\">");
            Assert.Equal(0, restored.Count);
        }

        [Fact]
        public void PathListGivesACollectionOfItsLeaves()
        {
            FIIterator top = Trees.At(null);
            // Four paths are given, but the repeated Streams/S1 becomes one member, so the
            // collection holds 3 members in first-seen order.
            FICollection collection = Creator.CreateFICollectionFromASIcf(top,
                "<Paths><Path>Blocks/B1/TEMP</Path><Path>Streams/S1</Path><Path>Blocks/B1/NAME</Path>" +
                "<Path>Streams/S1</Path></Paths>");
            Assert.Equal(3, collection.Count);
            Assert.Equal("Top.Blocks.B1.TEMP,Top.Streams.S1,Top.Blocks.B1.NAME", CollectionTests.Walk(collection));
            Assert.Equal("80,10,feed", Values(collection));
        }

        [Fact]
        public void ClipboardPathListGivesACollection()
        {
            DataObject data = new DataObject();
            // The path list is placed on the clipboard as a UTF-8 stream under the "ZALDETIA
            // Format" key.
            data.SetData("ZALDETIA Format", new MemoryStream(Encoding.UTF8.GetBytes(Paths)));
            Clipboard.SetDataObject(data, true);
            FIIterator top = Trees.At(null);
            Assert.Equal("Top.Blocks.B1.TEMP,Top.Streams.S1", CollectionTests.Walk(top.CreateClipboardCollection()));
            // A new stream is placed before the reference's clipboard read, so that read starts at
            // position zero.
            data.SetData("ZALDETIA Format", new MemoryStream(Encoding.UTF8.GetBytes(Paths)));
            Clipboard.SetDataObject(data, true);
            Assert.Equal("80,10", Values(top.Reference.CreateClipboardCollection()));
        }
    }
}
