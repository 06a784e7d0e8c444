/*
 * Describes a primitive attached to a view column: a name, display name, source type, primitive
 * type name and an SQL construct value. Three inverted flags control whether the primitive takes
 * part in data, ordering and filtering, and all three are stored in the single Destination flag
 * field. Validation rejects a name equal to the owning column's name and, when nothing else
 * failed, a primitive type that cannot be resolved.
 */
using System;
using System.ComponentModel;
using FenraNix.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FenraNix.Reports.Data;
using FenraNix.UI.Annotations;
using FenraNix.Reports.Design.Resources;
using FenraNix.UI;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    [DefaultProperty(nameof(Name))]
    public sealed class ReportViewPrimitiveModel : BaseModel
    {
        private string _primitiveType = "string";
        /// <summary>
        /// Starts as All; each NotUsedFor property reads and edits one bit of this value.
        /// </summary>
        private ReportViewColumnPrimitiveDestination _destination = ReportViewColumnPrimitiveDestination.All;

        [IgnoreDataMember, Browsable(false)]
        public ReportViewColumnPrimitiveDestination Destination
        {
            get => _destination;
            set => SetValue(nameof(Destination), ref _destination, value);
        }

        private string _name;
        [UILayout(column: 0, row: 0)]
        [UIString(MaximumLength = 64)]
        [UIGroup("Settings/General")]
        [Identifier]
        public string Name
        {
            get => _name;
            // ToIdentifier normalizes the text, and Validate compares this stored form against the
            // owning column's name.
            set => SetValue(nameof(Name), ref _name, value.ToIdentifier());
        }

        private string _displayName;
        [UILayout(column: 1, row: 0)]
        [UIString(MaximumLength = 128)]
        [UIGroup("Settings/General")]
        public string DisplayName
        {
            get => _displayName;
            set => SetValue(nameof(DisplayName), ref _displayName, value?.Trim());
        }

        private ReportViewColumnValueSourceType _sourceType;
        [UILayout(column: 0, row: 1)]
        [UIGroup("Settings/General")]
        public ReportViewColumnValueSourceType SourceType
        {
            get => _sourceType;
            set => SetValue(nameof(SourceType), ref _sourceType, value);
        }

        [UILayout(column: 1, row: 1)]
        [UIString(MaximumLength = 128)]
        [System.ComponentModel.DataAnnotations.Required]
        [UIGroup("Settings/General")]
        public string PrimitiveType
        {
            get => _primitiveType;
            // Trimmed on assignment; null stays null.
            set => SetValue(nameof(PrimitiveType), ref _primitiveType, value?.Trim());
        }

        private string _constructValue;
        [UILayout(columnSpan: 2, column: 0, row: 2, RowSizeMode = SizeMode.Fill)]
        [UIGroup("Settings/General")]
        [UILabel(false)]
        [UIString(UIStringType.Code, CodeSyntax = "sql")]
        [System.ComponentModel.DataAnnotations.Required]
        public string ConstructValue
        {
            get => _constructValue;
            set => SetValue(nameof(ConstructValue), ref _constructValue, value?.Trim());
        }

        [UILayout(column: 0, row: 0)]
        [UIGroup("Settings/Settings")]
        public bool NotUsedForData
        {
            // Inverted view of the Data bit: true means the bit is clear.
            get => !Destination.HasFlag(ReportViewColumnPrimitiveDestination.Data);
            set
            {
                // false sets the bit and true clears it, leaving the other bits alone. Starting
                // from All, setting this to true removes only Data, and the getter then returns
                // true.
                if (!value)
                    Destination |= ReportViewColumnPrimitiveDestination.Data;
                else
                    Destination &= ~ReportViewColumnPrimitiveDestination.Data;
            }
        }

        [UILayout(column: 0, row: 1)]
        [UIGroup("Settings/Settings")]
        public bool NotUsedForOrderBy
        {
            // Same inverted pattern as NotUsedForData, applied to the OrderBy bit only.
            get => !Destination.HasFlag(ReportViewColumnPrimitiveDestination.OrderBy);
            set
            {
                if (!value)
                    Destination |= ReportViewColumnPrimitiveDestination.OrderBy;
                else
                    Destination &= ~ReportViewColumnPrimitiveDestination.OrderBy;
            }
        }

        [UILayout(column: 0, row: 2)]
        [UIGroup("Settings/Settings")]
        public bool NotUsedForFilter
        {
            get => !Destination.HasFlag(ReportViewColumnPrimitiveDestination.Filter);
            set
            {
                if (!value)
                    Destination |= ReportViewColumnPrimitiveDestination.Filter;
                else
                    Destination &= ~ReportViewColumnPrimitiveDestination.Filter;
            }
        }


        public override void Validate(DataStateBuilder stateBuilder)
        {
            base.Validate(stateBuilder);

            // Name eq to property Name ?
            var prop = GetProperty();
            // Only the owning column is compared, and the error is reported against Name.
            if (prop != null && Name == prop.Name)
                stateBuilder.Add(nameof(Name), DataStateType.Error, ExceptionNames.PrimitiveNameEqualsPropertyNameException);

            // The type lookup runs only when no error has been recorded so far, including the name
            // clash above.
            if (stateBuilder.StateType != DataStateType.Error)
            {
                var type = GePrimitiveType();
                if (type == null)
                    stateBuilder.Add(nameof(PrimitiveType), DataStateType.Error, ExceptionNames.TypeNotFoundException);
            }
        }

        public ReportViewColumnModel GetProperty()
        {
            // Null when the primitive is not attached to a column model, which also lets the name
            // check in Validate pass.
            return Parent as ReportViewColumnModel;
        }
        public ReportViewModel GetListModel()
        {
            // Propagates null when there is no owning column.
            return GetProperty()?.GetListModel();
        }
        public Type GePrimitiveType()
        {
            // Resolves the trimmed PrimitiveType text, "string" by default, through the base
            // GetType lookup; null means it could not be resolved.
            return GetType(PrimitiveType);
        }

        public override string ToString()
        {
            // Display name first, with Name as the fallback when it is blank.
            return DataHelper.FirstNotNullOrEmptyWhiteSpace(DisplayName, Name);
        }
    }
}
