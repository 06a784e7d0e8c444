/*
 * Reads an INI-like text file into named tasks, each holding an ordered list of name/value
 * arguments, and returns typed values from them. Parse drops blank lines and cuts each line at its
 * first ';'. A "[name]" line starts a task, and each following line becomes an argument of that
 * task until the next header. Lines before the first header are ignored. Tasks and argument lists
 * are exposed through read-only wrappers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Zalledor.Core;

namespace Zalledor.App.Bot
{
    public class BotConfig
    {
        public string FileName { get; }
        public IList<BotConfigTask> Tasks { get; }

        public BotConfig(string fileName, List<BotConfigTask> tasks)
        {
            FileName = fileName;
            Tasks = tasks.AsReadOnly();
        }

        public BotConfigTask GetTask(string taskName)
        {
            // Task names are matched exactly and case-sensitively, unlike argument names. A
            // repeated section must be requested with its suffix, for example "Send 2".
            return Tasks.FirstOrDefault(x => x.Name == taskName);
        }

        public static BotConfig Parse(string fileName)
        {
            var tasks = new List<BotConfigTask>();

            // Blank lines are filtered before the ';' cut. A line holding only a comment therefore
            // survives as an empty string, which becomes an argument with an empty name and a null
            // value. A ';' inside a value also ends it, so "a=x;y" yields the value "x".
            var lines = File.ReadAllLines(fileName)
                            .Where(x => !string.IsNullOrWhiteSpace(x))
                            .Select(x =>
                             {
                                 // remove comments

                                 var commentMarkIndex = x.IndexOf(';');
                                 if (commentMarkIndex < 0)
                                     return x;

                                 return x.Substring(0, commentMarkIndex);
                             });

            BotConfigTask currentTask = null;
            List<BotConfigTaskArgument> currentTaskArguments = null;

            // Counts how often each section name has appeared, so that duplicate sections get
            // distinct task names.
            var aggregator = new Dictionary<string, int>();

            foreach (var line in lines)
            {
                var xLine = line.Trim();
                if (xLine.StartsWith("[") && xLine.EndsWith("]"))
                {
                    if (currentTask != null)
                        tasks.Add(currentTask);

                    var name = xLine.Substring(1, xLine.Length - 2).Trim();

                    // Example: "[Send]" appearing three times gives the names "Send", "Send 2" and
                    // "Send 3". "[ Send ]" is trimmed to "Send" first, so it counts as the same
                    // name.
                    var num = aggregator.TryGetValueDefault(name) + 1;
                    aggregator[name] = num;

                    if (num > 1)
                        name += $" {num}";

                    // currentTaskArguments is filled after the task is built. AsReadOnly wraps
                    // that same list, so the later additions still appear in the task's Arguments.
                    currentTask = new BotConfigTask(name, currentTaskArguments = new List<BotConfigTaskArgument>());
                }
                else if (currentTask != null)
                {
                    // Only the first '=' splits, so "a=b=c" gives the name "a" and the value
                    // "b=c". The name is trimmed; the value is not trimmed here.
                    var propSeparatorIndex = xLine.IndexOf('=');
                    // A line without '=' becomes a flag, for example "verbose" gives the name
                    // "verbose" with a null value.
                    if (propSeparatorIndex == -1)
                        currentTaskArguments.Add(new BotConfigTaskArgument(xLine, null));
                    else
                        currentTaskArguments.Add(new BotConfigTaskArgument(xLine.Substring(0, propSeparatorIndex).Trim(), xLine.Substring(propSeparatorIndex + 1, xLine.Length - propSeparatorIndex - 1)));
                }
            }

            // The last section has no following header to close it, so it is added here after the
            // loop.
            if (currentTask != null)
                tasks.Add(currentTask);

            return new BotConfig(fileName, tasks);
        }
    }

    public class BotConfigTask
    {
        public string Name { get; }
        public IList<BotConfigTaskArgument> Arguments { get; }

        internal BotConfigTask(string name, List<BotConfigTaskArgument> arguments)
        {
            Name = name;
            Arguments = arguments.AsReadOnly();
        }

        /// <summary>
        /// Writes one line per argument: the name alone when the value is null or empty, otherwise
        /// "name=value". An argument parsed from "x=" has the value "" and so comes out as "x".
        /// </summary>
        public string ToArgumentsString()
        {
            var sb = new StringBuilder();

            foreach (var item in Arguments)
            {
                if (string.IsNullOrEmpty(item.Value))
                    sb.AppendLine(item.Name);
                else
                    sb.AppendFormatLine("{0}={1}", item.Name, item.Value);
            }

            return sb.ToString();
        }

        public bool HasValue(string name)
        {
            // Matching ignores case under the current culture, and the first match wins. A
            // whitespace-only value counts as no value.
            var argument = Arguments.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.CurrentCultureIgnoreCase));
            return !string.IsNullOrWhiteSpace(argument?.Value);
        }

        public T GetValue<T>(string name, T defaultValue = default)
        {
            var argument = Arguments.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.CurrentCultureIgnoreCase));
            // The value is trimmed here because Parse keeps values untrimmed. A missing argument
            // passes null along with defaultValue.
            return AllarenDataHelper.TryParseDefault(argument?.Value?.Trim(), defaultValue);
        }
    }

    public class BotConfigTaskArgument
    {
        public string Name { get; }
        public string Value { get; }

        public BotConfigTaskArgument(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
