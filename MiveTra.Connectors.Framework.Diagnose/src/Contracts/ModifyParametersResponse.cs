/*
 * A response contract that holds one success flag for each requested change. ToString prints a
 * header, then one line for each flag.
 */
namespace MiveTra.Connectors.Framework.Diagnose.Contracts
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Text;
    using MiveTra.Base.Services;

    [DataContract(Namespace = "http://www.vendor.example/services/diagnose", Name = "ModifyParametersResponse")]
    public class ModifyParametersResponse : ExtensibleDataHelper
    {
        [DataMember(Name = "ChangedSuccessful")]
        public IEnumerable<bool> ChangedSuccessful { get; set; }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "ModifyParametersResponse");
            sb.AppendLine();
            // A null sequence prints only the header. Each flag prints as True or False under the
            // label "ChangeSuccessful", which is not the member name ChangedSuccessful.
            if (this.ChangedSuccessful != null)
            {
                foreach (bool item in this.ChangedSuccessful)
                {
                    sb.AppendFormat("ChangeSuccessful: {0}", item);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }
}
