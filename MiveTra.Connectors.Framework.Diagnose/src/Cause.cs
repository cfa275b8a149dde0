namespace MiveTra.Connectors.Framework.Diagnose
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Text;
  using Contracts2 = MiveTra.Connectors.Framework.Diagnose.Contracts;

  /// <summary>
  /// Class for Cause
  /// </summary>
  public class Cause
  {
    #region Member
    #endregion

    #region Property
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the related message identifier.
    /// </summary>
    public IEnumerable<string> RelatedMessageIds { get; set; }

    /// <summary>
    /// Gets the parameters.
    /// </summary>
    private IList<Parameter> _ParameterList;
    /// <summary>
    /// The list is created on first read and has no setter, so the reverse conversion below can add
    /// to it directly.
    /// </summary>
    public IList<Parameter> ParameterList
    {
      get
      {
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
      stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "Cause");
      stringBuilder.AppendLine();
      if (this.Id != null)
      {
        stringBuilder.AppendFormat("Id: {0}", this.Id);
        stringBuilder.AppendLine();
      }

      if (this.Name != null)
      {
        stringBuilder.AppendFormat("Name: {0}", this.Name);
        stringBuilder.AppendLine();
      }

      // RelatedMessageIds has a public setter and may be null, unlike ParameterList, which is why
      // it is checked here.
      if (this.RelatedMessageIds != null)
      {
        foreach (var item in this.RelatedMessageIds)
        {
          // The label is printed exactly as spelled here, and the contract Cause prints the same
          // label, so text from both forms looks the same.
          stringBuilder.AppendFormat("ReleatedMessageId: {0}", item);
          stringBuilder.AppendLine();
        }
      }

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
    /// The related id sequence is passed by reference and not copied, so the contract sees any
    /// later change made to it through the proxy.
    /// </summary>
    internal static Contracts2.Cause ConvertCause(Cause cause)
    {
      return new Contracts2.Cause()
               {
                   Id = cause.Id,
                   Name = cause.Name,
                   RelatedMessageIds = cause.RelatedMessageIds,
                   Parameters = Parameter.ConvertParameterCollection(cause.ParameterList, true)
               };
    }

    /// <summary>
    /// Converts cause proxy classes to Diagnose data contracts.
    /// </summary>
    /// <param name="causes">The proxy classes.</param>
    /// <returns>
    /// The diagnose data contracts.
    /// </returns>
    internal static IList<Contracts2.Cause> ConvertCauses(IEnumerable<Cause> causes)
    {
      // Converts eagerly and keeps the input order; a null argument throws at the foreach.
      List<Contracts2.Cause> list = new List<Contracts2.Cause>();

      foreach (var sourceClass in causes)
      {
        list.Add(ConvertCause(sourceClass));
      }

      return list;
    }

    /// <summary>
    /// Converts Diagnose cause data contracts to proxy classes.
    /// </summary>
    /// <param name="causes">The diagnose data contracts.</param>
    /// <returns>
    /// The proxy classes.
    /// </returns>
    internal static IEnumerable<Cause> ConvertReverseCauses(IEnumerable<Contracts2.Cause> causes)
    {
      List<Cause> list = new List<Cause>();

      foreach (var cause in causes)
      {
        list.Add(ConvertReverseCause(cause));
      }

      return list;
    }

    /// <summary>
    /// A contract with RelatedMessageIds or Parameters unset gives empty lists.
    /// </summary>
    private static Cause ConvertReverseCause(Contracts2.Cause cause)
    {
      var dest = new Cause();

      dest.Id = cause.Id;
      dest.Name = cause.Name;

      // The ids are copied into a new list so the proxy does not share the contract's sequence.
      var relatedMessageList = new List<string>();
      if (cause.RelatedMessageIds != null)
      {
        foreach (var messageId in cause.RelatedMessageIds)
        {
          relatedMessageList.Add(messageId);
        }
      }
      dest.RelatedMessageIds = relatedMessageList;

      if (cause.Parameters != null)
      {
        foreach (var parameter in cause.Parameters)
        {
          // This adds to the lazily created ParameterList, so the proxy list ends up in the same
          // order as the contract's parameters.
          dest.ParameterList.Add(Parameter.ConvertReverseParameter(parameter));
        }
      }

      return dest;
    }

    /// <summary>
    /// Each contract value maps to the proxy value of the same name; any other value, such as a
    /// cast integer, throws instead of falling through silently.
    /// </summary>
    internal static CauseModifier ConvertCauseModifier(Contracts2.CauseModifier modifier)
    {
      switch (modifier)
      {
        case Contracts2.CauseModifier.Get:
          return CauseModifier.Get;

        case Contracts2.CauseModifier.Create:
          return CauseModifier.Create;

        case Contracts2.CauseModifier.Modify:
          return CauseModifier.Modify;

        case Contracts2.CauseModifier.Delete:
          return CauseModifier.Delete;

        default:
          throw new ArgumentOutOfRangeException("modifier");
      }
    }
    #endregion
    #endregion
  }
}
