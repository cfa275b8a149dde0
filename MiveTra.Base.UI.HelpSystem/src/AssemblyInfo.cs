using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MiveTra.Base.UI.HelpSystem.Tests")]
