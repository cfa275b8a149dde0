/*
 * Defines a disposable source of diagnostic messages addressed by integer id, with a category and
 * filling words, matching the diagnose server contract's pulse, set, reset and reset-all
 * operations one message at a time.
 */
#region MiveTra.Connectors.WoodScout

namespace MiveTra.Connectors.WoodScout
{
    using System;
    using System.Collections.Generic;

    public interface IDiagnoseSource : IDisposable
    {
        void PulseMessage(int id, DiagnoseSourceCategory category, IEnumerable<string> fillingWords);
        void SetMessage(int id, DiagnoseSourceCategory category, IEnumerable<string> fillingWords);

        void ResetMessage(int id);

        void ResetAll();

        bool IsServerAvailable { get; }
        MiveTra.Connectors.WoodScout.UI.IDiagnoseMessageDisplay Display { get; }
        string ArchitectureObjectInstanceName { get; }

        object Tag { get; set; }

        /// <summary>
        /// Subscribers receive confirm-all notifications through MessageConfirmationEventArgs.
        /// </summary>
        event EventHandler<MessageConfirmationEventArgs> ConfirmAll;
    }
}
#endregion
