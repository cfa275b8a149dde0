/*
 * Passes a message to LogLog.Debug only on the first Debug call of each instance and silently
 * drops every later call; both overloads consume the same one-time flag through IsEnabled.
 */
using System;

namespace log4net.Util
{
    public class OnlyOnceDebugHandler
    {
        private bool m_firstTime = true;

        public OnlyOnceDebugHandler()
        {
        }

        public void Debug(string message, Exception e)
        {
            if (IsEnabled)
            {
                LogLog.Debug(message, e);
            }
        }

        public void Debug(string message)
        {
            if (IsEnabled)
            {
                LogLog.Debug(message);
            }
        }

        // Only the first call is let through
        private bool IsEnabled
        {
            get
            {
                if (m_firstTime)
                {
                    // Reading the getter clears the flag, so checking it uses up the single pass
                    // and nothing sets it back.
                    m_firstTime = false;
                    return true;
                }
                return false;
            }
        }
    }
}
