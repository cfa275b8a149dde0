namespace MiveTra.Base.Settings
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a collection of custom application settings.
    /// </summary>
    [Serializable]
    public class CustomSettingsCollection : Collection<CustomSetting>
    {
    }
}
