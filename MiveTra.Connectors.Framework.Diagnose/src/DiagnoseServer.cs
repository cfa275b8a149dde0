using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.Logging;
using MiveTra.Connectors.Framework.Diagnose.Services;

// ReSharper disable once CheckNamespace
namespace MiveTra.Connectors.Framework.Diagnose
{
    /// <summary>
    /// Class DiagnoseServer.
    /// </summary>
    public class DiagnoseServer : IDisposable
    {
        #region Membervariablen

        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(DiagnoseServer));

        /// <summary>
        /// Set by the constructor and replaced by StartServer when it is given a non-null name.
        /// </summary>
        private string _AppName;
        private MessageManager _MessageManager;

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnoseServer"/> class.
        /// </summary>
        /// <param name="appName">Application name.</param>
        public DiagnoseServer(string appName)
        {
            _AppName = appName;
            // The manager is created once per server and holds a reference back to it. Every
            // public method delegates to it, so all of them need it set up until Dispose.
            _MessageManager = new MessageManager(this);
        }
        #endregion

        /// <summary>
        /// The address of the running host, or null when the server is stopped.
        /// </summary>
        internal Uri BaseAddress
        {
            get { return _MessageManager.BaseAddress; }
        }

        #region Methoden

        /// <summary>
        /// Initiate:
        /// Creates and registers the services and heartbeat.
        /// </summary>
        /// <param name="useFentavanThreeLetter">If <c>true</c> use FentavanThreeLetter approach. If <c>false</c> then the application name is Endpoint name.</param>
        public void StartServer(bool useFentavanThreeLetter)
        {
            // Passing the stored name means the overload's assignment leaves it unchanged.
            StartServer(useFentavanThreeLetter, _AppName);
        }

        /// <summary>
        /// Initiate:
        /// 1. Set Applicationname
        /// 2. Creates and registers the services and heartbeat
        /// </summary>
        /// <param name="useFentavanThreeLetter">If <c>true</c> use FentavanThreeLetter approach. If <c>false</c> then <paramref name="appName"/> is Endpoint name.</param>
        /// <param name="appName">Application name.</param>
        /// <param name="instanceId">Instance id of the application.</param>
        public void StartServer(bool useFentavanThreeLetter, string appName, string instanceId = null)
        {
            // A null appName keeps the name given to the constructor. An empty string is not null
            // and does replace it.
            if (appName != null)
            {
                _AppName = appName;
            }

            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("StartServer {0} {1}", _AppName, useFentavanThreeLetter);

            // The instance id is passed through as given; null is the default.
            _MessageManager.InitManager(_AppName, instanceId, useFentavanThreeLetter);
        }

        /// <summary>
        /// Shutdown the heartbeat and unregister services.
        /// </summary>
        public void StopServer()
        {
            _Logger.Debug("StopServer");
            _MessageManager.StopServer();
        }

        /// <summary>
        /// Add new message to diagnose.
        /// </summary>
        /// <param name="message">Message</param>
        public void SetMessage(Message message)
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("SetMessage {0}", message);

