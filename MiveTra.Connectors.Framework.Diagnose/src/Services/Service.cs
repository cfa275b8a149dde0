/*
 * Implements a per-session WCF service that serves two contracts: live diagnose messages with push
 * callbacks, and paged reads of a message journal. Each session instance keeps its own culture
 * (default "de"), callback channels, journal handle and idle timer, and forwards requests to the
 * MessageManager taken from the hosting ServiceHostWithTag and its ServerInstance. Results are
 * converted to contract types and translated to the session culture. Pushes go through
 * CallbackHelper.CallClientOrdered with one CallOrderedContext, together with an action that
 * clears the stored channel. ReadJournal opens a host handle and starts a 10 second timer.
 * ReadJournalNext restarts it, and expiry, ReadJournalClose or Dispose end the read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using MiveTra.Base;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Connectors.Framework.Diagnose.Contracts;
using Monitor = System.Threading.Monitor;

namespace MiveTra.Connectors.Framework.Diagnose.Services
{
    using System.ServiceModel;

    /// <summary>
    /// PerSession gives each client session its own instance, so all fields below are per session.
    /// Multiple lets calls on one session run concurrently, which is why the journal timer is only
    /// touched under _JournalTimerSync.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class Service : IDisposable, IDiagnose, IJournal
    {
        /// <summary>
        /// Static, so one logger is shared by every session instance.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(Service));

        /// <summary>
        /// Resolved lazily by MessageManagerInstance and then cached; Dispose reads this field
        /// directly.
        /// </summary>
        private MessageManager _MessageManagerInstance;
        /// <summary>
        /// Set by IDiagnose.RegisterCallback; null means no diagnose subscriber for this session.
        /// </summary>
        private IDiagnoseCallback _DiagnoseCallback;
        /// <summary>
        /// Handle returned by OnReadJournal and reused by ReadJournalNext, ReadJournalClose and the
        /// timeout close.
        /// </summary>
        private int _Handle;
        private IJournalCallback _JournalCallback;
        /// <summary>
        /// Non-null exactly while a journal read is open; CloseJournalAndStopTimer only closes the
        /// host handle when this exists.
        /// </summary>
        private Timer _JournalTimer;

        /// <summary>
        /// Shared by both contracts: changing it through IJournal also changes the language of
        /// diagnose pushes, and the reverse.
        /// </summary>
        private string _CurrentCulture = "de";
        /// <summary>
        /// Orders callback deliveries for both contracts; Dispose sets it to null, after which the
        /// raise methods return without pushing.
        /// </summary>
        private CallOrderedContext _Context = new CallOrderedContext();
        /// <summary>
        /// Lock object guarding every create, restart and dispose of _JournalTimer.
        /// </summary>
        private readonly object _JournalTimerSync = new object();

        internal MessageManager MessageManagerInstance
        {
            // On first access this needs OperationContext.Current and a host of type
            // ServiceHostWithTag<MessageManager>, otherwise the cast throws. Later accesses use
            // the cache, which is what lets the timer thread, where there is no operation context,
            // still reach the manager after ReadJournal has resolved it.
            get { return _MessageManagerInstance ?? (_MessageManagerInstance = ((ServiceHostWithTag<MessageManager>)OperationContext.Current.Host).Tag); }
        }

        /// <summary>
        /// WCF creates the instance per session; all state starts from field initializers.
        /// </summary>
        public Service()
        {
        }

        #region IDiagnose Members

        /// <summary>
        /// Returns the session culture without any host call.
        /// </summary>
        public string CurrentCulture()
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("CurrentCulture {0} {1}", OperationContext.Current.SessionId, _CurrentCulture);
            return _CurrentCulture;
        }

        /// <summary>
        /// Produces one ParameterList per request, in request order, each filled by a separate host
        /// call; a null request sequence yields an empty list rather than an error.
        /// </summary>
        public IEnumerable<ParameterList> GetAdditionalParameters(IEnumerable<GetAdditionalParametersRequest> parameterRequests)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug("GetAdditionalParameters", OperationContext.Current.SessionId, parameterRequests);
            var parameterLists = new List<ParameterList>();
            if (parameterRequests != null)
            {
                foreach (var request in parameterRequests)
                {
                    var hostParameters = MessageManagerInstance.ServerInstance.OnGetAdditionalParameters(request.MessageId, request.ParameterIds);
                    var parameterList = new ParameterList { MessageId = request.MessageId, Parameters = Parameter.ConvertParameters(hostParameters, true) };
                    parameterLists.Add(parameterList);
                }
            }
            if (_Logger.IsDebugEnabled) _Logger.Debug("_GetAdditionalParameters", OperationContext.Current.SessionId, parameterLists);
            return parameterLists;
        }

        /// <summary>
        /// Both contracts declare this operation, so each explicit implementation routes to the one
        /// public method.
        /// </summary>
        IEnumerable<ParameterList> IDiagnose.GetAdditionalParameters(IEnumerable<GetAdditionalParametersRequest> parameterRequests)
        {
            return GetAdditionalParameters(parameterRequests);
        }

        IEnumerable<ParameterList> IJournal.GetAdditionalParameters(IEnumerable<GetAdditionalParametersRequest> parameterRequests)
        {
            return GetAdditionalParameters(parameterRequests);
        }

        /// <summary>
        /// Returns one response per incoming list, in order, with ChangedSuccessful taken from the
        /// host result; null input gives an empty list.
        /// </summary>
        public IEnumerable<ModifyParametersResponse> ModifyParameters(IEnumerable<ParameterList> parameterList)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug("ModifyParameters", OperationContext.Current.SessionId, parameterList);
            var responses = new List<ModifyParametersResponse>();
            if (parameterList != null)
            {
                foreach (var list in parameterList)
                {
                    // Contract parameters are converted back to the host form before being handed
                    // to the server.
                    var hostParameters = Parameter.ConvertReverseParameterArray(list.Parameters);
                    var response = new ModifyParametersResponse { ChangedSuccessful = MessageManagerInstance.ServerInstance.OnModifyAdditionalParameters(list.MessageId, hostParameters) };
                    responses.Add(response);
                }
            }
            if (_Logger.IsDebugEnabled) _Logger.Debug("_ModifyParameters", OperationContext.Current.SessionId, responses);
            return responses;
        }

        /// <summary>
        /// Comparison is ordinal, so "DE" against "de" counts as a change. On change, every active
        /// diagnose message is retranslated and pushed to the registered callback; returns false
        /// and pushes nothing if the culture is unchanged.
        /// </summary>
        bool IDiagnose.ChangeCulture(string langId)
        {
            if (string.CompareOrdinal(_CurrentCulture, langId) == 0)
            {
                _Logger.DebugFormat("Do not change Culture to {0} in {1}. It is already set", langId, OperationContext.Current.SessionId);
                return false;
            }

            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("ChangeCulture {0} {1}", OperationContext.Current.SessionId, langId);
            _CurrentCulture = langId;
            var allMessages = MessageManagerInstance.DiagnoseMessages;
            // The Text state tells the client that only message texts changed.
            RaiseDiagnoseMessageChanges(allMessages, MessageStateChanges.Text);
            return true;
        }

        IEnumerable<Contracts.Message> IDiagnose.ActiveMessages()
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("ActiveMessages {0}", OperationContext.Current.SessionId);
            // Snapshot of all active diagnose messages in the session culture, with no state
            // change flagged.
            return MessageManagerInstance.TranslateMessages(MessageManagerInstance.DiagnoseMessages, _CurrentCulture, MessageStateChanges.None);
        }

        IEnumerable<Contracts.MessageClass> IDiagnose.GetMessageClasses(IEnumerable<string> messageClassIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug("GetMessageClasses", OperationContext.Current.SessionId, messageClassIds);
            // A null filter is passed to the host as null rather than converted to an empty array.
            var messageClasses = MessageClass.ConvertMessageClasses(messageClassIds == null
                                                                ? MessageManagerInstance.ServerInstance.OnGetMessageClasses(null)
                                                                : MessageManagerInstance.ServerInstance.OnGetMessageClasses(messageClassIds.ToArray()));
            if (_Logger.IsDebugEnabled) _Logger.Debug("_GetMessageClasses", OperationContext.Current.SessionId, messageClasses);
            return messageClasses;

        }

        /// <summary>
        /// Builds both the source tree and the source classes from the manager and translates each
        /// to the session culture.
        /// </summary>
        GetSourceTreeResponse IDiagnose.GetSourceTree()
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("GetSourceTree {0}", OperationContext.Current.SessionId);
            var result = new GetSourceTreeResponse();
            var sources = Source.ConvertSourceArray(MessageManagerInstance.Sources);
            result.Sources = MessageManagerInstance.TranslateSources(sources.ToList(), _CurrentCulture);
            IEnumerable<Contracts.SourceClass> sourceClasses = SourceClass.ConvertSourceClassesArray(MessageManagerInstance.SourceClasses);
            result.SourceClasses = MessageManagerInstance.TranslateSourceClasses(sourceClasses.ToList(), _CurrentCulture);
            if (_Logger.IsDebugEnabled) _Logger.Debug("_GetSourceTree", OperationContext.Current.SessionId, result);
            return result;
        }

        /// <summary>
        /// For each message id, takes the first active diagnose message with that id and looks up
        /// its source in the tree. Unknown ids and missing sources are skipped, so the result can
        /// be shorter than the input, and a repeated id such as ["m1","m1"] adds the same source
        /// twice.
        /// </summary>
        IEnumerable<Contracts.Source> IDiagnose.GetSourceTreeData(IEnumerable<string> messageIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("GetSourceTreeData {0}", OperationContext.Current.SessionId);
            if (messageIds == null)
                throw new ArgumentNullException("messageIds");

            var sources = new List<Contracts.Source>();
            foreach (var messageId in messageIds)
            {
                // Linear scan of the active messages per requested id.
                var messagePacket = MessageManagerInstance.DiagnoseMessages.FirstOrDefault(m => string.CompareOrdinal(m.NativeMessage.Id, messageId) == 0);
                if (messagePacket != null)
                {
                    var sourceId = messagePacket.NativeMessage.SourceId;
                    var source = FindInSourceTree(MessageManagerInstance.Sources, sourceId);
                    if (source != null)
                        sources.Add(Source.SendData(source));
                }
            }
            var result = MessageManagerInstance.TranslateSources(sources.ToList(), _CurrentCulture);
            if (_Logger.IsDebugEnabled) _Logger.Debug("_GetSourceTreeData", OperationContext.Current.SessionId, result);
            return result;
        }

        /// <summary>
        /// Same as GetSourceTreeData but looks up source ids directly; unknown ids are skipped and
        /// duplicates repeat.
        /// </summary>
        IEnumerable<MiveTra.Connectors.Framework.Diagnose.Contracts.Source> IDiagnose.GetSourceTreeDataById(IEnumerable<string> sourceIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug("GetSourceTreeDataById", OperationContext.Current.SessionId, sourceIds);
            if (sourceIds == null)
                throw new ArgumentNullException("sourceIds");

            var sources = new List<Contracts.Source>();
            foreach (var sourceId in sourceIds)
            {
                var source = FindInSourceTree(MessageManagerInstance.Sources, sourceId);
                if (source != null)
                    sources.Add(Source.SendData(source));
            }
           
            {
                var result = MessageManagerInstance.TranslateSources(sources.ToList(), _CurrentCulture);
                if (_Logger.IsDebugEnabled) _Logger.Debug("_GetSourceTreeDataById", OperationContext.Current.SessionId, result);
                return result;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: a node is checked before its Childs, and the first match
        /// wins. A null collection returns null, which ends recursion at leaves. Example: tree
        /// A{B{C}} searched for "C" checks A, recurses into A.Childs, checks B, recurses into
        /// B.Childs and returns C.
        /// </summary>
        private static Source FindInSourceTree(IEnumerable<Source> sources, string sourceId)
        {
            if (sources == null)
                return null;
            
            foreach (var source in sources)
            {
                if (string.CompareOrdinal(source.Id, sourceId) == 0)
                    return source;
                
                var innerSource = FindInSourceTree(source.Childs, sourceId);
                if (innerSource != null)
                    return innerSource;
            }
            return null;
        }

        /// <summary>
        /// messageIds must not be null, since ToArray is called on it; the session culture is
        /// mapped to the host abbreviation first.
        /// </summary>
        IEnumerable<Contracts.Cause> IDiagnose.GetCauses(IEnumerable<string> messageIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug("GetCauses", OperationContext.Current.SessionId, messageIds);
            var causes = MessageManagerInstance.ServerInstance.OnGetCauses(MessageManagerInstance.GetHostCultureAbbreviation(_CurrentCulture), messageIds.ToArray());
            var c = Cause.ConvertCauses(causes);
            if (_Logger.IsDebugEnabled) _Logger.Debug("_GetCauses", OperationContext.Current.SessionId, c);
            return c;
        }

        /// <summary>
        /// Modifier and causes are converted to host form and the culture to the host abbreviation;
        /// messageIds must not be null.
        /// </summary>
        void IDiagnose.EditCauses(Contracts.CauseModifier modifier, IEnumerable<string> messageIds, IEnumerable<Contracts.Cause> causes)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug("EditCauses", OperationContext.Current.SessionId, modifier, messageIds, causes);
            MessageManagerInstance.ServerInstance.OnEditCauses(Cause.ConvertCauseModifier(modifier), MessageManagerInstance.GetHostCultureAbbreviation(_CurrentCulture), messageIds.ToArray(), Cause.ConvertReverseCauses(causes));
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("_EditCauses {0}", OperationContext.Current.SessionId);
        }

        /// <summary>
        /// Stamps the operator name and comment on every matching active message before telling the
        /// host. MessageIds must not be null.
        /// </summary>
        void IDiagnose.UserAcknowledge(UserAcknowledgeRequest userAcknowledgeRequest)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug("UserAcknowledge", OperationContext.Current.SessionId, userAcknowledgeRequest);
            if (userAcknowledgeRequest == null)
                throw new ArgumentNullException("userAcknowledgeRequest");

            // update values in MessageManager
            var collection = MessageManagerInstance.DiagnoseMessages.Where(message => userAcknowledgeRequest.MessageIds.Contains(message.NativeMessage.Id));
            // The Where query is lazy and runs here, against the current list of active messages.
            foreach (var messagePacket in collection)
            {
                messagePacket.AcknowledgingOperator = userAcknowledgeRequest.UserName;
                messagePacket.LastAcknowledgingOperatorComment = userAcknowledgeRequest.Comment;
            }

            // The host gets all requested ids, including any that matched no active message and
            // were not stamped.
            MessageManagerInstance.ServerInstance.OnAcknowledgmentSelected(userAcknowledgeRequest.MessageIds.ToArray(), userAcknowledgeRequest.AcknowledgmentId);
        }

        /// <summary>
        /// Allowed once per session: a second call before UnregisterCallback throws
        /// InvalidOperationException. Registration subscribes to manager changes and then pushes
        /// every current message flagged Active as the client's initial snapshot.
        /// </summary>
        void IDiagnose.RegisterCallback()
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("RegisterCallback {0}", OperationContext.Current.SessionId);
            if (OperationContext.Current != null)
            {
                var callback = OperationContext.Current.GetCallbackChannel<IDiagnoseCallback>();

                if (_DiagnoseCallback == null)
                {
                    _DiagnoseCallback = callback;
                    // Subscribing before the snapshot is sent means changes raised from this point
                    // on reach the handler.
                    MessageManagerInstance.ChangedDiagnoseMessages += MessageManagerChangedDiagnoseMessages;
                    RaiseDiagnoseMessageChanges(MessageManagerInstance.DiagnoseMessages, MessageStateChanges.Active);
                }
                else
                {
                    throw new InvalidOperationException("Callback already registered!");
                }
            }
        }

        /// <summary>
        /// Clears the channel and detaches from the manager, so a later RegisterCallback succeeds
        /// again.
        /// </summary>
        void IDiagnose.UnregisterCallback()
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("UnregisterCallback {0}", OperationContext.Current.SessionId);
            if (OperationContext.Current != null)
            {
                _DiagnoseCallback = null;
                MessageManagerInstance.ChangedDiagnoseMessages -= MessageManagerChangedDiagnoseMessages;
            }
        }

        /// <summary>
        /// Handler for manager changes; forwards them with no state flag so the client sees them as
        /// plain updates.
        /// </summary>
        private void MessageManagerChangedDiagnoseMessages(IEnumerable<MessagePacket> messages)
        {
            RaiseDiagnoseMessageChanges(messages, MessageStateChanges.None);
        }

        /// <summary>
        /// Translates to the session culture, then lets CallbackHelper deliver in order using a
        /// getter for the current channel, the MessageChanges call and an action that clears
        /// _DiagnoseCallback.
        /// </summary>
        private void RaiseDiagnoseMessageChanges(IEnumerable<MessagePacket> messages, MessageStateChanges newState)
        {
            var messagesTranslated = MessageManagerInstance.TranslateMessages(messages, _CurrentCulture, newState);
            if (_Context == null)
                return;

            CallbackHelper.CallClientOrdered<IDiagnoseCallback>(_Context, 
                                                                () => _DiagnoseCallback,
                                                                subscriber => subscriber.MessageChanges(messagesTranslated), 
                                                                () => _DiagnoseCallback = null, 
                                                                _Logger);
        }

        #endregion IDiagnose Members

        #region IJournal Members

        /// <summary>
        /// Unlike the IDiagnose version, a change here pushes nothing; it only affects later
        /// journal reads and pushes, and diagnose pushes through the shared culture field.
        /// </summary>
        bool IJournal.ChangeCulture(string langId)
        {
            _Logger.DebugFormat("ChangeCulture {0} {1}", OperationContext.Current.SessionId, langId);
            if (String.CompareOrdinal(_CurrentCulture, langId) == 0)
            {
                _Logger.DebugFormat("_ChangeCulture {0} {1}", OperationContext.Current.SessionId, false);
                return false;
            }

            _CurrentCulture = langId;
            _Logger.DebugFormat("_ChangeCulture {0} {1}", OperationContext.Current.SessionId, true);
            return true;
        }

        /// <summary>
        /// Closes any read still open, then opens a new one, stores its handle and arms a fresh 10
        /// second idle timer. Null start or end dates become DateTime.MinValue or MaxValue, giving
        /// an unbounded range on that side. The returned messages are translated with the host
        /// tags, not the session culture.
        /// </summary>
        IEnumerable<Contracts.Message> IJournal.ReadJournal(ReadJournalRequest readJournalRequest)
        {
            _Logger.DebugFormat("ReadJournal {0} {1}", OperationContext.Current.SessionId, readJournalRequest);
            if (readJournalRequest == null)
                throw new ArgumentNullException("readJournalRequest");

            IEnumerable<Message> hostMessages;
            IEnumerable<string> tags;
            // Closes the earlier host handle before _Handle is overwritten by the new one.
            CloseJournalAndStopTimer();
            MessageManagerInstance.ServerInstance.OnReadJournal(MessageManagerInstance.GetHostCultureAbbreviation(_CurrentCulture),
                                                                readJournalRequest.StartDateTime ?? DateTime.MinValue,
                                                                readJournalRequest.EndDateTime ?? DateTime.MaxValue,
                                                                readJournalRequest.BatchSize, readJournalRequest.Filter,
                                                                out _Handle, out hostMessages, out tags);
            var messages = Message.ConvertMessages(hostMessages);
            var result = MessageManager.TranslateMessages(messages.ToArray(), tags.ToArray());

            if (_Logger.IsDebugEnabled) _Logger.Debug("_ReadJournal", OperationContext.Current.SessionId, _Handle, result);

            bool called = false;
            try
            {
                Monitor.Enter(_JournalTimerSync, ref called);
                // CloseJournalAndStopTimer already cleared the timer; this guard covers a timer
                // created by a concurrent call in between.
                if (_JournalTimer != null)
                {
                    _JournalTimer.Stop();
                    _JournalTimer.Elapsed -= JournalTimerElapsed;
                    _JournalTimer.Dispose();
                    _JournalTimer = null;
                }
                // 10 * 1000 ms is 10 seconds; the Elapsed handler disposes the timer, so it ends
                // the read after one interval unless restarted.
                _JournalTimer = new Timer(10 * 1000); // 10 Sek
                _JournalTimer.Elapsed += JournalTimerElapsed;
                _JournalTimer.Start();
            }
            finally
            {
                if (called)
                    Monitor.Exit(_JournalTimerSync);
            }
            return result;
        }

        /// <summary>
        /// Fetches the next batch with the stored handle and restarts the idle countdown, giving
        /// the client another 10 seconds per call. If the timer is already gone, nothing is
        /// re-armed.
        /// </summary>
        IEnumerable<Contracts.Message> IJournal.ReadJournalNext()
        {
            _Logger.DebugFormat("ReadJournalNext {0} {1}", OperationContext.Current.SessionId, _Handle);
            IEnumerable<Message> hostMessages;
            IEnumerable<string> tags;
            MessageManagerInstance.ServerInstance.OnReadJournalNext(_Handle, out hostMessages, out tags);
            var messages = Message.ConvertMessages(hostMessages);
            var result = MessageManager.TranslateMessages(messages.ToArray(), tags.ToArray());

            if (_Logger.IsDebugEnabled) _Logger.Debug("_ReadJournalNext", OperationContext.Current.SessionId, result);

            bool called = false;
            try
            {
                Monitor.Enter(_JournalTimerSync, ref called);
                if (_JournalTimer != null)
                {
                    _JournalTimer.Stop();
                    // Stop followed by Start restarts the interval from now.
                    _JournalTimer.Start();
                }
            }
            finally
            {
                if (called)
                    Monitor.Exit(_JournalTimerSync);
            }
            return result;
        }

        /// <summary>
        /// Closes the host handle on every call, then disposes the timer without a second close.
        /// The later timer path cannot close again because the timer is null.
        /// </summary>
        void IJournal.ReadJournalClose()
        {
            _Logger.DebugFormat("ReadJournalClose {0} {1}", OperationContext.Current.SessionId, _Handle);
                MessageManagerInstance.ServerInstance.OnReadJournalClose(_Handle);
                _Logger.DebugFormat("_ReadJournalClose {0}", OperationContext.Current.SessionId);

            bool called = false;
            try
            {
                Monitor.Enter(_JournalTimerSync, ref called);
                if (_JournalTimer != null)
                {
                    _JournalTimer.Stop();
                    _JournalTimer.Elapsed -= JournalTimerElapsed;
                    _JournalTimer.Dispose();
                    _JournalTimer = null;
                }
            }
            finally
            {
                if (called)
                    Monitor.Exit(_JournalTimerSync);
            }
        }

        /// <summary>
        /// Allowed once per session, like the diagnose registration, but sends no initial snapshot;
        /// only journal messages added afterwards are pushed.
        /// </summary>
        void IJournal.RegisterCallback()
        {
            _Logger.DebugFormat("RegisterCallback {0}", OperationContext.Current.SessionId);
            if (OperationContext.Current != null)
            {
                var callback = OperationContext.Current.GetCallbackChannel<IJournalCallback>();

                if (_JournalCallback == null)
                {
                    _JournalCallback = callback;
                    MessageManagerInstance.AddedJournalMessages += RaiseNewJournalMessageChanges;
                }
                else
                {
                    throw new InvalidOperationException("Callback already registered!");
                }
            }
        }

        /// <summary>
        /// Clears the journal channel and detaches from AddedJournalMessages.
        /// </summary>
        void IJournal.UnregisterCallback()
        {
            _Logger.DebugFormat("UnregisterCallback {0}", OperationContext.Current.SessionId);
            if (OperationContext.Current != null)
            {
                _JournalCallback = null;
                MessageManagerInstance.AddedJournalMessages -= RaiseNewJournalMessageChanges;
            }
        }

        #endregion IJournal Members

        #region Helper

        /// <summary>
        /// Runs on a timer thread when 10 seconds pass without ReadJournalNext.
        /// </summary>
        private void JournalTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CloseJournalAndStopTimer();
        }

        /// <summary>
        /// Used by ReadJournal, the timeout and Dispose. The host handle is closed only while a
        /// timer exists, and the lock keeps this from interleaving with ReadJournal,
        /// ReadJournalNext or ReadJournalClose.
        /// </summary>
        private void CloseJournalAndStopTimer()
        {
            bool called = false;
            try
            {
                Monitor.Enter(_JournalTimerSync, ref called);
                if (_JournalTimer != null)
                {
                    _Logger.DebugFormat("Timeout : Call ReadJournalClose {0}", _Handle);
                    MessageManagerInstance.ServerInstance.OnReadJournalClose(_Handle);
                    _Logger.DebugFormat("Timeout Called ReadJournalClose");

                    _JournalTimer.Stop();
                    // The handler is detached before disposal so a stray Elapsed cannot call back
                    // into this instance.
                    _JournalTimer.Elapsed -= JournalTimerElapsed;
                    _JournalTimer.Dispose();
                    _JournalTimer = null;
                }
            }
            finally
            {
                if (called)
                    Monitor.Exit(_JournalTimerSync);
            }
        }

        /// <summary>
        /// Converts new host messages to contract form, translates them to the session culture and
        /// pushes them through NewStatusMessages with the same ordering context.
        /// </summary>
        private void RaiseNewJournalMessageChanges(IEnumerable<Message> newMessages)
        {
            var diagnoseMessages = Message.ConvertMessages(newMessages);
            var messagesTranslated = MessageManagerInstance.TranslateMessages(diagnoseMessages, _CurrentCulture);
            if (_Context == null)
                return;

            CallbackHelper.CallClientOrdered<IJournalCallback>(_Context,
                                                                () => _JournalCallback,
                                                                subscriber => subscriber.NewStatusMessages(messagesTranslated),
                                                                () => _JournalCallback = null,
                                                                _Logger);
        }

        /// <summary>
        /// Disposes and nulls the context first, so later raise calls return early. It detaches
        /// both manager events only if the manager was ever resolved, then closes any open journal
        /// read. It uses the field rather than the property, so no operation context is needed
        /// here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // dispose managed state (managed objects).
            if (_Context != null)
            {
                _Context.Dispose();
                _Context = null;
            }

            if (_MessageManagerInstance != null)
            {
                _MessageManagerInstance.ChangedDiagnoseMessages -= MessageManagerChangedDiagnoseMessages;
                _MessageManagerInstance.AddedJournalMessages -= RaiseNewJournalMessageChanges;
            }

            CloseJournalAndStopTimer();
        }

        /// <summary>
        /// Public entry point that runs the managed cleanup path.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Helper
    }
}
