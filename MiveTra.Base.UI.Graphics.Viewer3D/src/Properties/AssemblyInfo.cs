using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MiveTra.Base.UI.Graphics.Viewer3D.Tests")]
[assembly: InternalsVisibleTo("Examples")]
