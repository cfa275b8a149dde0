namespace MiveTra.Base.ListBase.Client
{
  /// <summary>
  /// Delegate to forward connected status change events.
  /// </summary>
  internal delegate void ConnectedChangedEventHandler(object sender, bool isConnected);
}
