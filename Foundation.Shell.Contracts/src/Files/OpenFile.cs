namespace Foundation.Shell.Contracts.V1.Files;
using Foundation.Shell.Contracts.V1.Common;

/// <summary>
/// Request contract for open file.
/// </summary>
/// <param name="Path">Path of the file to open.</param>
public record OpenFileRequest(string Path);

/// <summary>
/// Response contract for open file.
/// </summary>
/// <param name="Handle">File handle for subsequent operations.</param>
/// <param name="Entry">File entry metadata.</param>
public record OpenFileResponse(FileHandle Handle, FileEntry Entry);
