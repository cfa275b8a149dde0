/*
 * Builds row classes at run time in three steps the caller chains. GetCodeString writes C# source,
 * GetCompileResult compiles it in memory, and InstantiateClass creates an object from the
 * resulting assembly. One shared CSharpCodeProvider spells the type names and also compiles.
 * Compile failures are logged and give null, and passing that null on makes InstantiateClass log
 * and return null as well.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;
using MiveTra.Base.Logging;

namespace MiveTra.Base.UserGuidedSystem.UI
{
    /// <summary>
    /// Writes, compiles and instantiates the row classes that DynamicFactory describes.
    /// </summary>
    internal static class CodeGenerationHelper
    {
        /// <summary>
        /// C# source of a public class with one property per name; every setter raises
        /// PropertyChanged, so rows refreshed in place update their cells.
        /// </summary>
        internal static string GetCodeString(string namespaceName, string className, string[] propertyNames, Type[] propertyTypes)
        {
            var code = new StringBuilder();
            code.AppendLine("namespace " + namespaceName);
            code.AppendLine("{");
            code.AppendLine("    public class " + className + " : System.ComponentModel.INotifyPropertyChanged");
            code.AppendLine("    {");
            code.AppendLine("        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;");
            // Names and types are paired by index, so propertyTypes needs at least as many entries
            // as propertyNames; names ["Count"] with types [typeof(int)] give a field _Count and a
            // property Count of type int.
            for (int i = 0; i < propertyNames.Length; i++)
            {
                // GetTypeOutput gives the C# spelling of the type, for example "int" for
                // typeof(int).
                string typeName = _Provider.GetTypeOutput(new CodeTypeReference(propertyTypes[i]));
                // The doubled braces come out as single braces, and {1} also appears inside the
                // quoted string, so each setter raises PropertyChanged with its own property name.
                code.AppendFormat(CultureInfo.InvariantCulture,
                    "        private {0} _{1};\r\n" +
                    "        public {0} {1}\r\n" +
                    "        {{\r\n" +
                    "            get {{ return _{1}; }}\r\n" +
                    "            set\r\n" +
                    "            {{\r\n" +
                    "                _{1} = value;\r\n" +
                    "                var handler = PropertyChanged;\r\n" +
                    "                if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(\"{1}\"));\r\n" +
                    "            }}\r\n" +
                    "        }}\r\n", typeName, propertyNames[i]);
            }
            code.AppendLine("    }");
            code.AppendLine("}");
            return code.ToString();
        }

        /// <summary>
        /// Compiles the source in memory. Compiler errors are logged and give null.
        /// </summary>
        internal static object GetCompileResult(string code, string fullyQualifiedName)
        {
            var parameters = new CompilerParameters
                             {
                                 GenerateInMemory = true,
                                 GenerateExecutable = false
                             };
            // The generated class implements INotifyPropertyChanged, so the assembly that defines
            // it must be referenced; no other assembly is added here.
            parameters.ReferencedAssemblies.Add(typeof(INotifyPropertyChanged).Assembly.Location);

            CompilerResults results = _Provider.CompileAssemblyFromSource(parameters, code);
            if (results.Errors.HasErrors)
            {
                // Every entry in the collection, warnings included, is logged at error level
                // before null is returned.
                foreach (CompilerError error in results.Errors)
                {
                    _Logger.ErrorFormat("Compiling {0}: {1}", fullyQualifiedName, error);
                }
                return null;
            }
            // The Assembly is returned as object; InstantiateClass casts it back.
            return results.CompiledAssembly;
        }

        /// <summary>
        /// A new instance of the compiled class, or null when there is no compile result.
        /// </summary>
        internal static object InstantiateClass(object compileResult, string fullyQualifiedName)
        {
            var assembly = compileResult as Assembly;
            if (assembly == null)
            {
                _Logger.ErrorFormat("No compiled class {0} to instantiate", fullyQualifiedName);
                return null;
            }
            // fullyQualifiedName must be the namespace and class name given to GetCodeString,
            // joined by a dot: "Rows" and "Row1" give "Rows.Row1". Assembly.CreateInstance returns
            // null when no such type exists.
            return assembly.CreateInstance(fullyQualifiedName);
        }

        private static readonly CSharpCodeProvider _Provider = new CSharpCodeProvider();
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(CodeGenerationHelper));
    }
}
