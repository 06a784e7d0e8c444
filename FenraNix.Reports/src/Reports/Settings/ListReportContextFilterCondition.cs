/*
 * Describes one filter condition for a list report: a column on the left, an operator, and a
 * report argument on the right that is looked up by name. The class offers the operators that suit
 * the chosen column and the argument types that suit the column and operator together.
 * CreateFilter turns the condition into a Filter expression tree. The pieces must agree: the
 * operator should come from SupportOperatorTypes, and OperandRightName must name an argument whose
 * type appears in SupportOperandRightTypes. Otherwise OperandRight resolves to null and
 * CreateFilter returns null for any operator other than IsNull and IsNotNull.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FenraNix.Reports.Data;
using FenraNix.Reports.Expressions;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;

namespace FenraNix.Reports.Settings
{
    public class ListReportContextFilterCondition : ListReportContextFilterNode
    {
        #region Fields

        private ListReportContextFilterConditionOperatorType _operatorType;
        private ListReportContextFilterColumn _operandLeft;
        /// <summary>
        /// Only the argument's name is stored; OperandRight looks the argument up from the context
        /// on every read.
        /// </summary>
        private string _operandRightName;

        #endregion
        #region Properties

        public ListReportContextFilterConditionOperatorType OperatorType
        {
            get => _operatorType;
            set => SetValue(nameof(OperatorType), ref _operatorType, value);
        }
        public ListReportContextFilterColumn OperandLeft
        {
            get => _operandLeft;
            set => SetValue(nameof(OperandLeft), ref _operandLeft, value);
        }
        public string OperandRightName
        {
            get => _operandRightName;
            set => SetValue(nameof(OperandRightName), ref _operandRightName, value);
        }
        /// <summary>
        /// Resolved on each read from the enclosing context by OperandRightName. A missing context,
        /// an unknown name or an untyped argument gives null. An argument whose type is not in
        /// SupportOperandRightTypes also gives null, so changing the operator or the left column
        /// can make a previously valid argument disappear.
        /// </summary>
        [IgnoreDataMember]
        public ListReportContextArgument OperandRight
        {
            get
            {
                var context = GetContext();
                if (context == null)
                    return null;

                var argument = context.GetArgument(OperandRightName);
                if (argument?.Type == null || !SupportOperandRightTypes.Contains(argument.Type))
                    return null;

                return argument;
            }
        }
        /// <summary>
        /// Lists the argument types that may feed the right side for the current column and
        /// operator. Nothing is yielded for IsNull and IsNotNull, or when the column or its
        /// location is missing. A dictionary column gets only types of that dictionary, and a
        /// foreign-key column gets only types of the target view. For In and NotIn, the collection
        /// form is yielded before the single-value form.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<ReportViewArgumentType> SupportOperandRightTypes
        {
            get
            {
                var operandLeft = OperandLeft;
                if (OperatorType == ListReportContextFilterConditionOperatorType.IsNull || OperatorType == ListReportContextFilterConditionOperatorType.IsNotNull || operandLeft == null || operandLeft.ColumnLocation == null)
                    yield break;

                // Dictionary
                var dictionaryName = operandLeft.ColumnLocation.Property.Metadata.DictionaryName;
                if (!string.IsNullOrEmpty(dictionaryName))
                {
                    if (OperatorType == ListReportContextFilterConditionOperatorType.In || OperatorType == ListReportContextFilterConditionOperatorType.NotIn)
                        yield return new ReportViewArgumentType(ReportViewArgumentSource.Dictionary, dictionaryName, true);

                    yield return new ReportViewArgumentType(ReportViewArgumentSource.Dictionary, dictionaryName, false);
                    yield break;
                }

                // Foreign
                var fk = operandLeft.ColumnLocation.TryGetForeignKey();
                if (fk != null)
                {
                    if (OperatorType == ListReportContextFilterConditionOperatorType.In || OperatorType == ListReportContextFilterConditionOperatorType.NotIn)
                        yield return new ReportViewArgumentType(ReportViewArgumentSource.Record, fk.TargetViewName, true);

                    yield return new ReportViewArgumentType(ReportViewArgumentSource.Record, fk.TargetViewName, false);
                    yield break;
                }

                // Default
                var baseType = new ReportViewArgumentType(operandLeft.Filter.FilterType);

                if (OperatorType == ListReportContextFilterConditionOperatorType.In || OperatorType == ListReportContextFilterConditionOperatorType.NotIn)
                {
                    if (!baseType.IsCollection)
                        yield return new ReportViewArgumentType(baseType.Source, baseType.TypeName, true);
                }

                if (OperatorType == ListReportContextFilterConditionOperatorType.Between || OperatorType == ListReportContextFilterConditionOperatorType.NotBetween)
                {
                    yield return new ReportViewArgumentType(typeof(DateTimeRange));
                    yield return new ReportViewArgumentType(typeof(DateTimeRangeValue));
                }

                yield return baseType;
            }
        }
        /// <summary>
        /// Operators offered for the left column. Nothing is offered when the column has no filter,
        /// or when a foreign key's first element is an expression.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<ListReportContextFilterConditionOperatorType> SupportOperatorTypes
        {
            get
            {
                var filter = GetFilter();
                if (filter == null)
                    yield break;

                var filterType = filter.FilterType;

                var fk = filter.PropertyLocation.TryGetForeignKey();
                if (fk != null && fk.Property.Elements[0].Primitive.IsExpression)
                    yield break;

                // Foreign keys, booleans and dictionary columns get only these six operators, with
                // no ordering, range or text matching.
                if (fk != null || filterType == typeof(bool) || filter.PropertyLocation.GetDictionary() != null)
                {
                    yield return ListReportContextFilterConditionOperatorType.IsNull;
                    yield return ListReportContextFilterConditionOperatorType.IsNotNull;
                    yield return ListReportContextFilterConditionOperatorType.Equal;
                    yield return ListReportContextFilterConditionOperatorType.NotEqual;
                    yield return ListReportContextFilterConditionOperatorType.In;
                    yield return ListReportContextFilterConditionOperatorType.NotIn;
                    yield break;
                }

                // Relies on the enum's numeric order: every member from IsNull through NotIn is
                // yielded. For string columns, every member from StartsWith through NotContains
                // follows.
                for (var i = ListReportContextFilterConditionOperatorType.IsNull; i <= ListReportContextFilterConditionOperatorType.NotIn; i++)
                    yield return i;

                if (filterType == typeof(string))
                {
                    for (var i = ListReportContextFilterConditionOperatorType.StartsWith; i <= ListReportContextFilterConditionOperatorType.NotContains; i++)
                        yield return i;
                }
            }
        }
        /// <summary>
        /// A condition counts only when it has a column filter. Apart from null checks, it also
        /// needs a resolved right argument whose value is neither null nor an empty string.
        /// Whitespace-only text and any other value pass.
        /// </summary>
        [IgnoreDataMember]
        public override bool Enabled
        {
            get
            {
                var left = OperandLeft;
                if (left == null || left.Filter == null)
                    return false;

                if (OperatorType == ListReportContextFilterConditionOperatorType.IsNull || OperatorType == ListReportContextFilterConditionOperatorType.IsNotNull)
                    return true;

                var right = OperandRight;
                if (right?.Type == null)
                    return false;

                var value = right.Value;
                return value != null && (!(value is string) || ((string)value).Length > 0);
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Builds the expression for this condition and returns null, rather than throwing, when
        /// the column, the right argument or its value is missing. The left side wraps the column's
        /// filter as an operand. Null checks return at once as unary operators. All other operators
        /// take the argument's base .NET type for their right-hand operands.
        /// </summary>
        public override Filter CreateFilter()
        {
            if (OperandLeft == null || OperandLeft.Filter == null)
                return null;

            Filter operandLeft = new FilterOperand(typeof(ReportViewColumnFilter), OperandLeft.Filter);

            // Is Null, Is Not Null
            if (OperatorType == ListReportContextFilterConditionOperatorType.IsNull)
                return new FilterOperatorUnary()
                {
                    Operand = operandLeft,
                    OperatorType = UnaryOperatorType.IsNull
                };
            if (OperatorType == ListReportContextFilterConditionOperatorType.IsNotNull)
                return new FilterOperatorUnary()
                {
                    Operand = operandLeft,
                    OperatorType = UnaryOperatorType.IsNotNull
                };

            // Args
            var right = OperandRight;
            if (right == null || right.Type == null)
                return null;

            var valueType = right.Type.NetBaseType;
            var value = right.Value;

            if (value == null)
                return null;

            // These ranges depend on the enum order, as in SupportOperatorTypes: Equal through
            // LessOrEqual are plain comparisons and StartsWith through NotContains are text
            // matches.
            var binary = OperatorType >= ListReportContextFilterConditionOperatorType.Equal && OperatorType <= ListReportContextFilterConditionOperatorType.LessOrEqual;
            // Text matches, and any argument whose base type is string, compare against the column
            // cast to string.
            var like = OperatorType >= ListReportContextFilterConditionOperatorType.StartsWith && OperatorType <= ListReportContextFilterConditionOperatorType.NotContains;

            // Cast
            if (like || valueType == typeof(string))
                operandLeft = new FilterOperatorCast(typeof(string), operandLeft);

            // Between, Not Between
            if (OperatorType == ListReportContextFilterConditionOperatorType.Between || OperatorType == ListReportContextFilterConditionOperatorType.NotBetween)
            {
                // Without a range type, both bounds are the value itself, so a scalar gives column
                // >= v and column <= v.
                object start = value;
                object end = value;

                // Date Range
                if (value is DateTimeRange dateTimeRange)
                {
                    // A DateTimeRange is turned into a concrete interval. Its end is moved one day
                    // on and rounded to day precision, and the upper test below becomes Less
                    // instead of LessOrEqual. For example, an interval ending at midnight of some
                    // day gives an exclusive upper bound at midnight of the following day.
                    var val = dateTimeRange.GetInterval();
                    start = val.Start;
                    end = val.End.SafeAdd(DateTimePrecision.Day, 1).RoundTo(DateTimePrecision.Day);
                    valueType = typeof(DateTime);
                }
                // Date Time Range
                else if (value is DateTimeRangeValue dateTimeRangeValue)
                {
                    // A DateTimeRangeValue supplies its own bounds, and both are compared
                    // inclusively.
                    start = dateTimeRangeValue.Start;
                    end = dateTimeRangeValue.End;
                    valueType = typeof(DateTime);
                }

                // And
                var filter = Filter.And(
                    new FilterOperatorBinary
                    {
                        OperatorType = BinaryOperatorType.GreaterOrEqual,
                        OperandLeft = operandLeft,
                        OperandRight = new FilterOperand(valueType, start)
                    },
                    new FilterOperatorBinary
                    {
                        OperatorType = (value is DateTimeRange ? BinaryOperatorType.Less : BinaryOperatorType.LessOrEqual),
                        OperandLeft = operandLeft,
                        OperandRight = new FilterOperand(valueType, end)
                    });

                // Not Between
                if (OperatorType != ListReportContextFilterConditionOperatorType.NotBetween)
                    return filter;
                // NotBetween negates the whole conjunction rather than flipping each comparison.
                return Filter.Not(filter);
            }

            // In, Not In
            if (OperatorType == ListReportContextFilterConditionOperatorType.In || OperatorType == ListReportContextFilterConditionOperatorType.NotIn)
            {
                var items = new List<Filter>();

                // Arrays and IEnumerable<object> values are expanded into one operand per item. A
                // string is IEnumerable<char> but not IEnumerable<object>, so it stays a single
                // operand. For example, an array of 3 and 5 gives two operands, while an empty
                // collection gives none and the method returns null.
                if (value is Array || value is IEnumerable<object>)
                {
                    foreach (var item in (IEnumerable)value)
                        items.Add(new FilterOperand(valueType, item));
                }
                else
                {
                    items.Add(new FilterOperand(valueType, value));
                }

                if (items.Count == 0)
                    return null;

                var filterIn = new FilterOperatorIn
                {
                    OperandTest = operandLeft,
                    Operants = items
                };

                if (OperatorType != ListReportContextFilterConditionOperatorType.NotIn)
                    return filterIn;

                return Filter.Not(filterIn);
            }

            // Binary
            var filterBinary = new FilterOperatorBinary { OperandLeft = operandLeft };
            // A plain comparison puts the value straight on the right and maps the operator one to
            // one.
            if (binary)
            {
                // Compare value
                filterBinary.OperandRight = new FilterOperand(valueType, value);

                // Operator
                switch (OperatorType)
                {
                    case ListReportContextFilterConditionOperatorType.Equal: filterBinary.OperatorType = BinaryOperatorType.Equal; break;
                    case ListReportContextFilterConditionOperatorType.NotEqual: filterBinary.OperatorType = BinaryOperatorType.NotEqual; break;
                    case ListReportContextFilterConditionOperatorType.Greater: filterBinary.OperatorType = BinaryOperatorType.Greater; break;
                    case ListReportContextFilterConditionOperatorType.GreaterOrEqual: filterBinary.OperatorType = BinaryOperatorType.GreaterOrEqual; break;
                    case ListReportContextFilterConditionOperatorType.Less: filterBinary.OperatorType = BinaryOperatorType.Less; break;
                    case ListReportContextFilterConditionOperatorType.LessOrEqual: filterBinary.OperatorType = BinaryOperatorType.LessOrEqual; break;
                    default: throw new NotSupportedException();
                }

                return filterBinary;
            }
            if (like)
            {
                // Value
                var val = value.ToString().Replace("%", "%%");
                // The value is taken as text with every percent sign doubled, and empty text
                // yields no filter.
                if (string.IsNullOrEmpty(val))
                    return null;

                // Predicate
                string valueFormat = null;
                var not = false;
                // The format places the wildcards for the chosen position, and each Not variant
                // reuses its positive pattern and negates the result. For example, Contains with
                // ab builds lower(cast column) LIKE lower(%ab%), and NotContains wraps that
                // comparison in Not.
                switch (OperatorType)
                {
                    case ListReportContextFilterConditionOperatorType.StartsWith: valueFormat = "{0}%"; break;
                    case ListReportContextFilterConditionOperatorType.NotStartsWith: valueFormat = "{0}%"; not = true; break;
                    case ListReportContextFilterConditionOperatorType.EndsWith: valueFormat = "%{0}"; break;
                    case ListReportContextFilterConditionOperatorType.NotEndsWith: valueFormat = "%{0}"; not = true; break;
                    case ListReportContextFilterConditionOperatorType.Contains: valueFormat = "%{0}%"; break;
                    case ListReportContextFilterConditionOperatorType.NotContains: valueFormat = "%{0}%"; not = true; break;
                    default: throw new NotSupportedException();
                }

                // Compare value
                filterBinary.OperandRight = new FilterFunction("lower", new FilterOperand(valueType, string.Format(valueFormat, val)));

                // Operator
                filterBinary.OperatorType = BinaryOperatorType.Like;

                // Cast
                filterBinary.OperandLeft = new FilterFunction("lower", filterBinary.OperandLeft);

                if (!not)
                    return filterBinary;
                return Filter.Not(filterBinary);
            }

            throw new NotSupportedException();
        }

        public string GetOperatorTypeString() => GetOperatorTypeString(OperatorType);
        /// <summary>
        /// Display text for each operator; any value outside the listed members throws
        /// NotSupportedException.
        /// </summary>
        public static string GetOperatorTypeString(ListReportContextFilterConditionOperatorType value)
        {
            switch (value)
            {
                case ListReportContextFilterConditionOperatorType.IsNull: return "is null";
                case ListReportContextFilterConditionOperatorType.IsNotNull: return "is not null";
                case ListReportContextFilterConditionOperatorType.Equal: return "equals";
                case ListReportContextFilterConditionOperatorType.NotEqual: return "doeas not equals";
                case ListReportContextFilterConditionOperatorType.Greater: return "greater";
                case ListReportContextFilterConditionOperatorType.GreaterOrEqual: return "greater or equal";
                case ListReportContextFilterConditionOperatorType.Less: return "less";
                case ListReportContextFilterConditionOperatorType.LessOrEqual: return "less or equal";
                case ListReportContextFilterConditionOperatorType.Between: return "between";
                case ListReportContextFilterConditionOperatorType.NotBetween: return "not between";
                case ListReportContextFilterConditionOperatorType.In: return "in";
                case ListReportContextFilterConditionOperatorType.NotIn: return "not in";
                case ListReportContextFilterConditionOperatorType.StartsWith: return "starts with";
                case ListReportContextFilterConditionOperatorType.NotStartsWith: return "doeas not starts with";
                case ListReportContextFilterConditionOperatorType.EndsWith: return "ends with";
                case ListReportContextFilterConditionOperatorType.NotEndsWith: return "doeas not ends with";
                case ListReportContextFilterConditionOperatorType.Contains: return "contains";
                case ListReportContextFilterConditionOperatorType.NotContains: return "doeas not contain";
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the left column's filter, or null when no column is set; SupportOperatorTypes
        /// stops at once on null.
        /// </summary>
        private ReportViewColumnFilter GetFilter()
        {
            if (OperandLeft == null)
                return null;
            return OperandLeft.Filter;
        }

        #endregion
#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// The copy is given a clone of the left column obtained through CloneData, instead of this
        /// condition's column object.
        /// </summary>
        internal override ListReportContextElement CloneData()
#pragma warning restore IDE1006 // Naming Styles
        {
            var result = (ListReportContextFilterCondition)base.CloneData();
            result.OperandLeft = (ListReportContextFilterColumn)OperandLeft?.CloneData();
            return result;
        }
    }
}
