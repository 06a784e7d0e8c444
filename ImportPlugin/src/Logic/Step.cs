/*
 * Resolves the API action named by MethodUrl through ControllerService and inspects it by
 * reflection. The first parameter's type is flattened into dotted leaf paths. An instance of that
 * type is created and filled path by path from preprocessors or mapped sheet columns, then passed
 * to the call. The return type's leaves let Stage find its output field by name. GetValue and
 * SetValue walk dotted paths, and Convert turns cell values into the property types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ImportPlugin.Logic.Proprocessor;
using ImportPlugin.Models;
using ImportPlugin.Models.Properties;
using Zalledor.Logic;

namespace ImportPlugin.Logic
{
    /// <summary>
    /// A step of a stage: calls its API method with an input built from the row (mapped columns
    /// and preprocessors) and returns what the method returns.
    /// </summary>
    public class Step
    {
        public StepModel Model { get; }

        public Step(StepModel model)
        {
            Model = model;
        }

        public Step(string methodUrl)
        {
            Model = new StepModel { MethodUrl = methodUrl };
        }

        /// <summary>
        /// Looked up again on every access, not cached.
        /// </summary>
        private MethodInfo Method => ControllerService.GetAction(Model.MethodUrl);
        /// <summary>
        /// Only the first parameter is read and filled. This is null when the action is not found
        /// or takes no parameters.
        /// </summary>
        private Type InputType => Method?.GetParameters().FirstOrDefault()?.ParameterType;

        public PropertyModel[] GetAllInputLeafs() => InputType == null ? new PropertyModel[0] : GetLeafs(InputType, null).ToArray();

        public PropertyModel[] GetAllReturnLeafs()
        {
            var type = Method?.ReturnType;
            return type == null || type == typeof(void) ? new PropertyModel[0] : GetLeafs(type, null).ToArray();
        }

        internal object Execute(Dictionary<string, object> values, bool ignoreNullValues)
        {
            var inputType = InputType;
            // An action without parameters is called with no input, and the row's values are not
            // used.
            if (inputType == null)
                return ControllerService.Call(Model.MethodUrl);

            var input = Activator.CreateInstance(inputType);
            foreach (var leaf in GetAllInputLeafs())
            {
                object value;
                StepPreprocessorModel preprocessor = null;
                // Both maps are keyed by leaf path. An active preprocessor beats a column mapping
                // for the same path, and an inactive one falls through to the column map.
                if (Model.PreprocesorMap?.TryGetValue(leaf.Path, out preprocessor) == true && preprocessor.IsActive)
                    value = Preprocessor.GetValue(preprocessor, values);
                else if (Model.ColumnNamesMap != null && Model.ColumnNamesMap.TryGetValue(leaf.Path, out var column))
                    value = values.TryGetValue(column, out var cell) ? cell : null;
                else
                    continue;

                // When skipped, the property keeps whatever the newly created input object gives
                // it.
                if (ignoreNullValues && (value == null || value is string s && s.Length == 0))
                    continue;
                SetValue(input, leaf.Path, value);
            }
            return ControllerService.Call(Model.MethodUrl, input);
        }

        /// <summary>
        /// The value at a dotted path of the object; null when a part of it is null.
        /// </summary>
        internal static object GetValue(object source, string path)
        {
            foreach (var name in path.Split('.'))
                source = source?.GetType().GetProperty(name)?.GetValue(source);
            return source;
        }

        private static void SetValue(object target, string path, object value)
        {
            var names = path.Split('.');
            // Intermediate objects are created when they are null. Setting "Address.City" with
            // Address null first creates an Address through its parameterless constructor.
            for (int i = 0; i < names.Length - 1; i++)
            {
                var property = target.GetType().GetProperty(names[i]);
                var next = property.GetValue(target);
                if (next == null)
                    property.SetValue(target, next = Activator.CreateInstance(property.PropertyType));
                target = next;
            }
            var leaf = target.GetType().GetProperty(names.Last());
            leaf.SetValue(target, Convert(value, leaf.PropertyType));
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || value is string e && e.Length == 0)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
                return value is string name ? Enum.Parse(underlying, name, true) : Enum.ToObject(underlying, System.Convert.ToInt32(value, CultureInfo.InvariantCulture));
            // Text is split on ',' or ';', empty entries are dropped, and each item is trimmed and
            // converted by recursion. For example, "1; 2,3" becomes {1, 2, 3}.
            if (underlying != typeof(string) && typeof(IList).IsAssignableFrom(underlying))
            {
                var itemType = underlying.IsArray ? underlying.GetElementType() : underlying.GetGenericArguments()[0];
                var items = value.ToString().Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Convert(x.Trim(), itemType)).ToArray();
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                foreach (var item in items)
                    list.Add(item);
                // A non-array target gets a List of the item type.
                if (!underlying.IsArray)
                    return list;
                var array = Array.CreateInstance(itemType, items.Length);
                list.CopyTo(array, 0);
                return array;
            }
            // Uses the invariant culture, so "1.5" gives 1.5 whatever the machine's locale. The
            // nullable unwrap lets a double? target take "1.5" as well.
            return System.Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
        }

        private static bool IsLeaf(Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            // Any IEnumerable, strings and collections alike, counts as one leaf and is not walked
            // into.
            return underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(string) || underlying == typeof(decimal)
                || underlying == typeof(DateTime) || typeof(IEnumerable).IsAssignableFrom(underlying);
        }

        private static IEnumerable<PropertyModel> GetLeafs(Type type, string prefix)
        {
            // A type that is itself a leaf, such as an action returning a string, yields one entry
            // with an empty path, named after the type. Stage then uses the whole result for it.
            if (IsLeaf(type))
            {
                yield return new PropertyModel { Name = prefix ?? type.Name, Path = prefix ?? "", PropertyType = type };
                yield break;
            }
            // Only public instance properties with both a getter and a setter are listed, and
            // read-only ones never appear as fields.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.CanRead && x.CanWrite))
            {
                var path = prefix == null ? property.Name : prefix + "." + property.Name;
                if (IsLeaf(property.PropertyType))
                    yield return new PropertyModel { Name = property.Name, Path = path, PropertyType = property.PropertyType, IsApiRequred = property.IsDefined(typeof(RequiredAttribute)) };
                else
                    foreach (var leaf in GetLeafs(property.PropertyType, path))
                        yield return leaf;
            }
        }
    }
}
