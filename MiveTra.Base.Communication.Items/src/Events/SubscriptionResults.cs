using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace MiveTra.Base.Communication.Items.Events {
    /// <summary>
    /// Results of setting up several subscriptions
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Name kann nicht geändert werden, da sonst inkompatibel! Leitet von IEnumerable ab, damit Kompatibilität vorhanden ist")]
    public struct SubscriptionResults : IEnumerable<SubscriptionResult> {
        readonly ReadOnlyCollection<SubscriptionResult> _Results;

        /// <summary>
        /// C'Tor
        /// </summary>
        /// <param name="results">The single results</param>
        public SubscriptionResults(IEnumerable<SubscriptionResult> results) {
            // Copies the input into a private list, so later changes to the source do not change
            // these results. A null argument throws here.
            _Results = new ReadOnlyCollection<SubscriptionResult>(new List<SubscriptionResult>(results));
        }

        /// <summary>
        /// Results given one by one.
        /// </summary>
        public SubscriptionResults(params SubscriptionResult[] results)
            : this((IEnumerable<SubscriptionResult>)results) {
        }

        /// <summary>
        /// The single results
        /// </summary>
        public ReadOnlyCollection<SubscriptionResult> Results {
            get { return _Results; }
        }

        /// <summary>
        /// True if any single result has an error
        /// </summary>
        public bool HasErrors {
            get {
                // A default-constructed struct has no list, and is treated as having no errors.
                if (_Results == null) {
                    return false;
                }
                foreach (SubscriptionResult result in _Results) {
                    if (result.HasError) {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Enumerates the single results
        /// </summary>
        public IEnumerator<SubscriptionResult> GetEnumerator() {
            // A default-constructed struct has no list, so enumerating it throws here even though
            // HasErrors and ToString handle that case.
            return _Results.GetEnumerator();
        }

        /// <summary>
        /// Returns the texts of all single results, one per line
        /// </summary>
        public override string ToString() {
            if (_Results == null) {
                return string.Empty;
            }
            // Null error texts from successful results are joined as empty lines.
            return string.Join(Environment.NewLine, _Results.Select(r => r.ToString()));
        }

        /// <summary>
        /// Compares the single results element by element
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is SubscriptionResults)) {
                return false;
            }
            SubscriptionResults other = (SubscriptionResults)obj;
            // Two default-constructed instances are equal; a default instance never equals one
            // that holds a list, even an empty one.
            if (_Results == null || other.Results == null) {
                return _Results == null && other.Results == null;
            }
            if (_Results.Count != other.Results.Count) {
                return false;
            }
            // Compared in order, so the same results in a different order are not equal.
            for (int index = 0; index < _Results.Count; index++) {
                if (!_Results[index].Equals(other.Results[index])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Combines the hash codes of the single results
        /// </summary>
        public override int GetHashCode() {
            int hash = -1;
            if (_Results == null) {
                return hash;
            }
            foreach (SubscriptionResult result in _Results) {
                // The XOR combination ignores order, which is fine because equal instances always
                // give equal hashes. Two identical results cancel each other out.
                hash ^= result.GetHashCode();
            }
            return hash;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public static bool operator ==(SubscriptionResults first, SubscriptionResults second) {
            return first.Equals(second);
        }

        public static bool operator !=(SubscriptionResults first, SubscriptionResults second) {
            return !first.Equals(second);
        }
    }
}
