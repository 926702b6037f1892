namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    /// <summary>
    /// Where filtered messages go; destinations are given as numbers.
    /// </summary>
    public enum ZALDETIAFilterDestination
    {
    }
}
