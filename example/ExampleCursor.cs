/*
 * Walks a fixed list of entries by index, where an index equal to the list's count marks the end.
 * Seek moves by an offset from the start, the last entry or the current index, while the key and
 * entry seeks scan forward for a match. Clones share the list but keep their own index.
 */
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator;

namespace Belnelia.ZALDETIA.FastIterator.Example
{
    /// <summary>
    /// The caller's cursor over a list of entries.
    /// </summary>
    public class ExampleCursor : EntryCursor
    {
        #region members
        public ExampleCursor(List<Entry> entries, int position)
        {
            this.entries = entries;
            this.position = position;
        }

        public override EntryCursor Clone()
        {
            return new ExampleCursor(entries, position);
        }

        public override Entry GetEntry()
        {
            return AtEnd() ? null : entries[position];
        }

        public override bool Seek(SeekOrigin origin, int offset)
        {
            // SeekEnd counts from the last entry, so offset 0 lands on it; with 3 entries, index 2
            // and offset 1 give 3, which parks the cursor at the end and returns false.
            int from = origin == SeekOrigin.SeekBegin ? 0 : origin == SeekOrigin.SeekEnd ? entries.Count - 1 : position;
            int to = from + offset;
            if (to >= 0 && to < entries.Count)
            {
                position = to;
                return true;
            }
            // A target below zero leaves the index unchanged.
            if (to >= entries.Count)
                position = entries.Count;
            return false;
        }

        public override bool SeekByKey(SeekOrigin origin, string key)
        {
            return SeekWhere(origin, e => e.Name == key);
        }

        public override bool SeekByEntry(SeekOrigin origin, Entry entry)
        {
            return SeekWhere(origin, e => e.CompareTo(entry) == 0);
        }

        public override bool AtBegin()
        {
            return position == 0;
        }

        public override bool AtEnd()
        {
            return position >= entries.Count;
        }

        // The key of an entry is its serial number, unique per entry.
        public override void GetKey(ref FIAttribute key)
        {
            // Past the end the key is null; otherwise the entry must be an ExampleEntry, since the
            // cast throws on any other type.
            if (AtEnd())
                key.SetNull();
            else
                key = new FIAttribute(((ExampleEntry)entries[position]).Serial);
        }

        private bool SeekWhere(SeekOrigin origin, System.Predicate<Entry> match)
        {
            // Any origin other than SeekBegin scans from the current index inclusive, so a
            // repeated search finds the same entry again; with no match the index stays put.
            for (int i = origin == SeekOrigin.SeekBegin ? 0 : position; i < entries.Count; i++)
            {
                if (match(entries[i]))
                {
                    position = i;
                    return true;
                }
            }
            return false;
        }

        private readonly List<Entry> entries;
        private int position;
        #endregion members
    }
}
