/*
 * Message is the framework-side model of a diagnostic message. Its two collections are created
 * lazily, and ToString dumps it as labelled lines. The static converters map it into
 * Contracts.Message, translating each enum through a switch that throws
 * ArgumentOutOfRangeException for any value it does not list. ConvertMessages applies
 * ConvertMessage to each item of a sequence.
 */
namespace MiveTra.Connectors.Framework.Diagnose
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;

    public class Message
    {
        /// <summary>
        /// The backing lists stay null until their getter is first read.
        /// </summary>
        private IList<Acknowledgment> _Acknowledgments;
        private IList<Parameter> _ParameterList;

        public string Id { get; set; }

        public string TextId { get; set; }

        public string ClassId { get; set; }

        public MessageClassCategory ClassCategory { get; set; }

        public MessageState State { get; set; }

        public ushort Priority { get; set; }

        public string SourceId { get; set; }

        public DateTime TimeLastActive { get; set; }

        public DateTime TimeLastInactive { get; set; }

        public DateTime TimeLastAcknowledged { get; set; }

        public string AcknowledgeGroupId { get; set; }

        public IList<Acknowledgment> Acknowledgments
        {
            get
            {
                // The ?? with assignment creates and stores the list on first read, so this getter
                // never returns null. Callers add to the returned list directly because there is
                // no setter.
                return this._Acknowledgments ?? (this._Acknowledgments = new List<Acknowledgment>());
            }
        }

        public IList<Parameter> ParameterList
        {
            get
            {
                return this._ParameterList ?? (this._ParameterList = new List<Parameter>());
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "Message");
            sb.AppendLine();
            if (this.Id != null)
            {
                sb.AppendFormat("Id: {0}", this.Id);
                sb.AppendLine();
            }

            if (this.TextId != null)
            {
                sb.AppendFormat("TextId: {0}", this.TextId);
                sb.AppendLine();
            }

            if (this.ClassId != null)
            {
                sb.AppendFormat("ClassId: {0}", this.ClassId);
                sb.AppendLine();
            }

            // ClassCategory and Priority are value types, so they are printed every time. A
            // NotActive state is left out of the dump.
            sb.AppendFormat("ClassCategory: {0}", this.ClassCategory);
            sb.AppendLine();
            if (this.State != MessageState.NotActive)
            {
                sb.AppendFormat("State: {0}", this.State);
                sb.AppendLine();
            }

            sb.AppendFormat("Priority: {0}", this.Priority);
            sb.AppendLine();
            if (this.SourceId != null)
            {
                sb.AppendFormat("SourceId: {0}", this.SourceId);
                sb.AppendLine();
            }

            // These AppendFormat calls pass no format provider, so dates are formatted with the
            // current culture. An unset date prints as DateTime.MinValue.
            sb.AppendFormat("TimeLastActive: {0}", this.TimeLastActive);
            sb.AppendLine();
            sb.AppendFormat("TimeLastInactive: {0}", this.TimeLastInactive);
            sb.AppendLine();
            sb.AppendFormat("TimeLastAcknowledged: {0}", this.TimeLastAcknowledged);
            sb.AppendLine();
            if (this.AcknowledgeGroupId != null)
            {
                sb.AppendFormat("AcknowledgeGroupId: {0}", this.AcknowledgeGroupId);
                sb.AppendLine();
            }

            // This check always passes because the getter creates the list. As a result, calling
            // ToString on a fresh Message allocates empty lists.
            if (this.Acknowledgments != null)
            {
                foreach (Acknowledgment item in this.Acknowledgments)
                {
                    sb.AppendFormat("Acknowledgment: {0}", item);
                    sb.AppendLine();
                }
            }

            if (this.ParameterList != null)
            {
                foreach (Parameter item in this.ParameterList)
                {
                    sb.AppendFormat("ParameterList: {0}", item);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Copies each field into the contract type. ClassCategory and State go through the switch
        /// converters, so an unlisted enum value makes the whole call throw. StateChanges is set to
        /// None in every case. Acknowledgments and ParameterList are read through their getters, so
        /// neither is null here.
        /// </summary>
        internal static Contracts.Message ConvertMessage(Message message)
        {
            return new Contracts.Message()
            {
                Id = message.Id,
                TextId = message.TextId,
                ClassId = message.ClassId,
                ClassCategory = ConvertMessageClassCategory(message.ClassCategory),
                State = ConvertMessageState(message.State),
                Priority = message.Priority,
                SourceId = message.SourceId,
                TimeLastActive = message.TimeLastActive,
                TimeLastInactive = message.TimeLastInactive,
                TimeLastAcknowledge = message.TimeLastAcknowledged,
                AcknowledgeGroupId = message.AcknowledgeGroupId,
                Acknowledgments = Acknowledgment.ConvertAcknowledgmentCollection(message.Acknowledgments),
                Parameters = Parameter.ConvertParameterCollection(message.ParameterList, true),
                StateChanges = Contracts.MessageStateChanges.None
            };
        }

        /// <summary>
        /// Converts the messages in order into a new list. A null argument throws at the foreach.
        /// One failing element aborts the call, and no partial list is returned.
        /// </summary>
        internal static List<Contracts.Message> ConvertMessages(IEnumerable<Message> messages)
        {
            var result = new List<Contracts.Message>();
            foreach (Message item in messages)
            {
                result.Add(ConvertMessage(item));
            }

            return result;
        }

        /// <summary>
        /// Maps each value by name. Any value not listed here, such as an integer cast to the enum,
        /// throws ArgumentOutOfRangeException naming the parameter.
        /// </summary>
        internal static Contracts.MessageClassCategory ConvertMessageClassCategory(MessageClassCategory messageClassCategory)
        {
            switch (messageClassCategory)
            {
                case MessageClassCategory.Error:
                    return Contracts.MessageClassCategory.Error;
                case MessageClassCategory.Info:
                    return Contracts.MessageClassCategory.Info;
                case MessageClassCategory.Maintenance:
                    return Contracts.MessageClassCategory.Maintenance;
                case MessageClassCategory.Mda:
                    return Contracts.MessageClassCategory.Mda;
                case MessageClassCategory.UserInstruction:
                    return Contracts.MessageClassCategory.UserInstruction;
                case MessageClassCategory.Warning:
                    return Contracts.MessageClassCategory.Warning;
                default:
                    throw new System.ArgumentOutOfRangeException("messageClassCategory");
            }
        }

        /// <summary>
        /// Maps a single state to the contract's combinable flags. For example,
        /// ActiveUnacknowledged becomes Active | Unacknowledged, ActiveAcknowledged becomes Active
        /// with no Unacknowledged bit, and NotActive becomes None.
        /// </summary>
        internal static Contracts.MessageStates ConvertMessageState(MessageState messageState)
        {
            switch (messageState)
            {
                case MessageState.ActiveAcknowledged:
                    return Contracts.MessageStates.Active;
                case MessageState.ActiveUnacknowledged:
                    return Contracts.MessageStates.Active | Contracts.MessageStates.Unacknowledged;
                case MessageState.Unacknowledged:
                    return Contracts.MessageStates.Unacknowledged;
                case MessageState.NotActive:
                    return Contracts.MessageStates.None;
                default:
                    throw new System.ArgumentOutOfRangeException("messageState");
            }
        }
    }
}
