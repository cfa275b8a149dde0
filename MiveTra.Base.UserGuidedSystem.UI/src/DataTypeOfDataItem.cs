namespace MiveTra.Base.UserGuidedSystem.UI
{
    /// <summary>
    /// Kind of a display row, stored in the row's int property DataType.
    /// </summary>
    internal enum DataTypeOfDataItem
    {
        Aggregat,
        Parameter
    }
}
