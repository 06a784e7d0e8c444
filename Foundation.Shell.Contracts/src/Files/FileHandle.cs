/*
 * Wraps a string as a record, so handles holding equal strings compare equal.
 */
namespace Foundation.Shell.Contracts.V1.Files;

public record FileHandle(string Value);
