/*
 * Collects source values keyed by event timestamp and writes them into a property of target
 * events. Correlate sends source-matching events to GetUpdateValue, which stores values in the
 * sorted CorrelationValues list. It sends target-matching events to Write, which takes the value
 * from GetNewValue and applies it by the correlation mode, then records the newest target
 * timestamp written. GetUpdateRule builds a TimeBasedUpdate bounded by the next stored timestamp.
 * UpdateNecessary is raised when a source value arrives older than an already written target
 * event.
 */
namespace log4net.Appender.CorrelationAppender
{
    #region Using Directives

    using System;

    using log4net.Core;
    using log4net.Layout;
    using log4net.Update;
    #endregion

    internal class TimeBasedCorrelation : CorrelationSkeleton
    {
        /// <summary>
        /// Newest timestamp of any written target event; DateTime.MinValue until the first write.
        /// </summary>
        private DateTime m_latestWriteDateTime;

        /// <summary>
        /// Value of the stored entry with the greatest timestamp.
        /// </summary>
        private object m_ultimateSourceValue;

        public override void Correlate(LoggingEvent loggingEvent)
        {
            var targetName = loggingEvent.LoggerName;
            var auftragId = (string)loggingEvent.Properties["Auftrag2"];
            

            // The source side runs first, so an event matching both sides can pick up its own
            // value.
            if (this.Source.PreCorrelateCheck() && this.Source.CorrelateEvent(loggingEvent))
            {
                this.GetUpdateValue(loggingEvent);
            }

            if (this.Target.PreCorrelateCheck() && this.Target.CorrelateEvent(loggingEvent))
            {
                this.Write(loggingEvent);
                DateTime evDate = loggingEvent.TimeStamp;
                // Updated only after Write, so GetNewValue inside Write still compares against the
                // previous newest write.
                if (m_latestWriteDateTime < evDate)
                {
                    m_latestWriteDateTime = evDate;
                }
            }
        }

        public override IUpdate GetUpdateRule(LoggingEvent loggingEvent, IAppenderUpdatable app)
        {
            lock(this)
            {
                DateTime nextDate;
                // IndexOfKey gives -1 for an unknown timestamp, which makes the first stored key
                // the bound. Example: keys 10:00 and 10:05 with an event at 10:00 give 10:05; an
                // event at 10:05 has no later key and gets the latest write time.
                int index = this.CorrelationValues.IndexOfKey(loggingEvent.TimeStamp);
                if (this.CorrelationValues.Count > index + 1)
                {
                    nextDate = (DateTime)this.CorrelationValues.GetKey(index + 1);
                }
                else
                {
                    nextDate = m_latestWriteDateTime;
                }

                return new TimeBasedUpdate(nextDate, loggingEvent, app, this);
            }
        }



        protected override void GetUpdateValue(LoggingEvent loggingEvent)
        {
            lock (this)
            {
                // delete old entries for memory reasons
                while (this.CorrelationValues.Count > this.MaxCorrelationSourceValues)
                {
                    this.CorrelationValues.RemoveAt(0);
                }
                // Duplicate timestamps keep the first stored value.
                if (!this.CorrelationValues.ContainsKey(loggingEvent.TimeStamp))
                {
                    object value = this.Source.Layout.Format(loggingEvent);
                    DateTime stamp = loggingEvent.TimeStamp;

                    // A layout renders a null value as "(null)", so such values are not stored.
                    if (value != null && value.Equals("(null)") == false)
                    {
                        
                        if (loggingEvent.TimeStamp < m_latestWriteDateTime)
                        {
                            // Target events written after this timestamp may carry a value that
                            // this entry should replace.
                            UpdateNecessary = true;
                        }

                        this.CorrelationValues.Add(stamp, value);
                        // Only an entry that sorts last replaces the newest value; a late, older
                        // entry leaves it unchanged.
                        if (this.CorrelationValues.IndexOfKey(stamp) == this.CorrelationValues.Count - 1)
                        {
                            m_ultimateSourceValue = value;
                        }
                    }
                }
            }
        }

        public override void Write(LoggingEvent loggingEvent)
        {
            this.GetNewValue(loggingEvent);
            // A mode string the setter does not match leaves the field at its default, which is
            // ignore.
            switch ((int)this.CorrelationMode)
            {
                case (int)CorrelationModes.overwrite:
                    {
                        loggingEvent.Properties[this.Target.Property] =
                            this.GetNewValue(loggingEvent).ToString();
                        break;
                    }
                case (int)CorrelationModes.ignore:
                    {
                        if (loggingEvent.Properties[this.Target.Property] == null)
                        {
                            loggingEvent.Properties[this.Target.Property] =
                                this.GetNewValue(loggingEvent).ToString();
                        }
                        break;
                    }
                case (int)CorrelationModes.appendFirst:
                    {
                        // Example: new "A" and existing "B" give "A [B]"; with no existing value
                        // the result is "A []".
                        var newValue =
                            this.GetNewValue(loggingEvent).ToString()
                            + " [" + loggingEvent.Properties[this.Target.Property] + "]";
                        loggingEvent.Properties[this.Target.Property] = newValue;
                        break;
                    }
                case (int)CorrelationModes.appendLast:
                    {
                        // No separator is added: existing "B" and new "A" give "BA".
                        loggingEvent.Properties[this.Target.Property] =
                            loggingEvent.Properties[this.Target.Property]
                            + this.GetNewValue(loggingEvent).ToString();
                        break;
                    }
            }
        }

        public override object GetNewValue(LoggingEvent loggingEvent)
        {
            var targetProperty = this.Target.Property;
            const string undefinedValue = "undefined";
            DateTime evDate = loggingEvent.TimeStamp;
            // Events newer than every written target event get the newest stored value, whatever
            // their own timestamp.
            if (m_latestWriteDateTime < evDate)
            {

                if (m_ultimateSourceValue != null)
                {
                    return m_ultimateSourceValue;
                }
                return undefinedValue;
            }
            object value = null;
            // Scanning from the end finds the greatest key not after the event. Example: keys
            // 10:00 → X and 10:05 → Y; an event at 10:03 gets X, and one before 10:00 gets
            // "undefined".
            for (int i = this.CorrelationValues.Count - 1; i >= 0; i--)
            {
                DateTime key = (DateTime)this.CorrelationValues.GetKey(i);
                if (key <= loggingEvent.TimeStamp)
                {
                    value = this.CorrelationValues.GetByIndex(i);
                    if (value == null)
                    {
                        return undefinedValue;
                    }
                    break;
                }
            }

            if (value != null)
            {
                return value;
            }
            return undefinedValue;
        }
    }
}
