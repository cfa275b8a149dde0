using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MiveTra.Base.UserGuidedSystem.UI.Tests")]
[assembly: InternalsVisibleTo("Examples")]
