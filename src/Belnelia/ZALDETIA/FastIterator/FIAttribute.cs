/*
 * Holds one tagged value: attrType records which kind is held, and each kind has its own backing
 * field. Every typed read goes through Converted, which takes the field that attrType selects and
 * converts it to the requested kind with the invariant culture, so a read never changes the stored
 * kind. Only the constructors, setters, SetNull, ChangeType and Copy change it. CompareTo converts
 * the other attribute to this one's kind before comparing, and the implicit operators let plain
 * strings, ints, doubles and bools be passed wherever an FIAttribute is expected.
 */
using System;
using System.Globalization;

namespace Belnelia.ZALDETIA.FastIterator
{
    /// <summary>
    /// A variant value: nothing, a boolean, an integer, a real, a string or an object.
    /// </summary>
    [Serializable]
    public class FIAttribute : IComparable
    {
        #region members
        #region public members
        #region constructors
        public FIAttribute()
        {
            attrType = AttributeType.Null;
        }
        /// <summary>
        /// Takes over every field of other, stale ones included, so the copy converts and compares
        /// exactly like the source.
        /// </summary>
        public FIAttribute(FIAttribute other)
        {
            Copy(other);
        }
        /// <summary>
        /// Goes through the String setter, so a null string gives a Null attribute rather than a
        /// String one.
        /// </summary>
        public FIAttribute(string val)
        {
            String = val;
        }
        public FIAttribute(int val)
        {
            attrType = AttributeType.Integer;
            integerValue = val;
        }
        public FIAttribute(double val)
        {
            attrType = AttributeType.Real;
            realValue = val;
        }
        #endregion constructors

        /// <summary>
        /// Each slot gets its own Null instance, so writing through one element never affects
        /// another.
        /// </summary>
        public static FIAttribute[] CreateArray(int n)
        {
            FIAttribute[] result = new FIAttribute[n];
            for (int i = 0; i < n; i++)
                result[i] = new FIAttribute();
            return result;
        }

        public bool IsNull
        {
            get { return attrType == AttributeType.Null; }
        }

        /// <summary>
        /// Only objectValue is cleared. The other fields keep stale data, which is harmless because
        /// Converted reads only the field that attrType selects.
        /// </summary>
        public void SetNull()
        {
            attrType = AttributeType.Null;
            objectValue = null;
        }

        public string String
        {
            get { return (string)Converted(AttributeType.String); }
            // SetNull runs first so that a previously held object is released even when value is
            // null, which leaves the attribute Null.
            set
            {
                SetNull();
                if (value != null)
                {
                    attrType = AttributeType.String;
                    stringValue = value;
                }
            }
        }

        public int Int
        {
            // Integer reads of other kinds go through Double and truncate toward zero: "42" gives
            // 42, and 2.9 gives 2.
            get { return (int)Converted(AttributeType.Integer); }
        }

        public double Double
        {
            get { return (double)Converted(AttributeType.Real); }
        }

        public bool Boolean
        {
            get { return (bool)Converted(AttributeType.Boolean); }
        }

        public object Object
        {
            get { return Converted(AttributeType.Object); }
            // Setting null still gives kind Object, not Null, so IsNull stays false.
            set
            {
                SetNull();
                attrType = AttributeType.Object;
                objectValue = value;
            }
        }

        /// <summary>
        /// The new value is computed before SetNull resets the kind and clears objectValue, because
        /// Converted reads from the old kind. For example, "42" changed to Integer stores 42.
        /// Changing to Null matches no case and just leaves the attribute Null.
        /// </summary>
        public void ChangeType(AttributeType type)
        {
            if (type == attrType)
                return;
            object value = Converted(type);
            SetNull();
            attrType = type;
            switch (type)
            {
                case AttributeType.Boolean: booleanValue = (bool)value; break;
                case AttributeType.Integer: integerValue = (int)value; break;
                case AttributeType.Real: realValue = (double)value; break;
                case AttributeType.String: stringValue = (string)value; break;
                case AttributeType.Object: objectValue = value; break;
            }
        }

