namespace Belnelia.ZALDETIA.FastIterator
{
	/// <summary>
	/// The origin a cursor seek starts from.
	/// </summary>
	public enum SeekOrigin
	{
		/// <summary>
		/// Explicit values keep the numbering fixed if members are reordered.
		/// </summary>
		SeekBegin = 0,
		SeekCurrent = 1,
		SeekEnd = 2
	}
}
