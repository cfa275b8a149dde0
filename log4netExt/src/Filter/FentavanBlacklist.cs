/*
 * Keeps a list of strings added one at a time through the write-only Property setter and answers
 * whether a string is on it, with Inverted turning every answer around so that listed strings
 * report false and all others true.
 */
using System;
using log4net.Core;
using log4net.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace log4net.Filter
{
	/// <summary>
	/// This class implements a blacklist filter
	/// </summary>
	public class FentavanBlacklist
	{
        private System.Collections.Generic.List<string> m_blacklist;
        private bool m_inverted;

        /// <summary>
        /// Add the property specified to the blacklist of strings
        /// </summary>
        public string Property
		{
			set
			{
                // The list is created on the first add, and a repeated value is appended again
                // rather than merged.
                if (m_blacklist == null)
                {
                    m_blacklist = new List<string>();
                }
				m_blacklist.Add(value);
			}
		}

        public bool Inverted
        {
            get
            {
                return m_inverted;
            }
            set
            {
                if (m_blacklist == null)
                {
                    m_blacklist = new List<string>();
                }
                m_inverted = value;
            }
        }

        public bool Contains(string property)
        {
            // With the list {"a"} and Inverted true, Contains("a") gives false and Contains("b")
            // gives true.
            bool ret = m_blacklist.Contains(property);

            if (m_inverted)
            {
                ret = !ret;
            }

            return ret;
        }

        public ReadOnlyCollection<string> Properties
        {
            get { return m_blacklist.AsReadOnly(); }
        }      
	}
}
