/*
 * Gets the DynamicFactory for three parameter columns, creates one row, sets ParameterValue1 from
 * the first argument or "12.5", then prints the row type's name, its property count and each
 * property's type, name and value.
 */
using System;
using System.Linq;
using MiveTra.Base.UserGuidedSystem.UI;

namespace Examples
{
    /// <summary>MiveTra.Base.UserGuidedSystem.UI: compiles the row type for three parameter columns, sets one value and prints the row's properties.</summary>
    public static class SetupRowsExample
    {
        public static void Run(string[] args)
        {
            DynamicFactory lFactory = DynamicFactory.GetDynamicClassFactory(3);
            object lRow = lFactory.Create();
            lFactory.SetProperty(lRow, "ParameterValue1", args.Any() ? args[0] : "12.5");

            Console.WriteLine("{0}: {1} properties", lRow.GetType().FullName, lRow.GetType().GetProperties().Length);
            foreach (var lProperty in lRow.GetType().GetProperties())
            {
                // A property whose value is null prints as "(null)" rather than an empty string.
                Console.WriteLine("  {0} {1} = {2}", lProperty.PropertyType.Name, lProperty.Name, lProperty.GetValue(lRow, null) ?? "(null)");
            }
        }
    }
}
