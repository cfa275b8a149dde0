namespace MiveTra.Base.Communication.Items
{
    using System;

    /// <summary>
    /// EventArgs class<br/>
    /// Contains all information to Item changed event
    /// </summary>
    public class ItemChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for ItemChangedEventArgs
        /// </summary>
        /// <param name="result">ItemValueResult</param>
        public ItemChangedEventArgs(ItemValueResult result)
            : this(result, null)
        {
        }

        /// <summary>
        /// Constructor for ItemChangedEventArgs
        /// </summary>
        /// <param name="result">ItemValueResult</param>
        /// <param name="transactionCounter">TransactionCounter</param>
        internal ItemChangedEventArgs(ItemValueResult result, int? transactionCounter)
        {
            this.Result = result;
            // A null counter means no write transaction is linked to this change; the public
            // constructor always passes null.
            this.TransactionCounter = transactionCounter;
        }

        /// <summary>
        /// The ItemValueResult
        /// </summary>
        public ItemValueResult Result { get; internal set; }

        /// <summary>
        /// To prevent event changed queues<br/>
        /// F.e. in the case when the event for a write method is called we
        /// increase the counter and if the new read changed event are raised it is check
        /// if there are pending write transactions (Transaction counter) and blocks the return value
        /// </summary>
        internal int? TransactionCounter { get; set; }
    }
}
