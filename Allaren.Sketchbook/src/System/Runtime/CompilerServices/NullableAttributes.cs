using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Local copy so that nullable annotations compile on netstandard2.0, which does not include
    /// this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Delegate |
                    AttributeTargets.Interface |
                    AttributeTargets.Method |
                    AttributeTargets.Struct, AllowMultiple = false,
                    Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        //
        // Summary:
        //     Internal representation of the Flag
        public readonly byte Flag;
        //
        // Summary:
        //     Initializes a new instance of the
        //     System.Runtime.CompilerServices.NullableContextAttribute class.
        //
        // Parameters:
        //   b:
        public NullableContextAttribute(byte b)
        {
            Flag = b;
        }
    }

    /// <summary>
    /// Holds one flag per type position. The byte constructor wraps its single value in a
    /// one-element array.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Event |
                    AttributeTargets.Field |
                    AttributeTargets.GenericParameter |
                    AttributeTargets.Parameter |
                    AttributeTargets.Property |
                    AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        //
        // Summary:
        //     Internal representation of the Flag
        public readonly byte[] NullableFlags;

        //
        // Summary:
        //     Initializes a new instance of the
        //     System.Runtime.CompilerServices.NullableAttribute class.
        //
        // Parameters:
        //   b:
        public NullableAttribute(byte b)
        {
            NullableFlags = new byte[] { b };
        }


        //
        // Summary:
        //     Initializes a new instance of the
        //     System.Runtime.CompilerServices.NullableAttribute class.
        //
        // Parameters:
        //   b:
        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }

    /// <summary>
    /// Declared locally for the netstandard2.0 target, which does not ship this attribute. It
    /// applies at module level.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        //
        // Summary:
        //     Internal value
        public readonly int Version;
        //
        // Summary:
        //     Initializes a new instance of the
        //     System.Runtime.CompilerServices.RefSafetyRulesAttribute class.
        //
        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
