/*
 * Custom attribute that tags a member with a string attribute name. The name is fixed at
 * construction and read back through Name, and the entry, document and solver classes put it on
 * their FIAttribute getters.
 */
using System;

namespace Belnelia.ZALDETIA.FastIterator
{
    public class AttributeProperty : Attribute
    {
        #region members
        #region public members
        public AttributeProperty(string attributeName)
        {
            mName = attributeName;
        }
        #endregion public members

        #region private
        private string mName;
        #endregion private
        #region interface implementation requirements

        public string Name
        {
            get { return mName; }
        }
        #endregion interface implementation requirements

        #endregion members
    }
}
