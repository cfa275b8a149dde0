/*
 * Defines a view that takes batches of diagnostic messages to add or remove and raises
 * OfflineConfirmAll without event data.
 */
#region MiveTra.Connectors.WoodScout

namespace MiveTra.Connectors.WoodScout.UI
{
    using System;
    using System.Collections.Generic;

    public interface IDiagnoseMessageDisplay
    {
        void AddMessages(IEnumerable<IDiagnoseMessage> messages);
        void RemoveMessages(IEnumerable<IDiagnoseMessage> messages);
        event EventHandler OfflineConfirmAll;
    }
}
#endregion
