/*
 * Exposes each attribute kind's typed value on top of one raw string. Getters parse or look up
 * that text, and setters format a value and pass it to SetRaw. List kinds keep several entries in
 * one string: CfgManager.SplitList splits it, and setters join entries with ";". Enum-like kinds
 * map the text to a value of the description's enum type through FindEnumValue, and map it back
 * through EnumRaw.Of. Results go through Wrap, so every read builds new wrapper objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    // Value members of the typed attributes: they read the raw text and write it through Attribute.SetRaw.

    internal partial class DateAttribute
    {
        public string Value
        {
            // The text passes through unchanged, and a null raw value reads as null.
            get { return A.Raw; }
            set { SetRaw(value); }
        }
    }

    internal partial class DllAttribute
    {
        /// <summary>The first selected value.</summary>
        public string Value
        {
            // An empty list gives null. The setter stores the given string as the whole raw text.
            // Assigning "x" replaces all selections with one, and "a;b" is read back as two
            // values.
            get { return CfgManager.SplitList(A.Raw).FirstOrDefault(); }
            set { SetRaw(value); }
        }

        /// <summary>The selected values, stored as "a;b;c".</summary>
        public IEnumerable<string> Values
        {
            get { return CfgManager.SplitList(A.Raw); }
            // A null sequence is stored as an empty string. ["x","y"] becomes "x;y". An entry that
            // itself holds ";" comes back as two entries.
            set { SetRaw(string.Join(";", value ?? Enumerable.Empty<string>())); }
        }

        /// <summary>The values listed in the description's DllClass ("a;b;c").</summary>
        public IEnumerable<string> PossibleValues
        {
            // Without a description this returns an empty list rather than null.
            get { return A.Description == null ? new List<string>() : CfgManager.SplitList(A.Description.Text("DllClass")); }
        }

        /// <summary>True when the description's DllName ends with "[]" (several values may be selected).</summary>
        public bool HasMultiSelection
        {
            // The suffix test is ordinal, so only the exact characters "[]" count. Without a
            // description the result is false.
            get { return A.Description != null && A.Description.Text("DllName").EndsWith("[]", StringComparison.Ordinal); }
        }
    }

    internal partial class DoubleAttribute
    {
        public double Value
        {
            // Invariant culture means "1.5" reads as 1.5 on any machine locale. A null raw value
            // reads as 0. Text that is not a number throws from double.Parse.
            get { return double.Parse(A.Raw ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture); }
            // The "R" format gives text that parses back to the same double, so a write followed
            // by a read keeps the value.
            set { SetRaw(value.ToString("R", CultureInfo.InvariantCulture)); }
        }
    }

    internal partial class EnumAttribute
    {
        public IEnumTypeValueDescription Value
        {
            // When FindEnumValue yields null for the raw text, Wrap turns that into a null result.
            get { return Wrap.EnumTypeValueDescription(A.Description.FindEnumValue(A.Raw)); }
            // EnumRaw.Of throws for a null value or a value outside the enum type before SetRaw
            // runs, so the raw text stays as it was.
            set { SetRaw(EnumRaw.Of(A, value)); }
        }

        public INlsText NlsValue
        {
            get
            {
                var value = A.Description.FindEnumValue(A.Raw);
                // The result is null both when no enum value matches and when the matched value
                // has no resolved text.
                return value == null ? null : Wrap.NlsText(value.ResolvedNlsValue);
            }
        }

        public IEnumTypeDescription EnumTypeDescription
        {
            get { return Wrap.EnumTypeDescription(A.Description.EnumType); }
        }
    }

    internal partial class EnumListAttribute
    {
        public IEnumerable<IEnumTypeValueDescription> Values
        {
            // Entries with no matching enum value are dropped. With x unknown, "a;x;b" yields two
            // values, not three.
            get { return Wrap.List(CfgManager.SplitList(A.Raw).Select(A.Description.FindEnumValue).Where(v => v != null), Wrap.EnumTypeValueDescription); }
            // string.Join runs the lazy Select, so the first invalid value throws inside it,
            // before SetRaw, and nothing is written. Null is stored as an empty string.
            set { SetRaw(string.Join(";", (value ?? Enumerable.Empty<IEnumTypeValueDescription>()).Select(v => EnumRaw.Of(A, v)))); }
        }

        public IEnumerable<INlsText> NlsValues
        {
            // Entries without an enum value or without a resolved text are skipped, so the count
            // can be below the number of entries.
            get { return Wrap.List(CfgManager.SplitList(A.Raw).Select(A.Description.FindEnumValue).Where(v => v != null && v.ResolvedNlsValue != null), v => Wrap.NlsText(v.ResolvedNlsValue)); }
        }

        public IEnumTypeDescription EnumTypeDescription
        {
            get { return Wrap.EnumTypeDescription(A.Description.EnumType); }
        }
    }

    internal partial class EnumListModifiableAttribute
    {
        public string Values
        {
            // The text is stored as given, with no check against the enum type.
            get { return A.Raw; }
            set { SetRaw(value); }
        }

        /// <summary>The text of the first listed value that is an enum value with a text.</summary>
        public INlsText NlsValues
        {
            get
            {
                // With x unknown, "x;b" returns the text of b.
                var value = CfgManager.SplitList(A.Raw).Select(A.Description.FindEnumValue).FirstOrDefault(v => v != null && v.ResolvedNlsValue != null);
                return value == null ? null : Wrap.NlsText(value.ResolvedNlsValue);
            }
        }

        public IEnumTypeDescription EnumTypeDescription
        {
            get { return Wrap.EnumTypeDescription(A.Description.EnumType); }
        }
    }

    internal partial class EnumModifiableAttribute
    {
        public string Value
        {
            get { return A.Raw; }
            // As with the list variant, the setter stores any text without an enum-type check.
            set { SetRaw(value); }
        }

        public INlsText NlsValue
        {
            get
            {
                var value = A.Description.FindEnumValue(A.Raw);
                return value == null ? null : Wrap.NlsText(value.ResolvedNlsValue);
            }
        }

        public IEnumTypeDescription EnumTypeDescription
        {
            get { return Wrap.EnumTypeDescription(A.Description.EnumType); }
        }
    }

    internal partial class FileAttribute
    {
        public string Value
        {
            get { return A.Raw; }
            set { SetRaw(value); }
        }
    }

    internal partial class FormulaAttribute
    {
        public string Value
        {
            get { return A.Raw; }
            set { SetRaw(value); }
        }

        public bool CompareFormulasUsingParser(IFormulaAttribute formulaAttribute)
        {
            // A null argument gives false without calling CfgFormula.Equal. Otherwise this raw
            // text is compared with the other attribute's Value.
            return formulaAttribute != null && CfgFormula.Equal(A.Raw, formulaAttribute.Value);
        }
    }

    internal partial class GeneratedAttribute
    {
        public string Value
        {
            // Read-only: there is no setter here.
            get { return A.Raw; }
        }
    }

    internal partial class IndexAttribute
    {
        public uint Value
        {
            // A null raw value reads as 0. A negative number, or text above uint.MaxValue, throws
            // from uint.Parse.
            get { return uint.Parse(A.Raw ?? "0", NumberStyles.Integer, CultureInfo.InvariantCulture); }
        }
    }

    internal partial class LinkAttribute
    {
        /// <summary>The candidate whose value the link holds.</summary>
        public IAttribute Value
        {
            // A remembered LinkTarget wins. Only without one does the manager's FindLinkTarget
            // search. A null from both gives null.
            get { return Wrap.Attribute(A.LinkTarget ?? A.Mgr.FindLinkTarget(A)); }
            set
            {
                // A null value, or one that is not this assembly's attribute wrapper, becomes null
                // and clears the raw text and the target.
                var target = Wrap.Attribute(value);
                // SetRaw runs before the target is stored, so if it throws, the previous
                // LinkTarget stays.
                SetRaw(target == null ? null : target.Raw);
                A.LinkTarget = target;
            }
        }

        public string ValueAsString
        {
            set
            {
                SetRaw(value);
                // The target is dropped, so the next Value read falls back to FindLinkTarget.
                A.LinkTarget = null;
            }
        }

        public IEnumerable<IAttribute> GetAttributes()
        {
            return Wrap.List(A.Mgr.LinkCandidates(A), Wrap.Attribute);
        }
    }

    internal partial class LongAttribute
    {
        public int Value
        {
            // The value is a 32-bit int. Text outside -2147483648..2147483647 throws
            // OverflowException, and a null raw value reads as 0.
            get { return int.Parse(A.Raw ?? "0", NumberStyles.Integer, CultureInfo.InvariantCulture); }
            set { SetRaw(value.ToString(CultureInfo.InvariantCulture)); }
        }
    }

    internal partial class NlsAttribute
    {
        /// <summary>The text the attribute's id names.</summary>
        public INlsText Value
        {
            // The raw text is used as the id looked up in the owning document's Nls.
            get { return Wrap.NlsText(A.Owner.Document.Nls.Find(A.Raw)); }
            set
            {
                var text = Wrap.NlsText(value);
                // Only the text's id is stored. A null or foreign text stores null.
                SetRaw(text == null ? null : text.Id);
            }
        }

        public INls Nls
        {
            get { return Wrap.Nls(A.Owner.Document.Nls); }
        }
    }

    internal partial class NotDefinedAttribute
    {
        public string Value
        {
            get { return A.Raw; }
            set { SetRaw(value); }
        }
    }

    internal partial class SetAttribute
    {
        public IEnumTypeValueDescription Value
        {
            get { return Wrap.EnumTypeValueDescription(A.Description.FindEnumValue(A.Raw)); }
            // Besides type membership, EnumRaw.Of rejects a value that a sibling element's
            // same-named attribute already holds.
            set { SetRaw(EnumRaw.Of(A, value)); }
        }

        public INlsText NlsValue
        {
            get
            {
                var value = A.Description.FindEnumValue(A.Raw);
                return value == null ? null : Wrap.NlsText(value.ResolvedNlsValue);
            }
        }

        public IEnumTypeDescription EnumTypeDescription
        {
            get { return Wrap.EnumTypeDescription(A.Description.EnumType); }
        }

        /// <summary>Values of the enum type that no same-named attribute of the sibling elements uses yet.</summary>
        public IEnumerable<IEnumTypeValueDescription> FreeSetValues
        {
            get
            {
                var type = A.Description.EnumType;
                // ToList runs FindEnumValue once per sibling instead of once per candidate. Raw
                // text matching no value adds null, which filters nothing.
                var used = A.Owner.Siblings.Select(s => s.FindAttribute(A.Name)).Where(x => x != null && x.Raw != null).Select(x => A.Description.FindEnumValue(x.Raw)).ToList();
                // Without an enum type the list is empty. For values A, B, C with A in use, the
                // result is B and C.
                return Wrap.List(type == null ? Enumerable.Empty<CfgEnumTypeValueDescription>() : type.Values.Where(v => !used.Contains(v)), Wrap.EnumTypeValueDescription);
            }
        }
    }

    internal partial class StringAttribute
    {
        public string Value
        {
            get { return A.Raw; }
            set { SetRaw(value); }
        }
    }

    /// <summary>Raw text of an enum value; a value outside the attribute's enum type raises a ConfigException.</summary>
    internal static class EnumRaw
    {
        public static string Of(CfgAttribute a, IEnumTypeValueDescription value)
        {
            // A wrapper from another implementation maps to null and is rejected by the check
            // below.
            var v = Wrap.EnumTypeValueDescription(value);
            var type = a.Description == null ? null : a.Description.EnumType;
            // Membership is tested on engine objects, so an equal-looking value from another enum
            // type fails.
            if (v == null || type == null || !type.Values.Contains(v))
            {
                // %1 and %2 are filled with the value text and the attribute name. A null value
                // shows as an empty string.
                throw CfgError.Raise(a.Mgr, CfgError.InvalidValue, "Value", "The value '%1' does not belong to the enum type of attribute '%2'.", value == null ? string.Empty : value.Value, a.Name);
            }
            // Only set attributes are checked. The owner element is skipped, so reassigning the
            // attribute's own current value passes.
            if (a.ValueType == ValueTypeEnum.SetValue && a.Owner.Siblings.Any(s => s != a.Owner && s.FindAttribute(a.Name) != null && a.Description.FindEnumValue(s.FindAttribute(a.Name).Raw) == v))
            {
                throw CfgError.Raise(a.Mgr, CfgError.InvalidValue, "Value", "The set value '%1' of attribute '%2' is already used.", v.Value, a.Name);
            }
            // The stored text comes from the description's RawOf, not from the value's display
            // text.
            return a.Description.RawOf(v);
        }
    }
}
