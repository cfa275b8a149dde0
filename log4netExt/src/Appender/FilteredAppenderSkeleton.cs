using log4net.Appender;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using log4net.Util;
using log4net.Util.TypeConverters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace log4net.Appender {
  /// <summary>
  /// Encapsulates filters.
  /// </summary>
  public abstract class FilteredAppenderSkeleton : BufferingAppenderSkeleton {
    #region protected members

    /// <summary>
    /// Each filter chain is a singly linked list kept through a head and a tail, so additions take
    /// constant time and keep their order.
    /// </summary>
    protected Filter.FentavanPropertyFilter m_propertyHeadFilter;
    protected Filter.FentavanPropertyFilter m_propertyTailFilter;
    protected Filter.FentavanMessageFilter m_messageHeadFilter;
    protected Filter.FentavanMessageFilter m_messageTailFilter;
    protected Filter.FentavanBlacklist m_openSchemaBlacklist;
    protected Filter.FentavanBlacklist m_blacklist;

    #endregion protected members

    #region Override implementation of AppenderSkeleton

    /// <summary>
    /// Checks the message blacklist and the message filters before
    /// delegating the event to the base Append method.
    /// </summary>
    /// <param name="loggingEvent">The event to log.</param>
    protected override void Append(LoggingEvent loggingEvent) {
      // verify the black-list
      if (!MessageBlacklistedOrFiltered(loggingEvent)) {
        // Apply the message filter and blacklist, request the Append method
        base.Append(loggingEvent);
      }
    }

    #endregion Override implementation of AppenderSkeleton

    #region Public Properties

    /// <summary>
    /// Holds the collection of none desired Filter
    /// </summary>
    public Filter.FentavanBlacklist MessageBlacklist {
      get { return m_blacklist; }
      set { m_blacklist = value; }
    }

    /// <summary>
    /// Holds the collection of none desired Filter
    /// </summary>
    public Filter.FentavanBlacklist PropertyBlacklist {
      get { return m_openSchemaBlacklist; }
      set { m_openSchemaBlacklist = value; }
    }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Adds a <see cref="IFentavanFilter" /> to the chain of filters for this appender. The
    /// filter must have a valid Key name. Otherwise throws an exception.
    /// </summary>
    /// <param name="filter">The <see cref="IFentavanFilter" /> to add to the chain.</param>
    /// <remarks>
    /// <para>
    /// The filters are evaluated in the order in which they are added to the chain,
    /// that is, the filter added first will be the first filter to be evaluated.
    /// </para>
    /// </remarks>
    public virtual void AddPropertyFilter(Filter.FentavanPropertyFilter filter) {
      // A property filter needs a key, because filtering removes the property with that key.
      if (filter == null) {
        throw new ArgumentNullException("filter param must not be null");
      }
      if (filter.Key == null) {
        throw new ArgumentNullException("filter key must not be null");
      }

      // The first filter becomes both head and tail. Later filters are linked behind the tail.
      if (m_propertyHeadFilter == null) {
        m_propertyHeadFilter = m_propertyTailFilter = filter;
      } else {
        m_propertyTailFilter.Next = filter;
        m_propertyTailFilter = filter;
      }
    }

    /// <summary>
    /// Message filters need no key. They judge the whole event.
    /// </summary>
    public virtual void AddMessageFilter(Filter.FentavanMessageFilter filter) {
      if (filter == null) {
        throw new ArgumentNullException("filter param must not be null");
      }

      if (m_messageHeadFilter == null) {
        m_messageHeadFilter = m_messageTailFilter = filter;
      } else {
        m_messageTailFilter.Next = filter;
        m_messageTailFilter = filter;
      }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Returns true when any filter in the chain gives something other than Deny. Returns false
    /// only when every filter denies, and true for an empty chain.
    /// </summary>
    private bool DecideMessageFilter(LoggingEvent e) {
      bool retVal = true;

      if (m_messageHeadFilter != null) {

        // loop through the filters in the chain
        Filter.IFentavanFilter current = m_messageHeadFilter;
        while (current != null) {
          switch (current.NestedFilter.Decide(e)) {
            case Filter.FilterDecision.Deny:
              // filter says don't log
              retVal = false;
              break;

            // Neutral counts the same as Accept and ends the walk at once.
            default:
              return true;
          }
          current = current.Next;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Works on a clone, so the caller's event keeps all of its properties. Without any property
    /// filter or blacklist the original is returned unchanged.
    /// </summary>
    protected virtual LoggingEvent RemoveBlacklistedOrFilteredProperties(LoggingEvent e) {
      if ((m_propertyHeadFilter == null) && (PropertyBlacklist == null)) {
        return e;
      }
      var loggingEvent = HelperFunctions.Clone(e, Fix);

      // If cloning fails, the result is null and the event is not logged.
      if (loggingEvent == null)
        return null;

      if (m_propertyHeadFilter != null) {
        RemoveFilteredProperties(loggingEvent);
      }

      if (PropertyBlacklist != null) {
        var eventProperties = loggingEvent.GetProperties();
        var eventPropeKeys = eventProperties.GetKeys();
        PropertiesDictionary fullEventProps = null;
        ReadOnlyCollection<string> blacklistKeys = PropertyBlacklist.Properties;
        bool removeProp = false;

        // there are more event properties, so we do not have to call contains where we do not have to
        if (eventPropeKeys.Count() > blacklistKeys.Count()) {
          //either we do now know if those will occur in _usere defined objectvariables and in 'HOH' objects and so on
          if (PropertyBlacklist.Inverted) {
            // In inverted mode the blacklist acts as a whitelist. All properties are copied aside
            // and cleared, then the internal properties and the listed keys are put back.
            fullEventProps = new PropertiesDictionary(loggingEvent.GetProperties());
            loggingEvent.Properties.Clear();

            // but, we know that the Internal defined will occur in the event log.
            foreach (string intkey in FentavanVariables.InternalDefinedProperties) {
              if (fullEventProps.Contains(intkey)) {
                loggingEvent.Properties[intkey] = fullEventProps[intkey];
              }
            }
          }

          foreach (string blkey in blacklistKeys) {
            // all except the two note above
            if (eventPropeKeys.Contains(blkey)) {
              removeProp = PropertyBlacklist.Inverted;

              if (!PropertyBlacklist.Inverted && eventPropeKeys.Contains(blkey)) {
                // In normal mode, internal properties are never removed, even when blacklisted.
                // The comparison uses the upper-case key.
                if (!FentavanVariables.InternalDefinedProperties.Contains(blkey.ToUpper())) {
                  removeProp = true;
                }
              } else if (PropertyBlacklist.Inverted && eventPropeKeys.Contains(blkey)) {
                removeProp = false;
                loggingEvent.Properties[blkey] = fullEventProps[blkey];
              }

              if (removeProp && !PropertyBlacklist.Inverted && loggingEvent.Properties.Contains(blkey)) {
                loggingEvent.Properties.Remove(blkey);
              }
            }
          }
        } else {
          // event properties ar fewer, so contains should check slower less
          foreach (var evKey in eventPropeKeys) {
            if (blacklistKeys.Contains(evKey)) {
              removeProp = PropertyBlacklist.Inverted;

              if (!PropertyBlacklist.Inverted && blacklistKeys.Contains(evKey)) {
                removeProp = true;
              } else if (PropertyBlacklist.Inverted && blacklistKeys.Contains(evKey)) {
                removeProp = false;
              }

              if (removeProp && loggingEvent.Properties.Contains(evKey)) {
                loggingEvent.Properties.Remove(evKey);
              }
            }
          }
        }

        eventPropeKeys = null;
        fullEventProps = null;
      }

      return loggingEvent;
    }

    private void RemoveFilteredProperties(LoggingEvent e) {
      if (m_propertyHeadFilter != null) {
        string[] kk = e.GetProperties().GetKeys();

        // loop through the filters in the chain
        Filter.IFentavanFilter pp = m_propertyHeadFilter;
        while (pp != null) {
          string prKey = null;
          Filter.FentavanPropertyFilter filter = pp as Filter.FentavanPropertyFilter;
          if (filter != null) {
            prKey = filter.Key;
          }

          if (prKey != null && kk.Contains(prKey) && pp.NestedFilter.Decide(e) == FilterDecision.Deny && e.Properties.Contains(prKey) == true) {
            e.Properties.Remove(prKey);
          }
          pp = pp.Next;
        }
        kk = null;
      }
    }

    /// <summary>
    /// An event is dropped when the blacklist matches it or when the message filter chain denies
    /// it. Blacklist matching looks only at property keys.
    /// </summary>
    protected virtual bool MessageBlacklistedOrFiltered(LoggingEvent e) {
      bool retVal = false;
      bool retBlac = false;

      if (MessageBlacklist != null) {
        var messagesPropertyKeys = e.Properties.GetKeys();
        ReadOnlyCollection<string> blacklistKeys = MessageBlacklist.Properties;

        // Normal mode drops the event if any key is listed. Inverted mode drops it unless some key
        // is listed. An empty key set leaves the result false.
        if (messagesPropertyKeys.Count() > blacklistKeys.Count()) {
          foreach (string blkey in blacklistKeys) {
            retVal = MessageBlacklist.Inverted;

            if (!MessageBlacklist.Inverted && messagesPropertyKeys.Contains(blkey)) {
              retVal = true;
              break;
            }else if (MessageBlacklist.Inverted && messagesPropertyKeys.Contains(blkey)) {
              retVal = false;
              break;
            }
          }
        } else {
          foreach (var evKey in messagesPropertyKeys) {
            retVal = MessageBlacklist.Inverted;

            if (!MessageBlacklist.Inverted && blacklistKeys.Contains(evKey)) {
              retVal = true;
              break;
            } else if (MessageBlacklist.Inverted && blacklistKeys.Contains(evKey)) {
              retVal = false;
              break;
            }
          }
        }
      }

      // The filter chain runs only when the blacklist did not already drop the event.
      if (!retVal && m_messageHeadFilter != null && !DecideMessageFilter(e)) {
        retBlac = true;
      }

      return (retVal || retBlac);

    }

    #endregion
  }
}
