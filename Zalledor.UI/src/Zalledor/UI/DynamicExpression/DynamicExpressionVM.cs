/*
 * Edits copies of an expression descriptor's enable flag and code; the edits stay in this view
 * model until GetExpressionContent builds a new content object from them. The layout puts the
 * flag, the return description and a memo editor of at least 20 lines in rows 0 to 2.
 */
using System.ComponentModel;
using FenraNix.UI.Annotations;
using Zalledor.DynamicExpression;
using Zalledor.UI.ViewModels;

namespace Zalledor.UI.DynamicExpression
{
    /// <summary>
    /// The editor of a dynamic expression: whether it is on and its code, with what it must return.
    /// </summary>
    [UIController(typeof(DynamicExpressionController))]
    [UIWindowLayout(Width = 800, Height = 600)]
    public class DynamicExpressionVM : AllarenViewModelBase
    {
        public IDynamicExpressionDescriptor Descriptor { get; }

        [UILayout(0, 0), DisplayName("Włączone")]
        public bool Enable { get; set; }

        [UILayout(1, 0), UILabel(Show = false)]
        public string ReturnDescription => Descriptor.ReturnDescription;

        [UILayout(2, 0), DisplayName("Kod"), UIString(UIStringType.Memo, MinimumLineCount = 20)]
        public string Code { get; set; }

        public DynamicExpressionVM(IDynamicExpressionDescriptor descriptor)
        {
            Descriptor = descriptor;
            // A descriptor with no content yet starts disabled, with null code.
            Enable = descriptor.ExpressionContent?.Enable == true;
            Code = descriptor.ExpressionContent?.Code;
        }

        public DynamicExpressionContent GetExpressionContent() => new DynamicExpressionContent { Enable = Enable, Code = Code };

        /// <summary>
        /// The window title is the descriptor's setting location.
        /// </summary>
        public override string ToString() => Descriptor.SettingLocation;
    }
}
