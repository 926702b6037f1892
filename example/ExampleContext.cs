using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator;

namespace Belnelia.ZALDETIA.FastIterator.Example
{
    /// <summary>
    /// The caller's context: the children and ID entries below one entry.
    /// </summary>
    public class ExampleContext : Context
    {
        #region members
        public ExampleContext(List<Entry> children, List<Entry> ids)
        {
            this.children = children;
            this.ids = ids;
        }

        public override EntryCursor CreateCursor(InclIds which)
        {
            List<Entry> entries = new List<Entry>();
            if (which != InclIds.NOIDS)
                entries.AddRange(ids);
            if (which != InclIds.IDSONLY)
                entries.AddRange(children);
            return new ExampleCursor(entries, 0);
        }

        // "Blocks/B1/TEMP" gives the path "Blocks" and leaves "B1/TEMP" for the entry it reaches.
        public override void MonikerToPath(string moniker, ref FIAttribute path, out string remainder)
        {
            int slash = moniker.IndexOf('/');
            path.String = slash < 0 ? moniker : moniker.Substring(0, slash);
            remainder = slash < 0 ? null : moniker.Substring(slash + 1);
        }

        private readonly List<Entry> children;
        private readonly List<Entry> ids;
        #endregion members
    }
}
