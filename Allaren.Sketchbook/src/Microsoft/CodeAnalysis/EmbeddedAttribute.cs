using System;

namespace Microsoft.CodeAnalysis  
{  
    /// <summary>
    /// Defined locally so the build can embed this attribute on the netstandard2.0 target.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute  
    {  
        //  
        // Summary:  
        //     Initializes a new instance of the  
        //     Microsoft.CodeAnalysis.EmbeddedAttribute class. 
        public EmbeddedAttribute() { }  
    }  
}
