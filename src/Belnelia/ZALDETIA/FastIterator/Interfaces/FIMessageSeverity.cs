namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    /// <summary>
    /// The severity of a message; other severities are given as numbers.
    /// </summary>
    public enum FIMessageSeverity
    {
        /// <summary>
        /// The only named value; Solver passes other severities as cast numbers, such as -1.
        /// </summary>
        FI_MSG_NULL
    }
}
