namespace Foundation.Shell.Contracts.V1.Files;

/// <summary>
/// Request contract for read file.
/// </summary>
public record ReadFileRequest(FileHandle Handle, long Offset, int Length);

/// <summary>
/// Response contract for read file.
/// </summary>
public record ReadFileResponse(byte[] Data, bool HitEof);
