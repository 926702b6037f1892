/*
 * Abstract cursor over a collection of entries. Its default virtuals report every seek as failed,
 * the cursor as both at begin and at end, and a null key, so EmptyCursor only has to supply Clone
 * and GetEntry to act as a cursor over nothing.
 */
using System;

namespace Belnelia.ZALDETIA.FastIterator
{
	/// <summary>
	/// A cursor over a collection of entries.
	/// </summary>
	public abstract class EntryCursor : IComparable
	{
		public abstract EntryCursor Clone();

		public abstract Entry GetEntry();

		public EntryCursor()
		{
		}

		public virtual bool Seek(SeekOrigin origin,int offset) { return false; }

		public virtual bool SeekByKey(SeekOrigin origin,string key) { return false; }

		public virtual bool SeekByEntry(SeekOrigin origin,Entry entry) { return false; }

		public virtual bool AtBegin() { return true; }

		public virtual bool AtEnd() { return true; }

		public virtual void GetKey(ref FIAttribute key) { key.SetNull(); }

		/// <summary>
		/// Builds a new EmptyCursor on every access rather than sharing one instance.
		/// </summary>
		public static EntryCursor Empty 
		{
			get { return new EmptyCursor(); }
		}

		/// <summary>
		/// Cursors of the same runtime type are ordered by comparing their current keys; any other
		/// object makes this cursor compare greater.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj.GetType() == this.GetType())
			{
				FIAttribute thisKey = new FIAttribute();
				GetKey(ref thisKey);
				FIAttribute objKey = new FIAttribute();
				((EntryCursor) obj).GetKey(ref objKey);
				return thisKey.CompareTo(objKey);
			}
			return 1;
		}
	}

	public class EmptyCursor : EntryCursor
	{
		public EmptyCursor() { }

		public override EntryCursor Clone() { return new EmptyCursor(); }

		public override Entry GetEntry() { return null; }
	}
}
