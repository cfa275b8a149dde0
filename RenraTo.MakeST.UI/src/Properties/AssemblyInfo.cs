using System.Runtime.CompilerServices;
using MiveTra.Base;

// Names the Path.Config subfolder that holds MakeSTUserConfig.xml.
[assembly: ApplicationName("MakeST")]
[assembly: InternalsVisibleTo("RenraTo.MakeST.UI.Tests")]
