/*
 * Moves text between streams, strings and files. Each method hands a stream to a caller's action,
 * or to a reader or writer, and disposes it when the call ends. Saving to a string runs the action
 * on a memory stream and then decodes its bytes. Restoring from a string does the reverse, with
 * UTF-8 as the default encoding.
 */
using System;
using System.IO;
using System.Text;

namespace FenraNix.UI.WinForms.Utils
{
  internal static class StreamHelper
  {
    public static void WriteToStream(Stream stream, string text)
    {
      // Disposing the writer flushes the text and also closes the caller's stream.
      using var sw = new StreamWriter(stream);
      sw.Write(text);
    }

    public static string ReadFromStream(Stream stream)
    {
      using var sw = new StreamReader(stream);
      return sw.ReadToEnd();
    }

    public static void SaveToFile(Action<Stream> saveToStream, string fileName)
    {
      FenraNix.Utils.Guard.ArgumentNotNullOrEmpty(fileName, nameof(fileName));

      // For a bare file name the directory is empty, so nothing is created; CreateDirectory does
      // nothing for a directory that already exists.
      var dir = Path.GetDirectoryName(fileName);
      if (!string.IsNullOrEmpty(dir))
        Directory.CreateDirectory(dir);

      // File.Create replaces any existing file.
      using var stream = File.Create(fileName);
      saveToStream.Invoke(stream);
    }
    public static void ReadFromFile(Action<Stream> restoreFromStream, string fileName)
    {
      // A missing file gives the action Stream.Null, which reads as empty, rather than an
      // exception.
      using var stream = File.Exists(fileName) ? File.OpenRead(fileName) : Stream.Null;
      restoreFromStream.Invoke(stream);
    }

    public static string SaveToString(Action<Stream> saveToStream) => SaveToString(saveToStream, Encoding.UTF8);
    public static string SaveToString(Action<Stream> saveToStream, Encoding encoding)
    {
      using var memStream = new MemoryStream();
      saveToStream.Invoke(memStream);

      // An action that closed the memory stream, for example by disposing a writer over it, leaves
      // it unreadable. ToArray still returns the bytes, so they are copied into a fresh stream for
      // decoding.
      if (memStream.CanRead)
      {
        memStream.Seek(0, SeekOrigin.Begin);
        using var tr = new StreamReader(memStream, encoding);
        return tr.ReadToEnd();
      }

      using var memDest = new MemoryStream(memStream.ToArray());
      using var trDest = new StreamReader(memDest, encoding);
      return trDest.ReadToEnd();
    }
    public static void RestoreFromString(Action<Stream> restoreFromStream, string content) => RestoreFromString(restoreFromStream, content, Encoding.UTF8);
    public static void RestoreFromString(Action<Stream> restoreFromStream, string content, Encoding encoding)
    {
      // Null or empty content gives the action an empty stream.
      using var stream = new MemoryStream(string.IsNullOrEmpty(content) ? Array.Empty<byte>() : encoding.GetBytes(content));
      restoreFromStream.Invoke(stream);
    }
  }
}
