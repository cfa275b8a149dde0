using System.ComponentModel;
using MiveTra.Base.UI;

namespace MiveTra.Base.UI
{
  /// <summary>
  /// <see cref="DisplayNameAttribute"/> with support for localization. It automatically calls
  /// <see cref="LanguageManager .GetString(System.Resources.ResourceManager,System.String,System.Globalization.CultureInfo)"/>
  /// </summary>
  [System.AttributeUsage(
     System.AttributeTargets.Class |
     System.AttributeTargets.Method |
     System.AttributeTargets.Property |
     System.AttributeTargets.Event)]
  public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
  {
    /// <summary>
    /// Holds the resource key, not the translated text; translation happens on each read of
    /// DisplayName.
    /// </summary>
    private readonly string _DisplayName;

    /// <summary>
    /// Creates a new LocalizedDisplayNameAttribute
    /// </summary>
    /// <param name="Name"></param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Name", Justification = "Spelling is correct")]
    public LocalizedDisplayNameAttribute(string Name)
    {
      _DisplayName = Name;
    }

    /// <summary>
    /// Returns the name of the attribute
    /// </summary>
    public string Name
    {
      get
      {
        return _DisplayName;
      }
    }

    /// <summary>
    /// The display name of the attribute
    /// </summary>
    public override string DisplayName
    {
      get
      {
        // Looks up the key with no resource manager and no culture, leaving both choices to the
        // current thread's language manager, so the text follows language changes at read time.
        var manager = UIAdjustments.CurrentThreadLanguageManager;
        if (manager == null)
          return _DisplayName;
        return manager.GetString((System.Resources.ResourceManager)null, _DisplayName, (System.Globalization.CultureInfo)null);
      }
    }
  }
}
