/*
 * Leaf entry with no children and an empty context, optionally carrying a name.
 */
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator
{
    public class EmptyEntry : Entry 
    {
        public EmptyEntry()
        {
        }
        public EmptyEntry(string name)
        {
            this.name = name;
        }
        public override bool HasChildren()
        {
            return false;
        }
        public override Context GetContext()
        {
            return new EmptyContext();
        }

        /// <summary>
        /// Any two EmptyEntry objects compare equal whatever their names, and anything else, null
        /// included, compares as -1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is EmptyEntry)
                return 0;
            else
                return -1;
        }
    }
}
