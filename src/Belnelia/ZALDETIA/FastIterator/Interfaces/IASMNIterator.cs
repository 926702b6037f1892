/*
 * Declares an iterator whose only member gives its IASMNReference.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNIterator
    {
        IASMNReference Reference { get; }
    }
}
