using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MiveTra.Base
  {
  /// <summary>
  /// Parses command-line arguments into the properties of an object that carry a
  /// <see cref="CommandLineArgumentAttribute"/>.
  /// <para>
  /// Syntax: <c>-name</c> or <c>/name</c>, with a value after <c>:</c> or <c>=</c> (<c>-k=2</c>).
  /// Names ignore case and are not abbreviated; a bare bool switch sets true. Arguments without a
  /// leading <c>-</c> or <c>/</c> go to the property with the <see cref="CommandLineDefaultArgumentAttribute"/>.
  /// Errors are reported, never thrown, and the valid arguments are still assigned.
  /// </para>
  /// </summary>
  public static class CommandLineParser
    {
    /// <summary>
    /// Parses the arguments of the current process into target; errors are shown to the user.
    /// </summary>
    /// <returns>false if any argument was wrong or a required one is missing.</returns>
    public static bool Parse<T>(T target) where T: class
      {
      return Parse(Environment.GetCommandLineArgs().Skip(1).ToArray(), target, DefaultErrorReporter);
      }

    /// <summary>
    /// Parses args into target.
    /// </summary>
    /// <returns>false if any argument was wrong or a required one is missing.</returns>
    public static bool Parse<T>(string[] args, T target, CommandLineErrorReporter reporter) where T: class
      {
      if(args==null)
        throw new ArgumentNullException("args");
      if(target==null)
        throw new ArgumentNullException("target");
      if(reporter==null)
        throw new ArgumentNullException("reporter");

      bool ok=true;
      var named=new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
      PropertyInfo defaultProperty=null;
      foreach(var property in typeof(T).GetProperties(BindingFlags.Public|BindingFlags.Instance))
        {
        var argument=(CommandLineArgumentAttribute)Attribute.GetCustomAttribute(property, typeof(CommandLineArgumentAttribute), true);
        if(argument!=null)
          named[argument.DefaultName ? property.Name : argument.Name]=property;
        else if(Attribute.GetCustomAttribute(property, typeof(CommandLineDefaultArgumentAttribute), true)!=null)
          defaultProperty=property;
        }

      var seen=new HashSet<PropertyInfo>();
      foreach(var arg in args)
        {
        if(string.IsNullOrEmpty(arg))
          continue;

        PropertyInfo property;
        string value;
        string name;
        if(arg[0]=='-' || arg[0]=='/')
          {
          int n=arg.IndexOfAny(new[] { ':', '=' }, 1);
          name=n<0 ? arg.Substring(1) : arg.Substring(1, n-1);
          value=n<0 ? null : arg.Substring(n+1);
          if(!named.TryGetValue(name, out property))
            {
            reporter(string.Format(CultureInfo.CurrentCulture, "Unknown command-line argument '{0}'", arg));
            ok=false;
            continue;
            }
          }
        else
          {
          name=arg;
          value=arg;
          property=defaultProperty;
          if(property==null)
            {
            reporter(string.Format(CultureInfo.CurrentCulture, "Unexpected command-line argument '{0}'", arg));
            ok=false;
            continue;
            }
          }

        var type=GetArgumentType(property);
        if(!seen.Add(property) && (type&CommandLineArgumentType.Multiple)==0)
          {
          reporter(string.Format(CultureInfo.CurrentCulture, "Duplicate command-line argument '{0}'", name));
          ok=false;
          continue;
          }

        object converted;
        if(!TryConvert(property.PropertyType, value, out converted))
          {
          reporter(string.Format(CultureInfo.CurrentCulture, "Invalid value '{0}' for command-line argument '{1}'", value, name));
          ok=false;
          continue;
          }
        property.SetValue(target, converted, null);
        }

      foreach(var property in named.Values.Concat(defaultProperty!=null ? new[] { defaultProperty } : new PropertyInfo[0]))
        {
        if((GetArgumentType(property)&CommandLineArgumentType.Required)!=0 && !seen.Contains(property))
          {
          reporter(string.Format(CultureInfo.CurrentCulture, "Missing required command-line argument '{0}'", named.FirstOrDefault(p => p.Value==property).Key ?? property.Name));
          ok=false;
          }
        }
      return ok;
      }

    private static CommandLineArgumentType GetArgumentType(PropertyInfo property)
      {
      var attribute=(CommandLineArgumentBaseAttribute)Attribute.GetCustomAttribute(property, typeof(CommandLineArgumentBaseAttribute), true);
      return attribute.ArgType;
      }

    private static bool TryConvert(Type type, string value, out object converted)
      {
      converted=null;
      if(type==typeof(bool))
        {
        bool flag=true;
        if(value!=null && !bool.TryParse(value, out flag))
          return false;
        converted=flag;
        return true;
        }
      if(value==null)
        return false;
      if(type==typeof(string))
        {
        converted=value;
        return true;
        }
      if(type==typeof(int))
        {
        int number;
        if(!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
          return false;
        converted=number;
        return true;
        }
      return false;
      }

    private static void DefaultErrorReporter(string message)
      {
      if(Environment.OSVersion.Platform==PlatformID.Win32NT)
        ErrorHandler.NativeMethods.MessageBox(IntPtr.Zero, message, "Command Line Error", 0x10);
      else
        Console.Error.WriteLine(message);
      }
    }
  }
