/*
 * Carries an FIMessageChain to MessageEventHandler subscribers. The chain is fixed in the
 * constructor and exposed read-only through Messages, which returns whatever was passed, null
 * included.
 */
using System;

namespace Belnelia.ZALDETIA.FastIterator.Interfaces
{
    public class MessageEventArgs : EventArgs
    {
        #region members
        #region public members
        public MessageEventArgs(FIMessageChain messages)
        {
            this.messages = messages;
        }

        public FIMessageChain Messages
        {
            get { return messages; }
        }
        #endregion public members
        #region private
        private FIMessageChain messages;
        #endregion private
        #endregion members
    }
}
