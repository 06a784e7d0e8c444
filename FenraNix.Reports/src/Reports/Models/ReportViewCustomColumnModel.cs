/*
 * Defines a report column whose value is set up through a data-source expression or a C# script,
 * plus three style slots (icon, fore color and back color). Each Style turns its settings into C#
 * source text that assigns one property of a `style` object, from a macro, a key/value dictionary
 * or a default value. String values in that text are escaped and wrapped in context.GetImage or
 * UIColor.FromString. The constructor tags the three styles and attaches them with SetChild, so
 * GetProperty can reach back to the column and read its Primitives when it expands macros.
 * Validate checks that the chosen value source is filled in and that a named dictionary exists,
 * and only then checks that ColumnType resolves.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using FenraNix.Reports.Data;
using FenraNix.Reports.Design.Resources;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
    [DisplayName("Custom Column")]
    public class ReportViewCustomColumnModel : ReportViewColumnModel
    {
        /// <summary>
        /// Chooses which `style` property the generated code assigns. Icon values go through
        /// context.GetImage, and the two colors go through UIColor.FromString.
        /// </summary>
        public enum StyleType
        {
            Icon,
            ForeColor,
            BackColor
        }

        /// <summary>
        /// ValueType picks which of the macro and dictionary generators returns code. The
        /// default-value generator ignores ValueType and runs on DefaultValue alone.
        /// </summary>
        public class Style : BaseModel
        {
            // Fields

            private ReportViewCustomColumnStyleValueType _valueType;
            private ReportViewCustomColumnStyleSourceType _sourceType;
            private string _defaultValue;
            private string _sourcePrimitive;
            private string _macro;


            /// <summary>
            /// Set once in the owning column's constructor. It decides the target field, the value
            /// wrapper and which of the two default editors is readable.
            /// </summary>
            internal StyleType StyleType { get; set; }

            [UILayout(306, Row = 0)]
            public ReportViewCustomColumnStyleValueType ValueType
            {
                get => _valueType;
                set => SetValue(nameof(ValueType), ref _valueType, value);
            }
            [UILayout(313, Row = 1)]
            public ReportViewCustomColumnStyleSourceType SourceType
            {
                get => _sourceType;
                set => SetValue(nameof(SourceType), ref _sourceType, value);
            }
            [UILayout(320, Row = 2)]
            [UIAccess(nameof(SourceType), ReportViewCustomColumnStyleSourceType.Primitive)]
            public string SourcePrimitive
            {
                get => _sourcePrimitive;
                // Stored in identifier form because the dictionary generator emits it verbatim as
                // a variable name inside Functions.ToStringDefault(...).
                set => SetValue(nameof(SourcePrimitive), ref _sourcePrimitive, value.ToIdentifier());
            }
            [IgnoreDataMember]
            [UILayout(329, Row = 3)]
            [UIColorPicker]
            public UIColor DefaultColorValue
            {
                // A color-typed view over the same DefaultValue string, so the color editor and
                // the text editor share one stored value. Picking the default color clears it to
                // null.
                get => UIColor.FromString(DefaultValue);
                set => DefaultValue = value.IsDefault ? null : value.ToString();
            }
            [IgnoreDataMember]
            public bool DefaultColorValueCanRead => StyleType == StyleType.ForeColor || StyleType == StyleType.BackColor;
            [UILayout(335, Row = 4)]
            public string DefaultValue
            {
                get => _defaultValue;
                set => SetValue(nameof(DefaultValue), ref _defaultValue, value?.Trim());
            }
            [IgnoreDataMember]
            public bool DefaultValueCanRead => !DefaultColorValueCanRead;
            [UILayout(344, Row = 5)]
            [UIAccess(nameof(ValueType), ReportViewCustomColumnStyleValueType.Macro)]
            public string Macro
            {
                get => _macro;
                set => SetValue(nameof(Macro), ref _macro, value?.Trim());
            }
            [UILayout(352, Row = 6, RowSizeMode = SizeMode.AutoSize)]
            [UIAccess(nameof(ValueType), ReportViewCustomColumnStyleValueType.Dictionary)]
            [UIList(ViewType = UIListViewType.List, ShowMenu = true, ShowFind = false)]
            public ChildCollection<StyleEntry> Dictionary { get; }

            public Style()
            {
                Dictionary = new ChildCollection<StyleEntry>(this);
            }

            /// <summary>
            /// Emits code that copies the macro text, replaces {ColumnName} with the column's
            /// current value and each {PrimitiveName} with that primitive's variable, then assigns
            /// the result. It returns null when ValueType is not Macro, the macro is empty or no
            /// parent column is found. For example, primitive State yields `__macro =
            /// __macro.Replace("{State}", Functions.ToStringDefault(State));`.
            /// </summary>
            public string GetMethodMacroContent(StyleType styleType)
            {
                var model = GetProperty();

                if (ValueType != ReportViewCustomColumnStyleValueType.Macro || string.IsNullOrEmpty(Macro) || model == null)
                    return null;

                var sb = new StringBuilder();
                // The macro text is placed inside a string literal with quotes and backslashes
                // escaped.
                sb.AppendTabFormatLine(1, "var __macro = \"{0}\";", EscapeLiteral(Macro));
                // This line is appended without formatting, so "{{{0}}}" reaches the generated
                // code unchanged, where String.Format turns it into "{" + column.Name + "}" at run
                // time. The primitive lines below are formatted here instead, so their doubled
                // braces collapse now.
                sb.AppendTabLine(1, "__macro = __macro.Replace(String.Format(\"{{{0}}}\", column.Name), Functions.ToStringDefault(columnValue));");
                foreach (var item in model.Primitives)
                    sb.AppendTabFormatLine(1, "__macro = __macro.Replace(\"{{{0}}}\", Functions.ToStringDefault({0}));", item.Name);
                // The generated if has no braces, so it guards only the single assignment line
                // emitted next.
                sb.AppendTabLine(1, "if (!string.IsNullOrWhiteSpace(__macro))");
                // For ForeColor this emits `style.ForeColor = UIColor.FromString(__macro);`, and
                // for Icon it emits `style.Icon = context.GetImage(__macro);`.
                sb.AppendTabFormatLine(1, "style.{0} = {1};", GetFieldName(styleType), GetValue("__macro", styleType));

                return sb.ToString();
            }
            /// <summary>
            /// Returns null unless ValueType is Dictionary and at least one entry has both a
            /// non-empty key and a non-empty value. Entries missing either one are skipped
            /// silently.
            /// </summary>
            public string GetMethodDictionaryContent(StyleType styleType)
            {
                if (ValueType != ReportViewCustomColumnStyleValueType.Dictionary || Dictionary.Count == 0)
                    return null;

                var entries = Dictionary.Where(x => !string.IsNullOrEmpty(x.Key) && !string.IsNullOrEmpty(x.Value)).ToList();
                if (entries.Count == 0)
                    return null;

                var sb = new StringBuilder();
                // Compares against the named primitive when SourceType is Primitive and a name is
                // set, and otherwise against columnValue. The variable is named __iconSource even
                // for color styles.
                sb.AppendFormatLine("var __iconSource = Functions.ToStringDefault({0});",
                    SourceType == ReportViewCustomColumnStyleSourceType.Primitive && !string.IsNullOrEmpty(SourcePrimitive) ? SourcePrimitive : "columnValue");

                // This brace is closed by the "}" appended after the loop.
                sb.AppendLine("if (!string.IsNullOrWhiteSpace(__iconSource)) {");

                // Turns true after the first entry so later entries chain with "else if".
                var afterFirst = false;
                foreach (var item in entries)
                {
                    // Because the branches are chained with else-if, only the first entry with a
                    // matching key takes effect at run time when keys repeat. For example, entries
                    // A→red and B→blue on BackColor emit `if(__iconSource == "A") style.BackColor
                    // = UIColor.FromString("red");` followed by an `else if` line for B.
                    var prefix = afterFirst ? "else if" : "if";
                    afterFirst = true;

                    // Keys and values are inserted into string literals with quotes and
                    // backslashes escaped.
                    sb.AppendTabFormatLine(1, prefix + "(__iconSource == \"{0}\") style.{1} = {2};", EscapeLiteral(item.Key), GetFieldName(styleType), GetValue($"\"{EscapeLiteral(item.Value)}\"", styleType));
                }

                sb.Append("}");

                return sb.ToString();
            }
            /// <summary>
            /// Emits a guard that assigns the default only while the field is still unset: `==
            /// null` for Icon and `.IsDefault` for the colors. For example, Icon with DefaultValue
            /// Check emits `if (style.Icon == null)` and then `style.Icon =
            /// context.GetImage("Check");`.
            /// </summary>
            public string GetMethodDefaultValueContent(StyleType styleType)
            {
                if (string.IsNullOrEmpty(DefaultValue))
                    return null;

                var fieldName = GetFieldName(styleType);

                var sb = new StringBuilder();
                sb.AppendFormatLine("if (style.{0}{1})", fieldName, styleType == StyleType.Icon ? " == null" : ".IsDefault");
                sb.AppendTabFormatLine(1, "style.{0} = {1};", fieldName, GetValue($"\"{EscapeLiteral(DefaultValue)}\"", styleType));

                return sb.ToString();
            }

            private static string EscapeLiteral(string text)
            {
                // Backslashes must be escaped first, or the backslashes added before quotes would
                // be doubled again. For example, a"b becomes a\"b. Every caller passes only
                // non-empty text.
                return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
            }
            private string GetValue(string value, StyleType styleType)
            {
                return styleType == StyleType.Icon ?
                    $"context.GetImage({value})" :
                    $"UIColor.FromString({value})";
            }
            /// <summary>
            /// Any value outside the three enum members, such as a cast integer, throws
            /// NotSupportedException.
            /// </summary>
            private string GetFieldName(StyleType styleType)
            {
                switch (styleType)
                {
                    case StyleType.Icon: return "Icon";
                    case StyleType.ForeColor: return "ForeColor";
                    case StyleType.BackColor: return "BackColor";
                    default:
                        throw new NotSupportedException();
                }
            }
            
            /// <summary>
            /// The macro generator treats a null result as having nothing to generate.
            /// </summary>
            public ReportViewCustomColumnModel GetProperty()
            {
                return GetParent<ReportViewCustomColumnModel>();
            }

            public override string ToString() => "Style";
        }
        /// <summary>
        /// One dictionary row. The key is compared against the source text, and the value is passed
        /// to context.GetImage or UIColor.FromString. Both are trimmed.
        /// </summary>
        public class StyleEntry : BaseModel
        {
            // Fields

            private string _key;
            private string _value;

            [UILayout(470, Column = 0), UIListColumn(471, Order = 0), UIString(MaximumLength = 128)]
            public string Key
            {
                get => _key;
                set => SetValue(nameof(Key), ref _key, value?.Trim());
            }
            [UILayout(479, Column = 1), UIListColumn(480, Order = 1), UIString(MaximumLength = 64)]
            public string Value
            {
                get => _value;
                set => SetValue(nameof(Value), ref _value, value?.Trim());
            }
        }


        // Fields

        private string _columnType = "string";
        private ReportViewCustomColumnValueType _valueType;
        private string _constructValue;
        private bool _calculateOnBackground;
        private string _valueCalculateOrderPrimitive;
        private string _scriptValue;
        private string _scriptStyle;
        private string _scriptOrder;

        private string _dictionaryName;
        private string _hyperlinkMacro;
        private string _displayFormat;
        private bool _isIconOnly;
        private bool _isInternal;
        private bool _isRequiredForRootView;
        private bool _usingExternalLibraries;


        // Objects


        [IgnoreDataMember]
        public override ReportViewColumnModelType ModelType => ReportViewColumnModelType.Custom;

        [UILayout(23, Order = 0, Row = 3, Column = 0, ColumnSpan = 2)]
        [UIString(MaximumLength = 128)]
        [Required]
        [UIGroup("GroupGeneral")]
        public virtual string ColumnType
        {
            get => _columnType;
            set => SetValue(nameof(ColumnType), ref _columnType, value?.Trim());
        }
        [IgnoreDataMember, Browsable(false)]
        public override Type Type => GetType(ColumnType);
        /// <summary>
        /// These flags drive UIAccess, so only the fields that belong to the current ValueType can
        /// be edited.
        /// </summary>
        [IgnoreDataMember, Browsable(false)]
        public bool IsValueScript => ValueType == ReportViewCustomColumnValueType.Script;
        [IgnoreDataMember, Browsable(false)]
        public bool IsValueDataSource => ValueType == ReportViewCustomColumnValueType.DataSource;

        [UILayout(55, Row = 0)]
        [UIGroup("GroupSettingsValue")]
        public ReportViewCustomColumnValueType ValueType
        {
            get => _valueType;
            set => SetValue(nameof(ValueType), ref _valueType, value);
        }
        [UILayout(63, Row = 1)]
        [UIString(UIStringType.Code, CodeSyntax = "sql", MaximumLength = 2048, MinimumLineCount = 20)]
        [UIAccess(nameof(IsValueDataSource))]
        [UIGroup("GroupSettingsValue")]
        public string ConstructValue
        {
            get => _constructValue;
            // Kept exactly as typed, without trimming. ReportViewModel.GetColumnBySqlExpression
            // compares this text by exact equality.
            set => SetValue(nameof(ConstructValue), ref _constructValue, value);
        }
        [UILayout(73, Row = 2)]
        [UIAccess(nameof(IsValueScript))]
        [UIGroup("GroupSettingsValue")]
        public bool CalculateOnBackground
        {
            get => _calculateOnBackground;
            set => SetValue(nameof(CalculateOnBackground), ref _calculateOnBackground, value);
        }
        [UILayout(82, Row = 3)]
        [UIString(MaximumLength = 64)]
        [UIAccess(nameof(IsValueScript))]
        [UIGroup("GroupSettingsValue")]
        public string ValueCalculateOrderPrimitive
        {
            get => _valueCalculateOrderPrimitive;
            set => SetValue(nameof(ValueCalculateOrderPrimitive), ref _valueCalculateOrderPrimitive, value?.Trim());
        }
        [UILayout(92, Row = 4)]
        [UIString(UIStringType.Code, CodeSyntax = "csharp", MaximumLength = 2048, MinimumLineCount = 20)]
        [UIAccess(nameof(IsValueScript))]
        [UIGroup("GroupSettingsValue")]
        public string ScriptValue
        {
            get => _scriptValue;
            set => SetValue(nameof(ScriptValue), ref _scriptValue, value?.Trim());
        }

        [UIRecursiveValidation]
        [UIGroup("GroupSettingsPrimitives")]
        [UIList(UIListViewType.Columns, ShowMenu = true, Editable = false)]
        public ChildCollection<ReportViewPrimitiveModel> Primitives { get; }

        /// <summary>
        /// The three style slots are created once in the constructor and are never replaced.
        /// </summary>
        [UIRecursiveValidation]
        [UILayout(118)]
        [UILabel(false)]
        [UIGroup("GroupSettingsIcon")]
        public Style StyleIcon { get; }
        [UIRecursiveValidation]
        [UILayout(124)]
        [UILabel(false)]
        [UIGroup("GroupSettingsForeColor")]
        public Style StyleForeColor { get; }
        [UIRecursiveValidation]
        [UILayout(130)]
        [UILabel(false)]
        [UIGroup("GroupSettingsBackColor")]
        public Style StyleBackColor { get; }

        [UIGroup("GroupSettingsStyle")]
        [UILayout(136)]
        public UIAlignment? Alignment { get; set; }
        [UILayout(140, RowSizeMode = SizeMode.AutoSize), UIRecursiveValidation]
        [UIString(UIStringType.Code, CodeSyntax = "csharp", MaximumLength = 1024)]
        [UIGroup("GroupSettingsStyle")]
        public string ScriptStyle
        {
            get => _scriptStyle;
            set => SetValue(nameof(ScriptStyle), ref _scriptStyle, value?.Trim());
        }
        [UILayout(155, RowSizeMode = SizeMode.AutoSize)]
        [UIString(UIStringType.Code, CodeSyntax = "csharp", MaximumLength = 512)]
        [UIGroup("GroupSettingsOrder")]
        public string ScriptOrder
        {
            get => _scriptOrder;
            set => SetValue(nameof(ScriptOrder), ref _scriptOrder, value?.Trim());
        }

        [UILayout(176, Row = 0)]
        [UIString(MaximumLength = 64)]
        [UIGroup("GroupSettingsSettings")]
        public string DictionaryName
        {
            get => _dictionaryName;
            set => SetValue(nameof(DictionaryName), ref _dictionaryName, value?.Trim());
        }
        [UILayout(185, Row = 1)]
        [UIGroup("GroupSettingsSettings")]
        public string HyperlinkMacro
        {
            get => _hyperlinkMacro;
            set => SetValue(nameof(HyperlinkMacro), ref _hyperlinkMacro, value?.Trim());
        }
        [UILayout(193, Row = 2)]
        [UIString(MaximumLength = 64)]
        [UIGroup("GroupSettingsSettings")]
        public string DisplayFormat
        {
            get => _displayFormat;
            set => SetValue(nameof(DisplayFormat), ref _displayFormat, value?.Trim());
        }
        [UILayout(202, Row = 3)]
        [UIGroup("GroupSettingsSettings")]
        public bool IsIconOnly
        {
            get => _isIconOnly;
            set => SetValue(nameof(IsIconOnly), ref _isIconOnly, value);
        }
        [UILayout(210, Row = 4)]
        [UIGroup("GroupSettingsSettings")]
        public bool IsInternal
        {
            get => _isInternal;
            set => SetValue(nameof(IsInternal), ref _isInternal, value);
        }
        [UILayout(218, Row = 5)]
        [UIGroup("GroupSettingsSettings")]
        public override bool IsRequiredForRootView
        {
            get => _isRequiredForRootView;
            set => SetValue(nameof(IsRequiredForRootView), ref _isRequiredForRootView, value);
        }
        [Browsable(true)]
        [UILayout(227, Row = 6)]
        [UIGroup("GroupSettingsSettings")]
        public override bool UsingExternalLibraries
        {
            get => _usingExternalLibraries;
            // Overrides the base no-op so the flag is stored, and Browsable(true) makes it visible
            // again.
            set => SetValue(nameof(UsingExternalLibraries), ref _usingExternalLibraries, value);
        }

        // Constructor

        public ReportViewCustomColumnModel()
        {
            // Each style is tagged before it is attached, so its generators and readable default
            // editor match its slot.
            StyleIcon = new Style { StyleType = StyleType.Icon };
            StyleForeColor = new Style { StyleType = StyleType.ForeColor };
            StyleBackColor = new Style { StyleType = StyleType.BackColor };

            SetChild(StyleIcon, true);
            SetChild(StyleForeColor, true);
            SetChild(StyleBackColor, true);

            Primitives = new ChildCollection<ReportViewPrimitiveModel>(this);
        }


        // Validations


        public override void Validate(DataStateBuilder stateBuilder)
        {
            base.Validate(stateBuilder);

            // DataSource requires ConstructValue (the error carries no message). Every other value
            // type requires at least one primitive.
            if (ValueType == ReportViewCustomColumnValueType.DataSource)
            {
                if (string.IsNullOrEmpty(ConstructValue))
                    stateBuilder.Add(nameof(ConstructValue), DataStateType.Error, null);
            }
            else if (Primitives.Count == 0)
                stateBuilder.Add(nameof(Primitives), DataStateType.Error, ExceptionNames.EmptyPrimitiveCollectionException);

            // Checked only when a name is set, so an empty DictionaryName is valid.
            if (!string.IsNullOrEmpty(DictionaryName) && !HasDictionary(DictionaryName))
                stateBuilder.Add(nameof(DictionaryName), DataStateType.Error, ExceptionNames.DictionaryNotFoundException);

            // Resolving the type is skipped while any error exists, including errors from base
            // validation, so this error appears only after the others are fixed.
            if (stateBuilder.StateType != DataStateType.Error && Type == null)
                stateBuilder.Add(nameof(ColumnType), DataStateType.Error, ExceptionNames.TypeNotFoundException);
        }
    }
}
