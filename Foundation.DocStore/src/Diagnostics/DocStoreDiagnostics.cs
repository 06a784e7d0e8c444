namespace Foundation.DocStore.Diagnostics;

/// <summary>
/// Holds the namespace <c>Foundation.DocStore.Diagnostics</c>, which the engine imports; no
/// caller uses a member of it, so it has none.
/// </summary>
public static class DocStoreDiagnostics
{
}
