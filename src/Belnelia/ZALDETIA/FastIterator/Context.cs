/*
 * Abstract source of entry cursors for a set of ids, with a default moniker resolver that consumes
 * nothing and returns the whole moniker as the remainder.
 */
namespace Belnelia.ZALDETIA.FastIterator
{
    public abstract class Context
    {
        public abstract EntryCursor CreateCursor(InclIds ids);
        /// <summary>
        /// Each read builds a new EmptyContext, so two reads never give the same reference.
        /// </summary>
        public static Context Empty
        {
            get { return new EmptyContext(); }
        }
        
        public virtual void MonikerToPath( string moniker, ref FIAttribute path, out string remainder)
        {
            path.SetNull();
            remainder = moniker;
        }

    }
}
