namespace ELMEVEX
{
    /// <summary>
    /// Builds a FenraNix.UI.NamedValue with the value type inferred.
    /// </summary>
    public static class NamedValue
    {
        public static FenraNix.UI.NamedValue<T> Create<T>(T value, string name) => new FenraNix.UI.NamedValue<T>(value, name);
    }
}
