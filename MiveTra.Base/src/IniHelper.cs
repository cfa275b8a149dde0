using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MiveTra.Base.Config;

namespace MiveTra.Base
{
    /// <summary>
    /// Reads single values of an INI file; sections and keys ignore case, the first entry wins.
    /// </summary>
    internal class IniHelper
    {
        private readonly IList<IniFile.Entry> _Entries;

        public IniHelper(string fileName)
        {
            _Entries = IniFile.Read(fileName, null);
        }

        /// <summary>
        /// Returns the text of the key, or null if the key is missing.
        /// </summary>
        public string ReadText(string section, string key)
        {
            var entry = _Entries.FirstOrDefault(e => string.Equals(e.Section, section, StringComparison.OrdinalIgnoreCase) &&
                                                     string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            return entry != null ? entry.Value : null;
        }

        /// <summary>
        /// Returns the value of the key, or null if the key is missing or not convertible.
        /// </summary>
        public T? Read<T>(string section, string key) where T : struct
        {
            var text = ReadText(section, key);
            if (text == null)
            {
                return null;
            }
            try
            {
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }
    }
}
