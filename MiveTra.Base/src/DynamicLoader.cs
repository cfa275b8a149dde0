/*
 * Loads an assembly, either by name through the current application domain or by file path, then
 * looks up a class in it and has the given service locator create an instance. When args is
 * non-empty and some public instance constructor of the class takes a string parameter, args is
 * passed to the locator along with the type. In every other case the type alone is resolved.
 */
namespace MiveTra.Base
{
  using System;
  using System.IO;
  using System.Reflection;
  using MiveTra.Base.Interfaces;
  using System.Diagnostics.CodeAnalysis;

  public static class DynamicLoader
  {
    [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom")]
    public static object LoadAssembly(IServiceLocator serviceLocator, string assembly, string className, string args=null)
    {
      if (serviceLocator == null)
      {
        throw new ArgumentNullException("serviceLocator");
      }

      Assembly dll;
      // A value without a directory part is treated as an assembly name; a value with one is
      // loaded from that file path.
      if (string.IsNullOrWhiteSpace(System.IO.Path.GetDirectoryName(assembly)))
      {
        AssemblyName fullName = null;
        try
        {
          fullName = new AssemblyName(assembly);
        }
        catch
        {
          // ignore invalid assemblyNames
        }
        // When parsing failed or gave only a simple name with no culture, code base or version,
        // the name is rebuilt from the file name without its extension and a neutral culture. For
        // example, "Foo.dll" becomes "Foo, Culture=\"\"".
        if ((fullName == null) || ((fullName.CultureInfo == null) && string.IsNullOrWhiteSpace(fullName.CodeBase) && (fullName.Version == null)))
        {
          var assemblyName2 = System.IO.Path.GetFileNameWithoutExtension(assembly) + ", Culture=\"\"";

          fullName = new AssemblyName(assemblyName2);
        }
        dll = AppDomain.CurrentDomain.Load(fullName);
      }
      else
      {
        dll = Assembly.LoadFrom(assembly);
      }
      // Assembly.GetType needs the namespace-qualified class name.
      var classType = dll.GetType(className);
      if (!string.IsNullOrEmpty(args))
      {
        ConstructorInfo[] constructors = classType.GetConstructors(BindingFlags.Public | BindingFlags.Instance);
        if (constructors!=null)
        {
          foreach (var constructorInfo in constructors)
          {
            var parameters = constructorInfo.GetParameters();
            // A constructor qualifies if a string parameter appears anywhere in its list, and the
            // first qualifying constructor ends the search. The locator receives only the type and
            // args, not the constructor that was found.
            foreach (var parameterInfo in parameters)
            {
              if (parameterInfo.ParameterType == typeof(string))
              {
                var type = serviceLocator.Resolve(classType, args);
                return type;
              }
            }
          }
        }
      }
      return serviceLocator.Resolve(classType);
    }
  }
}
