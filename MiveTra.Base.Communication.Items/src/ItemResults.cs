using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Communication.Items
{
    /// <summary>
    /// Contains a list of ItemResult. This is often used, to parse the result not only of one item but multiple items.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    public struct ItemResults
    {
        /// <summary>
        /// List with 'single' item results.
        /// </summary>
        private readonly ReadOnlyCollection<ItemResult> _Results;

        /// <summary>
        /// Constructor of ItemResults for a list with results.
        /// </summary>
        /// <param name="results">List with 'single' item results.</param>
        public ItemResults(IEnumerable<ItemResult> results)
        {
            // The input is copied so that the results cannot change later. A default ItemResults
            // built without this constructor has a null list, and the members below treat that as
            // empty.
            _Results = new ReadOnlyCollection<ItemResult>(new List<ItemResult>(results));
        }

        /// <summary>
        /// Access on the list with sigle item results.
        /// </summary>
        public ReadOnlyCollection<ItemResult> Results
        {
            get { return _Results; }
        }

        /// <summary>
        /// Flag which signals, whether there are any errors in the results.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                // This is the default struct case. A null list reports no errors instead of
                // throwing.
                if (_Results == null)
                    return false;

                foreach (ItemResult result in _Results)
                {
                    if (result.HasError)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// String representation of the ItemResults.
        /// </summary>
        /// <returns>Result list converted into string.</returns>
        public override string ToString()
        {
            // Each entry's ToString is joined with newlines. Success entries have a null ErrorText
            // and add empty text, so for example two successes and one error give two empty lines
            // followed by the error text.
            string ret = String.Empty;

            if (_Results == null)
                return ret;

            int index = 0;
            foreach (ItemResult result in _Results)
            {
                if (index > 0)
                    ret = ret + Environment.NewLine;

                ret = ret + result.ToString();
                index++;
            }

            return ret; 
        }

        /// <summary>
        /// Compares the ItemResults with another by comparing all fields.
        /// </summary>
        /// <param name="obj">The second value to compare.</param>
        /// <returns>True, if the compared data members have the same values.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ItemResults))
                return false;

            ItemResults second =(ItemResults) obj;
            
            // This compares the lists by position. The same results in a different order are not
            // equal, even though GetHashCode ignores order.
            if (_Results != null && second.Results != null)
            {
                if (_Results.Count != second.Results.Count)
                    return false;

                var secondResults = second.Results.GetEnumerator();
                // The enumerator starts before the first element, so it must be advanced once
                // before Current is read. The equal counts checked above keep both sequences in
                // step.
                secondResults.MoveNext();    
                foreach (ItemResult result in _Results)
                {
                    if (!result.Equals(secondResults.Current))
                        return false;

                    secondResults.MoveNext();
                }
            }
            else if (_Results == null && second.Results == null)
                return true;
            else
                return false;
        
            return true;
        }

        /// <summary>
        /// Returns the hashcode created from data members.
        /// </summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            // The hash starts at -1 so that a null list hashes to -1. An empty list also hashes to
            // -1, although Equals treats the two as different, which is allowed for hash codes.
            int hash = -1;

            if (_Results == null)
                return hash;

            foreach (ItemResult result in _Results)
            {
                // XOR makes the hash independent of order, and two identical entries cancel each
                // other out.
                hash = hash ^ result.GetHashCode();                
            }
            
            return hash;
        }

        /// <summary>
        /// Implements equal comparison for ItemResults.
        /// </summary>
        /// <param name="first">First ItemResults value compare.</param>
        /// <param name="second">Second ItemResults value compare.</param>
        /// <returns>True, if first and second are equal.</returns>
        public static bool operator ==(ItemResults first, ItemResults second)
        {
            return first.Equals(second);
        }

        /// <summary>
        /// Implements not equal comparison for ItemResults.
        /// </summary>
        /// <param name="first">First ItemResults value compare.</param>
        /// <param name="second">Second ItemResults value compare.</param>
        /// <returns>True, if first and second are not equal.</returns>
        public static bool operator !=(ItemResults first, ItemResults second)
        {
            return !first.Equals(second);
        }
    }
}
