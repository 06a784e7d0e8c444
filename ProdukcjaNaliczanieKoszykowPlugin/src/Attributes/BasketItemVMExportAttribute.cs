using System;
using System.ComponentModel.Composition;
using ProdukcjaNaliczanieKoszykowPlugin.Models;

namespace ProdukcjaNaliczanieKoszykowPlugin.Attributes
{
    /// <summary>
    /// Exports a basket item view model, so the basket calculation finds it by MEF.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BasketItemVMExportAttribute : ExportAttribute
    {
        public BasketItemVMExportAttribute() : base(typeof(BasketItemBaseVM))
        {
        }
    }
}