        public void Append(string text)
        {
            // Reading String on a Null attribute gives "", so appending "a" and then "b" to an
            // empty attribute yields "ab".
            String = String + text;
        }

        /// <summary>
        /// Null sorts first: two nulls give 0, a null this against a value gives -1, and the
        /// reverse gives 1. A non-FIAttribute argument counts as null. Otherwise the other side is
        /// converted to this side's kind, so 80.0 compared with "80" gives 0, and 80.0 with "90" is
        /// negative. Strings compare ordinally, and Object kinds give only 0 when equal or 1
        /// otherwise.
        /// </summary>
        public int CompareTo(object obj)
        {
            FIAttribute other = obj as FIAttribute;
            bool otherNull = other == null || other.IsNull;
            if (IsNull || otherNull)
                return (IsNull ? 0 : 1) - (otherNull ? 0 : 1);
            object value = other.Converted(attrType);
            switch (attrType)
            {
                case AttributeType.Boolean: return booleanValue.CompareTo((bool)value);
                case AttributeType.Integer: return integerValue.CompareTo((int)value);
                case AttributeType.Real: return realValue.CompareTo((double)value);
                case AttributeType.String: return string.CompareOrdinal(stringValue, (string)value);
                default: return Equals(objectValue, value) ? 0 : 1;
            }
        }

        public static implicit operator FIAttribute(string val)
        {
            return new FIAttribute(val);
        }
        public static implicit operator FIAttribute(int val)
        {
            return new FIAttribute(val);
        }
        public static implicit operator FIAttribute(double val)
        {
            return new FIAttribute(val);
        }
        /// <summary>
        /// Built field by field because FIAttribute has no bool constructor.
        /// </summary>
        public static implicit operator FIAttribute(bool val)
        {
            FIAttribute result = new FIAttribute();
            result.attrType = AttributeType.Boolean;
            result.booleanValue = val;
            return result;
        }
        public static explicit operator string(FIAttribute val)
        {
            return val.String;
        }

        /// <summary>
        /// A public field, so callers can read the kind directly, as the tests do after ChangeType.
        /// </summary>
        public AttributeType attrType;
        #endregion public members

        #region protected members
        protected bool booleanValue;
        protected int integerValue;
        protected double realValue;
        protected string stringValue;
        protected object objectValue;
        #endregion protected members

        #region private
        private void Copy(FIAttribute other)
        {
            attrType = other.attrType;
            booleanValue = other.booleanValue;
            integerValue = other.integerValue;
            realValue = other.realValue;
            stringValue = other.stringValue;
            objectValue = other.objectValue;
        }

        // The held value converted to the given type, without changing this attribute.
        private object Converted(AttributeType type)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            object held = null;
            switch (attrType)
            {
                case AttributeType.Boolean: held = booleanValue; break;
                case AttributeType.Integer: held = integerValue; break;
                case AttributeType.Real: held = realValue; break;
                case AttributeType.String: held = stringValue; break;
                case AttributeType.Object: held = objectValue; break;
            }
            switch (type)
            {
                case AttributeType.String:
                    return held == null ? "" : Convert.ToString(held, ci);
                case AttributeType.Object:
                    return held;
                // A string tries "True"/"False" first, then falls back to its numeric reading, so
                // "abc" gives false through Double's 0.0 and "2" gives true. Any other kind is
                // true when nonzero.
                case AttributeType.Boolean:
                    bool b;
                    if (held is string)
                        return bool.TryParse((string)held, out b) ? b : (Double != 0);
                    return held != null && Convert.ToDouble(held, ci) != 0;
                case AttributeType.Integer:
                    // Only an Integer kind returns its field untouched. Every other kind, String
                    // included, passes through the Real conversion and is truncated.
                    return type == attrType ? integerValue : (int)Double;
                case AttributeType.Real:
                    double d;
                    if (held is string)
                        return double.TryParse((string)held, NumberStyles.Float, ci, out d) ? d : 0.0;
                    return held == null ? 0.0 : Convert.ToDouble(held, ci);
            }
            // Reached for AttributeType.Null, and for a held value of null when Object is
            // requested.
            return null;
        }
        #endregion private
        #endregion members
    }
}
