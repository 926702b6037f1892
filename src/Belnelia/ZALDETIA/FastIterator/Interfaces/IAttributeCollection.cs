/*
 * Declares a source of attribute cursors, each made for a given node container.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IAttributeCollection
    {
        IASMNAttrCursor CreateAttributeCursor(IASMNNodeContainer source);
    }
}
