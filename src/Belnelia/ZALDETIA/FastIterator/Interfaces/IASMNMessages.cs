/*
 * Declares a list of messages, walked with Reset and Next, or read by position for severity,
 * number, system and text.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNMessages
    {
        int Count { get; }
        bool Next(out string message);
        void Reset();
        FIMessageSeverity Severity(int location);
        int Number(int location);
        int System(int location);
        string Text(int location);
    }
}
