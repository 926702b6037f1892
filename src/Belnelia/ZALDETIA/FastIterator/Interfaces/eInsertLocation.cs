/*
 * Lists where an insert goes relative to the current member: before it or after it.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public enum eInsertLocation
    {
        BEFORE,
        AFTER
    }
}
