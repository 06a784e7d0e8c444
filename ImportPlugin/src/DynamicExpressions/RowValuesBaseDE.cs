/*
 * Exposes a dictionary of input row values to dynamic expressions as four named functions, with
 * the expression's return type fixed by T. GetRowValue does the dictionary lookup, and the string,
 * int and DateTime helpers build on it in turn. A missing row becomes an empty string, zero or
 * null instead of an error. The function table is built on first access and then reused.
 */
using System;
using System.Collections.Generic;
using Zalledor;
using Zalledor.DynamicExpression;
using Plugins.Globalization;

namespace ImportPlugin.DynamicExpressions
{
    public abstract class RowValuesBaseDE<T> : IDynamicExpressionDescriptor
    {
        /// <summary>
        /// May be null, in which case every lookup behaves as if the field were missing.
        /// </summary>
        private Dictionary<string, object> rowValues;

        #region Settings

        private DynamicExpressionFunction[] _functions;
        /// <summary>
        /// Without stored content, a new empty content object is returned on each access and is not
        /// kept.
        /// </summary>
        public DynamicExpressionContent ExpressionContent => _content ?? new DynamicExpressionContent();
        private DynamicExpressionContent _content;
        public DynamicExpressionVariable[] EnvironmentVariables => null;
        public DynamicExpressionVariable[] RunVariables => null;
        public Type[] References => null;
        /// <summary>
        /// The delegates are bound to this instance, so expressions read this object's rowValues.
        /// </summary>
        public DynamicExpressionFunction[] Functions => _functions ?? (_functions = new[]
        {
            new DynamicExpressionFunction { Name = "GetRowValue", Value = (Func<string, object>) GetRowValue},
            new DynamicExpressionFunction { Name = "TryGetRowValueStr", Value = (Func<string, string>) TryGetRowValueStr},
            new DynamicExpressionFunction { Name = "TryGetRowValueInt", Value = (Func<string, int>) TryGetRowValueInt},
            new DynamicExpressionFunction { Name = "TryGetRowValueDateTime", Value = (Func<string, DateTime?>) TryGetRowValueDateTime},
        });
        #endregion

        public Type ReturnType => typeof(T);
        public virtual string ReturnDescription => "";
        /// <summary>
        /// For reference types such as object, this is null.
        /// </summary>
        public virtual object ReturnDefaultValue => default(T);
        public virtual string SettingLocation => "Ustawienia -> Pluginy -> ImportPlugin";

        public RowValuesBaseDE(DynamicExpressionContent expressionContent, Dictionary<string, object> rowValues)
        {
            this._content = expressionContent;
            this.rowValues = rowValues;
        }

        protected object GetRowValue(string fieldName)
        {
            object value = null;
            if (rowValues == null) return null;
            // A null fieldName makes Dictionary.TryGetValue throw ArgumentNullException.
            if (rowValues.TryGetValue(fieldName, out value)) return value;
            else return null;
        }
        protected string TryGetRowValueStr(string fieldName)
        {
            var valueObj = GetRowValue(fieldName);
            // A missing key and a stored null both end up as an empty string, so callers never get
            // null.
            string value = valueObj != null ? valueObj.ToString() : null;
            if(value == null)
            {
                value = String.Empty;
            }
            return value;
        }
        protected int TryGetRowValueInt(string fieldName)
        {
            int value = 0;
            string valueStr = TryGetRowValueStr(fieldName);
            // On a failed parse the out value is set to 0, so "12a" or a missing field gives 0.
            int.TryParse(valueStr, out value);
            return value;
        }
        protected DateTime? TryGetRowValueDateTime(string fieldName)
        {
            DateTime value = DateTime.MinValue;
            string valueStr = TryGetRowValueStr(fieldName);

            // Parsing uses the current culture; an empty string fails, so a missing field yields
            // null.
            if (DateTime.TryParse(valueStr, out value)) return value;
            else return null;
        }

    }
}
