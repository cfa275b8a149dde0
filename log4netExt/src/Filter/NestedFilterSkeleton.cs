using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net.Core;
using log4net.Filter;
using log4net.Util;

namespace log4net.Filter
{
    /// <summary>
    /// Base for filters that chain plain filters and nested filters, carrying the grouping mode and
    /// negation flag shared by both lists.
    /// </summary>
    public abstract class NestedFilterSkeleton : INestedFilter
    {
        private INestedFilter m_next;
        private IFilter m_headFilter, m_tailFilter;
        protected bool m_inverted;
        private INestedFilter m_nestedHeadFilter, m_nestedTailFilter;
        private FilterModes m_filterMode;
        private IErrorHandler m_errorHandler;


        public abstract FilterDecision Decide(LoggingEvent loggingEvent);

        public abstract bool PreFilterCheck();

        public NestedFilterSkeleton()
        {
            // Default filter mode AND
            m_filterMode = FilterModes.AND;

            // Keyed by the runtime type name, so each concrete filter reports under its own name.
            m_errorHandler = new OnlyOnceErrorHandler(GetType().Name);
        }

        // Override if the filter needs activation
        public virtual void ActivateOptions()
        {
        }

        public virtual IFilter FilterHead { get { return m_headFilter; } }

        public virtual INestedFilter NestedFilterHead { get { return m_nestedHeadFilter; } }

        public virtual FilterModes FilterMode
        {
            get { return m_filterMode; }
            set { m_filterMode = value; }
        }

        /// <summary>
        /// Add a filter to the end of the filter list.
        /// </summary>
        /// <remarks>
        /// <para>
        /// All filters have a <see cref="P:log4net.Filter.IFilter.Next"/> pointer. This method uses that property
        /// to link the filters in the list. The <see cref="P:FilterHead"/>
        /// points to the first <see cref="T:log4net.Filter.IFilter"/> in the list and the
        /// tail of the list points to the last <see cref="T:log4net.Filter.IFilter"/> in the list.
        /// </para>
        /// </remarks>
        public virtual void AddFilter(IFilter filter)
        {
            if (filter == null)
            {
                // The string is passed as the parameter name, not the message.
                throw new ArgumentNullException("filter param must not be null");
            }

            // Head and tail are both null until the first add; the tail keeps appends constant
            // time and order is insertion order.
            if (m_headFilter == null)
            {
                m_headFilter = m_tailFilter = filter;
            }
            else
            {
                // Overwrites any Next the previous tail already had, so a filter added after being
                // chained elsewhere cuts that chain.
                m_tailFilter.Next = filter;
                m_tailFilter = filter;
            }
        }

        public virtual void AddNestedFilter(INestedFilter nestedFilter)
        {
            if (nestedFilter == null)
            {
                throw new ArgumentNullException("nestedFilter param must not be null");
            }

            // Same head/tail scheme as AddFilter, kept as a separate list linked through
            // INestedFilter.Next.
            if (m_nestedHeadFilter == null)
            {
                m_nestedHeadFilter = m_nestedTailFilter = nestedFilter;
            }
            else
            {
                m_nestedTailFilter.Next = nestedFilter;
                m_nestedTailFilter = nestedFilter;
            }
        }

        public bool Inverted
        {
            get { return m_inverted; }
            set { m_inverted = value; }
        }

        public INestedFilter Next
        {
            get { return m_next; }
            set { m_next = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:log4net.Core.IErrorHandler"/> for this filter.
        /// </summary>
        /// <value>
        /// The <see cref="T:log4net.Core.IErrorHandler"/> of this filter.
        /// </value>
        /// <remarks>
        /// <para>
        /// The error handler must not be set to <c>null</c>.  
        /// </para>
        /// </remarks>
        public virtual IErrorHandler ErrorHandler
        {
            get { return m_errorHandler; }
            set
            {
                // A null value is ignored with a warning, so the handler set in the constructor or
                // a later one stays in place.
                lock (this)
                {
                    if (value == null)
                    {
                        // We do not throw exception here since the cause is probably a
                        // bad config file.
                        LogLog.Warn("CorrelationParameterSkeleton: You have tried to set a null error-handler.");
                    }
                    else
                    {
                        m_errorHandler = value;
                    }
                }
            }
        }

        /// <summary>
        /// The conversion pattern.
        /// </summary>
        /// <value>
        /// The conversion pattern for layouts in Filters
        /// </value>
        internal IEnumerable<XElement> InternalConversionPattern
        {
            set
            {
                int nestFilterCount = 0, filterCount = 0;

                IEnumerable<XElement> conversionPattern = value;

                // Get all nestedFilter descendant elements
                var nestedFilterElements = (from nestFilter in conversionPattern.Elements("nestedFilter").AsEnumerable() select nestFilter);
                var filterElements = (from fil in conversionPattern.Elements("filter").AsEnumerable() select fil);

                IFilter fwork = this.FilterHead;
                NestedFilter nestedFilter = this.NestedFilterHead as NestedFilter;

                #region NestedFilters configuration
                // Each nested filter receives the nestedFilter element at its own position;
                // nested entries that are not NestedFilter end the walk.
                while(nestedFilter != null)
                {
                    var nestedElement = nestedFilterElements.Skip(nestFilterCount).Take(1);

                    nestedFilter.InternalConversionPattern = nestedElement;

                    nestFilterCount++;

                    nestedFilter = nestedFilter.Next as NestedFilter;
                }
                #endregion

                #region Filters configuration
                // Filters are matched to filter elements by position: the third filter in the
                // chain reads the third filter element. ElementAt throws if the chain is longer
                // than the element list.
                while(fwork != null)
                {
                    var element = filterElements.ElementAt(filterCount);

                    LayoutFilter layoutF = fwork as LayoutFilter;

                    if (layoutF != null)
                    {
                        // Re-reads the element fetched above; takes every layout descendant of
                        // that filter element.
                        var layout = filterElements.ElementAt(filterCount).Descendants("layout");

                        // A layout without a conversionPattern child or value attribute throws
                        // here.
                        var cpattern = (from lay in layout select lay.Element("conversionPattern").Attribute("value").Value);
                        // Only the first layout's pattern is used when several are present.
                        var _conversionPattern = cpattern.First().ToString();

                        layoutF.InternalConversionPattern = _conversionPattern;

                    }

                    // Counted for every filter, layout or not, so positions stay aligned with the
                    // element list.
                    filterCount++;
                    fwork = fwork.Next;
                }
                #endregion
            }
        }
    }
}
