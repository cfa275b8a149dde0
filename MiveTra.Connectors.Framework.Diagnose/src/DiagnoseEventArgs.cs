/*
 * Event argument types that carry a request to a handler and bring its answer back. The values
 * from the constructor have private setters, so handlers can only read them. The result members
 * have public setters, so the handler fills them in. Most constructors are internal, so only this
 * assembly creates these instances.
 */
namespace MiveTra.Connectors.Framework.Diagnose
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    public class GetLocalizedTextEventArgs : EventArgs
    {
        /// <summary>
        /// The locale, type and text ids are fixed at construction. LocalizedText is the only
        /// settable member and stays null until a handler assigns it.
        /// </summary>
        internal GetLocalizedTextEventArgs(string locale, LocalizedType typeToTranslate, IEnumerable<string> textIds)
        {
            this.Locale = locale;
            this.TypeToTranslate = typeToTranslate;
            this.TextIds = textIds;
        }

        public string Locale { get; private set; }

        public LocalizedType TypeToTranslate { get; private set; }

        public IEnumerable<string> TextIds { get; private set; }

        public IEnumerable<string> LocalizedText { get; set; }
    }

    public class AcknowledgmentSelectedEventArgs : EventArgs
    {
        internal AcknowledgmentSelectedEventArgs(IEnumerable<string> messageIds, string acknowledgmentId)
        {
            this.MessageIds = messageIds;
            this.AcknowledgmentId = acknowledgmentId;
        }

        public IEnumerable<string> MessageIds { get; private set; }

        public string AcknowledgmentId { get; private set; }
    }

    public class GetAdditionalParametersEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor takes a concrete List but exposes it as IList with a private setter.
        /// Handlers therefore add to the same list instance the caller passed in; they cannot swap
        /// in a new one.
        /// </summary>
        internal GetAdditionalParametersEventArgs(string messageId, List<Parameter> parameters)
        {
            this.MessageId = messageId;
            this.Parameters = parameters;
        }

        public string MessageId { get; private set; }

        public IList<Parameter> Parameters { get; private set; }
    }

    public class ModifyAdditionalParametersEventArgs : EventArgs
    {
        internal ModifyAdditionalParametersEventArgs(string messageId, IEnumerable<Parameter> parameters)
        {
            this.MessageId = messageId;
            this.Parameters = parameters;
        }

        public string MessageId { get; private set; }

        public IEnumerable<Parameter> Parameters { get; private set; }

        /// <summary>
        /// This is the only publicly settable member. The handler's per-parameter outcome goes here
        /// and stays null until assigned.
        /// </summary>
        public IEnumerable<bool> ModifiesSuccessfully { get; set; }
    }

    /// <summary>
    /// There is no constructor and no request data. The handler only supplies SourceClasses.
    /// </summary>
    public class GetSourceClassesEventArgs : EventArgs
    {
        public IEnumerable<SourceClass> SourceClasses { get; set; }
    }

    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
    public class GetSourcesEventArgs : EventArgs
    {
        public IEnumerable<Source> Sources { get; set; }
    }

    public class CausesEventArgs : EventArgs
    {
        internal CausesEventArgs(CauseModifier modifier, string locale, IEnumerable<string> messageIds, IEnumerable<Cause> causeCollection)
        {
            this.Modifier = modifier;
            this.Locale = locale;
            this.MessageIds = messageIds;
            this.CauseCollection = causeCollection;
        }

        public CauseModifier Modifier { get; private set; }

        public string Locale { get; private set; }

        public IEnumerable<string> MessageIds { get; private set; }

        /// <summary>
        /// CauseCollection is both a constructor input and publicly settable, so a handler may
        /// replace the supplied causes. Modifier, Locale and MessageIds stay fixed.
        /// </summary>
        public IEnumerable<Cause> CauseCollection { get; set; }
    }

    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
    public class GetMessageClassesEventArgs : EventArgs
    {
        /// <summary>
        /// The initial classes are passed in, but the property is publicly settable, so a handler
        /// may replace the whole sequence.
        /// </summary>
        internal GetMessageClassesEventArgs(IEnumerable<MessageClass> messageClasses)
        {
            this.MessageClasses = messageClasses;
        }

        public IEnumerable<MessageClass> MessageClasses { get; set; }
    }

    public class ReadJournalEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor values define the query: the locale, the start and end times, the batch
        /// size and the filter. Handle, Messages and LocalizedText are left for the handler. Handle
        /// is 0 until set.
        /// </summary>
        internal ReadJournalEventArgs(string locale, DateTime startDateTime, DateTime endDateTime, int batchSize, string filter)
        {
            this.Locale = locale;
            this.StartDateTime = startDateTime;
            this.EndDateTime = endDateTime;
            this.BatchSize = batchSize;
            this.Filter = filter;
        }

        public string Locale { get; private set; }

        public DateTime StartDateTime { get; private set; }

        public DateTime EndDateTime { get; private set; }

        public int BatchSize { get; private set; }

        public string Filter { get; private set; }

        public int Handle { get; set; }

        public IEnumerable<Message> Messages { get; set; }

        public IEnumerable<string> LocalizedText { get; set; }
    }

    public class ReadJournalNextEventArgs : EventArgs
    {
        /// <summary>
        /// Only the int handle is carried in, matching the type of ReadJournalEventArgs.Handle. The
        /// handler sets Messages and LocalizedText for the next batch.
        /// </summary>
        internal ReadJournalNextEventArgs(int handle)
        {
            this.Handle = handle;
        }

        public int Handle { get; private set; }

        public IEnumerable<Message> Messages { get; set; }

        public IEnumerable<string> LocalizedText { get; set; }
    }

    public class ReadJournalCloseEventArgs : EventArgs
    {
        /// <summary>
        /// Carries only the handle and has no result members.
        /// </summary>
        internal ReadJournalCloseEventArgs(int handle)
        {
            this.Handle = handle;
        }

        public int Handle { get; private set; }
    }
}
