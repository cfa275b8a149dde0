/*
 * Turns trees of sources into the flat shape used by the service contracts. Each node's children
 * are created lazily on first read. ConvertSourceArray walks each tree depth-first. It appends
 * every node to one shared flat list and records the node's children only by their ids. SendData
 * copies a single node without its children.
 */
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// Represents a source.
  /// </summary>
  /// <seealso cref="MiveTra.Connectors.Framework.Diagnose.SourceClass"/>
  public class Source {
    /// <summary>
    /// Backing field for Childs; it stays null until the property is first read.
    /// </summary>
    private IList<Source> _Childs;
    private IList<Parameter> _ParameterList;

    /// <summary>
    /// The id of the source.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// The textid for the source.
    /// </summary>
    public string TextId { get; set; }

    /// <summary>
    /// The id of the sourceclass.
    /// </summary>
    public string SourceClassId { get; set; }

    /// <summary>
    /// Gets a list of the sourcechilds.
    /// </summary>
    public IList<Source> Childs {
      // Reading the property creates an empty list on first access, so callers can add children
      // directly and the getter never returns null.
      get { return _Childs ?? (_Childs = new List<Source>()); }
    }

    /// <summary>
    /// Gets a list of the parameters for the source.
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
      toString.AppendFormat(CultureInfo.InvariantCulture, "Source");
      toString.AppendLine();
      if (Id != null) {
        toString.AppendFormat("Id: {0}", Id);
        toString.AppendLine();
      }

      if (TextId != null) {
        toString.AppendFormat("TextId: {0}", TextId);
        toString.AppendLine();
      }

      if (SourceClassId != null) {
        toString.AppendFormat("SourceClassId: {0}", SourceClassId);
        toString.AppendLine();
      }

      // Reading Childs and ParameterList here creates empty lists if none existed yet.
      if (Childs != null) {
        foreach (Source x in Childs) {
          // Each child is formatted through its own ToString, so nested children appear
          // recursively.
          toString.AppendFormat("Child: {0}", x);
          toString.AppendLine();
        }
      }

      if (ParameterList != null) {
        foreach (Parameter x in ParameterList) {
          toString.AppendFormat("ParameterList: {0}", x);
          toString.AppendLine();
        }
      }

      return toString.ToString();
    }

    private static void ConvertSource(
      Source source, List<Contracts.Source> flatSourceList) {
      // The parent is added before its children are converted, so the flat list is in pre-order.
      // For example, A with children B and C, where B has child D, gives [A, B, D, C], and
      // A.ChildIds is [B, C].
      Contracts.Source src = new Contracts.Source();
      flatSourceList.Add(src);

      src.Id = source.Id;
      src.TextId = source.TextId;
      src.SourceClassId = source.SourceClassId;
      // This call both collects the child ids and appends each child's whole subtree to the same
      // flat list.
      src.ChildIds = ConvertSourceTreeToFlatList(
                            source.Childs, flatSourceList);
      src.Parameters = Parameter.ConvertParameterCollection(
                              source.ParameterList, false);
    }

    /// <summary>
    /// Copies one node only: ChildIds is not set and no children are converted.
    /// </summary>
    internal static Contracts.Source SendData(Source source) {
      Contracts.Source result = new Contracts.Source();

      result.Id = source.Id;
      result.TextId = source.TextId;
      result.SourceClassId = source.SourceClassId;
      result.Parameters =
        Parameter.ConvertParameterCollection(source.ParameterList, true);

      return result;
    }

    internal static IEnumerable<Contracts.Source> ConvertSourceArray(
      IEnumerable<Source> sourceArray) {
      List<Contracts.Source> result = new List<Contracts.Source>();
      // Each root is appended together with its entire subtree.
      foreach (Source src in sourceArray)
        ConvertSource(src, result);

      return result;
    }

    private static IEnumerable<string> ConvertSourceTreeToFlatList(
      IEnumerable<Source> sourceCollection,
      List<Contracts.Source> flatSourceList) {
      // Called from ConvertSource with Childs, which is never null, so a leaf gets an empty id
      // list rather than null.
      if (sourceCollection == null)
        return null;
      else {
        List<string> sourceIds = new List<string>();

        foreach (Source src in sourceCollection) {
          sourceIds.Add(src.Id);
          ConvertSource(src, flatSourceList);
        }

        return sourceIds;
      }
    }
  }
}
