/*
 * Abstract collection of iterator elements exposed as IASMNCollection. Subclasses supply the top
 * iterator, indexing, counting, removal, cloning, backup and restore, invalidation and attribute
 * access. The base adds only Top, which returns AtTop typed as the interface iterator. Attribute
 * values travel as FIAttribute arrays, set either by string name or by FIAttribute.
 */
using System;
using Belnelia.ZALDETIA.FastIterator.Interfaces;

namespace Belnelia.ZALDETIA.FastIterator
{
    public abstract class FICollection : MarshalByRefObject ,IASMNCollection
    {
        #region members
        #region public members
        /// <summary>
        /// Forwards to AtTop so interface callers get the same iterator as typed callers.
        /// </summary>
        public IASMNIterator  Top
        {
            get { return AtTop; }
        }
        public abstract FIIterator AtTop { get;}
        /// <summary>
        /// Takes the error by ref and also returns an FIError, matching the setter pattern in
        /// Entry.
        /// </summary>
        public abstract FIError SetAttribute(FIAttribute attribute, FIAttribute[] values, ref FIError error);

        public abstract int IndexOf(FIIterator element);

        public abstract IASMNCollectionIterator Iterator { get; }

        public abstract void Invalidate();

        public abstract void Reacquire();

        public abstract int Count { get; }

        public abstract string Backup();

        public abstract void Restore(IASMNIterator baseIter, string xmlBackup);

        public abstract IASMNCollection Clone { get; }

        public abstract void Clear();

        public abstract bool  Remove(IASMNIterator element);

        public abstract bool RemoveAt(int index);

        #endregion public members
        #region interface implementation requirements
        public abstract string[] AttributeList { get;}
        public abstract int AttributeCount { get;}
        public abstract IASMNAttribute[] GetAttribute(string name);
        public abstract FIAttribute[] GetAttributeValue(string name);
        public abstract void SetAttribute(string name, FIAttribute[] values);
        public abstract IASMNAttribute[] GetAttributes(string[] filters);
        public abstract FIAttribute[] GetAttributeValues(string[] filters);
        public abstract void SetSpecificAttributes(string[] names, int[] offsets, FIAttribute[] values);
        #endregion interface implementation requirements
        #region events
        public abstract event EventHandler Deleted;
        public abstract event EventHandler DataChanged;
        #endregion events
        #endregion members
    }

}
