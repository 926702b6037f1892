/*
 * Holds the identifying data for one tree element: an optional index and an optional ID attribute,
 * each with a has-test and a clear. An index of -1 and a null attribute mean absent, and a new
 * frame starts with both absent.
 */
using System;

namespace Belnelia.ZALDETIA.FastIterator.Base
{
    /// <summary>
    /// An object used for path comparison, when checking whether elements match.
    /// </summary>
    class IDFrame
    {
        protected internal bool HasIndex
        {
            get { return index >= 0; }
        }

        protected internal int Index
        {
            get { return index; }
            set { index = value; }
        }

        protected internal bool HasId
        {
            get { return !attributeId.IsNull; }
        }

        protected internal FIAttribute Id
        {
            get { return attributeId; }
            set { attributeId = value; }
        }

        protected internal void ClearIndex()
        {
            index = -1;
        }

        protected internal void ClearId()
        {
            attributeId.SetNull();
        }

        protected internal void Clear()
        {
            index = -1;
            attributeId.SetNull();
        }

        int index = -1;
        /// <summary>
        /// Created once per frame. ClearId and Clear set it to null in place, while the Id setter
        /// replaces it.
        /// </summary>
        FIAttribute attributeId = new FIAttribute();

        public IDFrame()
        {
        }

    }
}
