/*
 * Contract for reading a path's tags and writing a tag sequence back.
 */
using System.Collections.Generic;

namespace Foundation.Shell.Ui.Tags;

public interface ITagStore
{
    IList<string> Read(string path);
    void Write(string path, IEnumerable<string> tags);
}
