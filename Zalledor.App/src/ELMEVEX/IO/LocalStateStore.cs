/*
 * Stores state in one file whose full path is checked once at construction; Read and Write hand
 * the caller's stream callback and that path to StreamHelper.
 */
using System;
using System.IO;

using Zalledor;

namespace ELMEVEX.IO
{
  public class LocalStateStore : IStateStore
  {
    private string FileName { get; }

    public LocalStateStore(string fileName)
    {
      AllarenGuard.ArgumentValidFullFileName(fileName, nameof(fileName));

      FileName = fileName;
    }

    public void Read(Action<Stream> contentReader)
    {
      StreamHelper.ReadFromFile(contentReader, FileName);
    }

    public void Write(Action<Stream> contentWriter)
    {
      StreamHelper.SaveToFile(contentWriter, FileName);
    }
  }
}
