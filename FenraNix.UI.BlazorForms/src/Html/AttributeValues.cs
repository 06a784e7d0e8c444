/*
 * Two mutable value types build class and style attribute text. Add appends with one space and
 * ignores null or empty input, and Combine appends the second value to a copy of the first.
 * Equality compares the text ordinally and treats null like empty. Strings convert implicitly, so
 * a literal can be passed wherever a value is expected.
 */
namespace FenraNix.UI.BlazorForms.Html;

/// <summary>
/// A space-separated list of CSS classes, built up in place.
/// </summary>
public struct ClassAttributeValue : IEquatable<ClassAttributeValue>
{
    public string Value { get; private set; }
    public bool IsEmpty => string.IsNullOrEmpty(Value);

    public ClassAttributeValue(string value)
    {
        Value = value;
    }

    /// <summary>
    /// Add changes this struct in place, so calling it on a copy such as a property's result leaves
    /// the original unchanged. Duplicates are not checked: adding "a" twice gives "a a".
    /// </summary>
    public void Add(string className)
    {
        if (!string.IsNullOrEmpty(className))
            Value = IsEmpty ? className : Value + " " + className;
    }

    /// <summary>
    /// first is a copy, so the caller's value stays unchanged; the result must be assigned back.
    /// </summary>
    public static ClassAttributeValue Combine(ClassAttributeValue first, ClassAttributeValue second)
    {
        var result = first;
        result.Add(second.Value);
        return result;
    }

    public static implicit operator ClassAttributeValue(string value) => new ClassAttributeValue(value);

    public bool Equals(ClassAttributeValue other) => string.Equals(Value ?? "", other.Value ?? "", StringComparison.Ordinal);
    public override bool Equals(object obj) => obj is ClassAttributeValue other && Equals(other);
    /// <summary>
    /// Null hashes as empty, matching Equals, which treats null and "" as equal.
    /// </summary>
    public override int GetHashCode() => (Value ?? "").GetHashCode();
    public override string ToString() => Value ?? string.Empty;
}

/// <summary>
/// A list of inline CSS declarations ("name: value;"), built up in place.
/// </summary>
public struct StyleAttributeValue : IEquatable<StyleAttributeValue>
{
    public string Value { get; private set; }
    public bool IsEmpty => string.IsNullOrEmpty(Value);

    public StyleAttributeValue(string value)
    {
        Value = value;
    }

    public void Add(string style)
    {
        if (string.IsNullOrEmpty(style))
            return;
        // "color: red" becomes "color: red;", while "color: red; " already ends in a semicolon
        // once trimmed and is kept as is.
        if (!style.TrimEnd().EndsWith(";", StringComparison.Ordinal))
            style += ";";
        Value = IsEmpty ? style : Value + " " + style;
    }
    /// <summary>
    /// An empty value adds nothing, so Add("color", null) is a no-op and Add("color", "red") gives
    /// "color: red;".
    /// </summary>
    public void Add(string name, string value)
    {
        if (!string.IsNullOrEmpty(value))
            Add(name + ": " + value);
    }

    public static StyleAttributeValue Combine(StyleAttributeValue first, StyleAttributeValue second)
    {
        var result = first;
        result.Add(second.Value);
        return result;
    }

    public static implicit operator StyleAttributeValue(string value) => new StyleAttributeValue(value);

    public bool Equals(StyleAttributeValue other) => string.Equals(Value ?? "", other.Value ?? "", StringComparison.Ordinal);
    public override bool Equals(object obj) => obj is StyleAttributeValue other && Equals(other);
    public override int GetHashCode() => (Value ?? "").GetHashCode();
    public override string ToString() => Value ?? string.Empty;
}
