/*
 * Runs a caller's read or write callback against a stream this class opens, so the callback owns
 * the data format and this class only owns the stream's lifetime.
 */
using System;
using System.IO;

namespace ELMEVEX.IO
{
    /// <summary>
    /// Runs a read/write-to-stream callback against a file or a string (the string forms are
    /// FenraNix.Utils.StreamHelper's).
    /// </summary>
    static class StreamHelper
    {
        public static string SaveToString(Action<Stream> saveToStream) => FenraNix.Utils.StreamHelper.SaveToString(saveToStream);
        public static void RestoreFromString(Action<Stream> restoreFromStream, string content) => FenraNix.Utils.StreamHelper.RestoreFromString(restoreFromStream, content);

        public static void ReadFromFile(Action<Stream> readFromStream, string fileName)
        {
            // The using block disposes the stream when the callback returns or throws, so the file
            // is not left open.
            using (var stream = File.OpenRead(fileName))
                readFromStream(stream);
        }
        public static void SaveToFile(Action<Stream> saveToStream, string fileName)
        {
            // File.Create empties an existing file before the callback writes to it.
            using (var stream = File.Create(fileName))
                saveToStream(stream);
        }
    }
}
