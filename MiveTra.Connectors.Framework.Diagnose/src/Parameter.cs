/*
 * Translates parameters between this framework's model and the Contracts model, in both
 * directions. The outbound path turns the loosely typed value into a string and sends Multimedia
 * parameters through DataHelper. It then maps type, category and change level through switch
 * tables. On the way back, Image and Video contracts pass through DataHelper.SaveBinaryData before
 * being collapsed into Multimedia. The collection helpers convert each element in turn into a new
 * list, so an exception from any one element aborts the whole call.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MiveTra.Connectors.Framework.Diagnose.Contracts;
using MiveTra.Connectors.Framework.Diagnose.Services;

#endregion using

namespace MiveTra.Connectors.Framework.Diagnose
{
    /// <summary>
    /// Mutable, settable-only data holder; the static members below build the Contracts counterpart
    /// from it and rebuild it from a contract.
    /// </summary>
    public class Parameter
    {
        public string Id { get; set; }
        /// <summary>
        /// ConvertParameter carries only string, double, float, int and short values into the
        /// contract Value; for any other runtime type (for example decimal or long) it never
        /// assigns Value.
        /// </summary>
        public object ValueParameter { get; set; }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        public ParameterType Type { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Used as the precision of the fixed-point format for double and float values, and copied
        /// through unchanged for all other types.
        /// </summary>
        public int DecimalPlaces { get; set; }
        public string GroupId { get; set; }
        public ParameterCategory CategoryParameter { get; set; }
        public bool OnDemand { get; set; }
        public ParameterChangeLevel ChangeLevel { get; set; }

        /// <summary>
        /// Writes a "Parameter" header line and then one line per field. Id, Unit, GroupId and
        /// ValueParameter appear only when non-null, and CategoryParameter and ChangeLevel only
        /// when not None. Type, DecimalPlaces and OnDemand always appear. Only the header is
        /// formatted with the invariant culture, so a double ValueParameter is printed with the
        /// current culture's decimal separator.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "Parameter");
            sb.AppendLine();
            if (this.Id != null) { sb.AppendFormat("Id: {0}", this.Id); sb.AppendLine(); }
            sb.AppendFormat("Type: {0}", this.Type); sb.AppendLine();
            if (this.CategoryParameter != ParameterCategory.None) { sb.AppendFormat("CategoryParameter: {0}", this.CategoryParameter); sb.AppendLine(); }
            if (this.Unit != null) { sb.AppendFormat("Unit: {0}", this.Unit); sb.AppendLine(); }
            sb.AppendFormat("DecimalPlaces: {0}", this.DecimalPlaces); sb.AppendLine();
            if (this.GroupId != null) { sb.AppendFormat("GroupId: {0}", this.GroupId); sb.AppendLine(); }
            if (this.ValueParameter != null) { sb.AppendFormat("ValueParameter: {0}", this.ValueParameter); sb.AppendLine(); }
            sb.AppendFormat("OnDemand: {0}", this.OnDemand); sb.AppendLine();
            if (this.ChangeLevel != ParameterChangeLevel.None) { sb.AppendFormat("ChangeLevel: {0}", this.ChangeLevel); sb.AppendLine(); }
            return sb.ToString();
        }

        /// <summary>
        /// Value is assigned first because the Multimedia branch reads it as a file name and the
        /// closing LocalizableText check copies it into TextId. When dataSend is true and the type
        /// is Multimedia, the contract goes to DataHelper.SendBinaryData, and this method does not
        /// assign its Type.
        /// </summary>
        internal static MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter ConvertParameter(Parameter parameter, bool dataSend)
        {
            MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter localParameter = new MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter();
            localParameter.Id = parameter.Id;
            localParameter.OnDemand = parameter.OnDemand;
            if (parameter.ValueParameter is string)
            {
                localParameter.Value = parameter.ValueParameter as string;
            }
            else
                if (parameter.ValueParameter is double ||
                    parameter.ValueParameter is float)
                {
                    // The format string is built by concatenation. For example, DecimalPlaces 3
                    // gives "{0:F3}", so 2.5f becomes "2.500", and DecimalPlaces 2 rounds 3.14159
                    // to "3.14". The invariant culture always uses "." as the separator.
                    localParameter.Value = string.Format(CultureInfo.InvariantCulture, "{0:F" + parameter.DecimalPlaces + "}", parameter.ValueParameter);
                }
                else
                    if (parameter.ValueParameter is int ||
                        parameter.ValueParameter is short)
                    {
                        // Integral values are written plainly in the invariant culture and
                        // DecimalPlaces is ignored, so 42 becomes "42".
                        localParameter.Value = string.Format(CultureInfo.InvariantCulture, "{0}", parameter.ValueParameter);
                    }


            if (dataSend && parameter.Type == ParameterType.Multimedia)
            {
                DataHelper.SendBinaryData(localParameter);
            }
            else
                if (parameter.Type == ParameterType.Multimedia)
                {
                    // The string Value is passed on as a file name so the contract type comes from
                    // its extension. OnDemand is forced to true here, overriding the value copied
                    // from the source parameter.
                    localParameter.Type = DataHelper.ConvertFileExtensionToType(localParameter.Value);
                    localParameter.OnDemand = true;
                }
                else
                    localParameter.Type = ConvertParameterType(parameter.Type);


            localParameter.Unit = parameter.Unit;
            localParameter.DecimalPlaces = parameter.DecimalPlaces;
            localParameter.GroupId = parameter.GroupId;
            // Each of these converters throws for an enum value it has no case for, so the
            // exception escapes ConvertParameter after the value has been processed.
            localParameter.Category = ConvertParameterCategory(parameter.CategoryParameter);
            localParameter.ChangeLevel = ConvertParameterChangeLevel(parameter.ChangeLevel);

            // The test uses the converted contract type, so it holds whether LocalizableText came
            // from ConvertParameterType or from the extension lookup. TextId receives the same
            // string as Value.
            if (localParameter.Type == MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.LocalizableText)
            {
                localParameter.TextId = localParameter.Value;
            }
            return localParameter;
        }

        /// <summary>
        /// One-to-one mapping of eight types. Multimedia, and any other value without a case,
        /// throws ArgumentOutOfRangeException naming parameterType.
        /// </summary>
        internal static MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType ConvertParameterType(ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.Text: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Text;
                case ParameterType.LocalizableText: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.LocalizableText;
                case ParameterType.Integer: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Integer;
                case ParameterType.Decimal: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Decimal;
                case ParameterType.ImagePosition: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.ImagePosition;
                case ParameterType.Visualization: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Visualization;
                case ParameterType.Comment: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Comment;
                case ParameterType.FlowDocument: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.FlowDocument;
                default: throw new ArgumentOutOfRangeException("parameterType");
            }
        }

        /// <summary>
        /// One-to-one category mapping, including None; any value without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory ConvertParameterCategory(ParameterCategory parameterCategory)
        {
            switch (parameterCategory)
            {
                case ParameterCategory.None: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.None;
                case ParameterCategory.FillingWord: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.FillingWord;
                case ParameterCategory.ExpertKnowledge: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.ExpertKnowledge;
                case ParameterCategory.UserKnowledge: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.UserKnowledge;
                case ParameterCategory.Miscellaneous: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.Miscellaneous;
                case ParameterCategory.UserInterfaceInfo: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.UserInterfaceInfo;
                default: throw new ArgumentOutOfRangeException("parameterCategory");
            }
        }

        /// <summary>
        /// One-to-one mapping of None, Service and User; anything else throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel ConvertParameterChangeLevel(ParameterChangeLevel parameterChangeLevel)
        {
            switch (parameterChangeLevel)
            {
                case ParameterChangeLevel.None: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel.None;
                case ParameterChangeLevel.Service: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel.Service;
                case ParameterChangeLevel.User: return MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel.User;
                default: throw new ArgumentOutOfRangeException("parameterChangeLevel");
            }
        }

        /// <summary>
        /// Converts eagerly into a new list, applying the same dataSend flag to every element. A
        /// null sequence fails in the foreach, and an exception on any element means no partial
        /// list is returned.
        /// </summary>
        internal static IEnumerable<MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter> ConvertParameterCollection(IEnumerable<Parameter> parameterCollection, bool dataSend = true)
        {
            List<MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter> listParam = new List<MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter>();
            foreach (Parameter parameter in parameterCollection)
                listParam.Add(Parameter.ConvertParameter(parameter, dataSend));
            return listParam;
        }

        /// <summary>
        /// Same body as ConvertParameterCollection; it differs only in the parameter name.
        /// </summary>
        internal static IEnumerable<MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter> ConvertParameters(IEnumerable<Parameter> parameterArray, bool dataSend = true)
        {
            List<MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter> listParam = new List<MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter>();
            foreach (Parameter parameter in parameterArray)
                listParam.Add(Parameter.ConvertParameter(parameter, dataSend));
            return listParam;
        }

        /// <summary>
        /// Value is copied as is, without parsing it back into a number. Image and Video contracts
        /// are handed to DataHelper.SaveBinaryData before the type is set to Multimedia. Icon and
        /// Unknown also become Multimedia through ConvertReverseParameterType, but they take the
        /// else branch and skip SaveBinaryData.
        /// </summary>
        internal static Parameter ConvertReverseParameter(MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter parameter)
        {
            Parameter localParameter = new Parameter();
            localParameter.Id = parameter.Id;
            if (parameter.Type == MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Image ||
                parameter.Type == MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Video)
            {
                DataHelper.SaveBinaryData(parameter);
                localParameter.Type = ParameterType.Multimedia;
                localParameter.ValueParameter = parameter.Value;
            }
            else
            {
                localParameter.ValueParameter = parameter.Value;
                localParameter.Type = ConvertReverseParameterType(parameter.Type);
            }
            localParameter.Unit = parameter.Unit;
            // The contract's DecimalPlaces is nullable; a missing value becomes 0.
            localParameter.DecimalPlaces = parameter.DecimalPlaces ?? 0;
            localParameter.GroupId = parameter.GroupId;
            localParameter.CategoryParameter = ConvertReverseParameterCategory(parameter.Category);
            localParameter.OnDemand = parameter.OnDemand;
            localParameter.ChangeLevel = ConvertReverseParameterChangeLevel(parameter.ChangeLevel);
            return localParameter;
        }

        /// <summary>
        /// Several contract types (Icon, Image, Video, Unknown) collapse into Multimedia, so
        /// converting back loses the original distinction.
        /// </summary>
        internal static ParameterType ConvertReverseParameterType(MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType parameterType)
        {
            switch (parameterType)
            {
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Text: return ParameterType.Text;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.LocalizableText: return ParameterType.LocalizableText;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Integer: return ParameterType.Integer;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Decimal: return ParameterType.Decimal;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Icon: return ParameterType.Multimedia;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Image: return ParameterType.Multimedia;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.ImagePosition: return ParameterType.ImagePosition;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Video: return ParameterType.Multimedia;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Visualization: return ParameterType.Visualization;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Comment: return ParameterType.Comment;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.Unknown: return ParameterType.Multimedia;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterType.FlowDocument: return ParameterType.FlowDocument;
                // Any contract value without a case, including values added to that enum later,
                // throws ArgumentOutOfRangeException rather than falling back to a default.
                default: throw new ArgumentOutOfRangeException("parameterType");
            }
        }

        /// <summary>
        /// Mirrors ConvertParameterCategory case for case, so a category survives a round trip
        /// unchanged.
        /// </summary>
        internal static ParameterCategory ConvertReverseParameterCategory(MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory parameterCategory)
        {
            switch (parameterCategory)
            {
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.None: return ParameterCategory.None;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.FillingWord: return ParameterCategory.FillingWord;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.ExpertKnowledge: return ParameterCategory.ExpertKnowledge;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.UserKnowledge: return ParameterCategory.UserKnowledge;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.Miscellaneous: return ParameterCategory.Miscellaneous;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterCategory.UserInterfaceInfo: return ParameterCategory.UserInterfaceInfo;
                default: throw new ArgumentOutOfRangeException("parameterCategory");
            }
        }

        /// <summary>
        /// Mirrors ConvertParameterChangeLevel, mapping None, User and Service back to their
        /// framework counterparts; any other value throws.
        /// </summary>
        private static ParameterChangeLevel ConvertReverseParameterChangeLevel(MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel parameterChangeLevel)
        {
            switch (parameterChangeLevel)
            {
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel.None: return ParameterChangeLevel.None;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel.User: return ParameterChangeLevel.User;
                case MiveTra.Connectors.Framework.Diagnose.Contracts.ParameterChangeLevel.Service: return ParameterChangeLevel.Service;
                default: throw new ArgumentOutOfRangeException("parameterChangeLevel");
            }
        }

        /// <summary>
        /// Converts eagerly into a new list. For Image and Video elements SaveBinaryData runs
        /// during this loop, so a later element that throws leaves earlier saves already done.
        /// </summary>
        internal static IEnumerable<Parameter> ConvertReverseParameterArray(IEnumerable<MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter> parameterList)
        {
            List<Parameter> listParam = new List<Parameter>();
            foreach (MiveTra.Connectors.Framework.Diagnose.Contracts.Parameter parameter in parameterList)
                listParam.Add(Parameter.ConvertReverseParameter(parameter));
            return listParam;
        }
    }
}
