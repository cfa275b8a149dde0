/*
 * Holds a nested filter and a link to the next filter, so filters can be chained. Both are exposed
 * through plain properties that have no logic of their own.
 */
using System.Collections;
using log4net.Core;
using log4net.Util;
using log4net;

namespace log4net.Filter
{
	/// <summary>
	/// Filter that can be chained via <see cref="Next"/> and that holds a
	/// nested filter.
	/// </summary>
	public class FentavanMessageFilter : IFentavanFilter
    {
        /// <summary>
        /// Both links start null, and nothing here checks them. Code walking the chain through Next
        /// has to stop at null.
        /// </summary>
        private INestedFilter m_nestedFilter;
        private IFentavanFilter m_next;
        public INestedFilter NestedFilter
        {
            get { return m_nestedFilter; }
            set { m_nestedFilter = value; }
        }
        public IFentavanFilter Next
        {
            get { return m_next; }
            set { m_next = value; }
        }
		#region Member Variables

		/// <summary>
		/// The included properties.
        /// </summary>
        private ArrayList m_includedProperties = new ArrayList();
        #endregion
	}
}
