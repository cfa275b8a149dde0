using System;
using System.IO;
using MiveTra.Base.UI.Graphics.Content3D.IOWorker;
using MiveTra.Base.UI.Graphics.Viewer3D.Configuration;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Helper
{
  /// <summary>
  /// Reads the viewer settings once from <see cref="ConfigFileName"/> in the application folder;
  /// without the file the defaults of <see cref="Viewer3DConfig"/> apply.
  /// </summary>
  public static class ConfigHelper
  {
    public const string ConfigFileName = "Viewer3DConfig.xml";

    private static Viewer3DConfig _Viewer3DConfig;

    public static Viewer3DConfig GetViewer3DConfig()
    {
      if (_Viewer3DConfig == null)
      {
        var file = new FileInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName));
        _Viewer3DConfig = file.Exists ? new XmlWorker().DeserializeXml<Viewer3DConfig>(file) : new Viewer3DConfig();
      }

      return _Viewer3DConfig;
    }
  }
}
