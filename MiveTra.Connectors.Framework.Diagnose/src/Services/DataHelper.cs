using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using MiveTra.Base.Logging;

namespace MiveTra.Connectors.Framework.Diagnose.Services
{
  using MiveTra.Connectors.Framework.Diagnose.Contracts;

  internal static class DataHelper
  {
    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(DataHelper));

    internal static void SendBinaryData(Parameter parameter)
    {
      // A missing file only logs an error and leaves Type and Data unchanged.
      if (File.Exists(parameter.Value))
      {
        // Type is set before reading, so it stays set even when the read fails and Data remains
        // unchanged.
        parameter.Type = ConvertFileExtensionToType(parameter.Value);
        try
        {
          parameter.Data = File.ReadAllBytes(parameter.Value);
        }
        catch (IOException ex)
        {
          if (_Logger.IsErrorEnabled)
            _Logger.Error("Streaming: Exception while reading file " + parameter.Value, ex);
        }
        catch (UnauthorizedAccessException ex)
        {
          if (_Logger.IsErrorEnabled)
            _Logger.Error("Streaming: Not allowed to open " + parameter.Value, ex);
        }
      }
      else
      {
        if (!_Logger.IsErrorEnabled)
          return;
        _Logger.Error("Streaming: File " + parameter.Value + " not exist");
      }
    }

    internal static ParameterType ConvertFileExtensionToType(string filename)
    {
      // Matching is case-insensitive; a name without an extension yields an empty string and maps
      // to Unknown.
      switch (Path.GetExtension(filename).ToUpperInvariant())
      {
        case ".JPG":
        case ".JPEG":
        case ".TIF":
        case ".TIFF":
        case ".BMP":
        case ".GIF":
        case ".PNG":
        case ".WMF":
        case ".WMZ":
        case ".EMF":
        case ".XAML":
        case ".SVG":
        case ".SVGZ":
          return ParameterType.Image;
        case ".ICO":
          return ParameterType.Icon;
        case ".3G2":
        case ".3GP":
        case ".3GP2":
        case ".3GPP":
        case ".AMV":
        case ".ASF":
        case ".AVI":
        case ".DIVX":
        case ".FLV":
        case ".M1V":
        case ".M2V":
        case ".M2TS":
        case ".MKV":
        case ".MOV":
        case ".MP4":
        case ".MP4V":
        case ".MPE":
        case ".MPEG":
        case ".MPEG1":
        case ".MPEG2":
        case ".MPEG4":
        case ".MPG":
        case ".MPV2":
        case ".MTS":
        case ".MXF":
        case ".OGV":
        case ".WEBM":
        case ".WMV":
          return ParameterType.Video;
        case ".PRO":
          return ParameterType.Visualization;
        default:
          return ParameterType.Unknown;
      }
    }

    /// <returns>Returns the full path of the saved file, or null if it could not be saved.</returns>
    internal static string SaveBinaryData(Parameter parameter)
    {
      var dataPath = string.Empty;
      try
      {
        // A missing or empty variable, or one that cannot be read, falls back to the roaming
        // application data folder.
        dataPath = Environment.GetEnvironmentVariable("HGPRODDATAPATH");
      }
      catch (ArgumentNullException)
      {
        dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      }
      catch (SecurityException)
      {
        dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      }

      if (string.IsNullOrEmpty(dataPath))
      {
        dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      }

      string dirName = Path.Combine(dataPath, "GenericConnector");
      if (!Directory.Exists(dirName))
      {
        try
        {
          Directory.CreateDirectory(dirName);
        }
        catch (IOException ex)
        {
          if (_Logger.IsErrorEnabled)
            _Logger.Error("Can't create " + dirName, ex);
          // Returns null rather than throwing, as the caller relies on for "could not be saved".
          return null;
        }
        catch (UnauthorizedAccessException ex)
        {
          if (_Logger.IsErrorEnabled)
            _Logger.Error("Can't create " + dirName, ex);
          return null;
        }
      }

      string filename = null;
      try
      {
        // ReSharper disable once AssignNullToNotNullAttribute
        var fileFormat = Path.Combine(EscapeBraces(dirName), EscapeBraces(Path.GetFileNameWithoutExtension(parameter.Value)) + "{0}" + EscapeBraces(Path.GetExtension(parameter.Value)));
        // The first candidate has no suffix, e.g. "scan.png"; later ones become "scan 2.png",
        // "scan 3.png", so the number 1 is never used.
        filename = string.Format(CultureInfo.InvariantCulture, fileFormat, string.Empty);
        var count = 1;
        // Walks candidates until a free name or an existing file with the same content is found; a
        // match breaks out and that file is rewritten with identical bytes.
        while(File.Exists(filename))
        {
          // A different length proves different content, so the cheaper size check runs before any
          // hashing.
          if (new FileInfo(filename).Length != parameter.Data.Length)
          {
            ++count;
            filename = string.Format(CultureInfo.InvariantCulture, fileFormat, " " + count);
          }
          else
          {
            using (var sha1CryptoServiceProvider = new SHA1CryptoServiceProvider())
            {
              var hashedData = sha1CryptoServiceProvider.ComputeHash(parameter.Data);
              using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
              {
                // The returned hash is discarded; the Hash property then holds the file's digest,
                // which replaces the earlier data digest in the provider.
                sha1CryptoServiceProvider.ComputeHash(stream);
                var hashedFile = sha1CryptoServiceProvider.Hash;
                if(hashedData.SequenceEqual(hashedFile))
                  break;
                ++count;
                filename = string.Format(CultureInfo.InvariantCulture, fileFormat, " " + count);
              }
            }
          }
        }
        File.WriteAllBytes(filename, parameter.Data);
        // On success the parameter points at the saved copy instead of the received name.
        parameter.Value = filename;
        return filename;
      }
      catch (IOException ex)
      {
        if (_Logger.IsErrorEnabled)
          _Logger.Error("Can't save " + filename, ex);
      }
      catch (UnauthorizedAccessException ex)
      {
        if (_Logger.IsErrorEnabled)
          _Logger.Error("Can't save " + filename, ex);
      }
      catch (SecurityException ex)
      {
        if (_Logger.IsErrorEnabled)
          _Logger.Error("Can't save " + filename, ex);
      }

      // Reached only after a logged save failure.
      return null;
    }

    private static string EscapeBraces(string text)
    {
      // Doubling braces makes them literal text in a composite format string.
      return text == null ? null : text.Replace("{", "{{").Replace("}", "}}");
    }
  }
}
