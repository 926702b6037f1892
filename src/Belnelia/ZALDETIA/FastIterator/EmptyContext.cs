/*
 * Context whose cursors are EmptyCursor instances, whatever ids are asked for.
 */
namespace Belnelia.ZALDETIA.FastIterator
{
    public class EmptyContext : Context
    {
        public EmptyContext()
        {
        }

        public override EntryCursor CreateCursor(InclIds ids)
        {
            return new EmptyCursor();
        }
    }
}
