namespace FenraNix.DB
{
    /// <summary>
    /// A named value of a query; the name is written in the query text as "@name".
    /// </summary>
    public class QueryParameter
    {
        public string Name { get; }
        public object Value { get; }

        public QueryParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
