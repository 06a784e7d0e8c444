namespace Foundation.Shell.Contracts.V1.Files;
/// <summary>
/// Request contract for close file.
/// </summary>
/// <param name="Handle">File handle to close.</param>
public record CloseFileRequest(FileHandle Handle);

/// <summary>
/// Response contract for close file.
/// </summary>
public record CloseFileResponse();
