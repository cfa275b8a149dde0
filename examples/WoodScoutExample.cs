/*
 * Writes a diaginfo XML for class Saw with one message whose text has two placeholders. It opens a
 * WoodScoutAdapter for the instance "Saw_1" that shows messages through a console display, sets
 * message 1 as an error with two filling words, and resets it. The display's AddMessages and
 * RemoveMessages are the callbacks the adapter talks to. The temporary file is removed in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MiveTra.Connectors.WoodScout;
using MiveTra.Connectors.WoodScout.UI;

namespace Examples
{
    /// <summary>
    /// MiveTra.Connectors.WoodScout: an offline adapter for one architecture object sends one diagnose message
    /// to a console display; the text comes from a diaginfo file (nameId, #n# filled with the filling words).
    /// </summary>
    public static class WoodScoutExample
    {
        /// <summary>The host's message display, here the console.</summary>
        private sealed class ConsoleDisplay : IDiagnoseMessageDisplay
        {
            /// <summary>
            /// Each message is printed with its text rendered for en-US, with the filling words put
            /// in.
            /// </summary>
            public void AddMessages(IEnumerable<IDiagnoseMessage> messages)
            {
                foreach (var lMessage in messages)
                    Console.WriteLine("shown:   {0} #{1} {2} pulse={3}: {4}", lMessage.ArchitectureObjectInstanceName, lMessage.Id, lMessage.Category, lMessage.IsPulse, lMessage.GetLocalizedTextWithFillingWords(CultureInfo.GetCultureInfo("en-US")));
            }

            /// <summary>
            /// Removal prints only the instance name and id.
            /// </summary>
            public void RemoveMessages(IEnumerable<IDiagnoseMessage> messages)
            {
                foreach (var lMessage in messages)
                    Console.WriteLine("removed: {0} #{1}", lMessage.ArchitectureObjectInstanceName, lMessage.Id);
            }

            /// <summary>
            /// The interface requires this event; this display never raises it.
            /// </summary>
            public event EventHandler OfflineConfirmAll;
        }

        public static void Run(string[] args)
        {
            // A fixed name in the temp folder, so two runs at the same time would share the file.
            string lDiagInfo = Path.Combine(Path.GetTempPath(), "diaginfo_Saw.xml");
            File.WriteAllText(lDiagInfo,
                "<?xml version='1.0' encoding='utf-8'?><DiagInfo><AOClass name='Saw'><Message id='1' nameId='saw.jam' /></AOClass>" +
                "<Texts><EN neutralCulture='True'><Text id='saw.jam' content='Saw #1# jammed at #2#' /></EN></Texts></DiagInfo>");
            try
            {
                // The using block disposes the adapter before finally deletes the diaginfo file it
                // was built from.
                using (var lAdapter = new WoodScoutAdapter(lDiagInfo, "Saw_1", new ConsoleDisplay(), null, null, true))
                {
                    // Id 1 refers to the Message entry declared for class Saw in the XML above;
                    // the two strings are the filling words for #1# and #2#.
                    lAdapter.SetMessage(1, DiagnoseSourceCategory.Error, new[] { "A", "3 mm" });
                    // ResetMessage takes the same id that SetMessage used.
                    lAdapter.ResetMessage(1);
                }
            }
            finally
            {
                File.Delete(lDiagInfo);
            }
        }
    }
}
