using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MiveTra.Base;
using MiveTra.Base.Interfaces;
using MiveTra.Connectors.WoodScout.Contracts;

namespace MiveTra.Connectors.WoodScout.UI
{
  /// <summary>
  /// This class implements the IDiagnoseMessage interface which is used by
  /// the DefaultDiagnoseManager.
  /// </summary>
  internal class DiagnoseMessageModel : IDiagnoseMessage
  {
    #region Fields
    private readonly IConfigManager _ConfigManager;
    private CultureInfo _LastCulture;
    private string _LastText;
    #endregion

    internal DiagnoseMessageModel(IConfigManager configManager)
    {
      _ConfigManager = configManager;
    }

    #region IDiagnoseMessage Members
    /// <summary>
    /// Gets the ID of the message.
    /// </summary>
    /// <value>The id.</value>
    public int Id { get; set; }

    /// <summary>
    /// Gets the category of the message.
    /// </summary>
    /// <value>The category.</value>
    public DiagnoseSourceCategory Category { get; set; }

    /// <summary>
    /// Gets the filling words for this error message.
    /// </summary>
    internal IEnumerable<string> FillingWords { get; set; }

    /// <summary>
    /// Gets the localized text of the message.
    /// </summary>
    /// <param name="culture">The culture.</param>
    /// <returns>The error as a string.</returns>
    public string GetLocalizedTextWithFillingWords(CultureInfo culture)
    {
      if (culture == null)
        throw new ArgumentNullException("culture");

      // The cache holds a single culture. Switching back and forth between two cultures reloads
      // the text each time. Id and FillingWords are not part of the cache key, so changing them
      // after the first call leaves stale text.
      if (Equals(culture, _LastCulture))
        return _LastText;

      _LastCulture = culture;
      _LastText = GetLocalizedTextFromConfig(culture, _ConfigManager, Id, FillingWords);

      return _LastText;
    }

    public string ArchitectureObjectInstanceName { get; set; }

    /// <summary>
    /// Gets the value which is true for non-diagnose messages that are used to inform the user.
    /// </summary>
    public bool IsPulse { get; internal set; }

    #endregion

    /// <summary>
    /// Never throws: any failure, including a missing config entry or a format error, yields the
    /// NoMessageText fallback containing the id.
    /// </summary>
    internal static String GetLocalizedTextFromConfig(CultureInfo culture, IConfigManager configManager, Int32 id,
      IEnumerable<String> fillingWords)
    {
      try
      {
        // First resolves the message's nameId from the config, then looks up that text for the
        // culture.
        var messageNameId = configManager.GetValue("/DiagInfo/AOClass/Message[@id=" + id + "]/@nameId");

        var localizedMessage = configManager.GetLocalizedText(messageNameId, "/DiagInfo", culture);
        if (String.IsNullOrEmpty(localizedMessage))
        {
          return String.Format(CultureInfo.CurrentUICulture, Properties.Resources.NoMessageText, id);
        }
        else
        {
          // Replace filling words
          if (fillingWords != null && fillingWords.Count() > 0)
          {
            // Placeholders are 1-based, #n#. Each is rewritten to a 0-based composite format item.
            // For example, "#1# at #2#" becomes "{0} at {1}" and is then filled with the words in
            // order.
            var matchCollection = Regex.Matches(localizedMessage, @"#\d+#");
            foreach (Match mactch in matchCollection)
            {
              Int32? number = mactch.Value.Substring(1, mactch.Value.Length - 2).TryToInt32();
              if (number.HasValue)
              {
                var f = number.Value - 1;
                localizedMessage = localizedMessage.Replace(mactch.Value, "{" + f + "}");
              }
            }
            // A placeholder number beyond the number of filling words, or #0# which becomes {-1},
            // makes Format throw. The catch then returns the fallback text.
            return String.Format(culture, localizedMessage, fillingWords.ToArray());
          }
          // With no filling words, the #n# markers are left in the text unchanged.
          return localizedMessage;
        }
      }
      catch
      {
        return String.Format(CultureInfo.CurrentUICulture, Properties.Resources.NoMessageText, id);
      }
    }

    /// <summary>
    /// Generates the message.
    /// </summary>
    /// <param name="diagnoseMessage">The message.</param>
    /// <returns>The message.</returns>
    internal static DiagnoseMessageModel GenerateMessage(IConfigManager configManager,
      DiagnoseMessage diagnoseMessage, bool isPulse)
    {
      return new DiagnoseMessageModel(configManager)
      {
        Id = diagnoseMessage.Id,
        Category = ConvertCategory(diagnoseMessage.Category),
        IsPulse = isPulse,
        ArchitectureObjectInstanceName = diagnoseMessage.ArchitectureObjectInstanceName,
        FillingWords = diagnoseMessage.FillingWords
      };
    }

    /// <summary>
    /// Converts the category.
    /// </summary>
    /// <param name="category">The category.</param>
    /// <returns>The converted category.</returns>
    private static DiagnoseSourceCategory ConvertCategory(DiagnoseCategory category)
    {
      switch (category)
      {
        case DiagnoseCategory.Error:
          return DiagnoseSourceCategory.Error;
        case DiagnoseCategory.Warning:
          return DiagnoseSourceCategory.Warning;
        case DiagnoseCategory.UserInstruction:
          return DiagnoseSourceCategory.UserInstruction;
      }
      // Any category without a mapping throws, so a newly added DiagnoseCategory value must also
      // be mapped here.
      throw new ArgumentOutOfRangeException("category");
    }
  }
}
