/*
 * Builds the URIs that export components carry as their Location.
 */
using System;
using FenraNix.Utils;

namespace FenraNix.ComponentModel.Composition
{
    public static class ExportComponentDefinition
    {
        public const string UriScheme = "export";

        /// <summary>
        /// export:///{contract type}/{name}/{value type}; the same three values give the same URI.
        /// </summary>
        public static Uri GetDefaultUri(Type contractType, string name, Type valueType)
        {
            Guard.ArgumentNotNull(contractType, nameof(contractType));
            Guard.ArgumentNotNull(valueType, nameof(valueType));

            return new Uri(UriScheme + ":///" + Uri.EscapeDataString(contractType.FullName) + "/" + Uri.EscapeDataString(name ?? string.Empty) + "/" + Uri.EscapeDataString(valueType.FullName));
        }
    }
}
