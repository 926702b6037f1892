/*
 * Declares message filtering by number, system or severity, each with a suppress rule and a
 * destination. A destination can also be cleared, or have everything sent to it suppressed.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNMessageFilter
    {
        void Clear(ZALDETIAFilterDestination destination);
        void FilterNumber(int number, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination);
        void FilterSystem(int system, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination);
        void SuppressAll(ZALDETIAFilterDestination destination);
        void FilterSeverity(FIMessageSeverity severity, ZALDETIAFilterSuppress action, ZALDETIAFilterDestination destination);
    }
}
