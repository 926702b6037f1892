using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;

namespace Belnelia.ZALDETIA.FastIterator
{
	/// <summary>
	/// A fast iterator attribute value. A collection of attribute values makes up
	/// a fast iterator attribute cursor.
	/// </summary>
	/// <seealso cref="AttributeCursor"></seealso>
	public class AttributeValue : MarshalByRefObject, IASMNNodeContainer, IASMNAttribute
	{
		/// <summary>
		/// The name of this attribute
		/// </summary>
		protected string attributeName;

		/// <summary>
		/// The method for getting this attribute's value
		/// </summary>
		internal MethodInfo getMethod;

		/// <summary>
		/// The method for setting this attribute's value
		/// </summary>
		internal MethodInfo setMethod;

		/// <summary>
		/// The entry this attribute belongs to
		/// </summary>
		protected IASMNContainedNode entry;

		/// <summary>
		/// The path to this attribute values owner entry
		/// </summary>
		protected string path;

		/// <summary>
		/// The unit of measure for real values
		/// </summary>
		protected string uom;

		/// <summary>
		/// A collection of extra attributes (user defined)
		/// </summary>
		protected ListDictionary extraAttributes;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="attributeName">The name of the attribute</param>
		/// <param name="obj">The owner entry</param>
		/// <param name="getMethod">The method for obtaining the value of the attribute</param>
		/// <param name="setMethod">The method for setting the value of the attribute</param>
		/// <param name="source">The attribute cursor where this attribute resides</param>
		public AttributeValue(string attributeName, IASMNContainedNode obj,
			MethodInfo getMethod, MethodInfo setMethod, IASMNNodeContainer source)
		{
			// Wraps one named attribute of an entry. Every typed property below calls the getter
			// or setter again and does not cache the value.
			this.attributeName = attributeName;
			this.entry = obj;
			this.getMethod = getMethod;
			this.setMethod = setMethod;

			extraAttributes = new ListDictionary();
			// Unit, path and extra attributes are copied from the cursor once, here. Later changes
			// on the cursor are not seen.
			InitializeContainer(source);
		}

		/// <summary>
		/// Sets the value of the attribute
		/// </summary> 
		/// <param name="attributeValue">The new value of the attribute</param>
		/// <seealso cref="IASMNAttribute"></seealso> 
		/// <returns>An error (out argument)</returns>
		private FIError SetMethod(ref FIAttribute attributeValue, ref FIError error)
		{
			// The error is cleared first, so a successful set returns a null error.
			error.SetNull();

			if (setMethod != null)
			{
				object[] args = new object[1];
				// The setter is called with a single FIAttribute argument, so its parameter must
				// accept that type.
				args[0] = attributeValue;
				// Same lock object as the cursor's reads, so a set never overlaps a get on the
				// same entry.
				lock (entry)
				{
					// While the setter runs, the entry can reach this value's unit, path and extra
					// attributes. The pop happens in finally, so a throwing setter still leaves
					// the container stack balanced.
					entry.PushContainer(this);
					try
					{
						setMethod.Invoke(entry, args);
					}
					finally
					{
						entry.PopContainer();
					}
				}
			}
			else
				error = "Not supported";

			return error;
		}

		/// <summary>
		/// Gets the value of the attribute.
		/// </summary> 
		/// <returns>The value of the attribute (out argument)</returns>
		/// <seealso cref="IASMNAttribute"></seealso> 
		private FIAttribute GetMethod(ref FIAttribute attributeValue)
		{
			// The value is nulled first, so a missing getter gives a null attribute.
			attributeValue.SetNull();

			if (getMethod != null)
			{
				lock (entry)
				{
					entry.PushContainer(this);
					try
					{
						// The getter must return FIAttribute, or this cast throws.
						attributeValue = (FIAttribute)getMethod.Invoke(entry, null);
					}
					finally
					{
						entry.PopContainer();
					}
				}
			}

			return attributeValue;
		}
		/// <summary>
		/// Gets the value of a user defined attribute by name.
		/// </summary> 
		/// <param name="name">The name of the user attribute</param>
		/// <returns>The value of the user attribute</returns>
		public object GetContainerAttribute(string name)
		{
			if (extraAttributes.Contains(name))
				return extraAttributes[name];
			return null;
		}

		/// <summary>
		/// Removes a user defined attribute by name.
		/// </summary> 
		/// <param name="name">The name of the user attribute</param>
		public void RemoveContainerAttribute(string name)
		{
			if (extraAttributes.Contains(name))
				extraAttributes.Remove(name);
		}

		/// <summary>
		/// The path to the owner entry of this attribute value
		/// </summary> 
		/// <value>A string containing the path to this values owner entry</value>
		public string Path { get { return path; } }

