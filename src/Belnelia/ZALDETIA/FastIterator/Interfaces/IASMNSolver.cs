/*
 * Declares a solver that runs synchronously, returning success plus messages, or asynchronously,
 * optionally up to a stop time. It can pause, resume, stop and restart, and its state can be saved
 * to a string and restored from one.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public interface IASMNSolver
    {
        double Time { get; set; }
        IASMNAttrCursor Attributes { get; }
        string Name { get; }
        bool SynchronousSolve(double stopAt, out IASMNMessages messages);
        bool SynchronousSolve(out IASMNMessages messages);
        bool CanSolve(out IASMNMessages reason);
        bool AsynchronousSolve();
        bool AsynchronousSolve(double stopat);
        void Stop();
        void Restart();
        string SaveState();
        bool RestoreState(string state);
        IASMNReference Reference { get; }
        void Pause();
        void Resume();
        IASMNMessageFilter Filter { get; set; }
    }
}
