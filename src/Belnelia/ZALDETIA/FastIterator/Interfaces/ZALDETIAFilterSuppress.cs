/*
 * Lists the three comparison rules a message filter suppresses by: greater, less or equal.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public enum ZALDETIAFilterSuppress
    {
        ZALDETIAFilterIfGreater,
        ZALDETIAFilterIfLess,
        ZALDETIAFilterIfEqual
    }
}
