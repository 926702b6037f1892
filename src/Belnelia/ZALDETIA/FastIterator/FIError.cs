/*
 * FIAttribute subtype used as an error result. Its implicit conversions from int, double and
 * string let callers write return error = "message" and get an FIError back.
 */
using System;
using Belnelia.ZALDETIA.FastIterator.Interfaces;
namespace Belnelia.ZALDETIA.FastIterator
{
    [Serializable]
    public class FIError : FIAttribute
    {
        #region public members
        #region constructors
        public FIError()
            : base()
        { }
        public FIError(FIError other)
            : base(other)
        {
        }
        public FIError(string val)
            : base(val)
        { }
        public FIError(int val)
            : base(val)
        { }
        public FIError(double val)
            : base(val)
        { }

        #endregion constructors
        /// <summary>
        /// These conversions let string literals be assigned to the ref error parameters in Entry.
        /// </summary>
        public static implicit operator FIError(int val)
        {
            return new FIError(val);
        }
        public static implicit operator FIError(double val)
        {
            return new FIError(val);
        }
        public static implicit operator FIError(string val)
        {
            return new FIError(val);
        }
        #endregion public members

    }
}
