/*
 * Defines the serializable payloads that carry list actions between client and server, all
 * deriving from one abstract base that records which client sent them and any server-side failure.
 * Each concrete payload takes its content in its constructor and exposes it through properties
 * with private or internal setters, so a message is effectively fixed once built. Constructors
 * that take sequences copy them to arrays, so the message holds a finished snapshot rather than a
 * lazy query. Server errors are not stored raw but wrapped in a ServerException whose inner
 * exception is the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.ListBase;

namespace MiveTra.Base.ListBase
{
    #region Abstract Base Class

    [Serializable]
    public abstract class ActionData : IClientInfo
    {
        /// <summary>
        /// The client identity setters are internal, so only code in this assembly can stamp the
        /// sender onto a payload; other code can read these values but not change them.
        /// </summary>
        public Guid ClientId { get; internal set; }
        public string ClientHostName { get; internal set; }
        public string ClientProcessName { get; internal set; }

        /// <summary>
        /// Null means no server error was reported; the constructors below set it only when an
        /// exception is passed in.
        /// </summary>
        internal ServerException ServerException { get; set; }
    }

    #endregion


    #region ActionDataException

    [Serializable]
    internal class ActionDataException : ActionData
    {
        public ActionDataException()
        {
        }
    }

    #endregion


    #region InternalListConfigActionData

    [Serializable]
    internal class InternalListConfigActionData : ActionData
    {
        public InternalListConfigActionData(IEnumerable<ListConfig> col)
        {
            // Copies the given configs into a new collection at construction time.
            Config = new ListConfigCollection(col);
        }

        public ListConfigCollection Config { get; set; }
    }

    #endregion


    #region InternalListActionData

    [Serializable]
    internal class InternalListActionData : ActionData
    {

        public InternalListActionData(EntryData data, Exception exception = null)
        {
            // Checked before the exception is wrapped, so a null data argument throws even when a
            // server exception is also supplied.
            if (data == null) { throw new ArgumentNullException("data"); }
            if (exception != null)
            {
                ServerException = new ServerException("Exception on server-side! See inner exception for more details!", exception);
            }

            Data = data;
        }

        public InternalListActionData(EntryDataChangeType requestType, IEnumerable<ListEntryBase> entries = null, long? id = null, IEnumerable<ListEntryBase> orgEntries = null, Exception exception = null, bool autoLock = false, bool autoUnlock = false)
        {
            if (exception != null)
            {
                ServerException = new ServerException("Exception on server-side! See inner exception for more details!", exception);
            }

            // Builds the EntryData here from its raw parts, so callers can describe a change
            // without constructing EntryData themselves.
            Data = new EntryData(requestType, entries, id, orgEntries, autoLock, autoUnlock);
        }

        public EntryData Data { get; private set; }

        public override string ToString()
        {
            if (Data != null)
            {
                return "InternalListActionData: " + Data.ToString();
            }
            // Falls back to the default object text, which is the type name.
            return base.ToString();
        }
    }
    #endregion


    #region InternalListMultiActionData

    [Serializable]
    internal class InternalListMultiActionData : ActionData
    {

        public InternalListMultiActionData(IEnumerable<EntryData> data, Exception exception = null)
        {
            if (data == null) { throw new ArgumentNullException("data"); }
            if (exception != null)
            {
                ServerException = new ServerException("Exception on server-side! See inner exception for more details!", exception);
            }

            // ToArray runs the sequence once, so a deferred query is evaluated now and later
            // changes to its source do not alter the message.
            Data = data.ToArray();
        }

        public IEnumerable<EntryData> Data { get; private set; }

        public override string ToString()
        {
            if (Data != null)
            {
                // For two entries whose text is A and B this returns "InternalListMultiActionData:
                // A / B".
                return "InternalListMultiActionData: " + String.Join(" / ", Data.Select(p => p.ToString()));
            }
            return base.ToString();
        }
    }
    #endregion


    #region InternalListLocalizedData

    [Serializable]
    internal class InternalListLocalizedData : ActionData
    {

        public InternalListLocalizedData(IEnumerable<LocalizedObjectBase> localizedObjects, System.Globalization.CultureInfo culture)
        {
            // There is no explicit null check, so a null localizedObjects makes ToArray throw
            // ArgumentNullException.
            LocalizedObjects = localizedObjects.ToArray();
            if (culture != null)
            {
                // Only the culture name is kept, and the Culture property rebuilds a CultureInfo
                // from it; a null culture leaves CultureName null, so Culture also returns null.
                CultureName = culture.Name;
            }
        }

        public LocalizedObjectBase[] LocalizedObjects { get; private set; }

        public string CultureName { get; private set; }

        public System.Globalization.CultureInfo Culture
        {
            get
            {
                if (CultureName == null)
                {
                    return null;
                }
                // Each read creates a new CultureInfo instance, so two reads match by name but are
                // not the same object.
                return new System.Globalization.CultureInfo(CultureName);
            }
        }
    }

    #endregion

    #region InternalListActiveChangedData

    [Serializable]
    internal class InternalListActiveChangedData : ActionData
    {

        public InternalListActiveChangedData(IEnumerable<string> activeLists, IEnumerable<string> forceActiveLists)
        {
            // Both lists are copied to arrays; a null argument makes ToArray throw
            // ArgumentNullException.
            ActiveLists = activeLists.ToArray();
            ForceActiveLists = forceActiveLists.ToArray();
        }

        public string[] ActiveLists { get; private set; }

        public string[] ForceActiveLists { get; private set; }
    }
    #endregion

    #region CustomActionData
    /// <summary>
    ///  Abstrakte Basisklasse für CustomActionData, wird im Client und im Server verwendet.
    /// </summary>
    [Serializable]
    public abstract class CustomActionData : ActionData
    {
    }
    #endregion
}
