using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// Represents a sourceclass.
  /// </summary>
  /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.Source"/>
  public class SourceClass {
    /// <summary>
    /// Created on first access, so ParameterList never returns null.
    /// </summary>
    private IList<Parameter> _ParameterList;

    /// <summary>
    /// The id of the sourceclass.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// The text id for the sourceclass.
    /// </summary>
    public string TextId { get; set; }

    /// <summary>
    /// Gets a list of the parameters.
    /// </summary>
    public IList<Parameter> ParameterList {
      get { return _ParameterList ?? (_ParameterList = new List<Parameter>()); }
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString() {
      StringBuilder toString = new StringBuilder();
      toString.AppendFormat(CultureInfo.InvariantCulture, "SourceClass");
      toString.AppendLine();
      if (Id != null) {
        toString.AppendFormat("Id: {0}", Id);
        toString.AppendLine();
      }

      if (TextId != null) {
        toString.AppendFormat("TextId: {0}", TextId);
        toString.AppendLine();
      }

      // Always true, because the getter creates the list; reading it in ToString allocates an
      // empty list.
      if (ParameterList != null) {
        foreach (Parameter x in ParameterList) {
          toString.AppendFormat("ParameterList: {0}", x);
          toString.AppendLine();
        }
      }

      return toString.ToString();
    }

    /// <summary>
    /// Parameters are converted with the same true flag as Source.SendData, unlike the tree
    /// conversion of sources.
    /// </summary>
    internal static Contracts.SourceClass ConvertSourceClass(
      SourceClass sourceClass) {
      Contracts.SourceClass result = new Contracts.SourceClass();
      result.Id = sourceClass.Id;
      result.TextId = sourceClass.TextId;
      result.Parameters = Parameter.ConvertParameterCollection(
                              sourceClass.ParameterList, true);

      return result;
    }

    /// <summary>
    /// Keeps the input order and yields one contract per source class; an empty input gives an
    /// empty list.
    /// </summary>
    internal static IEnumerable<Contracts.SourceClass> ConvertSourceClassesArray(
      IEnumerable<SourceClass> sourceClasses) {
      List<Contracts.SourceClass> result = new List<Contracts.SourceClass>();
      foreach (SourceClass serSrcClass in sourceClasses)
        result.Add(ConvertSourceClass(serSrcClass));

      return result;
    }
  }

}
