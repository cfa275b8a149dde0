using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Helper
{
  /// <summary>
  /// Builds the materials named in the 3D content: a name is an image file (a path, or a file in
  /// the content search paths; without extension .png, .jpg or .bmp) or a colour ColorConverter
  /// reads.
  /// </summary>
  public static class ComponentMaterialHelper
  {
    private static readonly string[] ImageExtensions = { ".png", ".jpg", ".bmp" };

    public static Material GetImageMaterial(string name, string defaultName)
    {
      return GetImageMaterial(name, defaultName, Rotation.Rotate0);
    }

    /// <summary>
    /// Gets the material of the name, else of the default name; null when neither names an image
    /// or a colour.
    /// </summary>
    public static Material GetImageMaterial(string name, string defaultName, Rotation rotation)
    {
      return GetMaterial(name, rotation) ?? GetMaterial(defaultName, rotation);
    }

    private static Material GetMaterial(string name, Rotation rotation)
    {
      if (string.IsNullOrEmpty(name))
      {
        return null;
      }

      string file = FindImage(name);
      if (file != null)
      {
        var image = new BitmapImage();
        image.BeginInit();
        image.UriSource = new Uri(file, UriKind.Absolute);
        image.Rotation = rotation;
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.EndInit();
        return MaterialHelper.CreateMaterial(new ImageBrush(image));
      }

      try
      {
        return MaterialHelper.CreateMaterial((Color)ColorConverter.ConvertFromString(name));
      }
      catch (FormatException)
      {
        return null;
      }
    }

    private static string FindImage(string name)
    {
      string[] candidates = System.IO.Path.HasExtension(name) ? new[] { name } : Array.ConvertAll(ImageExtensions, extension => name + extension);
      foreach (string candidate in candidates)
      {
        if (File.Exists(candidate))
        {
          return System.IO.Path.GetFullPath(candidate);
        }

        foreach (string folder in FileNameHelper.Component3DSearchPaths)
        {
          string path = System.IO.Path.Combine(folder, candidate);
          if (File.Exists(path))
          {
            return System.IO.Path.GetFullPath(path);
          }
        }
      }

      return null;
    }
  }
}
