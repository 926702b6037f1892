using System;

namespace Belnelia.ZALDETIA.FastIterator
{
	/// <summary>
	/// An attribute query in the Fast Iterators high level entry description framework.
	/// This mechanism is only required for attributes that should react to certain
	/// conditions of the values represented (ie, an attribute hidden from view in the list of
	/// attributes, or no methods to change the value of a constant attribute (the absence of
	/// one or both methods makes this a read only value).
	/// </summary>
	/// <seealso cref="AttributeProperty"></seealso>
	public class AttributeQuery : Attribute
	{
		/// <summary>
		/// Stored exactly as passed, with no null or empty check, and only readable through Name.
		/// </summary>
		private string mName;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="attributeName">The name of the attribute</param>
		public AttributeQuery(string attributeName)
		{
			mName = attributeName;
		}

		/// <summary>
		/// Returns the name of this attribute
		/// </summary> 
		public string Name { get { return mName; } }
	}
}
