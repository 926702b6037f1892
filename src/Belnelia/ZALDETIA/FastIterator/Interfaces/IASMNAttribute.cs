/*
 * Declares one named attribute whose value is read and written as a boolean, integer, real, string
 * or object, with Type and Unset.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNAttribute
    {
        string Name { get; }
        object ObjectVal { get; set; }
        bool BooleanVal { get; set; }
        int IntegerVal { get; set; }
        string StringVal { get; set; }
        void Unset();
        AttributeType Type { get; }
        double RealVal { get; set; }
    }
}
