namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    /// <summary>
    /// The order of two entries: EQUAL, or an Entry.CompareTo result.
    /// </summary>
    public enum CompareOrder
    {
        /// <summary>
        /// Zero, the value CompareTo gives for equal entries.
        /// </summary>
        EQUAL = 0
    }
}
