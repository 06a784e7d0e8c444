using System.Collections.Generic;

namespace FenraNix.UI.Components
{
    /// <summary>
    /// State of a value or model, from none to the most severe; later members outrank earlier ones.
    /// </summary>
    public enum DataStateType
    {
        None,
        Information,
        Success,
        Warning,
        Required,
        Error,
        ProviderError
    }

    public class DataStateEntry
    {
        public DataStateType Type { get; }
        public string Message { get; }

        public DataStateEntry(DataStateType type, string message)
        {
            Type = type;
            Message = message;
        }
    }

    /// <summary>
    /// Collects the states a validation finds, one per property (the most severe is kept);
    /// StateType is the most severe state found so far.
    /// </summary>
    public class DataStateBuilder
    {
        private readonly Dictionary<string, DataStateEntry> _entries = new Dictionary<string, DataStateEntry>();

        public DataStateType StateType { get; private set; }
        public IReadOnlyDictionary<string, DataStateEntry> Entries => _entries;

        public void Add(string propertyName, DataStateType type = DataStateType.Error, string message = null)
        {
            if (!_entries.TryGetValue(propertyName ?? string.Empty, out var entry) || entry.Type < type)
                _entries[propertyName ?? string.Empty] = new DataStateEntry(type, message);
            if (type > StateType)
                StateType = type;
        }
    }
}
