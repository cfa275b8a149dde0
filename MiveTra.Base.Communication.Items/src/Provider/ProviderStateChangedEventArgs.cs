using System;

namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// PlcItemFactorySubscription State Changed Event Arguments class
    /// </summary>
    public class ProviderStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// ProviderStateChangedEventArgs constructor
        /// </summary>
        /// <param name="oldState">Old Subscription state</param>
        /// <param name="newState">New Subscription state</param>
        public ProviderStateChangedEventArgs(ProviderState oldState, ProviderState newState)
        {
            // Both states are fixed at construction and have private setters, so every handler of
            // one change sees the same pair.
            OldState = oldState;
            NewState = newState;
        }

        /// <summary>
        /// Old subscription state
        /// </summary>
        public ProviderState OldState { get; private set; }

        /// <summary>
        /// New subscription state
        /// </summary>
        public ProviderState NewState { get; private set; }
    }
}
