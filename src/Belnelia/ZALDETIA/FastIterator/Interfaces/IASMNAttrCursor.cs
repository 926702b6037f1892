/*
 * Declares a cursor over named attributes. It moves by offset from an origin, by key, or one step
 * at a time, and each move reports success as a bool.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNAttrCursor
    {
        bool Seek(SeekOrigin origin, int offset);
        bool SeekByKey(SeekOrigin origin, string key);
        FIAttribute GetKey(ref FIAttribute key);
        IASMNAttrCursor Clone { get; }
        int Count { get; }
        IASMNAttribute Find(string attributeName);
        bool AtEnd { get; }
        bool Prev();
        string Name { get; }
        bool Next();
        IASMNAttribute Current { get; }
    }
}
