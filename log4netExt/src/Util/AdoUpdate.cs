/*
 * Builds SQL fragments that restrict an update command to the row IDs selected by a tree of nested
 * filter groups. SetUpdateSelectionCommand is the entry point. It calls the group-level builder,
 * which first recurses into each nested group and then turns the group's own LayoutFilter chain
 * into SELECT [ID] subqueries. The Create*Condition helpers each produce one condition and add its
 * parameter to the same command, so parameter names keep counting across the whole tree. A null
 * result at any level means the group adds no restriction. The finished clause is appended to the
 * command's existing text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using log4net.Appender;
using log4net.Filter;
using log4net.Layout;
using log4net.Util;
using System.Collections;

namespace log4net.Util
{
    /// <summary>
    /// This class supports the appender in the writing of events that match the criteria provided within the filter.
    /// </summary>
    public static class AdoUpdate
    {

        /// <summary>
        /// Static, and reassigned on every call to SetUpdateSelectionCommand, so it holds only the
        /// clause built by the most recent call.
        /// </summary>
        private static string m_commonCondition;
        #region "SetUpdateSelectionCommand"

        /// <summary>
        /// Updates a sql command with the correct where clauses according to the filter.
        /// </summary>
        /// <param name="com">The command that should be filled.</param>
        /// <param name="f">The <see cref="INestedFilter"/>.</param>
        /// <param name="app">The <see cref="AdoNetOSAppender"/>.</param>
        public static void SetUpdateSelectionCommand(IDbCommand com, INestedFilter f, AdoNetOSAppender app)
        {
            // The recursive builder returns null when no filter in the tree produced a condition.
            // In that case nothing is wrapped and the command text stays as it was.
            m_commonCondition = SetInternalUpdateSelectionCommand(com, f, app);

            if (m_commonCondition != null)
            {
                // For example, a result of "SELECT [ID] FROM M WHERE ( Level = @updateParam3)"
                // becomes " AND [ID] IN (SELECT [ID] FROM M WHERE ( Level = @updateParam3))". The
                // command text must therefore already end in a WHERE clause that an AND can
                // follow.
                m_commonCondition = " AND [ID] IN (" + m_commonCondition + ")";
            }
            // Appending a null string adds nothing, so a command with no matching filters is left
            // unchanged.
            com.CommandText += m_commonCondition;
        }

        /// <summary>
        /// Builds the ID selection for one filter group: the nested groups first, then the group's
        /// own filters. It returns null when neither part yields any text.
        /// </summary>
        private static string SetInternalUpdateSelectionCommand(IDbCommand com, INestedFilter f, AdoNetOSAppender app)
        {
            // Starts as null rather than empty, so the check at 582 can tell whether any nested
            // group contributed.
            string commandText = null;

            // execute the nested filter 
            INestedFilter nestedFilter = f.NestedFilterHead;
            // Walks the sibling list of nested groups starting at its head. Each one recurses with
            // the same command, so parameters added deeper in the tree take the next @updateParamN
            // numbers.
            while (nestedFilter != null)
            {

                // This will end in a valid SQL statement like the following
                // AND ID IN ( SELECT ID FROM MainTable WHERE [ID] IN (
                // Nested groups are built against the same command, so their parameters continue
                // the shared @updateParamN numbering.
                string nestedCommandText = SetInternalUpdateSelectionCommand(com, nestedFilter, app);
                // A nested group that produced nothing is skipped and adds no AND part.
                if (nestedCommandText != null)
                {
                    // Two nested groups with results a and b give "AND ID IN ( SELECT ID FROM M
                    // WHERE [ID] IN ( a ) )AND ID IN ( SELECT ID FROM M WHERE [ID] IN ( b ) )".
                    // Nested groups are always ANDed, whatever the FilterMode of this group.
                    commandText += "AND ID IN ( SELECT ID FROM " + app.OSTab_Main + " WHERE [ID] IN ( ";
                    commandText += nestedCommandText;
                    commandText += " ) )";
                }
                nestedFilter = nestedFilter.Next;
            }

            // I must work with the FilterHead because of the mapping of .NET linked list instead of an C# LinkedList. This filter linked list
            // doesn't have a .Prev because I cannot trust it. So I must always be in the first element of the linked list. f.FilterHead
            IFilter filters = f.FilterHead;

            // Converts this group's own filter chain, joined by the group's FilterMode, into a
            // SELECT [ID] statement, or null if it has none.
            string tempCommandText = SetInternalUpdateSelectionCommand(com, filters, app, f.FilterMode);
            // When nested parts exist, a SELECT head is needed in front of them. If the own
            // filters gave nothing, "WHERE 1 = 1 " lets the nested AND parts follow directly.
            if (commandText != null)
            {
                // Wrapped, so an OR between the own groups cannot bind to the nested AND parts.
                tempCommandText = string.IsNullOrEmpty(tempCommandText)
                    ? "SELECT [ID] FROM " + app.OSTab_Main + " WHERE 1 = 1 "
                    : "SELECT [ID] FROM " + app.OSTab_Main + " WHERE [ID] IN ( " + tempCommandText + " ) ";
            }
            // Own selection first, nested AND parts after it. Concatenating two nulls gives an
            // empty string, which the check below turns back into null.
            commandText = tempCommandText + commandText;


            // Whitespace-only text counts as no condition, so the caller sees null and skips this
            // group.
            if (commandText.Trim().Length == 0)
            {
                commandText = null;
            }

            return commandText;

        }

        /// <summary>
        /// Builds the SELECT [ID] text for a single filter chain. It collects conditions per table
        /// target, joins them with the mode operator, and wraps each target in its own subquery.
        /// </summary>
        private static string SetInternalUpdateSelectionCommand(IDbCommand com, IFilter f, AdoNetOSAppender app, FilterModes filterMode)
        {
            string mainTabCondition = null;
            string timeTabCondition = null;
            string openSchemaCondition = null;
            string openSchemaStringRefCondition = null;
            string returnStatement = null;
            string cmdTextMode = null;
            // Any mode other than OR joins with AND.
            switch (filterMode)
            {
                case FilterModes.AND:
                    cmdTextMode = " AND ";
                    break;
                case FilterModes.OR:
                    cmdTextMode = " OR ";
                    break;
                default:
                    cmdTextMode = " AND ";
                    break;

            }
            // Follows Next from the head handed in by the caller until the chain ends.
            while (f != null)
            {
                // Only LayoutFilters can be mapped to columns or keys. Filters of any other type
                // only trigger the warning at 757.
                LayoutFilter layoutFilter = f as LayoutFilter;
                if (layoutFilter != null)
                {
                    string internalConvPattern = layoutFilter.InternalConversionPattern;
                    if (internalConvPattern != null)
                    {
                        bool hasFoundAppenderParameterMatch = false;
                        // Every appender parameter whose layout pattern fits this filter adds a
                        // condition, so one filter can produce several ANDed or ORed column
                        // conditions.
                        foreach (AdoNetOSAppenderParameter param in app.Parameters)
                        {
                            string internalLayoutConvPattern = param.InternalLayoutConvPattern;

                            // if param.InternalLayoutConvPattern is null than there was no specification that
                            // the content of this Parameter is related to a LayoutPattern
                            if (internalLayoutConvPattern != null)
                            {
                                string cond = null;

                                // An exact pattern match compares the filter's value against the
                                // parameter's own column.
                                if (internalLayoutConvPattern.Equals(internalConvPattern))
                                {
                                    // create the main table condition
                                    cond = CreateMainTabCondition(com, layoutFilter, app, cmdTextMode, param);
                                }
                                else if (internalConvPattern.Equals("%logger"))
                                {
                                    // A filter on "%logger" is mapped to a parameter that stores
                                    // "%loggerId" or "%loggerID", because that column holds logger
                                    // IDs rather than names. The name is resolved to IDs in
                                    // CreateMainTabCondition.
                                    if (internalLayoutConvPattern.Equals("%loggerId") ||
                                        internalLayoutConvPattern.Equals("%loggerID"))
                                    {
                                        // create the main table condition
                                        cond = CreateMainTabCondition(com, layoutFilter, app, cmdTextMode, param);
                                    }
                                }

                                // if the condition is "" than its noncritic
                                // ie. there was no LoggerID found because there
                                // was no log written within the correlation writing process
                                // from the last update until now
                                if (cond != null)
                                {
                                    // An empty condition returns "" for the whole group, which
                                    // also discards conditions already collected. The caller then
                                    // treats the group as having no restriction, as traced at 592.
                                    if (cond.Length == 0)
                                    {
                                        return "";
                                    }
                                    // Prefixes the mode operator only from the second condition
                                    // onward, so the first condition has no leading operator.
                                    if (mainTabCondition != null)
                                    {
                                        mainTabCondition += " " + cmdTextMode + " ";
                                    }
                                    // AcceptOnMatch false negates the single condition. Main-table
                                    // conditions are one comparison, so no parentheses are added.
                                    if (!layoutFilter.AcceptOnMatch)
                                    {
                                        mainTabCondition += "NOT ";
                                    }
                                    mainTabCondition += cond;
                                    // Marks that a column mapping was used, so the property-key
                                    // lookup below is not attempted for this filter.
                                    hasFoundAppenderParameterMatch = true;
                                    // best practise we should use OpenScheme (instead of using a default table)
                                    // with %property{key} as decription
                                }

                            }
                        }
                        // No appender parameter fits the pattern. The filter is then tried as a
                        // "%property{key}" pattern stored in the open-schema tables.
                        if (!hasFoundAppenderParameterMatch)
                        {
                            string keyString = null;
                            // For "%property{user}", the named group captures "user" as the key.
                            // Patterns not starting with "%property{" leave keyString null.
                            Regex regex = new Regex("^%property{(?<propertyString>.*)}");
                            if (regex.IsMatch(layoutFilter.InternalConversionPattern))
                            {
                                Match m = regex.Match(layoutFilter.InternalConversionPattern);

                                keyString = m.Groups["propertyString"].ToString();
                            }
                            // A pattern that is neither a known column nor a property cannot be
                            // mapped, so it adds nothing.
                            if (keyString == null)
                            {
                                // This filter is skipped, and the loop continues with the next
                                // filter of the chain.
                                f = f.Next;
                                continue;
                            }

                            bool useRefTable = false;
                            bool useDynTable = false;
                            string cond = null;
                            if (useRefTable)
                            {
                                cond = CreateOpenSchemaStringRefCondition(com, layoutFilter, app, cmdTextMode, keyString);
                                if (openSchemaStringRefCondition != null)
                                {
                                    openSchemaStringRefCondition += " " + cmdTextMode + " ";
                                }
                                if (!layoutFilter.AcceptOnMatch && openSchemaStringRefCondition != null)
                                {
                                    openSchemaStringRefCondition += "NOT ";
                                }

                                openSchemaStringRefCondition += cond;

                            }
                            else if (useDynTable)
                            {
                                cond = CreateOpenSchemaTimeCondition(com, layoutFilter, app, cmdTextMode, keyString);
                                if (timeTabCondition != null)
                                {
                                    timeTabCondition += " " + cmdTextMode + " ";
                                }
                                if (!layoutFilter.AcceptOnMatch && timeTabCondition != null)
                                {
                                    timeTabCondition += "NOT ";
                                }
                                timeTabCondition += cond;
                            }
                            else
                            {
                                // Open-schema condition on the key-value rows, built by
                                // CreateOpenSchemaCondition.
                                cond = CreateOpenSchemaCondition(com, layoutFilter, app, cmdTextMode, keyString);
                                if (openSchemaCondition != null)
                                {
                                    openSchemaCondition += " " + cmdTextMode + " ";
                                }

                                // Negation wraps the condition in parentheses because it contains
                                // an inner AND on KeyID and Value.
                                if (!layoutFilter.AcceptOnMatch)
                                {
                                    openSchemaCondition += "NOT (" + cond + ")";
                                }
                                else
                                {
                                    openSchemaCondition += cond;
                                }
                            }
                            // An unknown key or missing match value yields "", which abandons the
                            // whole group in the same way as at 662.
                            if (cond != null && cond.Length == 0)
                            {
                                return "";
                            }
                        }
                    }
                }
                else
                {
                    // The filter is not a LayoutFilter, so only a warning is logged and the loop
                    // continues.
                    LogLog.Warn("CorrelationUpdates können nur mit LayoutFiltern durchgeführt werden. Bitte Konfigurationsdatei überarbeiten.");
                }
                f = f.Next;
            }
            // Tracks whether a subquery has already been emitted, so later targets are attached
            // with the mode operator and [ID] IN instead of starting a second SELECT.
            bool updUseSubstQuery = false;

            // Each non-null group becomes a SELECT [ID] subquery. Later groups are prefixed with
            // the mode and [ID] IN, so in AND mode they narrow the first, for example "SELECT [ID] FROM M WHERE ( a )
            // AND [ID] IN ( SELECT [ID] FROM M WHERE ( b ))".
            if (mainTabCondition != null)
            {
                // Main-table conditions always come first and need no prefix.
                mainTabCondition = "SELECT [ID] FROM " + app.OSTab_Main + " WHERE ( " + mainTabCondition + ")";
                updUseSubstQuery = true;
            }
            if (openSchemaCondition != null)
            {
                openSchemaCondition = "SELECT [ID] FROM " + app.OSTab_Main + " WHERE ( " + openSchemaCondition + ")";
                if (updUseSubstQuery)
                {
                    // In OR mode this becomes "SELECT … ) OR [ID] IN ( SELECT … )", which widens
                    // the first selection instead of narrowing it.
                    openSchemaCondition = cmdTextMode + "[ID] IN ( " + openSchemaCondition + ")";
                }
                updUseSubstQuery = true;
            }
            if (openSchemaStringRefCondition != null)
            {
                openSchemaStringRefCondition = "SELECT [ID] FROM " + app.OSTab_StringRef + " WHERE ( " + openSchemaStringRefCondition + ")";
                if (updUseSubstQuery)
                {
                    openSchemaStringRefCondition = cmdTextMode + "[ID] IN ( " + openSchemaStringRefCondition + ")";
                }
                updUseSubstQuery = true;
            }
            if (timeTabCondition != null)
            {
                timeTabCondition = "SELECT [ID] FROM " + app.OSTab_Time + " WHERE ( " + timeTabCondition + ")";
                if (updUseSubstQuery)
                {
                    timeTabCondition = cmdTextMode + "[ID] IN ( " + timeTabCondition + ")";
                }
                updUseSubstQuery = true;
            }

            // Concatenating null parts adds nothing, so only the targets that collected conditions
            // appear, in the fixed order main, open schema, string ref, time.
            returnStatement = mainTabCondition + openSchemaCondition + openSchemaStringRefCondition + timeTabCondition;

            // All four parts were null, giving an empty string, and null is returned so the caller
            // adds no selection for this group.
            if (returnStatement.Trim().Length == 0)
            {
                return null;
            }
            else
            {
                return returnStatement;
            }
        }

        /// <summary>
        /// Creates the condition on the main table for the given filter and appender parameter.
        /// Only the main table is checked here.
        /// </summary>
        /// <param name="com">The command the filter parameters are added to.</param>
        /// <param name="f">The <see cref="LayoutFilter"/>.</param>
        /// <param name="app">The <see cref="AdoNetOSAppender"/>.</param>
        /// <param name="filterMode">The sql operator joining the conditions.</param>
        /// <param name="param">The appender parameter the filter relates to.</param>
        /// <returns>The condition or an empty string if no condition could be created.</returns>
        private static string CreateMainTabCondition(IDbCommand com, LayoutFilter f, AdoNetOSAppender app, string filterMode, AdoNetOSAppenderParameter param)
        {


            // Repeats the caller's matching test to pick between the direct-column branch and the
            // logger-name-to-ID branch.
            string internalConvPattern = f.InternalConversionPattern;
            string internalLayoutConvPattern = param.InternalLayoutConvPattern;
            if (internalLayoutConvPattern.Equals(internalConvPattern))
            {
                bool useSimpleString = false;
                bool useRegexString = false;
                IDbDataParameter FilterParameter = com.CreateParameter();
                // Names continue from the command's current count: with 2 parameters already
                // present the new one is @updateParam3. Only parameters that are actually added
                // advance this count.
                int paramCount = com.Parameters.Count + 1;
                FilterParameter.ParameterName = "@updateParam" + paramCount;
                FilterParameter.DbType = param.DbType;
                FilterParameter.Precision = param.Precision;
                FilterParameter.Scale = param.Scale;
                FilterParameter.Size = param.Size;
                // Type, size and column are copied from the appender parameter, so the comparison
                // uses the same column definition the appender writes.
                FilterParameter.SourceColumn = param.SourceColumn;

                // StringToMatch wins when both are set. If neither is set, no branch returns and
                // the method falls through to "".
                if (f.StringToMatch != null)
                {
                    FilterParameter.Value = f.StringToMatch;
                    useSimpleString = true;
                }
                else if (f.RegexToMatch != null)
                {
                    useRegexString = true;
                    FilterParameter.Value = f.RegexToMatch;
                }

                if (useSimpleString)
                {
                    com.Parameters.Add(FilterParameter);
                    return FilterParameter.SourceColumn + " = " + FilterParameter.ParameterName;
                }
                else if (useRegexString)
                {
                    com.Parameters.Add(FilterParameter);
                    // The value holds the regex pattern text and is passed to the SQL function
                    // dbo.regexMatch together with the column. A result of 1 selects the row.
                    return "dbo.regexMatch(" + FilterParameter.ParameterName + ", " + FilterParameter.SourceColumn + ") = 1";
                }


            }
            else if (internalConvPattern.Equals("%logger"))
            {
                if (internalLayoutConvPattern.Equals("%loggerId") ||
                    internalLayoutConvPattern.Equals("%loggerID"))
                {
                    long loggerID = 0;
                    List<long> loggerIDs = null;
                    if (f.StringToMatch != null)
                    {
                        // A single logger name resolves to one ID inside the command's
                        // transaction. A result of 0 is treated as not found.
                        loggerID = app.GetLoggerIDFromLoggerName(f.StringToMatch, com.Transaction);
                    }
                    else if (f.RegexToMatch != null)
                    {
                        // A regex can match several loggers, so a list of IDs is fetched instead.
                        loggerIDs = app.GetLoggerIDsFromLogger(new Regex(f.RegexToMatch), com.Transaction);
                    }

                    if (loggerID != 0)
                    {
                        IDbDataParameter filterParameter = com.CreateParameter();
                        int paramCount = com.Parameters.Count + 1;
                        filterParameter.ParameterName = "@updateParam" + paramCount;
                        filterParameter.DbType = param.DbType;
                        filterParameter.Precision = param.Precision;
                        filterParameter.Scale = param.Scale;
                        filterParameter.Size = param.Size;
                        filterParameter.SourceColumn = param.SourceColumn;
                        filterParameter.Value = loggerID;
                        com.Parameters.Add(filterParameter);
                        // The resolved ID is bound as a parameter and compared with the
                        // parameter's column.
                        return param.SourceColumn + " = " + filterParameter.ParameterName;
                    }
                    else if (loggerIDs != null)
                    {
                        // IDs are inlined as literals rather than bound. For IDs 4, 7 and 9 this
                        // gives "LoggerID IN (4,7,9)".
                        string sqlArray = CreateSqlArrayFromList(loggerIDs);
                        return param.SourceColumn + " IN (" + sqlArray + ")";
                    }
                    else
                    {
                        // The log context was not found in the default way, so there should be
                        // a result found in the substitute Condition of openschema.
                        // There is no work to do for us.
                        return "";
                    }
                }
            }
            // Reached when neither pattern branch produced a condition. The caller treats "" as a
            // reason to abandon the group.
            return "";
        }


        /// <summary>
        /// Builds a condition on the open-schema key-value rows: the key's numeric ID together with
        /// a comparison of the Value column against the filter's string or regex.
        /// </summary>
        private static string CreateOpenSchemaCondition(IDbCommand com, LayoutFilter f, AdoNetOSAppender app, string filterMode, string key)
        {
            long keyID = 0;
            keyID = app.GetKeyIDFromKey(key, com.Transaction);
            // IDs below 1 mean the key is not known, so no condition can be built and "" is
            // returned.
            if (keyID < 1)
            {

                return "";
            }

            bool useSimpleString = false;
            bool useRegexString = false;
            IDbDataParameter FilterParameter = com.CreateParameter();

            int paramCount = com.Parameters.Count + 1;
            FilterParameter.ParameterName = "@updateParam" + paramCount;
            // Property values are compared as strings in the "Value" column, independent of any
            // appender parameter definition.
            FilterParameter.DbType = System.Data.DbType.String;
            FilterParameter.SourceColumn = "Value";

            if (f.StringToMatch != null)
            {
                FilterParameter.Value = f.StringToMatch;
                useSimpleString = true;
            }
            else if (f.RegexToMatch != null)
            {
                useRegexString = true;
                FilterParameter.Value = f.RegexToMatch;
            }
            if (useSimpleString)
            {

                com.Parameters.Add(FilterParameter);
                // The key ID is inlined as a literal, and only the value is bound. For keyID 12
                // this gives "([KeyID] = 12) AND (Value = @updateParam4)".
                return "([KeyID] = " + keyID + ") AND (" + FilterParameter.SourceColumn + " = " + FilterParameter.ParameterName + ")";
            }
            else if (useRegexString)
            {
                com.Parameters.Add(FilterParameter);
                return "([KeyID] = " + keyID + ") AND (dbo.regexMatch(" + FilterParameter.ParameterName + ", " + FilterParameter.SourceColumn + ") = 1)";
            }
            return "";
        }

        /// <summary>
        /// Variant that compares value IDs from a string reference table instead of raw values. The
        /// string is resolved to its ID up front.
        /// </summary>
        private static string CreateOpenSchemaStringRefCondition(IDbCommand com, LayoutFilter f, AdoNetOSAppender app, string filterMode, string key)
        {
            long keyID = app.GetKeyIDFromKey(key, com.Transaction);
            if (keyID < 1)
            {
                return "";
            }

            bool useSimpleString = false;
            bool useRegexString = false;
            IDbDataParameter FilterParameter = com.CreateParameter();

            int paramCount = com.Parameters.Count + 1;
            FilterParameter.ParameterName = "@updateParam" + paramCount;
            FilterParameter.DbType = System.Data.DbType.Int64;
            FilterParameter.SourceColumn = "ValueID";

            List<long> valueIDs = null;
            if (f.StringToMatch != null)
            {
                // The looked-up value ID is bound as an Int64 parameter against the ValueID
                // column.
                long valueID = app.GetValueIDFromString(f.StringToMatch, com.Transaction);
                FilterParameter.Value = valueID;
                useSimpleString = true;
            }
            else if (f.RegexToMatch != null)
            {
                // A regex resolves to a list of matching value IDs, which are inlined instead of
                // bound.
                valueIDs = app.GetValueIDsFromString(new Regex(f.RegexToMatch), com.Transaction);
                useRegexString = true;
            }
            if (useSimpleString)
            {

                com.Parameters.Add(FilterParameter);
                return "([KeyID] = " + keyID + ") AND (" + FilterParameter.SourceColumn + " = " + FilterParameter.ParameterName + ")";
            }
            else if (useRegexString && valueIDs != null)
            {
                string arrayString = CreateSqlArrayFromList(valueIDs);
                return "([KeyID] = " + keyID + ") AND (" + FilterParameter.SourceColumn + " IN (" + arrayString + "))";
            }
            return "";
        }

        /// <summary>
        /// Same structure as CreateOpenSchemaCondition, but the parameter is typed DateTime for
        /// values kept in the time table.
        /// </summary>
        private static string CreateOpenSchemaTimeCondition(IDbCommand com, LayoutFilter f, AdoNetOSAppender app, string filterMode, string key)
        {
            long keyID = 0;
            keyID = app.GetKeyIDFromKey(key, com.Transaction);
            if (keyID < 1)
            {

                return "";
            }

            bool useSimpleString = false;
            bool useRegexString = false;
            IDbDataParameter FilterParameter = com.CreateParameter();

            int paramCount = com.Parameters.Count + 1;
            FilterParameter.ParameterName = "@updateParam" + paramCount;
            FilterParameter.DbType = System.Data.DbType.DateTime;
            FilterParameter.SourceColumn = "Value";

            if (f.StringToMatch != null)
            {
                FilterParameter.Value = f.StringToMatch;
                useSimpleString = true;
            }
            else if (f.RegexToMatch != null)
            {
                useRegexString = true;
                FilterParameter.Value = f.RegexToMatch;
            }
            if (useSimpleString)
            {

                com.Parameters.Add(FilterParameter);
                return "([KeyID] = " + keyID + ") AND (" + FilterParameter.SourceColumn + " = " + FilterParameter.ParameterName + ")";
            }
            else if (useRegexString)
            {
                com.Parameters.Add(FilterParameter);
                return "([KeyID] = " + keyID + ") AND (dbo.regexMatch(" + FilterParameter.ParameterName + ", " + FilterParameter.SourceColumn + ") = 1)";
            }
            return "";
        }
        /// <summary>
        /// Joins the IDs with commas into a literal list for an SQL IN clause.
        /// </summary>
        private static string CreateSqlArrayFromList(System.Collections.IEnumerable IDs)
        {
            try
            {
                string arrayString = null;
                foreach (var id in IDs)
                {
                    arrayString += id + ",";
                }
                // Removes the trailing comma. An empty sequence leaves arrayString null, so
                // Substring throws and the catch returns null.
                arrayString = arrayString.Substring(0, arrayString.Length - 1);
                return arrayString;
            }
            catch (Exception)
            {
                return null;
            }



        }

        #endregion

    }
}
