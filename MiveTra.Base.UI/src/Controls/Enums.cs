namespace MiveTra.Base.UI.Controls
{
    /// <summary>
    /// State of a device shown by a control (colour of a key or balloon).
    /// </summary>
    public enum DeviceState
    {
        Off,
        Ok,
        Warning,
        Alarm,
        Macro
    }

    /// <summary>
    /// Height of a table: fit to its rows, or collapsed to its content.
    /// </summary>
    public enum ExtentTable
    {
        Fit,
        Collapsed
    }

    /// <summary>
    /// Side of the placement target where an info balloon opens.
    /// </summary>
    public enum InfoBalloonPlacement
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
