/*
 * Declares two internal attribute types inside this assembly: EmbeddedAttribute, which also marks
 * itself, and RefSafetyRulesAttribute, which records an integer for a module.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.CodeAnalysis;

namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Delegate, Inherited = false)]
    [EmbeddedAttribute]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    [EmbeddedAttribute]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Holds the integer passed to the constructor.
        /// </summary>
        public readonly int Version;

        public RefSafetyRulesAttribute(int i)
        {
            Version = i;
        }
    }
}
