/*
 * Holds one named report argument whose type and default value come from the argument with the
 * same name in the current view's build definition when such an argument exists, and from locally
 * stored fields otherwise. Value reads the stored object through ValueInner, which coerces it to
 * the argument's base type, then falls back to the view default or, for code-sourced value types,
 * a zero instance. ValueText turns the result into display text and looks up dictionary entries
 * for dictionary-sourced arguments. TypeModel and ValueModel expose flat model objects that
 * convert to and from ReportViewArgumentType and DateTimeRange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;
using FenraNix.Utils;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextArgument : ListReportContextElement
    {
        /// <summary>
        /// Plain carrier used by TypeModel; its three fields match the ReportViewArgumentType
        /// constructor arguments used in the TypeModel setter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public class DataListArgumentTypeModel
        {
            public ReportViewArgumentSource Source { get; set; }
            public string TypeName { get; set; }
            public bool IsCollection { get; set; }
        }
        /// <summary>
        /// Flattened DateTimeRange written by the ValueModel getter and read back by its setter;
        /// Start and End hold the interval resolved at read time, alongside the relative definition
        /// fields.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public class DateTimeRangeModel
        {
            public bool IsCustomRange { get; set; }

            public bool IsInfinityStart { get; set; }
            public bool IsInfinityEnd { get; set; }

            public bool IsFixedNow { get; set; }
            public DateTimePrecision FixedType { get; set; }

            public DateTimePrecision RangeType { get; set; }
            public int Offset { get; set; }
            public int Size { get; set; }

            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }
        /// <summary>
        /// Wraps array values so the ValueModel setter can tell them apart from other objects; on
        /// set, Items is stored as the new value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public class ArrayModel
        {
            public object[] Items { get; set; }
        }

        #region Properties

        private string _name;
        private string _displayName;
        private string _groupDisplayName;
        /// <summary>
        /// New arguments start visible.
        /// </summary>
        private bool _visible = true;
        private ReportViewArgumentType _type;
        private object _value;

        public string Name
        {
            get => _name;
            set => this.SetValue(nameof(Name), ref _name, value);
        }
        public string DisplayName
        {
            // Reads pass the stored display name and Name to
            // DataHelper.FirstNotNullOrEmptyWhiteSpace, so the getter can return Name even though
            // the setter only stores _displayName.
            get => DataHelper.FirstNotNullOrEmptyWhiteSpace(_displayName, Name);
            set => this.SetValue(nameof(DisplayName), ref _displayName, value);
        }
        public string GroupDisplayName
        {
            get => _groupDisplayName;
            // Trimmed before storing; null stays null.
            set => this.SetValue(nameof(GroupDisplayName), ref _groupDisplayName, value?.Trim());
        }
        public bool Visible
        {
            get => _visible;
            set => this.SetValue(nameof(Visible), ref _visible, value);
        }
        
        /// <summary>
        /// The matching view argument's type always wins over _type, so assigning Type has no
        /// visible effect while such a view argument exists. Excluded from data-contract
        /// serialization; TypeModel carries the same information.
        /// </summary>
        [IgnoreDataMember]
        public ReportViewArgumentType Type
        {
            get
            {
                var viewArgument = ViewArgument;
                return viewArgument != null ? viewArgument.Type : _type;
            }
            set => this.SetValue(nameof(Type), ref _type, value);
        }

        [IgnoreDataMember]
        public object Value
        {
            get
            {
                var innerValue = ValueInner;

                // When the coerced value is null and a view argument matches, its DefaultValue is
                // returned as is, before any Type check.
                if (innerValue == null)
                {
                    var viewArgument = ViewArgument;
                    if (viewArgument != null)
                        return viewArgument.DefaultValue;
                }

                if (Type == null)
                    return null;

                // For code-sourced value types other than DateTimeRange, a missing value reads as
                // the type's default instance; for example, an int argument with no value reads 0,
                // while an unset DateTimeRange stays null.
                if (innerValue == null && Type.NetType.IsValueType && Type.Source == ReportViewArgumentSource.Code && Type.NetType != typeof(DateTimeRange) && Type.NetType != typeof(string))
                    return Activator.CreateInstance(Type.NetType);

                return innerValue;
            }
            set
            {
                // Notification only happens when the new value differs by object.Equals.
                // PropertyChanged is raised first, then the model change walks up the parent
                // chain.
                if (!object.Equals(_value, value))
                {
                    _value = value;
                    this.CallPropertyChanged(nameof(Value));
                    this.CallModelChanged();
                }
            }
        }
        /// <summary>
        /// Coerces _value to Type.NetBaseType. An exact type match is returned unchanged.
        /// Collection arguments accept any enumerable of the base type or of object. Scalar
        /// arguments given a non-string enumerable use its first element. Everything else goes
        /// through DataHelper.TryChangeTypeDefault.
        /// </summary>
        [IgnoreDataMember]
        private object ValueInner
        {
            get
            {
                if (Type == null || _value == null)
                    return null;

                var valueType = _value.GetType();
                var argumentBaseType = Type.NetBaseType;

                if (valueType == argumentBaseType)
                    return _value;

                // For a collection argument, a value that fits neither enumerable form falls
                // through to TryChangeTypeDefault on the whole value.
                if (Type.IsCollection)
                {
                    if (typeof(IEnumerable<>).MakeGenericType(argumentBaseType).IsAssignableFrom(valueType)
                        || typeof(IEnumerable<object>).IsAssignableFrom(valueType))
                        return _value;
                }
                else if (valueType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(valueType))
                {
                    // Strings are excluded above because they enumerate chars. Example: a scalar
                    // int argument holding object[] {"5","7"} passes only "5" to the converter. An
                    // empty enumerable falls through and the whole value is converted.
                    var enumerator = ((System.Collections.IEnumerable)_value).GetEnumerator();
                    if (enumerator.MoveNext())
                        return DataHelper.TryChangeTypeDefault(enumerator.Current, argumentBaseType);
                }

                return DataHelper.TryChangeTypeDefault(_value, argumentBaseType);
            }
        }
        /// <summary>
        /// Display text only. "&lt;-----&gt;" means there is no type. "&lt;value&gt;" means null or
        /// an empty string, except for dictionary arguments, which return before that check.
        /// </summary>
        [UIBrowsable(false)]
        public string ValueText
        {
            get
            {
                var type = Type;
                if (type == null)
                    return "<----->";

                var value = Value;
                if (type.Source == ReportViewArgumentSource.Dictionary)
                {
                    // The dictionary is found through the parent context's
                    // Directory.Unit.DictionaryProvider, keyed by the type name; a missing
                    // directory and a missing dictionary give the same error text.
                    var directory = this.GetParent<ListReportContext>()?.Directory;
                    if (directory == null)
                        return "ERROR (no dictionary)";
                    var unit = directory.Unit;

                    var typeName = type.TypeName;
                    var dictionary = unit.DictionaryProvider[typeName];
                    if (dictionary == null)
                        return "ERROR (no dictionary)";
                    var list = new List<object>();
                    // Array values are split so that each element is looked up separately; a
                    // single non-null value becomes one item.
                    if (value is Array)
                    {
                        foreach (var v in (Array)value)
                            list.Add(v);
                    }
                    else if (value != null)
                        list.Add(value);

                    // "-----" is shown only when there are no values at all.
                    if (list.Count == 0)
                        return "-----";
                    var sb = new StringBuilder();
                    foreach (var v in list)
                    {
                        // Values without a dictionary entry are skipped without notice, so the
                        // result can be an empty string even when values exist.
                        var entry = dictionary.GetEntry(v);
                        if (entry != null)
                        {
                            if (sb.Length > 0)
                                sb.Append(", ");
                            sb.Append(entry.DisplayName);
                        }
                    }
                    return sb.ToString();
                }
                if (value is null || value is string && ((string)value).Length == 0)
                    return "<value>";

                return DataHelper.ToString(value);
            }
        }

        [IgnoreDataMember]
        public bool IsViewArgument => ViewArgument != null;
        /// <summary>
        /// Recomputed on every read with no caching: parent ListReportContext, its Directory, then
        /// the current view's BuildStructureDefinition. Type, Value and IsViewArgument each repeat
        /// this walk, and any missing link yields null.
        /// </summary>
        [IgnoreDataMember]
        public ReportViewArgument ViewArgument
        {
            get
            {
                var parent = this.GetParent<ListReportContext>();
                if (parent == null)
                    return null;
                var view = parent.Directory;
                if (view == null)
                    return null;

                var buildDefinition = view.CurrentView.Definition.BuildStructureDefinition;
                if (buildDefinition == null)
                    return null;

                // Compares with ==, which is ordinal and case-sensitive; if names repeat, the
                // first match wins.
                return buildDefinition.Arguments.FirstOrDefault(x => x.Name == this.Name);
            }
        }

        /// <summary>
        /// The getter builds a new model on each read and reflects the view argument's type when
        /// one matches. The setter casts, so a non-null value of any other type throws
        /// InvalidCastException; null clears Type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [UIBrowsable(false)]
        public object TypeModel
        {
            get => Type == null ? null : new DataListArgumentTypeModel { Source = Type.Source, TypeName = Type.TypeName, IsCollection = Type.IsCollection };
            set
            {
                var t = (DataListArgumentTypeModel)value;
                Type = t != null ? new ReportViewArgumentType(t.Source, t.TypeName, t.IsCollection) : null;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [UIBrowsable(false)]
        public object ValueModel
        {
            get
            {
                var value = Value;
                if (value is DateTimeRange d)
                {
                    // The interval is resolved now, so Start and End store concrete dates even for
                    // relative ranges.
                    var interval = d.GetInterval();
                    return new DateTimeRangeModel
                    {
                        IsCustomRange = d.IsCustomRange,

                        IsInfinityStart = d.IsInfinityStart,
                        IsInfinityEnd = d.IsInfinityEnd,

                        IsFixedNow = d.IsFixedNow,
                        FixedType = d.FixedType,

                        RangeType = d.RangeType,
                        Offset = d.Offset,
                        Size = d.Size,

                        Start = interval.Start,
                        End = interval.End
                    };
                }
                // Arrays are copied into an object[] inside ArrayModel.
                if (value is Array array)
                    return new ArrayModel { Items = System.Linq.Enumerable.Cast<object>(array).ToArray() };

                return value;
            }
            set
            {
                // Precedence: both ends infinite gives the default DateTimeRange; a custom range
                // uses Start and End; fixed-now reduces Offset to a flag (Offset 3 passes true, 0
                // passes false); otherwise the relative constructor receives every field.
                if (value is DateTimeRangeModel r)
                {
                    if (r.IsInfinityStart && r.IsInfinityEnd)
                        Value = default(DateTimeRange);
                    else if (r.IsCustomRange)
                        Value = new DateTimeRange(r.Start, r.End);
                    else if (r.IsFixedNow)
                        Value = new DateTimeRange(r.RangeType, r.Offset > 0, r.Size, r.FixedType);
                    else
                        Value = new DateTimeRange(r.RangeType, r.Offset, r.Size, r.IsInfinityStart, r.IsInfinityEnd);
                }
                else if (value is ArrayModel m)
                    Value = m.Items;
                else
                    Value = value;
            }
        }

        #endregion
        #region Operators

        /// <summary>
        /// Shows DisplayName, which falls back to Name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        #endregion
    }
}
