/*
 * Event arguments that carry the IAsyncResult of a finished asynchronous operation, so that a
 * handler can pass it to the matching End call.
 */
namespace Fishbowl
{
    #region Using Statements
    using System;
    using Microsoft.Xna.Framework.Net;
    #endregion
  
    class OperationCompletedEventArgs : EventArgs
    {
        private IAsyncResult asyncResult;
        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
    }
}
