/*
 * Lists solver kinds, with SOLVER_UNKONWN as the zero default.
 */
namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public enum FISolverType
    {
        SOLVER_UNKONWN,
        SOLVER_SM,
        SOLVER_EO,
        SOLVER_REVERSE_FLOW,
        SOLVER_DYNAMIC
    }
}
