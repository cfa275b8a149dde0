/*
 * Works out an application title once per process, using the entry assembly. An
 * ApplicationNameAttribute on that assembly takes priority, then an AssemblyTitleAttribute, and
 * otherwise the current process name is used. ApplicationNameAttribute only holds the string
 * passed to its constructor. ApplicationName reads it in its static constructor and keeps the
 * result for Title.
 */
#define CODE_ANALYSIS
using System;
using System.Reflection;

namespace MiveTra.Base
  {
  /// <summary>
  /// Identifiziert den Dateinamen der Anwendung wobei die Dateinamenerweiterung entfernt ist.
  /// </summary>
  /// <example>Der Titel einer FENTAVAN-Anwendung ist als FENTAVAN_&lt;internal Productname&gt; default definiert</example>
  [AttributeUsage(AttributeTargets.Assembly, Inherited=false)]
  public sealed class ApplicationNameAttribute: System.Attribute
    {
    readonly string _Title;
    public ApplicationNameAttribute(string title)
      {
      _Title=title;
      }
    public string Title
      {
      get { return _Title;}
      }
    }

  public static class ApplicationName
    {
    private static readonly string _Title;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1810:InitializeReferenceTypeStaticFieldsInline", Justification="Static Constructor needed to init class")]
    static ApplicationName()
      {
      Assembly assembly=Assembly.GetEntryAssembly();
      // With no entry assembly, both attribute lookups are skipped and the process name becomes
      // the title.
      if(assembly!=null)
        {
        object[] attributes=assembly.GetCustomAttributes(typeof (ApplicationNameAttribute), false);
        // The title is taken only when exactly one attribute is found. With none, the lookup falls
        // through to the next source.
        if(attributes.Length==1)
          {
          _Title=((ApplicationNameAttribute)attributes[0]).Title;
          return;
          }
        attributes=assembly.GetCustomAttributes(typeof (AssemblyTitleAttribute), false);
        if(attributes.Length==1)
          {
          _Title=((AssemblyTitleAttribute)attributes[0]).Title;
          return;
          }
        }
      // Reached only when neither attribute supplied a title.
      _Title=System.Diagnostics.Process.GetCurrentProcess().ProcessName;
      }

    public static string Title
      {
      get {
        return _Title;
        }
      }
    }
  }
