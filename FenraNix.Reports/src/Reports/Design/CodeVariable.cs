/*
 * Typed handle for a named variable in generated code. T carries the variable's type for
 * CodeDomHelper's generic overloads, and Target and Member forward there to build references to
 * the variable or its members.
 */
using System;
using System.CodeDom;
using System.Linq.Expressions;
using FenraNix.Utils;

namespace FenraNix.Reports.Design
{
    public class CodeVariable<T>
    {
        public string Name { get; }

        public CodeVariable(string name)
        {
            Guard.ArgumentNotNullOrEmpty(name, nameof(name));
            Name = name;
        }
        public CodeExpression Target()
        {
            return CodeDomHelper.Target(this);
        }
        public CodeExpression Member<TMember>(Expression<Func<T, TMember>> member)
        {
            return CodeDomHelper.Target(this, member);
        }
    }
}
