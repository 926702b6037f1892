using System.Collections.Generic;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    class CollectionBuilder
    {
        protected FIIterator root;
        protected Dictionary<string, CollectionBuilder> children;

        public CollectionBuilder(FIIterator baseIterator)
        {
            root = baseIterator;
            children = new Dictionary<string, CollectionBuilder>();
        }

        /// <summary>
        /// We insert the moniker into our collection. New branches will be built, present branches will be re-used.
        /// </summary>
        /// <param name="moniker">The moniker to insert.</param>
        /// <returns>The iterator of the newly inserted branch, or null.</returns>
        public FIIterator Insert(string moniker)
        {
            string remainingMoniker;
            // A null iterator means the moniker could not be applied, so nothing is added.
            FIIterator it = root.ApplyMoniker(moniker, out remainingMoniker);
            if (it == null)
                return null;

            // Substring represents the branch name
            string branch;
            // rest is either a next branch(substring moniker) or a component
            if (remainingMoniker != null)
            {
                // The remaining moniker is taken as a suffix, so branch is the consumed prefix:
                // for "a.b.c" with "b.c" left, 5 - 3 = 2 gives "a.".
                branch = moniker.Substring(0, moniker.Length - remainingMoniker.Length);
            }
            else
            {
                branch = moniker;
            }
            if (children.ContainsKey(branch))
            {
                if (remainingMoniker != null)
                {
                    CollectionBuilder child = children[branch];
                    return child.Insert(remainingMoniker);
                }
                else
                {
                    // The full moniker already exists, so a duplicate insert returns null.
                    return null;
                }
            }
            else
            {
                // no existing branch, add new
                CollectionBuilder child = new CollectionBuilder(it);
                // The branch is stored before recursing, so it stays even if the rest fails.
                children.Add(branch, child);
                if (remainingMoniker != null)
                {
                    return child.Insert(remainingMoniker);
                }
                else
                {
                    return it;
                }
            }
        }
    }
}
