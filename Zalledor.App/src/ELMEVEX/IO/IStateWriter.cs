/*
 * Hands a stream to the caller's callback, which writes the content.
 */
using System;
using System.IO;

namespace ELMEVEX.IO
{
    public interface IStateWriter
    {
        void Write(Action<Stream> contentWriter);
    }
}