            _MessageManager.AddDiagnoseMessage(message);
        }

        /// <summary>
        ///  Add new messages to diagnose.
        /// </summary>
        /// <param name="messages">Messages.</param>
        public void SetMessages(IEnumerable<Message> messages)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "SetMessages", messages });

            // Unlike ChangeStates, the sequence is passed on as given, without copying.
            _MessageManager.AddDiagnoseMessages(messages);
        }

        /// <summary>
        /// Changes the state of one diagnose message.
        /// </summary>
        /// <param name="messageId">Id of the message.</param>
        /// <param name="newState">New state.</param>
        public void ChangeState(string messageId, MessageState newState)
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("ChangeState {0} {1}", messageId, newState);

            _MessageManager.ChangeDiagnoseState(messageId, newState);
        }

        /// <summary>
        /// Changes the state of the diagnose messages.
        /// </summary>
        /// <param name="messageIds">Ids of the messages.</param>
        /// <param name="newStates">Ids of the states.</param>
        public void ChangeStates(IEnumerable<string> messageIds, IEnumerable<MessageState> newStates)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "ChangeStates", messageIds, newStates });

            // ToArray materializes both sequences once before they reach the manager. A null
            // argument throws here; no length match between ids and states is checked.
            _MessageManager.ChangeDiagnoseStates(messageIds.ToArray(),  newStates.ToArray());
        }

        /// <summary>
        /// Resets diagnose.
        /// </summary>
        /// <param name="messageId">Id of the message.</param>
        public void Reset(string messageId)
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("ChangeStates {0}", messageId);

            _MessageManager.ResetDiagnose(messageId);
        }

        /// <summary>
        /// Resets all diagnose messages of one category.
        /// </summary>
        /// <param name="category">Class category.</param>
        public void ResetCategory(MessageClassCategory category)
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("ResetCategory {0}", category);

            _MessageManager.ResetDiagnoseCategory(category);
        }

        /// <summary>
        /// Resets the diagnose.
        /// </summary>
        public void ResetAll()
        {
            _Logger.Debug("ResetAll");
            _MessageManager.ResetAll();
        }

        /// <summary>
        /// News the journal messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        public void NewJournalMessages(IEnumerable<Message> messages)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "NewJournalMessages", messages });

            // Journal messages go straight to the manager. They are not added through the diagnose
            // path used by SetMessage.
            _MessageManager.OnAddedJournalMessages(messages);
        }

        #endregion

        #region Ereignisse

        /// <summary>
        /// Occurs when received messages must translated.
        /// </summary>
        public event EventHandler<GetLocalizedTextEventArgs> GetLocalizedText;
        /// <summary>
        /// Occurs when user select a message with acknowledgment.
        /// </summary>
        public event EventHandler<AcknowledgmentSelectedEventArgs> AcknowledgmentSelected;
        /// <summary>
        /// Occurs when udsert get the Parameters.
        /// </summary>
        public event EventHandler<GetAdditionalParametersEventArgs> GetAdditionalParameters;
        /// <summary>
        /// Occurs when user modifies a parameter.
        /// </summary>
        public event EventHandler<ModifyAdditionalParametersEventArgs> ModifyAdditionalParameters;
        /// <summary>
        /// Occurs when udsert get the message source classes.
        /// </summary>
        public event EventHandler<GetSourceClassesEventArgs> GetSourceClasses;
        /// <summary>
        /// Occurs when udsert get the message sources.
        /// </summary>
        public event EventHandler<GetSourcesEventArgs> GetSources;
        /// <summary>
        /// Occurs when user get, add, modify or delete the causes.
        /// </summary>
        public event EventHandler<CausesEventArgs> Causes;
        /// <summary>
        /// Occurs when user get the message classes.
        /// </summary>
        public event EventHandler<GetMessageClassesEventArgs> GetMessageClasses;

        /// <summary>
        /// Read the Journal.
        /// </summary>
        public event EventHandler<ReadJournalEventArgs> ReadJournal;

        /// <summary>
        /// Read the next Message for the journal.
        /// </summary>
        public event EventHandler<ReadJournalNextEventArgs> ReadJournalNext;

        /// <summary>
        /// Close the journal connection.
        /// </summary>
        public event EventHandler<ReadJournalCloseEventArgs> ReadJournalClose;

        #endregion

        #region Ausloesende Ereignisse

        /// <summary>
        /// Occurs when heartbeat receive messages.
        /// </summary>
        /// <param name="locale">The locale to translate the messages.</param>
        /// <param name="typeToTranslate">The type of channel contents to be translated.</param>
        /// <param name="textIds">The IDs of the messages to translate.</param>
        internal string[] OnGetLocalizedText(string locale, LocalizedType typeToTranslate, string[] textIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "GetLocalizedText", locale, textIds });

            // This is the only raise method that returns null when there is no handler or a
            // handler throws. The others return empty collections, so callers of this one must
            // test for null.
            if (GetLocalizedText != null)
            {
                try
                {
                    var e = new GetLocalizedTextEventArgs(locale, typeToTranslate, textIds);
                    // Delegate invocation is synchronous, so every subscriber runs on the calling
                    // thread before this method returns. If one subscriber throws, the later ones
                    // do not run and the catch below takes over.
                    GetLocalizedText(this, e);

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_GetLocalizedText", locale, typeToTranslate, e.LocalizedText });

                    // If the handler leaves LocalizedText unset, this call throws inside the try,
                    // and the result is null as well.
                    return e.LocalizedText.ToArray();
                }
                catch (Exception e)
                {
                    _Logger.Error("GetLocalizedText", e);
                }
            }

            return null;
        }

        /// <summary>
        /// Raises the <see cref="E:AcknowledgmentSelected"/> event.
        /// </summary>
        /// <param name="messageIds">The message ids.</param>
        /// <param name="acknowledgmentId">The acknowledgment id.</param>
        internal void OnAcknowledgmentSelected(string[] messageIds, string acknowledgmentId)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "AcknowledgmentSelected", messageIds, acknowledgmentId });

            if (AcknowledgmentSelected != null)
            {
                try
                {
                    AcknowledgmentSelected(this, new AcknowledgmentSelectedEventArgs(messageIds, acknowledgmentId));
                    _Logger.Debug("_AcknowledgmentSelected");
                }
                catch (Exception ex)
                {
                    _Logger.Error("AcknowledgmentSelected", ex);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:GetAdditionalParameters"/> event.
        /// </summary>
        /// <param name="messageId">The message to get the parameters.</param>
        /// <param name="parameterIds">The IDs of the required message parameters.</param>
        internal IEnumerable<Parameter> OnGetAdditionalParameters(string messageId, IEnumerable<string> parameterIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "GetAdditionalParameters", messageId, parameterIds });

            if (GetAdditionalParameters != null)
            {
                try
                {
                    var parameters = new List<Parameter>();
                    // One Parameter per requested id, in request order; duplicate ids give
                    // duplicate entries. The handler fills these objects, and the same list goes
                    // back to the caller. A null parameterIds throws here and ends in the empty
                    // array below.
                    foreach (var id in parameterIds)
                    {
                        parameters.Add(new Parameter { Id = id });
                    }

                    // Handlers receive the pre-built list and only complete it. The request's ids
                    // are fixed before the event is raised.
                    GetAdditionalParameters(this, new GetAdditionalParametersEventArgs(messageId, parameters));

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_GetAdditionalParameters", parameters });

                    return parameters;
                }
                catch (Exception e)
                {
                    _Logger.Error("GetAdditionalParameters", e);
                }
            }

            return new Parameter[0];
        }

        /// <summary>
        /// Raises the <see cref="E:ModifyAdditionalParameters"/> event.
        /// </summary>
        /// <param name="messageId">The message param.</param>
        /// <param name="parameters">The parameters param.</param>
        internal IEnumerable<bool> OnModifyAdditionalParameters(string messageId, IEnumerable<Parameter> parameters)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "ModifyAdditionalParameters", messageId, parameters });

            if (ModifyAdditionalParameters != null)
            {
                try
                {
                    var e = new ModifyAdditionalParametersEventArgs(messageId, parameters);
                    ModifyAdditionalParameters(this, e);

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_ModifyAdditionalParameters", e.ModifiesSuccessfully });

                    // ModifiesSuccessfully is returned exactly as the handler left it.
                    return e.ModifiesSuccessfully;
                }
                catch (Exception e)
                {
                    _Logger.Error("ModifyAdditionalParameters", e);
                }
            }

            return new bool[0];
        }

        /// <summary>
        /// Raises the <see cref="E:GetSourceClasses"/> event.
        /// </summary>
        internal IEnumerable<SourceClass> OnGetSourceClasses()
        {
            _Logger.Debug("GetSourceClasses");

            if (GetSourceClasses != null)
            {
                try
                {
                    var e = new GetSourceClassesEventArgs();
                    GetSourceClasses(this, e);

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_GetSourceClasses", e.SourceClasses });

                    // Whatever the handler stored is returned unchanged, including any null it
                    // left there.
                    return e.SourceClasses;
                }
                catch (Exception e)
                {
                    _Logger.Error("GetSourceClasses", e);
                }
            }

            return new SourceClass[0];
        }

        /// <summary>
        /// Raises the <see cref="E:GetSources"/> event.
        /// </summary>
        internal IEnumerable<Source> OnGetSources()
        {
            _Logger.Debug("GetSources");

            if (GetSources != null)
            {
                try
                {
                    var e = new GetSourcesEventArgs();
                    GetSources(this, e);

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_GetSources", e.Sources });

                    // Whatever the handler stored is returned unchanged, including any null it
                    // left there.
                    return e.Sources;
                }
                catch (Exception e)
                {
                    _Logger.Error("GetSources", e);
                }
            }

            return new Source[0];
        }

        /// <summary>
        /// Raises the <see cref="E:Causes"/> event to get the causes.
        /// </summary>
        /// <param name="locale">The locale param.</param>
        /// <param name="messageIds">The messageIds param.</param>
        internal IEnumerable<Cause> OnGetCauses(string locale, string[] messageIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "GetCauses", messageIds });

            if (Causes != null)
            {
                try
                {
                    // The Get request uses the same Causes event as edits, with no causes passed.
                    // Subscribers must read the modifier to tell a query from an add, modify or
                    // delete.
                    var e = new CausesEventArgs(CauseModifier.Get, locale, messageIds, null);
                    Causes(this, e);

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_GetCauses", e.CauseCollection });

                    return e.CauseCollection;
                }
                catch (Exception e)
                {
                    _Logger.Error("GetCauses", e);
                }
            }

            return new Cause[0];
        }

        /// <summary>
        /// Raises the <see cref="E:Causes"/> event to edit the causes.
        /// </summary>
        /// <param name="locale">The locale param.</param>
        /// <param name="messageIds">The messageIds param.</param>
        /// <param name="modifier">The kind of modification.</param>
        /// <param name="causes">The causes to modify.</param>
        internal IEnumerable<Cause> OnEditCauses(CauseModifier modifier, string locale, string[] messageIds, IEnumerable<Cause> causes)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "GetCauses", messageIds });

            if (Causes != null)
            {
                try
                {
                    // Edits raise the same event as OnGetCauses. The returned collection is
                    // whatever the handler left in CauseCollection.
                    var e = new CausesEventArgs(modifier, locale, messageIds, causes);
                    Causes(this, e);

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_GetCauses", e.CauseCollection });

                    return e.CauseCollection;
                }
                catch (Exception e)
                {
                    _Logger.Error("GetCauses", e);
                }
            }

            return new Cause[0];
        }

        /// <summary>
        /// Raises the <see cref="E:GetMessageClasses"/> event.
        /// </summary>
        internal IEnumerable<MessageClass> OnGetMessageClasses(IEnumerable<string> messageClassIds)
        {
            if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "GetMessageClasses", messageClassIds });

            if (GetMessageClasses != null)
            {
                try
                {
                    var messageClasses = new List<MessageClass>();

                    // Unlike the parameter ids above, null class ids are tolerated: the handler
                    // then receives an empty list.
                    if (messageClassIds != null)
                    {
                        foreach (var id in messageClassIds)
                        {
                            messageClasses.Add(new MessageClass { Id = id });
                        }
                    }

                    var e = new GetMessageClassesEventArgs(messageClasses);
                    GetMessageClasses(this, e);

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_GetMessageClasses", messageClasses });

                    // The list built here is returned, not a property of the event args. What the
                    // handler does reaches the caller only through this list or the MessageClass
                    // objects in it.
                    return messageClasses;
                }
                catch (Exception e)
                {
                    _Logger.Error("GetMessageClasses", e);
                }
            }

            return new MessageClass[0];
        }

        /// <summary>
        /// Raises the <see cref="E:ReadJournal"/> event.
        /// </summary>
        internal void OnReadJournal(string culture, DateTime startDateTime, DateTime endDateTime, int batchSize, string filter, out int handle, out IEnumerable<Message> messages, out IEnumerable<string> localizedText)
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("ReadJournal Culture={0}; Start={1}; End={2}; BSize={3}; Filter={4};", culture, startDateTime, endDateTime, batchSize, filter);

            if (ReadJournal != null)
            {
                try
                {
                    var e = new ReadJournalEventArgs(culture, startDateTime, endDateTime, batchSize, filter);
                    ReadJournal(this, e);
                    // Every out parameter must be assigned on each path. The try branch sets all
                    // three before returning, and the fallback after the catch sets all three
                    // again.
                    messages = e.Messages;
                    localizedText = e.LocalizedText;
                    handle = e.Handle;

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_ReadJournal", messages, localizedText, handle });

                    return;
                }
                catch (Exception e)
                {
                    _Logger.Error("ReadJournal", e);
                }
            }

            // With no handler or a failing handler, the caller gets handle -1 and empty batches.
            // The fallback overwrites anything the try branch had already assigned.
            localizedText = new string[0];
            handle = -1;
            messages = new Message[0];
        }

        internal void OnReadJournalNext(int handle, out IEnumerable<Message> messages, out IEnumerable<string> localizedText)
        {
            if (_Logger.IsDebugEnabled) _Logger.DebugFormat("ReadJournalNext {0}", handle);

            if (ReadJournalNext != null)
            {
                try
                {
                    // The handle from OnReadJournal is passed through unchanged. Mapping it to an
                    // open read is left to the handler.
                    var e = new ReadJournalNextEventArgs(handle);
                    ReadJournalNext(this, e);
                    messages = e.Messages;
                    localizedText = e.LocalizedText;

                    if (_Logger.IsDebugEnabled) _Logger.Debug(new object[] { "_ReadJournalNext", messages, localizedText });

                    return;
                }
                catch (Exception e)
                {
                    _Logger.Error("ReadJournalNext", e);
                }
            }

            // On failure the caller gets an empty batch, the same shape a normal empty batch has.
            localizedText = new string[0];
            messages = new Message[0];
        }

        internal void OnReadJournalClose(int handle)
        {
            _Logger.DebugFormat("ReadJournalClose {0}", handle);

            if (ReadJournalClose != null)
            {
                try
                {
                    // Close failures are logged only. The caller gets no signal, as this method
                    // returns nothing.
                    ReadJournalClose(this, new ReadJournalCloseEventArgs(handle));

                    if (_Logger.IsDebugEnabled) _Logger.DebugFormat("_ReadJournalClose {0}", handle);
                }
                catch (Exception e)
                {
                    _Logger.Error("ReadJournalClose", e);
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Auslöser für das IDispose Interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Managed cleanup has already happened, so any finalizer must not run it again.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is released. The manager is the only resource this class
        /// frees.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Wenn Disposing==true, dann werden die referenzierten Objekte
            // freigegeben.
            if (disposing)
            {
                // The null check makes a second Dispose a no-op. After disposal every public
                // method that uses the manager throws NullReferenceException.
                if (_MessageManager != null)
                {
                    _MessageManager.Dispose();
                    _MessageManager = null;
                }
            }
        }

        #endregion
    }
}
