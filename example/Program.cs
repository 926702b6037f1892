/*
 * BuildTree assembles two folders, Blocks and Streams, under a TopEntry whose own context holds no
 * ID entries. Main reads and sets a TEMP value through one iterator. It then uses a second
 * iterator on B1 for XML and a collection backup.
 */
using System;
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator;
using Belnelia.ZALDETIA.FastIterator.Base;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator.Example
{
    /// <summary>
    /// Builds a small tree of blocks, walks to a path, changes an attribute and prints
    /// the XML of a block and the backup of a collection of its children.
    /// </summary>
    public static class Program
    {
        public static TopEntry BuildTree()
        {
            // Blocks holds three blocks, two of them named B2; only the second B2 carries an ID
            // entry, and it has no PRES child.
            ExampleEntry blocks = new ExampleEntry("Blocks", "Folder")
                .Add(Block("B1", 80.0, 2.5, "feed"))
                .Add(Block("B2", 120.0, 3.0, "mixer"))
                .Add(new ExampleEntry("B2", "Block").AddId(new ExampleEntry("ID", "Id", "second"))
                    .Add(new ExampleEntry("TEMP", "Temperature", 5.0, "C"))
                    .Add(new ExampleEntry("NAME", "Name", "spare")));
            ExampleEntry streams = new ExampleEntry("Streams", "Folder")
                .Add(new ExampleEntry("S1", "Stream", 10.0, "K"));
            return Top(new List<Entry> { blocks, streams });
        }

        public static TopEntry Top(List<Entry> children)
        {
            return new TopEntry(new ExampleContext(children, new List<Entry>()));
        }

        /// <summary>
        /// Every block built here gets a TEMP in C, a PRES in bar and a NAME label, in that order.
        /// </summary>
        public static ExampleEntry Block(string name, double temp, double pres, string label)
        {
            return new ExampleEntry(name, "Block")
                .Add(new ExampleEntry("TEMP", "Temperature", temp, "C"))
                .Add(new ExampleEntry("PRES", "Pressure", pres, "bar"))
                .Add(new ExampleEntry("NAME", "Name", label));
        }

        public static void Main()
        {
            TopEntry top = BuildTree();
            FIIterator it = Creator.FIIterator(top, false);
            it.MoveToChild("Blocks.B2.TEMP");
            Console.WriteLine("{0} = {1} {2}", it.CurrentPath, it.GetAttributeValue("value").String,
                it.GetAttributeValue("uom").String);
            it.SetAttributeValue("value", 95.5);
            Console.WriteLine("changed to {0}", it.GetAttributeValue("value").String);

            // A separate iterator leaves the first one positioned at TEMP.
            FIIterator block = Creator.FIIterator(top, false);
            block.MoveToChild("Blocks.B1");
            FIAttribute xml = new FIAttribute();
            // GetXML writes its result into xml through the ref argument, asking for all
            // attributes.
            block.GetXML(ref xml, GetXmlAttributes.ALLATTR, null);
            Console.WriteLine(xml.String);

            // The collection is built from B1's children: TEMP, PRES and NAME.
            FICollection children = Creator.CreateCollectionFromChildren(block);
            Console.WriteLine(children.Backup());
        }
    }
}
