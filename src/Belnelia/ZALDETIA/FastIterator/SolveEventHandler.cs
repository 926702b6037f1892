namespace Belnelia.ZALDETIA.FastIterator
{
	/// <summary>
	/// Handles the notification of a solve.
	/// </summary>
  public delegate void SolveEventHandler(object obj, SolveEventArgs args,
    FIMessageChain messages);
}
