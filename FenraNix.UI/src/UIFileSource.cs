using System;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.UI
{
    /// <summary>
    /// A file by name whose content is read on request: from the file itself, or from the
    /// stream the provider gives.
    /// </summary>
    public class UIFileSource
    {
        private readonly Func<Stream> _contentProvider;

        public string FileName { get; }
        /// <summary>
        /// The content is the file FileName on this machine.
        /// </summary>
        public bool IsLocal { get; }

        public UIFileSource(string fileName)
            : this(fileName, () => File.OpenRead(fileName))
        {
            IsLocal = true;
        }
        public UIFileSource(string fileName, Func<Stream> contentProvider)
        {
            FileName = fileName;
            _contentProvider = contentProvider ?? throw new ArgumentNullException(nameof(contentProvider));
        }

        public Task<Stream> GetContentStreamAsync()
        {
            var stream = _contentProvider();
            if (stream.CanSeek)
                stream.Position = 0;
            return Task.FromResult(stream);
        }
        public async Task<string> GetContentAsBase64Async()
        {
            using (var stream = await GetContentStreamAsync())
            using (var ms = new MemoryStream())
            {
                await stream.CopyToAsync(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }

    /// <summary>
    /// Asks the user where to save the source; as a command result it is carried out by the app
    /// context.
    /// </summary>
    public class UIFileSaveRequest : IUICommandResult
    {
        public UIFileSource Source { get; }

        public UIFileSaveRequest(UIFileSource source)
        {
            Source = source ?? throw new ArgumentNullException(nameof(source));
        }
    }

    public class UIFileSelectRequest
    {
        public string Location { get; set; }
        public string Filter { get; set; }
        public string Title { get; set; }
    }
}
