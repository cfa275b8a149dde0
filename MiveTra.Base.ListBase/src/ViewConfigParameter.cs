/*
 * Describes how one configured parameter appears in a view: its name, an optional writable flag
 * and any access rights. All constructors funnel into Init. The ParameterConfigBase overloads
 * reject null and take the parameter's Name, while the string overloads store whatever name is
 * given, null included. An access right records an assembly namespace and a privilege id, with a
 * Writable and a Visible subtype that differ only by type. Both collection classes are plain
 * serializable collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiveTra.Base.ListBase
{
  /// <summary>
  /// Configuration of one parameter within the view config
  /// </summary>
  /// <remarks>
  /// One parameter needs to be referenced by its name. This
  /// name must match to the full name of the parameter
  /// that is configured with the parameter config.
  /// </remarks>
  [Serializable]
  public class ViewConfigParameter
  {
    /// <summary>
    /// Stays null until AccessRights is first read, so a parameter without rights allocates no
    /// collection.
    /// </summary>
    private ViewConfigParameterAccessRightCollection _AccessRights;

    /// <summary>
    /// Default Construktor
    /// </summary>
    public ViewConfigParameter()
    {
    }

    /// <summary>
    /// "MOST" Construktor
    /// </summary>
    /// <param name="parameter">The ParameterConfig that should be referenced as a "Most" element.</param>
    /// <param name="writable">Controls settings of parameter within a new ViewEntry</param>
    /// <exception cref="ArgumentNullException">Parameter must not be null</exception>
    public ViewConfigParameter(ParameterConfigBase parameter, bool? writable = null)
    {
      if (parameter == null) throw new ArgumentNullException("parameter");
      Init(parameter.Name, writable, null);
    }

    /// <summary>
    /// "MOST" Construktor with AccessRights
    /// </summary>
    /// <param name="parameter">The ParameterConfig that should be referenced as a "Most" element.</param>
    /// <param name="args">One or more elements of ViewConfigParameterAccessRight</param>
    /// <exception cref="ArgumentNullException">Parameter must not be null</exception>
    public ViewConfigParameter(ParameterConfigBase parameter, params ViewConfigParameterAccessRight[] args)
    {
      if (parameter == null) throw new ArgumentNullException("parameter");
      Init(parameter.Name, null, args);
    }

    /// <summary>
    /// Default Construktor for "Parameters" elements
    /// </summary>
    /// <param name="parameterName">Name of a defined Parameter which shall appear in Setup-Mode View</param>
    /// <param name="writable">Controls settings of parameter within a new ViewEntry</param>
    public ViewConfigParameter(string parameterName, bool? writable = null)
    {
      Init(parameterName, writable, null);
    }

    /// <summary>
    /// Default Construktor for "Parameters" elements with AccessRights
    /// </summary>
    /// <param name="parameterName">Name of a defined Parameter which shall appear in Setup-Mode View</param>
    /// <param name="args">One or more elements of ViewConfigParameterAccessRight</param>
    public ViewConfigParameter(string parameterName, params ViewConfigParameterAccessRight[] args)
    {
      Init(parameterName, null, args);
    }

    /// <summary>
    /// Stores the name and flag as given, with null writable kept as null, then appends each
    /// supplied right through the AccessRights getter, which creates the collection on demand. A
    /// null args adds nothing.
    /// </summary>
    protected void Init(string parameterName, bool? writable, IEnumerable<ViewConfigParameterAccessRight> args)
    {
      ParameterName = parameterName;
      Writable = writable;

      if (args != null)
      {
        foreach (var ar in args)
        {
          AccessRights.Add(ar);
        }
      }
    }

    public string ParameterName { get; set; }
    public bool? Writable { get; set; }
    /// <summary>
    /// Created lazily on first read, so this never returns null, even for default-constructed
    /// instances or ones deserialized with the field still null.
    /// </summary>
    public ViewConfigParameterAccessRightCollection AccessRights
    {
      get
      {
        if (_AccessRights == null)
        {
          _AccessRights = new ViewConfigParameterAccessRightCollection();
        }
        return _AccessRights;
      }
    }
  }

  /// <summary>
  /// Adds no rules of its own, so duplicates and null entries are accepted.
  /// </summary>
  [Serializable]
  public class ViewConfigParameterCollection : Collection<ViewConfigParameter>
  {
  }

  /// <summary>
  /// Base for access-right markers; both values are set in the constructor and cannot be changed
  /// from outside the class afterwards.
  /// </summary>
  [Serializable]
  public abstract class ViewConfigParameterAccessRight
  {
    protected ViewConfigParameterAccessRight(string assemblyNamespace, string privilegeId)
    {
      AssemblyNamespace = assemblyNamespace;
      PrivilegeId = privilegeId;
    }

    public string AssemblyNamespace { get; private set; }
    public string PrivilegeId { get; private set; }
  }

  /// <summary>
  /// Writable marker; only its type tells it apart from the Visible subtype.
  /// </summary>
  [Serializable]
  public sealed class ViewConfigParameterAccessRightWritable : ViewConfigParameterAccessRight
  {
    public ViewConfigParameterAccessRightWritable(string assemblyNamespace, string privilegeId)
      : base(assemblyNamespace, privilegeId)
    {
    }
  }

  [Serializable]
  public sealed class ViewConfigParameterAccessRightVisible : ViewConfigParameterAccessRight
  {
    public ViewConfigParameterAccessRightVisible(string assemblyNamespace, string privilegeId)
      : base(assemblyNamespace, privilegeId)
    {
    }
  }

  /// <summary>
  /// Can hold Writable and Visible rights side by side; callers tell them apart by type.
  /// </summary>
  [Serializable]
  public class ViewConfigParameterAccessRightCollection : Collection<ViewConfigParameterAccessRight>
  {
  }
}
