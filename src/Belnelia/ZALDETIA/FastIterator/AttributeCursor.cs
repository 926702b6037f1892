using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace Belnelia.ZALDETIA.FastIterator
{
	/// <summary>
	/// A fast iterator attribute cursor. Iterator attribute cursors are a simple way to
	/// implement all of the complex iterator attribute functions.
	/// </summary>
	/// <seealso cref="AttributeValue"></seealso>
	public class AttributeCursor : MarshalByRefObject, IASMNNodeContainer, IASMNAttrCursor
	{
		/// <summary>
		/// An array of attribute names determined at the time of instantiation.
		/// </summary>
		internal StringCollection attributeNames;

		/// <summary>
		/// Contains references to all the attribute get methods
		/// </summary>
		internal Dictionary<string, MethodInfo> getMethods;

		/// <summary>
		/// Contains references to all the attribute set methods
		/// </summary>
		internal Dictionary<string, MethodInfo> setMethods;

		/// <summary>
		/// Contains references to all the attribute query methods
		/// </summary>
		internal Dictionary<string, MethodInfo> hasMethods;

		/// <summary>
		/// A reference to the entry this attribute cursor resides upon
		/// </summary>
		protected object entry;

		/// <summary>
		/// The current position of the cursor
		/// </summary>
		protected int current;

		/// <summary>
		/// The path to the entry this attribute cursor resides upon
		/// </summary>
		protected string path;

		/// <summary>
		/// The unit of measure for the attribute cursor
		/// </summary>
		protected string uom;

		/// <summary>
		/// Collection of extra user attributes for the attribute cursor
		/// </summary>
		protected ListDictionary extraAttributes;

		/// <summary>
		/// Constructor
		/// </summary>
		public AttributeCursor()
		{
			// With no names and current at 0, a default-constructed cursor reports AtEnd straight
			// away, because AtEnd compares current with the name count (0 == 0).
			entry = null;
			current = 0;

			attributeNames = new StringCollection();
			getMethods = new Dictionary<string, MethodInfo>();
			setMethods = new Dictionary<string, MethodInfo>();
			hasMethods = new Dictionary<string, MethodInfo>();
			extraAttributes = new ListDictionary();
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="source">The source cursor</param> 
		protected AttributeCursor(AttributeCursor source)
		{
			// The clone starts on the same entry and at the same position as the source.
			entry = source.entry;
			current = source.current;

			// The name list and method tables are shared with the source, not copied. In the code
			// here, only the discovering constructor adds to them.
			attributeNames = source.attributeNames;
			getMethods = source.getMethods;
			setMethods = source.setMethods;
			hasMethods = source.hasMethods;

			// Extra attributes get their own dictionary, so changes made through a clone do not
			// show in the source.
			extraAttributes = new ListDictionary();
			InitializeContainer(source);
		}

		/// <summary>
		/// The constructor thats does all the work of discovering properties (attributes) on
		/// an entry.
		/// </summary>
		/// <param name="obj">The entry to iterate over the attribute properties of</param>
		/// <param name="source">A node container where meta information resides</param>
		public AttributeCursor(object obj, IASMNNodeContainer source)
		{
			// obj must not be null, because its runtime type is read below.
			entry = obj;
			current = 0;

			attributeNames = new StringCollection();
			getMethods = new Dictionary<string, MethodInfo>();
			setMethods = new Dictionary<string, MethodInfo>();
			hasMethods = new Dictionary<string, MethodInfo>();
			extraAttributes = new ListDictionary();
			// This runs before the reflection scan, so Unit, Path and the extra attributes are
			// already copied from source. A null source leaves Unit and Path null.
			InitializeContainer(source);

			Type klass = entry.GetType();
			// Only non-public instance properties are scanned, so a public property marked
			// AttributeProperty is never picked up.
			foreach (PropertyInfo p in klass.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				foreach (Attribute a in Attribute.GetCustomAttributes(p))
				{
					// The type must match exactly, so a subclass of AttributeProperty is ignored.
					if (a.GetType() == typeof(AttributeProperty))
					{
						string propName = ((AttributeProperty)a).Name;
						// A name keeps the position where it was first found, and that order is
						// the iteration order. A repeated name only replaces the methods.
						if (! attributeNames.Contains(propName))
							attributeNames.Add(propName);
						else
						{
							// When the property was reflected from a base type, the one already
							// stored may come from a more derived class. In that case the base one
							// is skipped and the derived methods stay.
							if (p.ReflectedType != p.DeclaringType)       //For virtual properties
							{
								MethodInfo attrMethod = null;
							
								if (getMethods.ContainsKey(propName))
									attrMethod = getMethods[propName];
								else if (setMethods.ContainsKey(propName))
									attrMethod = setMethods[propName];
								else if(hasMethods.ContainsKey(propName))
									attrMethod = hasMethods[propName];
	
								if (attrMethod.DeclaringType.IsSubclassOf(p.DeclaringType)) //Skip the base class maybe-attribute
									continue;
							}

							// In every other case the later property wins. Its old methods are
							// dropped first so the Add calls below do not throw on a duplicate
							// key.
							if (getMethods.ContainsKey(propName)) getMethods.Remove(propName);
							if (setMethods.ContainsKey(propName)) setMethods.Remove(propName);
							if (hasMethods.ContainsKey(propName)) hasMethods.Remove(propName);
						}
						
						// Non-public accessors are included. A property with no getter has no
						// entry in getMethods, and its value then reads as null.
						if (p.CanRead)
							getMethods.Add(propName, p.GetGetMethod(true));
						if (p.CanWrite)
							setMethods.Add(propName, p.GetSetMethod(true));
					}
				}
			}

			// Query methods are scanned after all properties because each one must name an
			// attribute already registered. Otherwise a SystemException is thrown.
			foreach (MethodInfo m in klass.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				foreach(Attribute a in Attribute.GetCustomAttributes(m))
				{
					if (a.GetType() == typeof(AttributeQuery))
					{
						string propName = ((AttributeQuery)a).Name;
						if (! attributeNames.Contains(propName))
							throw new SystemException("Bad attribute defintion, AttributeQuery without a AttributeProperty");

						// A query declared in a more derived class replaces one from its base.
						if (hasMethods.ContainsKey(propName) && m.DeclaringType.IsSubclassOf(hasMethods[propName].DeclaringType)) 
							hasMethods.Remove(propName);

						// A query is kept only when it is declared in the same class as the
						// getter, or as the setter when there is no getter.
						if (getMethods.ContainsKey(propName))
						{
							if (getMethods[propName].DeclaringType == m.DeclaringType)
								hasMethods.Add(propName, m);
						}
						else if (setMethods.ContainsKey(propName))
						{
							if (setMethods[propName].DeclaringType == m.DeclaringType)
								hasMethods.Add(propName, m);
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the position of the cursor by a specific offset from an origin
		/// </summary>
		/// <param name="origin">SeekCurrent, SeekEnd or SeekBegin</param> 
		/// <param name="offset">The offset from the origin to seek to</param> 
		/// <returns>true if the seek succeeded, false otherwise</returns>
		/// <seealso cref="SeekOrigin"></seealso> 
		public virtual bool Seek(SeekOrigin origin, int offset)
		{
			// An unrecognised origin starts from position 0.
			int fromPos = 0;
			string attrName;
			int iter;

			switch (origin)
			{
				case SeekOrigin.SeekBegin:
					fromPos = 0;
					break;
				case SeekOrigin.SeekCurrent:
					fromPos = current;
					break;
				case SeekOrigin.SeekEnd:
					// With no attributes this gives -1, so the loop is skipped and the seek fails.
					fromPos = attributeNames.Count - 1;
					break;
			}

			// Direction follows the sign of offset. Hidden attributes are stepped over without
			// using up offset. Example: names [a,b,c], b hidden, current 0, Seek(SeekCurrent, 1)
			// lands on c (position 2).
			iter = (offset >= 0) ? 1 : -1;
			while((fromPos > -1) && (fromPos < attributeNames.Count))
			{
				attrName = attributeNames[fromPos];
				if (hasMethods.ContainsKey(attrName))
				{
					MethodInfo hasMethod = hasMethods[attrName];
					// The query method takes no arguments and must return bool.
					if (! (bool)hasMethod.Invoke(entry, null))
					{
						fromPos += iter;
						continue; //Skip over attributes that don't have values currently
					}
				}

				// An offset of 0 moves forward to the first visible attribute at or after the
				// start, which is how ToBegin works.
				if (offset == 0)
				{
					current = fromPos;
					return true;
				}
				else
				{
					fromPos += iter;
					offset -= iter;
				}
			}
			
			// A failed forward seek leaves the cursor at end. A failed backward seek leaves it at
			// 0, which may be a hidden attribute while AtEnd is false.
			current = (iter == 1) ? attributeNames.Count : 0;

			return false;
		}
	
		/// <summary>
		/// Moves the position of the cursor to the key (attribute) name provided
		/// </summary> 
		/// <param name="origin">SeekBegin, or SeekCurrent (can never seek backwards)</param> 
		/// <param name="key">Name of the attribute to seek to</param> 
		/// <returns>true if the seek succeeded, false otherwise</returns>
		/// <seealso cref="SeekOrigin"></seealso> 
		public virtual bool SeekByKey(SeekOrigin origin, string key)
		{
			if (attributeNames.Contains(key))
			{
				int position = attributeNames.IndexOf(key);
				if (hasMethods.ContainsKey(key))
				{
					MethodInfo hasMethod = hasMethods[key];
					// A hidden attribute fails before the position check, and current is left
					// unchanged.
					if (! (bool) hasMethod.Invoke(entry, null))
						return false;
				}

				// With SeekCurrent the cursor only moves strictly forward, so the current or an
				// earlier position fails. SeekEnd behaves like SeekBegin here.
				if ((origin == SeekOrigin.SeekCurrent) && (position <= current))
					return false;

				current = position;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets the name of the current attribute (in value)
		/// </summary>
		/// <returns>The name of the current attribute (out argument)</returns>
		public virtual FIAttribute GetKey(ref FIAttribute key)
		{
			if (AtEnd)
				key.SetNull();
			else
				key = (FIAttribute)attributeNames[current];
			
			return key;
		}

		/// <summary>
		/// Gets the value of the current attribute.
		/// </summary>
		/// <returns>The value of the current attribute (out argument)</returns>
		protected virtual FIAttribute GetAttributeValue(ref FIAttribute attribute)
		{
			if (AtEnd)
				attribute.SetNull();
			else
			{
				string attrName = attributeNames[current];
				if (getMethods.ContainsKey(attrName))
				{
					MethodInfo getAttributeValue = getMethods[attrName];
					// The entry object is the lock, the same one AttributeValue uses, so reads and
					// writes on one entry run one at a time.
					lock (entry)
					{
						attribute = (FIAttribute)getAttributeValue.Invoke(entry, null);
					}
				}
				else
					attribute.SetNull();
			}
			return attribute;
		}

		/// <summary>
		/// Gets the value of a user defined attribute by name.
		/// </summary> 
		/// <param name="name">The name of the attribute</param> 
		/// <returns>The value of the attribute</returns>
		public object GetContainerAttribute(string name)
		{
			if (extraAttributes.Contains(name))
				return extraAttributes[name];
			return null;
		}

		/// <summary>
		/// Removes a user defined attribute by name.
		/// </summary> 
		/// <param name="name">The name of the attribute</param>
		public void RemoveContainerAttribute(string name)
		{
			if (extraAttributes.Contains(name))
				extraAttributes.Remove(name);
		}

		/// <summary>
		/// Gets the path to this attribute cursors owner entry.
		/// </summary> 
		/// <returns>The path to this attribute cursors owner entry</returns>
		public string Path { get { return path; } }

		/// <summary>
		/// Sets the value of a user defined attribute by name.
		/// </summary> 
		/// <param name="name">The name of the attribute</param> 
		/// <param name="value">The value of the attribute</param> 
		public void SetContainerAttribute(string name, object value)
		{
			if (extraAttributes.Contains(name))
				extraAttributes[name] = value;
			else
				extraAttributes.Add(name, value);
		}

		/// <summary>
		/// Gets the names of all user defined attributes.
		/// </summary> 
		/// <returns>The names of all user defined attributes</returns>
		public string[] ContainerAttributeNames()
		{
			ICollection keys = extraAttributes.Keys;
			string[] names = new string[keys.Count];
			keys.CopyTo(names, 0);
			return names;
		}

		/// <summary>
		/// Gets or sets the unit of measure for the cursor.
		/// </summary> 
		/// <returns>The unit of measure for this cursor</returns>
		public string Unit { get { return uom; } set { uom = value; } }

		/// <summary>
		/// Copies container meta information between two containers.
		/// </summary>  
		/// <param name="source">Another attribute cursor where the meta data resides</param>  
		public void InitializeContainer(IASMNNodeContainer source)
		{
			if (source != null)
			{
				uom = source.Unit;
				path = source.Path;

				// Clearing first means names already held do not clash with the copied ones. The
				// values are copied by reference.
				extraAttributes.Clear();
				string[] names = source.ContainerAttributeNames();
				foreach(string name in names)
					extraAttributes.Add(name, source.GetContainerAttribute(name));
			}
		}

		/// <summary>
		/// Gets a new attribute cursor that represents a clone of the current state for this
		/// attribute cursor.
		/// </summary> 
		/// <returns>A new identical attribute cursor</returns>
		/// <seealso cref="IASMNAttrCursor"></seealso> 
		public IASMNAttrCursor Clone { get { return new AttributeCursor(this); } }

		/// <summary>
		/// Gets the number of attributes in this attribute cursor.
		/// </summary> 
		/// <returns>The number of attribute in this attribute cursor</returns>
		public int Count
		{
			get 
			{
				// Counts only visible attributes, calling every query method by reflection on each
				// read.
				int count = 0;
				foreach (string attrName in attributeNames)
				{
					if (hasMethods.ContainsKey(attrName))
					{
						MethodInfo hasMethod = hasMethods[attrName];
						if ((bool) hasMethod.Invoke(entry, null))
							count++;
					}
					else
						count++;
				}
				
				return count;
			}
		}

		/// <summary>
		/// Finds an attribute by name, returns null if the attribute is not found.
		/// </summary> 
		/// <param name="attributeName">The name of the attribute to find</param> 
		/// <returns>An named attribute found, or null</returns>
		/// <seealso cref="IASMNAttribute"></seealso> 
		public IASMNAttribute Find(string attributeName)
		{
			// Returns null both for an unknown name and for a hidden one.
			if (attributeNames.Contains(attributeName))
			{
				if (hasMethods.ContainsKey(attributeName))
				{
					MethodInfo hasMethod = hasMethods[attributeName];
					if (! (bool) hasMethod.Invoke(entry, null))
						return null;
				}
					
				MethodInfo getAttributeValue = null;
				MethodInfo setAttributeValue = null;

				if (getMethods.ContainsKey(attributeName))
					getAttributeValue = getMethods[attributeName];
				if (setMethods.ContainsKey(attributeName))
					setAttributeValue = setMethods[attributeName];

				// The entry must implement IASMNContainedNode, or this cast throws.
				return new AttributeValue(attributeName, (IASMNContainedNode) entry,
			       getAttributeValue, setAttributeValue, this);
			}
			return null;
		}

		/// <summary>
		/// Moves the cursor past the last attribute
		/// </summary> 
		public void ToEnd() { current = attributeNames.Count; }

		/// <summary>
		/// Checks to see if the cursor is past the last attribute.
		/// </summary> 
		/// <returns>True if the cursor is past the last attribute, false otherwise</returns>
		public bool AtEnd { get { return attributeNames.Count == current; } }

		/// <summary>
		/// Moves the cursor to the previous attribute.
		/// </summary> 
		/// <returns>True if the seek succeeded, false otherwise</returns>
		public bool Prev() { return Seek(SeekOrigin.SeekCurrent, -1); }

		/// <summary>
		/// Gets the name of the current attribute.
		/// </summary> 
		/// <returns>The name of the current attribute</returns>
		public string Name
		{
			get
			{
				if (AtEnd)
					return null;
				return attributeNames[current];
			}
		}

		/// <summary>
		/// Moves the cursor to the next attribute.
		/// </summary> 
		/// <returns>True if the seek succeeded, false otherwise</returns>
		public bool Next() { return Seek(SeekOrigin.SeekCurrent, 1); }

		/// <summary>
		/// Gets the attribute the cursor is currently on.
		/// </summary> 
		/// <returns>The attribute the cursor is currently on</returns>
		public IASMNAttribute Current
		{
			get 
			{
				// The query method is not checked here, so a hidden attribute is still returned
				// when the cursor rests on it.
				if (AtEnd)
					return null;

				MethodInfo getMethod = null;
				MethodInfo setMethod = null;

				string attrName = attributeNames[current];
				if (getMethods.ContainsKey(attrName))
					getMethod = getMethods[attrName];
				if (setMethods.ContainsKey(attrName))
					setMethod = setMethods[attrName];

				return new AttributeValue(attrName, (IASMNContainedNode) entry,
					getMethod, setMethod, this);
			}
		}

		/// <summary>
		/// Moves the cursor to the first attribute.
		/// </summary> 
		public void ToBegin()
		{
			// The result is ignored. When no attribute is visible, the cursor ends at Count and
			// AtEnd is true.
			Seek(SeekOrigin.SeekBegin, 0);
		}
	}
}
