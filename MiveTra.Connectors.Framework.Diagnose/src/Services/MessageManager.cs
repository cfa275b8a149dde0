using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using MiveTra.Connectors.Framework.Diagnose.Contracts;
using System.ServiceModel;

namespace MiveTra.Connectors.Framework.Diagnose.Services
{
    /// <summary>
    /// Keeps the active diagnose messages as MessagePackets, merges incoming updates into them, and
    /// raises ChangedDiagnoseMessages with the packets a call touched.
    /// </summary>
    internal class MessageManager: IDisposable
    {
        private TranslatorCache _TranslatorCache;
        private bool _UseFentavanThreeLetter;
        private Host _Host;
        private readonly object _SyncInit = new object();
        /// <summary>
        /// Guards _DiagnoseMessages only. _SyncInit is used only by InitManager.
        /// </summary>
        private readonly object _SyncMessages = new object();
        private readonly DiagnoseServer _ServerInstance;

        #region Constructor
        internal MessageManager(DiagnoseServer serverInstance)
        {
            _ServerInstance = serverInstance;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Returns the current DiagnoseServer Instance
        /// </summary>
        public DiagnoseServer ServerInstance
        {
            get
            {
                return _ServerInstance;
            }
        }

        /// <summary>
        /// The address of the running host, or null when the server is stopped.
        /// </summary>
        internal Uri BaseAddress
        {
            get
            {
                var host = _Host;
                return host == null ? null : host.BaseAddress;
            }
        }

        /// <summary>
        /// All Sources which are available.
        /// </summary>
        public IEnumerable<Source> Sources { get; private set; }

        /// <summary>
        /// All SourceClasses which are available.
        /// </summary>
        public IEnumerable<SourceClass> SourceClasses { get; private set; }

        /// <summary>
        /// All current DiagnoseMessages
        /// </summary>
        /// <remarks>An enumeration does not work correct when the collection is modified. At the moment we only modify the whoe collection 
        /// in 
        /// <see cref="ChangeDiagnoseStates"/>,
        /// <see cref="ResetDiagnoseCategory"/>,
        /// <see cref="AddDiagnoseMessages"/> instead of removing or adding just one item.
        /// Reading here makes a copy of the list in a lock(SyncMessages) so the List can be readed without problems 
        /// </remarks>
        public List<MessagePacket> DiagnoseMessages
        {
            get
            {
                List<MessagePacket> messages;
                lock (_SyncMessages)
                {
                    // The copy is taken under the lock, so callers can enumerate it while other
                    // threads add or remove packets. The packets inside are shared, not copied.
                    messages = _DiagnoseMessages.ToList();
                }
                return messages;
            }
        }

        #endregion Properties

        #region Internal Methods

        internal void InitManager(string appName, string instanceId, bool useFentavanThreeLetter)
        {
            lock (_SyncInit)
            {
                // A second InitManager call throws while a host is running. After StopServer has
                // set _Host to null, InitManager can run again.
                if (_Host == null)
                {
                    _UseFentavanThreeLetter = useFentavanThreeLetter;

                    // This runs before _TranslatorCache exists. It only fires
                    // ChangedDiagnoseMessages and never translates.
                    ResetAll();

                    //Cache the available Sources and SourceClasses, which can be retrieved by the Clients
                    Sources = _ServerInstance.OnGetSources();
                    // Sources and SourceClasses are read once here. Later changes on the server
                    // are not seen until the next InitManager call.
                    SourceClasses = _ServerInstance.OnGetSourceClasses();

                    _Host = new Host();
                    _Host.Start(this, appName, instanceId);
                    _TranslatorCache = new TranslatorCache(_ServerInstance, this);
                }
                else
                {
                    throw new ArgumentException("You can create only one instance of this Server");
                }
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        internal void StopServer()
        {
            if (_Host != null)
            {
                _Host.Close();
                _Host = null;
            }
        }

        /// <summary>
        /// Compares both states and determines which state has changed
        /// </summary>
        /// <param name="oldState">
        /// The old state.
        /// </param>
        /// <param name="newState">
        /// The new state.
        /// </param>
        /// <returns>
        /// The changed flag(s) as <see cref="MessageStateChanges"/>
        /// </returns>
        private static MessageStateChanges MessageStateToMessageStateChanges(MessageStates oldState,
                                                                             MessageStates newState)
        {
            // Only the Active and Acknowledge bits are compared, and other differing bits give
            // None. For example, old Active|Acknowledge and new Active gives Acknowledge, and
            // equal states give None.
            MessageStateChanges changes = MessageStateChanges.None;
            if (oldState != newState)
            {
                if ((oldState & MessageStates.Active) != (newState & MessageStates.Active))
                {
                    changes |= MessageStateChanges.Active;
                }
                if ((oldState & MessageStates.Acknowledge) != (newState & MessageStates.Acknowledge))
                {
                    changes |= MessageStateChanges.Acknowledge;
                }
            }
            return changes;
        }

        /// <summary>
        /// Gets the host culture abbreviation which is used by the DiagnoseClient
        /// </summary>
        /// <param name="language">
        /// The language as read from the MessageFile
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        internal string GetHostCultureAbbreviation(string language)
        {
            if (_UseFentavanThreeLetter)
            {
                return Base.LanguageConverter.CultureInfoToFentavanThreeLetters(language);
            }
            return language;
        }

        /// <summary>
        /// Adds the diagnose message.
        /// </summary>
        /// <param name="message">The message.</param>
        internal void AddDiagnoseMessage(Message message)
        {
            List<Message> messages = new List<Message> { message };
            AddDiagnoseMessages(messages);
        }

        /// <summary>
        /// Every read and write of this list in this class happens under _SyncMessages. The field
        /// is mutated in place and never reassigned.
        /// </summary>
        private List<MessagePacket> _DiagnoseMessages = new List<MessagePacket>();

        /// <summary>
        /// Adds the diagnose messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        internal void AddDiagnoseMessages(IEnumerable<Message> messages)
        {
            List<MessagePacket> messagesChanged = new List<MessagePacket>();
            lock (_SyncMessages)
            {
                MessagePacket messagePacket;
                foreach (Message message in messages)
                {
                    // Ids match ordinally, so case matters. If the same id occurs twice in one
                    // batch, the second entry updates the packet the first one added, and that
                    // packet is listed twice in messagesChanged.
                    messagePacket=_DiagnoseMessages.FirstOrDefault(m => string.CompareOrdinal(m.NativeMessage.Id, message.Id) == 0);

                    if (messagePacket == null)
                    {
                        // A new packet is flagged Active whatever its State is. If that State is
                        // NotActive, RemoveNotActiveMessages drops it in this same call, but it is
                        // still reported to listeners.
                        messagePacket = new MessagePacket { NativeMessage = message, StateChanges = MessageStateChanges.Active };
                        _DiagnoseMessages.Add(messagePacket);
                        messagesChanged.Add(messagePacket);
                    }
                    else
                    {
                        // A known id is reported even when no field differs.
                        messagesChanged.Add(messagePacket);

                        if (string.CompareOrdinal(messagePacket.NativeMessage.TextId, message.TextId) != 0)
                        {
                            messagePacket.StateChanges |= MessageStateChanges.Text;
                            messagePacket.NativeMessage.TextId = message.TextId;
                        }
                        if (messagePacket.NativeMessage.Priority != message.Priority)
                        {
                            messagePacket.StateChanges |= MessageStateChanges.Priority;
                            messagePacket.NativeMessage.Priority = message.Priority;
                        }
                        if (messagePacket.NativeMessage.State != message.State)
                        {
                            // Flags are OR'd onto any pending StateChanges here.
                            // ChangeDiagnoseStates replaces them instead.
                            messagePacket.StateChanges |=
                                MessageStateToMessageStateChanges(Message.ConvertMessageState(messagePacket.NativeMessage.State), Message.ConvertMessageState(message.State));
                            messagePacket.NativeMessage.State = message.State;
                        }
                        // The timestamps are always taken over and never set a change flag.
                        messagePacket.NativeMessage.TimeLastActive = message.TimeLastActive;
                        messagePacket.NativeMessage.TimeLastInactive = message.TimeLastInactive;
                        messagePacket.NativeMessage.TimeLastAcknowledged = message.TimeLastAcknowledged;

                        //parameters changed??
                        bool changed = false;
                        // Parameters are compared pairwise by position using !=. A reordered list
                        // with the same values counts as a change.
                        if (messagePacket.NativeMessage.ParameterList.Count != message.ParameterList.Count)
                        {
                            changed = true;
                        }
                        else
                        {
                            for (int i = 0; i < messagePacket.NativeMessage.ParameterList.Count; i++)
                            {
                                if (messagePacket.NativeMessage.ParameterList[i].ValueParameter !=
                                    message.ParameterList[i].ValueParameter)
                                {
                                    changed = true;
                                    break;
                                }
                            }
                        }
                        if (changed)
                        {
                            //remove all
                            messagePacket.NativeMessage.ParameterList.Clear();
                            //add the new one
                            foreach (Parameter parameter in message.ParameterList)
                            {
                                // The packet keeps its own list instance, refilled with the
                                // incoming Parameter objects.
                                messagePacket.NativeMessage.ParameterList.Add(parameter);
                            }
                            //mark the state change
                            messagePacket.StateChanges |= MessageStateChanges.Parameter;
                        }
                    }
                }
                // This must run inside the lock, before the event, so NotActive packets have left
                // the list by the time listeners read DiagnoseMessages.
                RemoveNotActiveMessages();
            }
            // Raised after the lock is released, so other threads are not blocked while listeners
            // run. It fires even when the input was empty.
            OnChangedDiagnoseMessages(messagesChanged);
        }

        /// <summary>
        /// Changes the state of the Message which matches the given id
        /// </summary>
        /// <param name="messageId">The id of the message to change</param>
        /// <param name="newState"></param>
        internal void ChangeDiagnoseState(string messageId, MessageState newState)
        {
            ChangeDiagnoseStates(new[] { messageId }, new[] { newState });
        }

        /// <summary>
        /// Changes the states of the Messages which match the given ids
        /// </summary>
        /// <param name="messageIds">The ids of the messages to change</param>
        /// <param name="newStates"></param>
        internal void ChangeDiagnoseStates(string[] messageIds, MessageState[] newStates)
        {
            // A null id array does nothing and raises no event.
            if (messageIds != null)
            {
                List<MessagePacket> messages = new List<MessagePacket>();
                lock (_SyncMessages)
                {
                    MessagePacket message;
                    // newStates is indexed in parallel with messageIds. It needs an entry at every
                    // index whose id matches a message.
                    for (int index = 0; index < messageIds.Length; index++)
                    {
                        message =
                            _DiagnoseMessages.FirstOrDefault(m => string.CompareOrdinal(m.NativeMessage.Id, messageIds[index]) == 0);

                        if (message != null)
                        {
                            // When the state is unchanged, the packet keeps its pending flags and
                            // is not reported.
                            if (newStates[index] != message.NativeMessage.State)
                            {
                                MessageStates newState = Message.ConvertMessageState(newStates[index]);

                                message.StateChanges = MessageStateToMessageStateChanges(Message.ConvertMessageState(message.NativeMessage.State), newState);
                                message.NativeMessage.State = newStates[index];
                                messages.Add(message);
                            }
                        }
                    }
                    RemoveNotActiveMessages();
                }
                // Unlike the other change methods, this raises the event only when at least one
                // state really changed.
                if (messages.Count > 0)
                {
                    OnChangedDiagnoseMessages(messages);
                }
            }
        }

        /// <summary>
        /// Resets the diagnose of the Message which matched to the given id 
        /// </summary>
        /// <param name="messageId">
        /// The message Id.
        /// </param>
        internal void ResetDiagnose(string messageId)
        {
            ChangeDiagnoseState(messageId, MessageState.NotActive);
        }

        /// <summary>
        /// Resets all Messages which match to the given category, independent from the AcknowledgableState
        /// </summary>
        /// <param name="category">
        /// The Category.
        /// </param>
        internal void ResetDiagnoseCategory(MessageClassCategory category)
        {
            IEnumerable<MessagePacket> messages;
            lock (_SyncMessages)
            {
                messages =
                    _DiagnoseMessages.Where(message => message.NativeMessage.ClassCategory.Equals(category)).
                        ToList();
                foreach (MessagePacket message in messages)
                {
                    // Comparing against None reports whichever of Active and Acknowledge were set.
                    // A message whose bits were all clear gets None but is still reset and
                    // reported.
                    message.StateChanges=MessageStateToMessageStateChanges(Message.ConvertMessageState(message.NativeMessage.State), MessageStates.None);
                    message.NativeMessage.State = MessageState.NotActive;
                }
                RemoveNotActiveMessages();
            }
            // Raised even when no message matched the category.
            OnChangedDiagnoseMessages(messages);
        }

        /// <summary>
        /// Resets all Messages
        /// </summary>
        internal void ResetAll()
        {
            List<MessagePacket> messages;
            lock (_SyncMessages)
            {
                // The property takes _SyncMessages again on the same thread, which Monitor allows.
                // The copy is needed because RemoveNotActiveMessages empties _DiagnoseMessages,
                // and the event still has to get every packet.
                messages = DiagnoseMessages;

                foreach (MessagePacket message in messages)
                {
                    message.NativeMessage.State = MessageState.NotActive;
                    // Disabled replaces any pending flags rather than adding to them.
                    message.StateChanges = MessageStateChanges.Disabled;
                }
                RemoveNotActiveMessages();
            }
            OnChangedDiagnoseMessages(messages);
        }

        /// <summary>
        /// Translates all MessageTexts
        /// </summary>
        /// <param name="messagePackets">
        /// The diagnose messages.
        /// </param>
        /// <param name="currentCulture">
        /// The current culture.
        /// </param>
        /// <param name="newState">
        /// override the current message state
        /// </param>
        /// <returns>
        /// The <see cref="Contracts.Message"/>.
        /// </returns>
        internal IEnumerable<Contracts.Message> TranslateMessages(IEnumerable<MessagePacket> messagePackets, string currentCulture,
                                                           MessageStateChanges newState = MessageStateChanges.None)
        {
            List<Contracts.Message> contractMessages = new List<Contracts.Message>();
            // The input is materialised once so that text ids, translations and packets stay
            // aligned by index. GetTranslatedText has to return one text per id, in the same
            // order.
            List<MessagePacket> messagesPackets = messagePackets.ToList();
            if (messagesPackets.Count == 0)
            {
                // An empty input returns without touching _TranslatorCache, which is still null
                // before InitManager.
                return contractMessages;
            }

            List<string> textIds = messagesPackets.Select(m => m.NativeMessage.TextId).ToList();
            IList<string> translatedTexts = _TranslatorCache.GetTranslatedText(currentCulture, LocalizedType.Message, textIds);
            for (int i = 0; i < messagesPackets.Count; i++)
            {
                Contracts.Message contractMessage = Message.ConvertMessage(messagesPackets[i].NativeMessage);
                contractMessage.Text = translatedTexts[i];
                contractMessage.StateChanges = messagesPackets[i].StateChanges;
                contractMessage.AcknowledgingOperator = messagesPackets[i].AcknowledgingOperator;
                contractMessage.LastAcknowledgingOperatorComment = messagesPackets[i].LastAcknowledgingOperatorComment;

                if (contractMessage.Acknowledgments != null)
                {
                    // The acknowledgement objects are updated in place, so translating the
                    // temporary list from ToList also changes contractMessage.Acknowledgments.
                    TranslateAcknowledgments(contractMessage.Acknowledgments.ToList(), currentCulture);
                }
                if (contractMessage.Parameters != null)
                {
                    TranslateParameters(contractMessage.Parameters, currentCulture);
                }
                // The override is applied after the packet's flags have been copied, so any value
                // other than None wins.
                if (newState != MessageStateChanges.None)
                {
                    contractMessage.StateChanges = newState;
                }

                contractMessages.Add(contractMessage);
            }
            return contractMessages;
        }

        /// <summary>
        /// Translates all MessageTexts
        /// </summary>
        /// <param name="messages">
        /// The messages.
        /// </param>
        /// <param name="currentCulture">
        /// The current culture.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        internal IEnumerable<Contracts.Message> TranslateMessages(IList<Contracts.Message> messages,
                                                           string currentCulture)
        {
            //Translate all Messages
            List<string> textIds = messages.Select(m => m.TextId).ToList();
            // Unlike the packet overload, an empty list still goes through the cache.
            IList<string> translatedTexts = _TranslatorCache.GetTranslatedText(currentCulture, LocalizedType.Message, textIds);

            //Translate all Parameters
            for (int i = 0; i < messages.Count; i++)
            {
                messages[i].Text = translatedTexts[i];

                if (messages[i].Acknowledgments != null)
                {
                    TranslateAcknowledgments(messages[i].Acknowledgments.ToList(), currentCulture);
                }
                if (messages[i].Parameters != null)
                {
                    TranslateParameters(messages[i].Parameters, currentCulture);
                }
            }
            return messages;
        }

        /// <summary>
        /// Translates all MessageTexts
        /// </summary>
        /// <param name="messages">
        /// The messages.
        /// </param>
        /// <param name="localizedText">
        /// The localized text.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        internal static IEnumerable<Contracts.Message> TranslateMessages(Contracts.Message[] messages, string[] localizedText)
        {
            // localizedText must have at least as many entries as messages. The Text is matched by
            // index only.
            for (int i = 0; i < messages.Length; i++)
            {
                messages[i].Text = localizedText[i];
            }

            return messages;
        }

        /// <summary>
        /// Translates the parameters.
        /// </summary>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="currentCulture">
        /// The current culture.
        /// </param>
        internal IEnumerable<Contracts.Parameter> TranslateParameters(IEnumerable<Contracts.Parameter> parameters,
                                                                      string currentCulture)
        {
            // This is a lazy query that is enumerated twice. The foreach reruns the same filter in
            // the same order, so index lines up with localizedTexts. Writing Value does not change
            // Type, so the filter result stays the same.
            var localizableParameters= parameters.Where(m => m.Type == Contracts.ParameterType.LocalizableText);
            var locParams = localizableParameters.Select(m => m.TextId).ToList();
            // When nothing is localizable, the cache is not asked at all.
            if(locParams.Count()>0)
            {
                IList<string> localizedTexts = _TranslatorCache.GetTranslatedText(currentCulture, LocalizedType.Parameter, locParams);

                int index = 0;
                foreach (Contracts.Parameter parameter in localizableParameters)
                {
                    parameter.Value = localizedTexts[index];
                    index++;
                }
            }


            return parameters;
        }


        /// <summary>
        /// Translates the acknowledgments.
        /// </summary>
        /// <param name="acknowledgments">
        /// The acknowledgments.
        /// </param>
        /// <param name="currentCulture">
        /// The current culture.
        /// </param>
        internal IEnumerable<Contracts.Acknowledgment> TranslateAcknowledgments(IList<Contracts.Acknowledgment> acknowledgments, string currentCulture)
        {
            List<string> messagesTextIds = acknowledgments.Select(m => m.TextId).ToList();
            // Names are matched to acknowledgements by index, so the cache must keep the order of
            // messagesTextIds.
            IList<string> localizedTexts = _TranslatorCache.GetTranslatedText(currentCulture, LocalizedType.Acknowledgment, messagesTextIds);

            for (int i = 0; i < acknowledgments.Count; i++)
            {
                acknowledgments[i].Name = localizedTexts[i];
                // The parameters of each acknowledgement are translated in place as well, and the
                // return value is ignored.
                TranslateParameters(acknowledgments[i].Parameters, currentCulture);
            }

            return acknowledgments;
        }

        /// <summary>
        /// Translates the sources.
        /// </summary>
        /// <param name="sources">
        /// The sources.
        /// </param>
        /// <param name="currentCulture">
        /// The current Culture.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        internal IEnumerable<Contracts.Source> TranslateSources(IList<Contracts.Source> sources, string currentCulture)
        {
            List<string> sourcesTextIds = sources.Select(m => m.TextId).ToList();
            // Source names are replaced in place by the text at the same index.
            IList<string> localizedTexts = _TranslatorCache.GetTranslatedText(currentCulture, LocalizedType.Source, sourcesTextIds);

            for (int i = 0; i < sources.Count; i++)
            {
                sources[i].Name = localizedTexts[i];
            }

            return sources;
        }
        /// <summary>
        /// Translates the source classes.
        /// </summary>
        /// <param name="sourceClasses">
        /// The source classes.
        /// </param>
        /// <param name="currentCulture">
        /// The current Culture.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        internal IEnumerable<Contracts.SourceClass> TranslateSourceClasses(IList<Contracts.SourceClass> sourceClasses, string currentCulture)
        {
            List<string> sourcesTextIds = sourceClasses.Select(m => m.TextId).ToList();
            IList<string> localizedTexts = _TranslatorCache.GetTranslatedText(currentCulture, LocalizedType.SourceClass, sourcesTextIds);

            for (int i = 0; i < sourceClasses.Count; i++)
            {
                sourceClasses[i].Name = localizedTexts[i];
            }

            return sourceClasses;
        }

        #endregion Internal Methods

        #region Events

        public delegate void ChangedDiagnoseMessagesEventHandler(IEnumerable<MessagePacket> messages);
        public event ChangedDiagnoseMessagesEventHandler ChangedDiagnoseMessages;

        #endregion Events

        #region Event Methods

        private void OnChangedDiagnoseMessages(IEnumerable<MessagePacket> messages)
        {
            if (ChangedDiagnoseMessages != null)
            {
                // Handlers run synchronously on the thread that made the change. They get the same
                // packet objects that stay in _DiagnoseMessages.
                ChangedDiagnoseMessages(messages);
            }
            lock (_SyncMessages)
            {
                foreach (var message in _DiagnoseMessages)
                {
                    message.StateChanges = MessageStateChanges.None;
                }
            }
        }
        /// <summary>
        /// The caller must hold _SyncMessages. Packets removed here keep their StateChanges, and
        /// the ones that stay are reset to None after the change event has been raised.
        /// </summary>
        private void RemoveNotActiveMessages()
        {
            _DiagnoseMessages.RemoveAll(message => message.NativeMessage.State == MessageState.NotActive);
        }
        
        public delegate void AddJournalMessagesEventHandler(IEnumerable<Message> messages);
        public event AddJournalMessagesEventHandler AddedJournalMessages;

        /// <summary>
        /// No list is kept here. The messages are only passed on to subscribers.
        /// </summary>
        internal void OnAddedJournalMessages(IEnumerable<Message> messages)
        {
            if (AddedJournalMessages != null)
            {
                AddedJournalMessages(messages);
            }
        }
        #endregion Event Methods

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is released for disposing == false, since the only resource is the managed host.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // get rid of managed resources
                StopServer();
            }
        }
        #endregion IDisposable Members
    }
}
