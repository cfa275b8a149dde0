/*
 * MessageClass groups an id, a category and a lazily created cause list. ToString dumps these
 * values as labelled lines. ConvertMessageClasses maps a sequence of them into contract objects.
 * It reuses Message.ConvertMessageClassCategory for the category and Cause.ConvertCauses for the
 * causes.
 */
namespace MiveTra.Connectors.Framework.Diagnose
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;

    public class MessageClass
    {
        private IList<Cause> _CauseList;

        public string Id { get; set; }

        public MessageClassCategory ClassCategory { get; set; }

        public IList<Cause> CauseList
        {
            get
            {
                // Creates and stores the list on first read, so CauseList never returns null and
                // callers add causes directly.
                return this._CauseList ?? (this._CauseList = new List<Cause>());
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture, "MessageClass");
            sb.AppendLine();
            if (this.Id != null)
            {
                sb.AppendFormat("Id: {0}", this.Id);
                sb.AppendLine();
            }

            // The category is printed under the label "CategoryParameter", which is not the member
            // name.
            sb.AppendFormat("CategoryParameter: {0}", this.ClassCategory);
            sb.AppendLine();
            if (this.CauseList != null)
            {
                foreach (Cause item in this.CauseList)
                {
                    sb.AppendFormat("CauseList: {0}", item);
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// This method is private, so ConvertMessageClasses is the only way to reach it. An
        /// unlisted category value throws ArgumentOutOfRangeException from
        /// Message.ConvertMessageClassCategory.
        /// </summary>
        private static Contracts.MessageClass ConvertMessageClass(MessageClass messageClass)
        {
            return new Contracts.MessageClass()
            {
                Id = messageClass.Id,
                ClassCategory = Message.ConvertMessageClassCategory(messageClass.ClassCategory),
                Causes = Cause.ConvertCauses(messageClass.CauseList)
            };
        }

        /// <summary>
        /// Builds a List eagerly and returns it as IEnumerable. Every conversion, and any
        /// exception, happens during this call, not when the result is enumerated. A null argument
        /// throws at the foreach.
        /// </summary>
        internal static IEnumerable<Contracts.MessageClass> ConvertMessageClasses(IEnumerable<MessageClass> messageClasses)
        {
            var result = new List<Contracts.MessageClass>();
            foreach (MessageClass item in messageClasses)
            {
                result.Add(ConvertMessageClass(item));
            }

            return result;
        }
    }
}
