/*
 * Declares an ordered collection of iterators. It is walked through Iterator, shrinks through
 * Remove, RemoveAt or Clear, and is copied through Clone. Attribute values are read and written
 * across all its members at once, and Invalidate and Reacquire refresh those members.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNCollection
    {
        IASMNCollectionIterator Iterator { get; }
        int Count { get; }
        FIIterator AtTop { get; }
        void Invalidate();
        void Reacquire();
        FIAttribute[] GetAttributeValue(string name);
        IASMNAttribute[] GetAttribute(string name);
        FIError SetAttribute(FIAttribute attribute, FIAttribute[] values, ref FIError error);
        void SetAttribute(string name, FIAttribute[] values);
        int IndexOf(FIIterator element);
        void Clear();
        bool Remove(IASMNIterator element);
        bool RemoveAt(int index);
        IASMNCollection Clone { get; }
        string[] AttributeList { get; }
        int AttributeCount { get; }
        IASMNAttribute[] GetAttributes(string[] filters);
        FIAttribute[] GetAttributeValues(string[] filters);
        /// <summary>
        /// names, offsets and values are parallel arrays: entry i writes values[i] to attribute
        /// names[i] of the member at offsets[i].
        /// </summary>
        void SetSpecificAttributes(string[] names, int[] offsets, FIAttribute[] values);
    }
}
