/*
 * Enumerations for how IDs are included and for solver outcome notifications.
 */
namespace Belnelia.ZALDETIA.FastIterator
{
  public enum InclIds
  {
    NOIDS,
    IDSONLY,
    IDSALSO
  };

  public enum  FISolverNotify
  {
    FI_SOLVE_SUCCESS,
    FI_SOLVE_FAILED,
    FI_SOLVE_MESSAGE
  };
}