		/// <summary>
		/// Sets the value of a user attribute by name.
		/// </summary> 
		/// <param name="name">The name of the user attribute</param>
		/// <param name="value">The value of the user attribute</param>
		public void SetContainerAttribute(string name, object value)
		{
			if (extraAttributes.Contains(name))
				extraAttributes[name] = value;
			else
				extraAttributes.Add(name, value);
		}

		/// <summary>
		/// Returns the names of all user defined attributes
		/// </summary> 
		/// <returns>A string array containing the names of all user defined attributes</returns>
		public string[] ContainerAttributeNames()
		{
			ICollection keys = extraAttributes.Keys;
			string[] names = new string[keys.Count];
			keys.CopyTo(names, 0);
			return names;
		}

		/// <summary>
		/// Gets or sets the unit of measure for this attribute (only has meaning if type is set to real)
		/// </summary>
		/// <value>A string containing the unit of measure</value>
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

				extraAttributes.Clear();
				string[] names = source.ContainerAttributeNames();
				foreach(string name in names)
					extraAttributes.Add(name, source.GetContainerAttribute(name));
			}
		}

		/// <summary>
		/// Gets the name of this attribute.
		/// </summary>
		/// <value>A string containing the name of the attribute</value>
		public string Name { get { return attributeName; } }

		/// <summary>
		/// Gets or sets the object associated with this attribute.
		/// </summary>
		/// <seealso cref="AttributeType.Object"></seealso> 
		public Object ObjectVal
		{
			get
			{
				FIAttribute val = new FIAttribute();
				GetMethod(ref val);
				// Whatever kind the getter produced is converted to the requested kind by
				// FIAttribute before reading.
				val.ChangeType(AttributeType.Object);
				return val.Object;
			}

			set
			{
				FIAttribute val = new FIAttribute();
				val.Object = value;
				FIError err = new FIError();
				// The property setters discard the error, so writing to a read-only attribute has
				// no visible effect.
				SetMethod(ref val, ref err);
			}
		}

		/// <summary>
		/// Gets or sets the boolean value associated with this attribute.
		/// </summary>
		/// <seealso cref="AttributeType.Boolean"></seealso> 
		public bool BooleanVal
		{
			get
			{
				FIAttribute val = new FIAttribute();
				GetMethod(ref val);
				val.ChangeType(AttributeType.Boolean);
				return val.Boolean;
			}

			set
			{
				FIAttribute val = new FIAttribute((FIAttribute)value);
				FIError err = new FIError();
				SetMethod(ref val, ref err);
			}
		}

		/// <summary>
		/// Gets or sets the integer value associated with this attribute.
		/// </summary>
		/// <seealso cref="AttributeType.Integer"></seealso> 
		public int IntegerVal
		{
			get
			{
				FIAttribute val = new FIAttribute();
				GetMethod(ref val);
				val.ChangeType(AttributeType.Integer);
				return val.Int;
			}

			set
			{
				FIAttribute val = new FIAttribute(value);
				FIError err = new FIError();
				SetMethod(ref val, ref err);
			}
		}

		/// <summary>
		/// Gets or sets the string value associated with this attribute.
		/// </summary>
		/// <seealso cref="AttributeType.String"></seealso> 
		public string StringVal
		{
			get
			{
				FIAttribute val = new FIAttribute();
				GetMethod(ref val);
				val.ChangeType(AttributeType.String);
				return val.String;
			}

			set
			{
				FIAttribute val = new FIAttribute(value);
				FIError err = new FIError();
				SetMethod(ref val, ref err);
			}
		}

		/// <summary>
		/// Sets this attribute to un-set, effectively hiding the attribute from view during an iteration
		/// </summary>
		/// <seealso cref="AttributeType.Null"></seealso> 
		public void Unset()
		{
			// Sends a default-constructed FIAttribute through the setter. Whether the attribute is
			// then hidden depends on the entry's query method.
			FIAttribute val = new FIAttribute();
			FIError err = new FIError();
			SetMethod(ref val, ref err);
		}

		/// <summary>
		/// Gets the type of this attribute.
		/// </summary>
		/// <seealso cref="AttributeType"></seealso> 
		public AttributeType Type
		{
			get
			{
				FIAttribute val = new FIAttribute();
				GetMethod(ref val);
				// Reports the kind the getter returned, without conversion.
				return val.attrType;
			}
		}

		/// <summary>
		/// Gets or sets the real value associated with this attribute.
		/// </summary>
		/// <seealso cref="AttributeType.Real"></seealso> 
		public double RealVal
		{
			get
			{
				FIAttribute val = new FIAttribute();
				GetMethod(ref val);
				val.ChangeType(AttributeType.Real);
				return val.Double;
			}

			set
			{
				FIAttribute val = new FIAttribute(value);
				FIError err = new FIError();
				SetMethod(ref val, ref err);
			}
		}
	}
}
