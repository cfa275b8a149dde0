using System;
using System.Collections.Generic;
using System.IO;
using MiveTra.Base.Interfaces;

namespace MiveTra.Base.Tests
{
    /// <summary>Records fatal errors instead of ending the test host.</summary>
    internal sealed class RecordingErrorHandler : IErrorHandler
    {
        public readonly List<string> Messages = new List<string>();

        public void FatalApplicationExit(string messageText)
        {
            Messages.Add(messageText);
        }
    }

    internal static class TestFolder
    {
        /// <summary>A fresh folder below the temp folder; its name also keys the config cache.</summary>
        public static string Create()
        {
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mb_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
