/*
 * Stores dynamic members in a string-keyed dictionary, so any property name can be set and read at
 * run time.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.UserGuidedSystem.UI
{
  [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
  class DynamicDictionary : DynamicObject
  {
    Dictionary<string, object> dictionary = new Dictionary<string, object>();

    public int Count
    {
      get { return dictionary.Count; }
    }

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower")]
    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
      // The name is lowercased before lookup, so Name and NAME reach the same entry. An unknown
      // name returns false, which makes the dynamic read throw.
      string name = binder.Name.ToLower();
      return dictionary.TryGetValue(name, out result);
    }

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower")]
    public override bool TrySetMember(SetMemberBinder binder, object value)
    {
      // Setting a name overwrites any earlier value under its lowercased key and always succeeds.
      dictionary[binder.Name.ToLower()] = value;
      return true;
    }
  }
}
