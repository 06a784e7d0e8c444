namespace Foundation.Glance.Core;

/// <summary>One entry of a document outline: a heading or PDF bookmark and where it points.</summary>
public sealed class MarkdownTocEntry
{
    public string Title { get; init; } = "";

    /// <summary>Nesting depth, 0 for top-level entries.</summary>
    public int Level { get; init; }

    /// <summary>Zero-based PDF page the entry points at, when it points at a page.</summary>
    public int? PageIndex { get; init; }
}
