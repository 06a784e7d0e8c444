/*
 * Single-bit flags that combine with OR; None (0) means no attribute is set.
 */
namespace Foundation.Shell.Contracts.V1.Common;

[System.Flags]
public enum FileAttributes
{
    None        = 0,
    ReadOnly    = 1 << 0,
    Hidden      = 1 << 1,
    System      = 1 << 2,
    Archive     = 1 << 3,
    Compressed  = 1 << 4,
    Encrypted   = 1 << 5,
    ReparsePoint = 1 << 6,
}
