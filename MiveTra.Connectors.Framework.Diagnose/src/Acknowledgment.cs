namespace MiveTra.Connectors.Framework.Diagnose
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Text;
  using Contracts2 = MiveTra.Connectors.Framework.Diagnose.Contracts;

  /// <summary>
  /// Class for Acknowledgment
  /// </summary>
  public class Acknowledgment
  {
    #region Member
    #endregion

    #region Property
    /// <summary>
    /// Gets or sets unique identification.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the text identifier.
    /// </summary>
    public string TextId { get; set; }

    /// <summary>
    /// Gets the parameters.
    /// </summary>
    private IList<Parameter> _ParameterList;
    /// <summary>
    /// The list is created on first read, so this getter never returns null and there is no setter;
    /// callers add to the returned list instead of replacing it.
    /// </summary>
    public IList<Parameter> ParameterList
    {
      get
      {
        // Lazy creation means an object that is never read keeps a null field, but every reader
        // sees the same single list from then on.
        return _ParameterList ?? (_ParameterList = new List<Parameter>());
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Convert to string
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
    /// </returns>
    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      // Only this header line uses the invariant culture; the lines below use the current culture
      // when they format their values.
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "Acknowledgment");
      stringBuilder.AppendLine();
      if (this.Id != null)
      {
        stringBuilder.AppendFormat("Id: {0}", this.Id);
        stringBuilder.AppendLine();
      }
      if (this.TextId != null)
      {
        stringBuilder.AppendFormat("TextId: {0}", this.TextId);
        stringBuilder.AppendLine();
      }
      // This check cannot fail because the getter always returns a list; an empty list just prints
      // no parameter lines.
      if (this.ParameterList != null)
      {
        foreach (var item in this.ParameterList)
        {
          stringBuilder.AppendFormat("ParameterList: {0}", item);
          stringBuilder.AppendLine();
        }
      }

      return stringBuilder.ToString();
    }

    #region Conversion
    /// <summary>
    /// Converts a proxy class to a Diagnose data contract.
    /// </summary>
    /// <param name="acknowledgment">The proxy class.</param>
    /// <returns>
    /// The data contract.
    /// </returns>
    private static Contracts2.Acknowledgment ConvertAcknowledgment(Acknowledgment acknowledgment)
    {
      // Proxy parameters are passed through Parameter.ConvertParameterCollection with the flag set
      // to true, the same way Cause.ConvertCause does it.
      return new Contracts2.Acknowledgment()
               {
                   Id = acknowledgment.Id,
                   TextId = acknowledgment.TextId,
                   Parameters = Parameter.ConvertParameterCollection(acknowledgment.ParameterList, true)
               };
    }

    /// <summary>
    /// Converts acknowledgment proxy classes to Diagnose data contracts.
    /// </summary>
    /// <param name="acknowledgmentCollection">The proxy classes.</param>
    /// <returns>
    /// The diagnose data contracts.
    /// </returns>
    internal static IEnumerable<Contracts2.Acknowledgment> ConvertAcknowledgmentCollection(IEnumerable<Acknowledgment> acknowledgmentCollection)
    {
      // The result is built eagerly into a list, so the source is enumerated exactly once here and
      // a null collection throws at the foreach.
      List<Contracts2.Acknowledgment> list = new List<Contracts2.Acknowledgment>();

      foreach (var acknowledgment in acknowledgmentCollection)
      {
        list.Add(ConvertAcknowledgment(acknowledgment));
      }

      return list;
    }
    #endregion
    #endregion
  }
}
