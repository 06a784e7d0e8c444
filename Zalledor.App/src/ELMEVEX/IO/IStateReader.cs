/*
 * Hands a stream to the caller's callback instead of returning one.
 */
using System;
using System.IO;

namespace ELMEVEX.IO
{
    public interface IStateReader
    {
        void Read(Action<Stream> contentReader);
    }
}
