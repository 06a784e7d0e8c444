/*
 * Class attributes of API controllers; ControllerService reads ControllerUrlAttribute to find a
 * controller and build its action URLs.
 */
using System;

namespace Zalledor.Logic.Attributes
{
    /// <summary>
    /// The URL of an API controller, e.g. "/Plugin/Google/Maps".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ControllerUrlAttribute : Attribute
    {
        public string Url { get; }

        /// <summary>
        /// Stored as given; ControllerService matches it case-insensitively against the part of an
        /// action URL before the last '/'.
        /// </summary>
        public ControllerUrlAttribute(string url) => Url = url;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApiLevelAttribute : Attribute
    {
        public ApiLevel Level { get; }

        public ApiLevelAttribute(ApiLevel level) => Level = level;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApiSecurityLevelAttribute : Attribute
    {
        public ApiSecurityLevel Level { get; }

        public ApiSecurityLevelAttribute(ApiSecurityLevel level) => Level = level;
    }
}
