using MiveTra.Base.Services;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;

namespace MiveTra.Connectors.Framework.Diagnose.Contracts {
  /// <summary>
  /// Provides methods to work with messages (e.g. getting their state or acknowlegding them).
  /// </summary>
  [ServiceContract(Namespace = "http://services.example/services/diagnose/diag",
    Name = "IDiagnose",
    SessionMode = SessionMode.Required,
    CallbackContract = typeof(IDiagnoseCallback))]
  [InterfaceVersion(1, 0)]
  public interface IDiagnose {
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
    /// Gets all active messages.
    /// </summary>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Message"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "ActiveMessages",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<Message> ActiveMessages();

    /// <summary>
    /// Gets a list of <see cref="MiveTra.Connectors.Framework.Diagnose.Contracts.MessageClass"/>
    /// </summary>
    /// <param name="messageClassIds">A list of messageclass-ids.</param>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.MessageClass"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "GetMessageClasses",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<MessageClass> GetMessageClasses(IEnumerable<string> messageClassIds);

    /// <summary>
    /// Gets all source ids with their corresponding parameters.
    /// </summary>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.GetSourceTreeResponse"/>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1024:UsePropertiesWhereAppropriate",
      Justification = "WCF not support Propertys")]
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "GetSourceTree",
      IsInitiating = true, IsTerminating = false)]
    GetSourceTreeResponse GetSourceTree();

    /// <summary>
    /// Gets the source tree data.
    /// </summary>
    /// <param name="messageIds">A list of message-Ids.</param>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Source"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "GetSourceTreeData",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<Source> GetSourceTreeData(IEnumerable<string> messageIds);

    /// <summary>
    /// Gets the source tree data by Id.
    /// </summary>
    /// <param name="sourceIds">A list of sourceids.</param>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Source"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "GetSourceTreeDataById",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<Source> GetSourceTreeDataById(IEnumerable<string> sourceIds);

    /// <summary>
    /// Gets the causes of the messages.
    /// </summary>
    /// <param name="messageIds">A list of messageids.</param>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Cause"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "GetCauses",
      IsInitiating = true, IsTerminating = false)]
    IEnumerable<Cause> GetCauses(IEnumerable<string> messageIds);

    /// <summary>
    /// Edits the causes.
    /// </summary>
    /// <remarks>
    ///	Causes with an empty list of <see cref="Parameter">parameters</see> will be interpreted as exceptions
    ///	for the given message and will be deleted.
    ///	Just in case of saving message exceptions the message text IDs will be saved as well.
    ///	Messages which are currently active will be activated with the new parameter values from configuration
    ///	instead of messages’ causes in any other case.
    /// </remarks>
    /// <param name="modifier">The modifier.</param>
    /// <param name="messageIds">A list of messageids.</param>
    /// <param name="causes">A list of causes.</param>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.CauseModifier"/>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Cause"/>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(
      Name = "EditCauses",
      IsInitiating = true, IsTerminating = false)]
    void EditCauses(CauseModifier modifier,
                    IEnumerable<string> messageIds,
                    IEnumerable<Cause> causes);

    /// <summary>
    /// Gets the additional parameters with their states.
    /// </summary>
    /// <param name="parameterRequests">A list of parameterrequests.</param>
    /// <remarks>This is used for messages with an additional patameter request,
    ///				otherwise use <see cref="GetSourceTreeData"/> instead.</remarks>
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
    /// Acknowledges the messages.
    /// </summary>
    /// <param name="userAcknowledgeRequest">A list of useracknowledgerequests.</param>
    /// <remarks>Only valid if exclusive state of the client application is acitve.</remarks>
    /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Contracts.UserAcknowledgeRequest"/>
    [FaultContract(typeof(System.ArgumentNullException))]
    [OperationContract(
      Name = "UserAcknowledge",
      IsInitiating = true, IsTerminating = false)]
    void UserAcknowledge(UserAcknowledgeRequest userAcknowledgeRequest);

    /// <summary>
    /// Registers the callback.
    /// </summary>
    /// <seealso cref="IDiagnoseCallback"/>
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
  public interface IDiagnoseCallback {
    /// <summary>
    /// Gets a list of <see cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Message"/>.
    /// </summary>
    /// <param name="changes">
    ///	A message data of type
    ///		<see cref="MiveTra.Connectors.Framework.Diagnose.Contracts.Message"/>.
    ///	</param>
    /// <remarks>Only valid if exclusive state of the client application is acitve.</remarks>
    [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = int.MaxValue)]
    [OperationContract(Name = "MessageChanges")]
    void MessageChanges(IEnumerable<Message> changes);
  }
}
