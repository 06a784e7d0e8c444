/*
 * Marks a class for MEF export as a command group, under the default contract name of
 * IAllarenAppCommandGroup.
 */
using System;
using System.ComponentModel.Composition;
using Zalledor.App.Commands;

namespace Zalledor.App.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AllarenAppCommandGroupExportAttribute : ExportAttribute
    {
        public AllarenAppCommandGroupExportAttribute() : base(null, typeof(IAllarenAppCommandGroup)) { }
    }
}
