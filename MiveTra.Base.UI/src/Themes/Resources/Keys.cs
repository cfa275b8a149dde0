namespace MiveTra.Base.UI.Themes.Resources
{
    /// <summary>
    /// Owner type of the public theme keys (the arrow, computer and volume images of InternalKeys
    /// are keyed with it).
    /// </summary>
    public static class Keys
    {
    }
}
