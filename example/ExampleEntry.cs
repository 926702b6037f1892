/*
 * Builds a tree node whose children and ID entries the library reaches through a fresh
 * ExampleContext from GetContext. A static counter stamps each instance with a serial that orders
 * entries in CompareTo and serves as the cursor key. Attributes are exposed as the id, type, value
 * and uom properties, and unit changes pass through ValidUnit.
 */
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator;

namespace Belnelia.ZALDETIA.FastIterator.Example
{
    /// <summary>
    /// The caller's entry: a named node with a type, a value, a unit, children and ID entries.
    /// </summary>
    public class ExampleEntry : Entry
    {
        #region members
        #region public members
        public ExampleEntry(string name, string type, FIAttribute value = null, string uom = null)
        {
            this.name = name;
            this.type = type;
            // A null value is replaced by an empty FIAttribute before wrapping.
            this.value = new FIAttribute(value ?? new FIAttribute());
            this.uom = uom;
            // Serials start at 1 and rise in creation order across every instance.
            serial = ++count;
        }

        /// <summary>
        /// Returns the entry itself so calls can chain, as the tree building does.
        /// </summary>
        public ExampleEntry Add(ExampleEntry child)
        {
            children.Add(child);
            return this;
        }

        public ExampleEntry AddId(ExampleEntry id)
        {
            ids.Add(id);
            return this;
        }

        public int Serial
        {
            get { return serial; }
        }

        public void Changed()
        {
            OnDataChanged(this);
        }

        public void Delete()
        {
            OnDelete();
        }

        public override bool HasChildren()
        {
            return children.Count > 0;
        }

        public override Context GetContext()
        {
            // The context works on these same lists, so children added later show up in cursors
            // created later.
            return new ExampleContext(children, ids);
        }

        public override int CompareTo(object obj)
        {
            ExampleEntry other = obj as ExampleEntry;
            // A null or non-ExampleEntry argument compares greater; serial 3 against serial 5
            // gives a negative result.
            return other == null ? 1 : serial.CompareTo(other.serial);
        }

        public override bool ValidUnit(string uom)
        {
            // Matching is exact and case-sensitive, so "c" or null is rejected.
            return uom == "C" || uom == "F" || uom == "K" || uom == "bar" || uom == "psi";
        }

        public override FIError SetValueAttribute(FIAttribute attributeValue, ref FIError error)
        {
            value = new FIAttribute(attributeValue);
            return error;
        }

        public override FIError SetValueAndUnitsAttributes(FIAttribute attributeValue, FIAttribute attrunit, ref FIError error)
        {
            // When the unit is rejected, the error is set and returned with both value and unit
            // unchanged.
            if (!ValidUnit(attrunit.String))
                return error = (FIError)("Unit not supported: " + attrunit.String);
            uom = attrunit.String;
            return SetValueAttribute(attributeValue, ref error);
        }
        #endregion public members

        #region attributes
        [AttributeProperty("id")]
        protected FIAttribute Id
        {
            get { return new FIAttribute(name); }
        }

        [AttributeProperty("type")]
        protected FIAttribute Type
        {
            get { return new FIAttribute(type); }
        }

        [AttributeProperty("value")]
        protected FIAttribute Value
        {
            get { return new FIAttribute(value); }
            set { this.value = new FIAttribute(value); }
        }

        [AttributeProperty("uom")]
        protected FIAttribute Uom
        {
            get { return new FIAttribute(uom); }
            set { uom = value.String; }
        }

        [AttributeQuery("uom")]
        protected bool HasUom()
        {
            // Entries made without a unit, such as the NAME entries, report no uom.
            return uom != null;
        }
        #endregion attributes

        #region private
        private static int count;
        private readonly int serial;
        private readonly string type;
        private FIAttribute value;
        private string uom;
        private readonly List<Entry> children = new List<Entry>();
        private readonly List<Entry> ids = new List<Entry>();
        #endregion private
        #endregion members
    }
}
