/*
 * Wraps log4net's ThreadContext.Properties so that every key is upper-cased before reading,
 * writing or removing, which makes keys case-insensitive for callers of this class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net.Core;
using log4net.Util;
using log4net.Layout;
using log4net.Appender;

#region Thread Context Properties
namespace log4net.Util
{
    /// <summary>
    /// Thread context properties whose keys are stored in upper case.
    /// </summary>
    public sealed class FentavanThreadContextProperties
    {
        internal FentavanThreadContextProperties()
        {
        }

        public object this[string key]
        {
            // Keys differing only in case, such as "user" and "User", both map to "USER"; a null
            // key throws from ToUpper.
            get { return ThreadContext.Properties[key.ToUpper()]; }
            set { ThreadContext.Properties[key.ToUpper()] = value; }
        }

        public void Remove(string key)
        {
            ThreadContext.Properties.Remove(key.ToUpper());
        }

        public void Clear()
        {
            // No key conversion applies here, so this removes every thread property, including
            // ones set directly on ThreadContext.
            ThreadContext.Properties.Clear();
        }
    }
}
#endregion
