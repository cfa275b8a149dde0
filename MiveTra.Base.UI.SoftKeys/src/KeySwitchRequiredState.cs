namespace MiveTra.Base.UI.SoftKeys
{
    /// <summary>
    /// Required state of the keyswitch attached to a button 
    /// </summary>
    public enum KeySwitchRequiredState
    {
        /// <summary>
        /// disabled, invisible, or pressed for a SoftKeyToggle 
        /// </summary>
        NotRequired,
        /// <summary>
        /// enabled, pressed non locked, or not pressed 
        /// </summary>
        Required,
        /// <summary>
        /// pressed locked (implicit), or pressed non-locked 
        /// </summary>
        PressNow
    }
}
