/*
 * Declares a cursor over a collection's members. Reset, Next, Last and Prev move it and return
 * whether it now rests on a member. Attribute and unit reads and writes act on the current member,
 * and the setters report failure through the returned FIError and the ref argument. InsertElement
 * and InsertCollection add members before or after the current one.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNCollectionIterator
    {
        IAttributeCollection Attributes { get; }
        IASMNIterator Iterator { get; }
        bool Current();
        bool Reset();
        bool Next();
        bool Last();
        bool Prev();
        bool AtBegin { get; }
        bool AtEnd { get; }
        FIAttribute GetNamedAttribute(FIAttribute attribute, ref FIAttribute value);
        FIError SetNamedAttribute(FIAttribute attribute, FIAttribute value, ref FIError error);
        FIError SetValueAttribute(FIAttribute value, ref FIError error);
        FIError SetValueAndUnitsAttributes(FIAttribute value, FIAttribute unit, ref FIError error);
        bool InsertElement(IASMNIterator element, eInsertLocation loc);
        bool InsertCollection(IASMNCollection collection, eInsertLocation loc);
        FIError SetDisplayUnit(FIAttribute unit, ref FIError error);
        FIError SetApplicationUnit(FIAttribute unit, ref FIError error);
    }
}
