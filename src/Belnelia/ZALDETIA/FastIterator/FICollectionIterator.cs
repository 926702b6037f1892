using System;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator
{
    /// <summary>
    /// Every member is abstract, so position, bounds and attribute behaviour all come from the
    /// subclass. Derives from MarshalByRefObject, so remote callers use it by reference. The
    /// movement methods return bool, so a caller can test each move before reading the current
    /// item.
    /// </summary>
    public abstract class FICollectionIterator : MarshalByRefObject, IASMNCollectionIterator
    {        /// <summary>
        /// Get the list of Attribute supported.
        /// </summary>
        /// <value>Attribute list supported</value>
        public abstract IAttributeCollection Attributes { get; }
        /// <summary>
        /// Returns an Iterator object associated to the current ASMNCollectionIterator
        /// </summary>
        /// <value>Iterator object</value>
        public abstract IASMNIterator Iterator { get; }

        /// <summary>
        /// Checks if the current Collection cursor points to an item.
        /// </summary>
        public abstract bool Current();

        /// <summary>
        /// Gets the first item.
        /// </summary>
        public abstract bool Reset();

        /// <summary>
        /// Gets the next item.
        /// </summary>
        public abstract bool Next();

        /// <summary>
        /// Gets the last item.
        /// </summary>
        public abstract bool Last();

        /// <summary>
        /// Gets the previosu item.
        /// </summary>
        public abstract bool Prev();

        /// <summary>
        /// Checks if the current position is at the first item.
        /// </summary>
        public abstract bool AtBegin { get; }

        /// <summary>
        /// Checks if the current position is at the last item.
        /// </summary>
        public abstract bool AtEnd { get; }
        
        /// <summary>
        /// Gets the current Value of an attribute.
        /// </summary>
        /// <param name="attribute">Attribute name.</param>
        /// <param name="value">The current attribute value.</param>
        public abstract FIAttribute GetNamedAttribute(FIAttribute attribute, ref FIAttribute value);

        /// <summary>
        /// Sets the current value of an attribute.
        /// </summary>
        /// <param name="attribute">Attribute name</param>
        /// <param name="value">Value to set to the attribute</param>
        /// <param name="error">Throws an error when not supported or something went wrong</param>
        public abstract FIError SetNamedAttribute(FIAttribute attribute, FIAttribute value, ref FIError error);

        /// <summary>
        /// Sets the current value of an Attribute.
        /// </summary>
        /// <param name="value">The value to set to the attribute</param>
        /// <param name="error">Throws an error when not supported or something went wrong</param>
        public abstract FIError SetValueAttribute(FIAttribute value, ref FIError error);

        /// <summary>
        /// Sets the value and units for the current item of the collection.
        /// </summary>
        /// <param name="value">The value to set</param>
        /// <param name="unit">The units name</param>
        /// <param name="error">Throws an error when not supported or something went wrong</param>
        public abstract FIError SetValueAndUnitsAttributes(FIAttribute value, FIAttribute unit,ref FIError error);
        
        /// <summary>
        /// Inserts an element before current position.
        /// </summary>
        /// <param name="element">The element to insert.</param>
        public abstract bool InsertElement(IASMNIterator element, eInsertLocation loc);

        /// <summary>
        /// Inserts a collection before current position.
        /// </summary>
        /// <param name="collection">The collection to insert.</param>
        public abstract bool InsertCollection(IASMNCollection collection, eInsertLocation loc);

        /// <summary>
        /// Sets the display units for the current item of the collection.
        /// </summary>
        /// <param name="unit">units to set</param>
        /// <param name="error">Throws an error when not supported or something went wrong</param>
        public abstract FIError SetDisplayUnit(FIAttribute unit,ref FIError error);

        /// <summary>
        /// Sets the Application units for the current item of the collection.
        /// </summary>
        /// <param name="unit">units to set</param>
        /// <param name="error">Throws an error when not supported or something went wrong</param>
        public abstract FIError SetApplicationUnit(FIAttribute unit, ref FIError error);

    }
}
