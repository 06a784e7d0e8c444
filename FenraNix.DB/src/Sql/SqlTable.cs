namespace FenraNix.Sql
{
    /// <summary>
    /// A table of a built query under its alias.
    /// </summary>
    public class SqlTable
    {
        public string Name { get; }
        public string Alias { get; }

        public SqlTable(string name, string alias)
        {
            Name = name;
            Alias = alias;
        }

        public SqlExpression Column(string name) => SqlExpression.Text(Alias + "." + name);

        internal string ToFromText() => Name + " AS " + Alias;
    }

    public enum SqlClauseJoinEntryType
    {
        Inner,
        Left
    }
}
