/*
 * Describes a named report argument with its type, display name and default value. The constructor
 * rejects a null type and an invalid member name, and DisplayName reads the stored localized
 * string each time.
 */
using System;
using FenraNix.UI;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class ReportViewArgument
    {
        private readonly LocalizedString _displayName;

        public ReportViewArgumentType Type { get; }
        public string Name { get; }
        public string DisplayName => _displayName.ToString();
        public object DefaultValue { get; }


        public ReportViewArgument(ReportViewArgumentType type, string name, LocalizedString displayName, object defaultValue)
        {
            Guard.ArgumentNotNull(type, nameof(type));
            Guard.ArgumentIsValidMemberName(name, nameof(name));

            Type = type;
            Name = name;
            _displayName = displayName;
            DefaultValue = defaultValue;
        }
    }
}
