/*
 * Holds one user script of a report unit: an identifier-style name and C# source of up to 32768
 * characters, trimmed on assignment.
 */
using System;
using System.ComponentModel;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.UI.Annotations;
using FenraNix.UI;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    [DefaultProperty(nameof(Name))]
    public class ScriptModel : BaseModel
    {
        private string _name;
        [UILayout(row: 0)]
        [UIString(MaximumLength = 64)]
        [Identifier]
        public virtual string Name
        {
            get => _name;
            set => SetValue(nameof(Name), ref _name, value.ToIdentifier());
        }

        private string _script;
        [UILayout(row: 1)]
        [UIString(UIStringType.Code, CodeSyntax = "csharp", MaximumLength = 32768, MinimumLineCount = 20)]
        public string Script
        {
            get => _script;
            // Trimming drops surrounding blank lines from pasted code; null stays null.
            set => SetValue(nameof(Script), ref _script, value?.Trim());
        }


        public override string ToString()
        {
            // A null name gives just "Script: " rather than failing.
            return "Script: " + (Name ?? String.Empty);
        }
    }
}
