namespace Belnelia.ZALDETIA.FastIterator
{
    /// <summary>
    /// The kind of value an FIAttribute holds.
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// Null is the first member, so a default AttributeType value is Null.
        /// </summary>
        Null,
        Boolean,
        Integer,
        Real,
        String,
        Object
    }
}
