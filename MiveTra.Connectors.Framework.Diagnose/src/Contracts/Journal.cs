using MiveTra.Base.Services;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;

namespace MiveTra.Connectors.Framework.Diagnose.Contracts {
  /// <summary>
  /// Provides methods to work with the journal.
  /// </summary>
  [ServiceContract(Namespace = "http://services.example/services/diagnose/journal",
    Name = "IJournal",
    SessionMode = SessionMode.Required,
    CallbackContract = typeof(IJournalCallback))]
  [InterfaceVersion(1, 0)]
  public interface IJournal {
    /// <summary>
    /// Gets the current culture info.
    /// </summary>
    [OperationContract(
      Name = "CurrentCulture",
      IsInitiating = true, IsTerminating = false)]
    string CurrentCulture();

    /// <summary>
    /// Change the culture info.
    /// </summary>
    [OperationContract(
      Name = "ChangeCulture",
      IsInitiating = true, IsTerminating = false)]
    bool ChangeCulture(string langId);

    /// <summary>
    /// Reads the journal data.
    /// </summary>
    /// <remarks>
    ///	<see cref="ReadJournalRequest.FilterIDList"/>
    ///	Data yet not been read can be obtained by using function ReadJournalNext.
    ///	Use function ReadJournalClose to close the file.
    ///	</remarks>
    /// <param name="readJournalRequest">A readjournalrequest.</param>
    /// <returns>A collection of <see cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Message"/></returns>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.ReadJournalRequest"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [FaultContract(typeof(System.ArgumentNullException))]
    [OperationContract(
      Name = "ReadJournal",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<Message> ReadJournal(ReadJournalRequest readJournalRequest);

    /// <summary>
    /// Reads the next journal data.
    /// </summary>
    /// <returns>A collection of <see cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Message"/>.</returns>
    /// <seealso cref="ReadJournal"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "ReadJournalNext",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<Message> ReadJournalNext();

    /// <summary>
    /// Reads the journal close.
    /// </summary>
    /// <seealso cref="ReadJournal"/>
    [OperationContract(
      Name = "ReadJournalClose",
      IsInitiating = true, IsTerminating = false)]
    void ReadJournalClose();

    /// <summary>
    /// Gets the additional parameters with their states.
    /// </summary>
    /// <param name="parameterRequests">A list of parameterrequests.</param>
    /// <remarks>This is used for messages with an additional patameter request,
    ///				otherwise use <see cref="IDiagnose.GetSourceTreeData"/> instead.</remarks>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.GetAdditionalParametersRequest"/>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterList"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "GetAdditionalParameters",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<ParameterList> GetAdditionalParameters(
        IEnumerable<GetAdditionalParametersRequest> parameterRequests);

    /// <summary>
    /// Modifies the parameters.
    /// </summary>
    /// <param name="parameterList">A list of parameterlists.</param>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.ModifyParametersResponse"/>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterList"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "ModifyParameters",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<ModifyParametersResponse> ModifyParameters(
        IEnumerable<ParameterList> parameterList);

    /// <summary>
    /// Registers the callback.
    /// </summary>
    /// <seealso cref="IJournalCallback"/>
    [OperationContract(
      Name = "RegisterCallback",
      IsInitiating = true, IsTerminating = false)]
    void RegisterCallback();

    /// <summary>
    /// Unregisters the callback.
    /// </summary>
    [OperationContract(
      Name = "UnregisterCallback",
      IsInitiating = true, IsTerminating = false)]
    void UnregisterCallback();
  }

  /// <summary>
  /// Callback used fo notification
  /// </summary>
  public interface IJournalCallback {
    /// <summary>
    /// Gets a list of <see cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Message"/>.
    /// </summary>
    /// <param name="newMessages">
    ///	A message data of type
    ///		<see cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Message"/>.
    ///	</param>
    /// <remarks>Only valid if exclusive state of the client application is acitve.</remarks>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(Name = "NewStatusMessages")]
    void NewStatusMessages(IEnumerable<Message> newMessages);
  }
}
