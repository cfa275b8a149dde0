/*
 * A data contract that carries one message id and the ids of the parameters requested for it. The
 * DataMember names fix the wire names, so renaming a property does not change the serialized form.
 * ToString produces a multi-line text dump: a header line, then one line for each non-null value.
 */
namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Text;
    using MiveTra.Base.Services;

    [DataContract(Namespace = "http://www.vendor.example/services/diagnose", Name = "GetAdditionalParametersRequest")]
    public class GetAdditionalParametersRequest : ExtensibleDataHelper
    {
        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        [DataMember(Name = "ParameterIds")]
        public IEnumerable<string> ParameterIds { get; set; }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "GetAdditionalParametersRequest");
            sb.AppendLine();
            if (this.MessageId != null)
            {
                sb.AppendFormat("MessageId: {0}", this.MessageId);
                sb.AppendLine();
            }

            // A null sequence is skipped. Each id is printed on its own "ParameterIds:" line, so
            // an empty sequence prints nothing after the header.
            if (this.ParameterIds != null)
            {
                foreach (string item in this.ParameterIds)
                {
                    sb.AppendFormat("ParameterIds: {0}", item);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }
}
