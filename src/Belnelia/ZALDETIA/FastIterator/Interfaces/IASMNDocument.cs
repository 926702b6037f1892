/*
 * Declares an empty interface with no members, usable only as a type.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNDocument
    {
    }
}
