/*
 * Describes a parameter whose allowed values are an explicit list of struct values, each paired
 * with a text id, rather than every member of an enum. The generic class holds the entries in one
 * collection exposed through Selections, and both SelectionValues and GetLocalizationKeyFromValue
 * read that collection at call time, so entries added later are seen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MiveTra.Base.ListBase
{
    [Serializable]
    public abstract class ParameterConfigSelection : ParameterEnumConfig
    {
    }

    [Serializable]
    public class ParameterConfigSelection<T> : ParameterConfigSelection
        where T : struct
    {
        public override Type ValueType
        {
            get { return typeof(T); }
        }

        public override Array SelectionValues
        {
            // Builds a new array on each call, in collection order.
            get { return _Selections.Select(p => p.Value).ToArray(); }
        }

        /// <summary>
        /// The key of a value is the TextId of its selection entry, null if none matches.
        /// </summary>
        public override string GetLocalizationKeyFromValue(object value)
        {
            // If two entries share a value, the first one's TextId is returned.
            var entry = _Selections.FirstOrDefault(p => Equals(p.Value, value));
            return entry != null ? entry.TextId : null;
        }

        public ParameterConfigSelectionEntryCollection<T> Selections
        {
            get { return _Selections; }
        }

        private readonly ParameterConfigSelectionEntryCollection<T> _Selections = new ParameterConfigSelectionEntryCollection<T>();
    }

    [Serializable]
    public class ParameterConfigSelectionEntry<T>
        where T : struct
    {
        public T Value { get; set; }

        public string TextId { get; set; }
    }

    [Serializable]
    public class ParameterConfigSelectionEntryCollection<T> : Collection<ParameterConfigSelectionEntry<T>>
        where T : struct
    {
		/// <summary>
		/// Only builds the entry; the caller still has to add it to the collection.
		/// </summary>
		public ParameterConfigSelectionEntry<T> CreateEntry(T value, string textId)
		{
			var genericType = typeof(ParameterConfigSelectionEntry<>);
			var consType = genericType.MakeGenericType(typeof(T));
			var entry = (ParameterConfigSelectionEntry<T>)Activator.CreateInstance(consType);
            entry.Value = value;
            entry.TextId = textId;
            return entry;
		}
    }
}
