using System;
using System.Collections.Generic;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    /// <summary>Iterates over the elements of a collection of FIEntries</summary>
    internal class FICollectionIteratorBase : FICollectionIterator
    {
        /// <summary>
        /// Only the collection is held, not a copy, so edits made through the collection after
        /// construction are visible to this iterator.
        /// </summary>
        private FICollectionBase collection;
        /// <summary>
        /// A null current means "past the end". Next and Prev leave null unchanged, so once either
        /// end is passed only Reset or Last gives a position again.
        /// </summary>
        private CollectionElement current;



        /// <summary>Constructor</summary>
        /// <remarks>
        /// Clients should not instantiate an FICollectionIteratorBase directly.
        /// </remarks>
        /// <param name="collection">An FICollectionBase implementation to traverse</param>

        public FICollectionIteratorBase(FICollectionBase collection)
        {
            this.collection = collection;
            // Starts on the first leaf. For an empty collection this is null, so AtBegin and AtEnd
            // are both true at once.
            this.current = this.collection.firstLeaf;
        }

        /// <summary>The attribute list of the current collection element</summary>
        public override IAttributeCollection Attributes
        {
            get
            {
                // Called before current is read, both here and in Iterator.
                collection.Reacquire();

                if (current != null && current.Entry != null)
                {
                    return this.current.Entry;
                }

                return null;
            }
        }

        /// <summary>Returns an iterator referring to the current collection element</summary>
        public override IASMNIterator Iterator
        {
            get
            {
                collection.Reacquire();

                if (current != null && current.Entry != null)
                {
                    // Collects the chain from the current leaf up to the root: list[0] is the leaf
                    // and list[level - 1] is the root.
                    CollectionElement elem = current;
                    List<CollectionElement> list = new List<CollectionElement>();
                    for (; elem != null; elem = elem.Parent)
                    {
                        list.Add(elem);
                    }
                    int level = list.Count;
                    // The new iterator starts at the root with allowRecursion set, so BadRecursion
                    // never blocks the descent below. For root R > A > leaf L the list is [L, A,
                    // R], level is 3, and the iterator moves R -> A (i = 1) -> L (i = 0).
                    FIIteratorBase iter = new FIIteratorBase(list[level - 1].Entry, true);
                    for (int i = level - 2; i > -1; i--)
                    {
                        // The result of the move is not checked. If one step fails, the returned
                        // iterator stays at the last level reached.
                        iter.MoveToChild(list[i].Entry);
                    }
                    return iter;
                }

                return null;
            }
        }


        /// <summary>True if there is a current collection element</summary>
        public override bool Current()
        {
            return current != null;
        }

        /// <summary>Move to first element.</summary>
        /// <returns>Current()</returns>
        public override bool Reset()
        {
            current = collection.firstLeaf;
            return Current();
        }

        /// <summary>Move to next element.</summary>
        /// <returns>Current()</returns>
        public override bool Next()
        {
            if (current != null)
                current = current.Next;
            return Current();
        }

        /// <summary>Move to last element.</summary>
        /// <returns>Current()</returns>
        public override bool Last()
        {
            current = collection.lastLeaf;
            return Current();
        }

        /// <summary>Move to previous element.</summary>
        /// <returns>Current()</returns>
        public override bool Prev()
        {
            if (current != null)
                current = current.Previous;
            return Current();
        }

        /// <summary>True if positioned at the first element</summary>
        public override bool AtBegin
        {
            // Compares by reference with firstLeaf, so an empty collection still counts as being
            // at its beginning.
            get { return (current == collection.firstLeaf); }
        }

        /// <summary>True if positioned at the last element</summary>
        public override bool AtEnd
        {
            get { return current == null; }
        }

        /// <summary>
        /// Get the named attribute of the current element in the 
        /// collection
        /// </summary>
        /// <param name="attribute">Name of attribute to get</param>
        /// <param name="value">Receives value</param>
        /// <returns>value</returns>
        public override FIAttribute GetNamedAttribute(FIAttribute attribute, ref FIAttribute value)
        {
            if (current != null &&
                current.Entry != null)
            {
                // The element, not the iterator, is pushed as the container, so the entry is read
                // in the context of this collection element. The same bracketing is used by every
                // setter below.
                current.Entry.PushContainer(current);
                current.Entry.GetNamedAttribute((string)attribute, ref value);
                current.Entry.PopContainer();
                return value;
            }
            value.SetNull();
            return value;
        }

        /// <summary>Set a named attribute</summary>
        /// <remarks>
        /// Named attributes are the standard attributes of an FIEntry -
        /// type,dimension,value,etc.
        /// </remarks>
        /// <param name="attribute">Attribute to set</param>
        /// <param name="value">New value</param>
        /// <param name="error">Returns error string or NULL</param>
        /// <returns>error</returns>
        public override FIError SetNamedAttribute(FIAttribute attribute, FIAttribute value, ref FIError error)
        {
            if (current != null &&
                current.Entry != null)
            {
                // The error is cleared only when there is an entry. Without one it is overwritten
                // with "No entry".
                error.SetNull();
                current.Entry.PushContainer(current);
                current.Entry.SetNamedAttribute((string)attribute, value,
                    ref error);
                current.Entry.PopContainer();
                return error;
            }
            error.String = "No entry";
            return error;
        }

        /// <summary>Set the entrie's magnitude.</summary>
        /// <remarks>
        /// The magnitude is set excluding any UOM conversions.
        /// </remarks>
        /// <param name="value">Value to set</param>
        /// <param name="error">Error string or NULL</param>
        /// <returns>error</returns>
        public override FIError SetValueAttribute(FIAttribute value, ref FIError error)
        {
            if (current != null &&
                current.Entry != null)
            {
                error.SetNull();
                current.Entry.PushContainer(current);
                current.Entry.SetValueAttribute(value, ref error);
                current.Entry.PopContainer();
                return error;
            }
            error.String = "No entry";
            return error;
        }

        /// <summary>Set the entry's value and units</summary>
        /// <param name="value">Value to set</param>
        /// <param name="unit">Value to set</param>
        /// <param name="error">Error string or NULL</param>
        /// <returns>error</returns>
        public override FIError SetValueAndUnitsAttributes(FIAttribute value, FIAttribute unit, ref FIError error)
        {
            if (current != null &&
                current.Entry != null)
            {
                error.SetNull();
                current.Entry.PushContainer(current);
                current.Entry.SetValueAndUnitsAttributes(value, unit, ref error);
                current.Entry.PopContainer();
                return error;
            }
            error.String = "No entry";
            return error;
        }

        /// <summary>
        /// Merge an iterator into the collection at the specified
        /// location
        /// </summary>
        /// <remarks>
        /// An entry created from an FIIterator may be inserted into an
        /// FICollection
        /// </remarks>
        /// <param name="element"></param>
        /// <param name="loc">The location to insert the element</param>
        /// <returns>true if merge suceeded</returns>
        public override bool InsertElement(IASMNIterator element, eInsertLocation loc)
        {
            // Only FIIterator implementations can be merged. Any other IASMNIterator is refused
            // without touching the collection.
            if (!typeof(FIIterator).IsInstanceOfType(element))
            {
                return false;
            }
            CollectionElement ce = collection.Merge((FIIterator)element);
            if (ce != null)
            {
                // Any location other than BEFORE is treated as AFTER.
                if (loc == eInsertLocation.BEFORE)
                {
                    collection.LeafInsertBefore(ce, current);
                }
                else
                {
                    collection.LeafInsertAfter(ce, current);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Merge another collection into the collection at the specified
        /// location
        /// </summary>
        /// <param name="other"></param>
        /// <param name="loc">The location to insert the results of the merge</param>
        /// <returns>true if merge suceeded</returns>
        public override bool InsertCollection(IASMNCollection other, eInsertLocation loc)
        {
            FICollectionBase otherCollection = other as FICollectionBase;
            if (otherCollection == null)
            {
                return false;
            }
            // The other collection's leaf links are saved before it is spliced in and restored
            // afterwards. This keeps it usable as a separate collection. The save must happen
            // before Merge and the restore after the insert.
            CollectionElement[] save = otherCollection.LeafSave();
            collection.Merge(otherCollection);
            if (loc == eInsertLocation.BEFORE)
            {
                collection.LeafInsertBefore(otherCollection, current);
            }
            else
            {
                collection.LeafInsertAfter(otherCollection, current);
            }
            otherCollection.LeafRestore(save);
            // Reports success whenever the cast succeeded. The result of Merge is not consulted.
            return true;
        }

        /// <summary>Set the current entry's display unit</summary>
        /// <param name="unit">Name of unit of measure to set as the display unit</param>
        /// <param name="error">An error message if the setting was unsuccessful</param>
        /// <returns>error</returns>
        public override FIError SetDisplayUnit(FIAttribute unit, ref FIError error)
        {
            error.SetNull();
            // The unit is stored on the collection element, not passed to the entry as
            // SetApplicationUnit is.
            current.Unit = unit.String;
            return error;
        }

        /// <summary>Set the current entry's application unit</summary>
        /// <param name="unit">Name of unit of measure to set as the display unit</param>
        /// <param name="error">An error message if the setting was unsuccessful</param>
        /// <returns>error</returns>
        public override FIError SetApplicationUnit(FIAttribute unit, ref FIError error)
        {
            if (current == null ||
                current.Entry == null)
            {
                error.String = "No entry";
                return error;
            }
            return error = current.Entry.SetApplicationUnit(unit, error);
        }
    }
}
