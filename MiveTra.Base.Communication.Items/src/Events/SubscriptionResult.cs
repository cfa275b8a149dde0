namespace MiveTra.Base.Communication.Items.Events {
    /// <summary>
    /// Result of setting up a single subscription
    /// </summary>
    public struct SubscriptionResult {
        readonly OcciEventSubscription _Subscription;
        readonly string _ErrorText;
        readonly ResultCode _ErrorCode;

        /// <summary>
        /// C'Tor for a successful subscription
        /// </summary>
        public SubscriptionResult(OcciEventSubscription subscription) {
            _ErrorCode = ResultCode.Success;
            _ErrorText = null;
            _Subscription = subscription;
        }

        /// <summary>
        /// C'Tor for a subscription with a result code and error text
        /// </summary>
        public SubscriptionResult(OcciEventSubscription subscription, ResultCode errorCode, string errorText) {
            _ErrorCode = errorCode;
            _ErrorText = errorText;
            _Subscription = subscription;
        }

        /// <summary>
        /// True if <see cref="ErrorCode"/> denotes an error
        /// </summary>
        public bool HasError {
            // Negative codes count as errors; zero and positive codes, including warnings if any,
            // are not errors.
            get { return (int)ErrorCode < 0; }
        }

        /// <summary>
        /// The subscription concerned
        /// </summary>
        public OcciEventSubscription Subscription {
            get { return _Subscription; }
        }

        /// <summary>
        /// Error description
        /// </summary>
        public string ErrorText {
            get { return _ErrorText; }
        }

        /// <summary>
        /// Result code
        /// </summary>
        public ResultCode ErrorCode {
            get { return _ErrorCode; }
        }

        /// <summary>
        /// returns <see cref="ErrorText"/>
        /// </summary>
        public override string ToString() {
            // Returns null for a successful result built with the one-argument constructor.
            return ErrorText;
        }

        /// <summary>
        /// Compares error text, error code and subscription
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is SubscriptionResult)) {
                return false;
            }
            SubscriptionResult other = (SubscriptionResult)obj;
            // Subscriptions are compared with object.Equals, so identity applies unless
            // OcciEventSubscription overrides equality.
            return string.Equals(_ErrorText, other._ErrorText)
                && _ErrorCode == other._ErrorCode
                && Equals(_Subscription, other._Subscription);
        }

        /// <summary>
        /// Combines the hash codes of error code, error text and subscription
        /// </summary>
        public override int GetHashCode() {
            int hash = _ErrorCode.GetHashCode();
            // -1 stands in for a null text or subscription so that a null field still changes the
            // hash.
            hash ^= _ErrorText == null ? -1 : _ErrorText.GetHashCode();
            hash ^= _Subscription == null ? -1 : _Subscription.GetHashCode();
            return hash;
        }

        public static bool operator ==(SubscriptionResult first, SubscriptionResult second) {
            return first.Equals(second);
        }

        public static bool operator !=(SubscriptionResult first, SubscriptionResult second) {
            return !first.Equals(second);
        }
    }
}
