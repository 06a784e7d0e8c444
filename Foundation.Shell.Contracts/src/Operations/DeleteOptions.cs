// [Foundation.Shell.Contracts/Operations/DeleteOptions.cs]
namespace Foundation.Shell.Contracts.V1.Operations;

/// <summary>
/// Options controlling a delete operation.
/// </summary>
/// <param name="Recursive">Whether directory deletion is recursive.</param>
/// <param name="MoveToRecycleBin">Whether the item should be moved to the recycle bin.</param>
public record DeleteOptions(bool Recursive, bool MoveToRecycleBin);
