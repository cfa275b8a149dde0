/*
 * A contract that pairs a message id with its parameters for serialization. ToString prints the
 * header and the id when it is set, then embeds each Parameter's own ToString text after a
 * "Parameter:" label.
 */
namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Text;
    using MiveTra.Base.Services;

    [DataContract(Namespace = "http://www.vendor.example/services/diagnose", Name = "ParameterList")]
    public class ParameterList : ExtensibleDataHelper
    {
        [DataMember(Name = "MessageId")]
        public string MessageId { get; set; }

        [DataMember(Name = "Parameters")]
        public IEnumerable<Parameter> Parameters { get; set; }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "ParameterList");
            sb.AppendLine();
            if (this.MessageId != null)
            {
                sb.AppendFormat("MessageId: {0}", this.MessageId);
                sb.AppendLine();
            }

            if (this.Parameters != null)
            {
                // Only the sequence itself is checked for null. item.ToString() is called on each
                // element directly, so the elements are expected to be non-null.
                foreach (Parameter item in this.Parameters)
                {
                    sb.AppendFormat("Parameter: {0}", item.ToString());
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }
}
