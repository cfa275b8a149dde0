using log4net.Core;

namespace log4net.Filter
{
    /// <summary>
    ///	This filter uses the result of the parents nested filters.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This simple filter doesn't use any logging event, like the log4net
    /// filter design is defined.
    /// It uses simply the return value of the appenders nested filter and
    /// can be used to control log forwarding to its container.
    /// </para>
    /// </remarks>
    partial class NestedFilter : NestedFilterSkeleton
    {
        #region log4net.Filter.IFilter Implementation

        /// <summary>
        /// Combines the own filter chain with the nested filter chain under FilterMode, then
        /// applies inversion. Example: OR mode, own chain Deny, one nested filter Accept gives
        /// Accept, or Deny when Inverted.
        /// </summary>
        public override FilterDecision Decide(LoggingEvent loggingEvent)
        {
            FilterDecision ownDecision = DecideFilter(loggingEvent);

            // If mode inversion is not selected, the loggingEvent
            // will be logged only if the evaluated filter takes a FilterDecision.Accept equals decision:
            // This will compare the decision results of our appender filters and our appender nested filters
            INestedFilter Nested = (NestedFilterHead);
            // Short cut: with no nested filters, or when the own result already settles the mode
            // (Accept under OR, Deny under AND), only that result is returned, inverted if
            // requested. An own Neutral result comes back unchanged even when inverted.
            if (Nested == null ||//recursion end
               (FilterMode == FilterModes.OR && ownDecision == FilterDecision.Accept || FilterMode == FilterModes.AND && ownDecision == FilterDecision.Deny))//local OR or local AND
            {
                if (Inverted && ownDecision == FilterDecision.Accept) return FilterDecision.Deny;
                if (Inverted && ownDecision == FilterDecision.Deny) return FilterDecision.Accept;
                return ownDecision;
            }

            // Nested Neutral counts as Deny. OR returns Accept on the first nested Accept and Deny
            // when every nested filter fails; inversion swaps the two.
            if (FilterMode == FilterModes.OR)
            {
                while (Nested != null)
                {
                    FilterDecision nestedMode = Nested.Decide(loggingEvent);
                    switch (nestedMode)
                    {
                        case FilterDecision.Deny:
                        case FilterDecision.Neutral:
                            Nested = Nested.Next;
                            if (Nested == null)
                            {
                                if (Inverted) return FilterDecision.Accept;
                                return FilterDecision.Deny;
                            }

                            break;
                        case FilterDecision.Accept:
                            if (Inverted == false) return FilterDecision.Accept;
                            // With inversion, an Accept ends the loop and reaches the final Deny.
                            Nested = null;
                            break;
                    }

                }
            }
            else
            {
                // AND stops at the first nested failure and accepts only when every nested filter
                // accepts; inversion swaps the outcome.
                while (Nested != null)
                {
                    FilterDecision nestedMode = Nested.Decide(loggingEvent);
                    switch (nestedMode)
                    {
                        case FilterDecision.Deny:
                        case FilterDecision.Neutral:
                            if (Inverted == true) return FilterDecision.Accept;
                            // Without inversion, a failure ends the loop and reaches the final
                            // Deny.
                            Nested = null;
                            break;
                        case FilterDecision.Accept:
                            Nested = Nested.Next;
                            if (Nested == null)
                            {
                                // With inversion, the loop ends once all have accepted, and the
                                // final Deny applies.
                                if (Inverted == false) return FilterDecision.Accept;
                            }

                            break;
                    }

                }
            }
            return FilterDecision.Deny;
        }
        /// <summary>
        /// Evaluates the own chain: Neutral when it is empty, Deny and Neutral count as failure. OR
        /// accepts on the first Accept, otherwise Deny. AND accepts only when every filter accepts
        /// and stops at the first failure.
        /// </summary>
        private FilterDecision DecideFilter(LoggingEvent loggingEvent)
        {
            // ask all contained filters going on.
            IFilter filter = (FilterHead);
            if (filter == null)
            {
                return FilterDecision.Neutral;
            }

            if (FilterMode == FilterModes.OR)
            {
                while (filter != null)
                {
                    FilterDecision thisDecision = filter.Decide(loggingEvent);

                    switch (thisDecision)
                    {
                        case FilterDecision.Deny:
                        case FilterDecision.Neutral:
                            filter = filter.Next;
                            break;
                        case FilterDecision.Accept:
                            return FilterDecision.Accept;
                    }

                }
            }
            else
            {
                while (filter != null)
                {
                    FilterDecision thisDecision = filter.Decide(loggingEvent);
                    switch (thisDecision)
                    {
                        case FilterDecision.Deny:
                        case FilterDecision.Neutral:
                            filter = null;
                            break;
                        case FilterDecision.Accept:
                            filter = filter.Next;
                            if (filter == null)
                            {
                                return FilterDecision.Accept;
                            }

                            break;
                    }

                }
            }
            return FilterDecision.Deny;
        }
        #endregion
    }
}
