/*
 * Implements the control manager for WinForms. It resolves framework controls to WinForms Control
 * instances and then ends edits, finds controls by name, saves and restores focus with the text
 * selection, inserts, removes and reorders children, and makes controls fill their parents. Each
 * object is accepted either as a Control or as an IControl whose visual controller holds one, and
 * GetAsControl is the shared conversion. A process-wide default instance backs the static
 * diagnostics helpers, which print a control's parent chain and an indented child tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Windows;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls
{
    public class WinFormsControlManager : ControlManager
    {
        #region Fields

        /// <summary>
        /// Replaceable through Default; the static helpers read whichever instance is set at the
        /// time of the call.
        /// </summary>
        private static WinFormsControlManager s_default = new WinFormsControlManager();

        #endregion
        #region Properties

        internal static WinFormsControlManager Default
        {
            get { return s_default; }
            set
            {
                // Null is rejected, so Default never becomes null.
                Guard.ArgumentNotNull(value, nameof(value));
                s_default = value;
            }
        }

        #endregion
        #region Control

        /// <summary>
        /// A Control is returned as it is and an IControl is unwrapped through its visual
        /// controller; any other type raises an ArgumentException.
        /// </summary>
        public override object GetAsPlatformControl(object control)
        {
            if (control is Control c)
                return c;
            if (control is IControl ic)
                return (Control)ic.VisualController.Control;

            throw new ArgumentException(control.GetType().Name + " does not inherit from Control.");
        }

        #endregion
        #region ControlInfo

        protected override IControlVisualController CreateControlInfo(object control)
        {
            // Objects that are not WinForms controls get no controller from here.
            if (!(control is Control c))
                return null;

            return new WinFormsControlInfo(c);
        }

        #endregion
        #region EndEdit

        public override bool EndEditOnActiveControl(object control)
        {
            // Without a containing form there is nothing to end, and that counts as success.
            var c = GetAsControl(control)?.FindForm();
            if (c == null)
                return true;

            // Walks from the innermost focused control up towards the form and stops before the
            // form itself. The first control with a public parameterless EndEdit method decides
            // the result.
            for (var cc = FindFocusedControl(c); cc != null; cc = cc.Parent)
            {
                if (cc == c)
                    break;

                try
                {
                    var method = cc.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == "EndEdit" && x.GetParameters().Length == 0);
                    if (method != null)
                    {
                        var result = method.Invoke(cc, null);
                        // A bool result is passed through, while a void or non-bool result counts
                        // as success. An exception during the lookup or the call gives false.
                        return result is true || !(result is bool);
                    }
                }
                catch
                {
                    return false;
                }
            }

            // Reached when no control in the chain had EndEdit or nothing was focused.
            return true;
        }

        #endregion
        #region Operations

        public override string GetId(object control)
        {
            // The WinForms Name serves as the id; the result is null when the object is not a
            // control.
            return GetAsControl(control)?.Name;
        }
        public override object FindById(object control, string id)
        {
            // Searches the descendants, not the container itself, and returns the first control
            // whose Name equals id, or null.
            return GetAsControl(control)
                .Controls
                .Cast<Control>()
                .Recursive(x => x.Controls.Cast<Control>())
                .FirstOrDefault(x => x.Name == id);
        }

        #endregion
        #region Focus

        public override IViewFocusState GetFocusState(object container)
        {
            var containerControl = GetAsControl(container);
            if (containerControl == null)
                return null;

            // The focused control must lie inside the container, otherwise there is no state to
            // save.
            var control = Win32Native.GetFocusedControl(containerControl);
            if (control == null || !containerControl.Contains(control))
                return null;

            // A focused control inside a wrapper is handled through the wrapper, which can save
            // its own focus state.
            if (GetComponentControl(control) is IControlWithFocusRestore componentControl)
                return componentControl.GetFocusState();

            return GetFocusStateDefault(control);
        }
        public override void RestoreFocusState(object container, IViewFocusState focusState)
        {
            if (focusState == null)
                return;

            var fs = focusState as FocusState;
            var c = GetAsControl(container);
            var control = (Control)null;
            var stateControl = GetAsControl(focusState.Control);
            // The saved control is reused while it is still inside the container. Otherwise a
            // control with the saved name is searched for among all descendants, so a replaced
            // control with the same name still gets the focus.
            if (stateControl != null && c.Contains(stateControl))
                control = stateControl;
            else if (fs != null && !string.IsNullOrEmpty(fs.ControlName))
                control = c.Controls.Find(fs.ControlName, true).FirstOrDefault();

            if (control != null)
            {
                if (control is IControlWithFocusRestore controlWithFocusRestore)
                    controlWithFocusRestore.RestoreFocusState(focusState);
                else
                    RestoreFocusStateDefault(control, focusState);
            }
        }

        /// <summary>
        /// Maps a focused inner control to the wrapper around it when its parent is a wrapper.
        /// </summary>
        protected virtual Control GetComponentControl(Control componentFocusControl)
        {
            if (componentFocusControl.Parent is IWrappedControl)
                return componentFocusControl.Parent;

            return componentFocusControl;
        }
        /// <summary>
        /// The reverse of GetComponentControl: a wrapper hands the focus to its content.
        /// </summary>
        protected virtual Control GetComponentFocusControl(Control componentControl)
        {
            if (componentControl is IWrappedControl wc)
                return GetAsControl(wc.Content);

            return componentControl;
        }

        #endregion
        #region Layout

        public override object GetParent(object control)
        {
            return GetAsControl(control)?.Parent;
        }

        /// <summary>
        /// Returns the live Controls collection, not a copy, or an empty array when there is no
        /// control.
        /// </summary>
        protected override IList GetChildrenDefault(object control)
        {
            var c = GetAsControl(control);
            if (c == null)
                return Array.Empty<object>();

            return c.Controls;
        }
        /// <summary>
        /// The control fills its parent, and so do the auto-sized layouts around it, which would
        /// otherwise shrink to it; up to one in a grid's auto-sized row, which that row sizes by
        /// its content (a view shown in such a cell keeps the height it asks for).
        /// </summary>
        public override void SetFill(object control)
        {
            var c = GetAsControl(control);
            void Fill()
            {
                // Climbs the parents and turns each auto-sized one into a docked fill. It stops at
                // the first parent that is not auto-sized or that sits in a grid's auto-sized row.
                for (var p = c.Parent; p != null && p.AutoSize && !IsInAutoSizedRow(p); p = p.Parent)
                {
                    p.AutoSize = false;
                    p.Dock = DockStyle.Fill;
                }
            }
            c.Dock = DockStyle.Fill;
            // Runs again whenever the control moves to another parent, since the new ancestors
            // need the same change.
            c.ParentChanged += (s, e) => Fill();
            Fill();
        }
        /// <summary>
        /// Rows without a style (those added for a child without a cell among them) size by
        /// their content.
        /// </summary>
        private static bool IsInAutoSizedRow(Control c)
            => c.Parent is TableLayoutPanel table && table.GetRow(c) is var row && (row < 0 || row >= table.RowStyles.Count || table.RowStyles[row].SizeType == SizeType.AutoSize);
        /// <summary>
        /// Captures a direct child's anchor, dock, location, size and index, or returns null when
        /// the child is not directly in the container.
        /// </summary>
        public override object GetChildLayoutInfoDefault(object container, object child)
        {
            var c = GetAsControl(container);
            if (c == null)
                return null;

            var ch = GetAsControl(child);
            if (!c.Controls.Contains(ch))
                return null;

            return new ChildLayoutInfo(ch);
        }
        public override void InsertChildDefault(object container, object child, object childLayoutInfo)
        {
            var c = GetAsControl(container);
            var ch = GetAsControl(child);

            if (childLayoutInfo is ChildLayoutInfo li)
            {
                c.Controls.Add(ch);
                // Restores the captured index, clamped to the children now present. For example,
                // index 5 in a container holding 3 children after the add becomes 2, and the same
                // clamped value becomes the tab index.
                c.Controls.SetChildIndex(ch, DataHelper.ValueToRange(li.Index, 0, c.Controls.Count - 1));
                ch.TabIndex = DataHelper.ValueToRange(li.Index, 0, c.Controls.Count - 1);
            }
            else
            {
                // Without captured info the child is appended, and a grid cell from the view
                // engine then places it.
                c.Controls.Add(ch);
                // A grid places the child in the cell the view engine gives.
                if (c is Layouts.GridLayoutControl grid && childLayoutInfo is FenraNix.UI.Design.Views.UIGridLayoutCell cell)
                    grid.SetCell(ch, cell.Row, cell.Column, cell.RowSpan, cell.ColumnSpan);
            }
        }
        public override bool RemoveChildDefault(object container, object child)
        {
            var c = GetAsControl(container);
            var ch = GetAsControl(child);
            c.Controls.Remove(ch);
            // Always reports success.
            return true;
        }
        public override bool TryInsert(object container, object child, int newIndex)
        {
            var c = GetAsControl(container);
            var ch = GetAsControl(child);
            c.Controls.Add(ch);
            // Add appends the child at the end, then it is moved to newIndex.
            c.Controls.SetChildIndex(ch, newIndex);
            return true;
        }
        public override bool TryChangeChildIndex(object container, object child, int newIndex)
        {
            var c = GetAsControl(container);
            var ch = GetAsControl(child);

            c.Controls.SetChildIndex(ch, newIndex);
            return true;
        }

        protected class ChildLayoutInfo
        {
            public AnchorStyles Anchor { get; }
            public DockStyle Dock { get; }
            public Point Location { get; }
            public Size Size { get; }
            public int Index { get; }

            public ChildLayoutInfo(Control child)
            {
                Anchor = child.Anchor;
                Dock = child.Dock;
                Location = child.Location;
                Size = child.Size;
                // Index is the position in the parent's Controls collection, which also sets the
                // z-order, so the child must already have a parent.
                Index = child.Parent.Controls.IndexOf(child);
            }
        }

        #endregion

        /// <summary>
        /// Selection and text are captured only for text boxes; other controls save zeros and null
        /// text.
        /// </summary>
        public IViewFocusState GetFocusStateDefault(Control control)
        {
            var selectionStart = 0;
            var selectionLength = 0;
            string text = null;
            if (control is TextBoxBase tb)
            {
                selectionStart = tb.SelectionStart;
                selectionLength = tb.SelectionLength;
                text = tb.Text;
            }

            // The stored control is the wrapper when there is one, so restoring goes back to the
            // inner control through GetComponentFocusControl.
            return new FocusState(GetComponentControl(control), selectionStart, selectionLength, text);
        }
        public void RestoreFocusStateDefault(Control control, IViewFocusState focusState)
        {
            if (!(focusState is FocusState fs))
                return;

            var c = GetComponentFocusControl(control);
            c.Focus();

            if (c is TextBoxBase tb)
            {
                var newText = tb.Text ?? string.Empty;
                var text = fs.Text ?? string.Empty;
                // The selection comes back only if the text is unchanged and the range still fits.
                // For example, a saved start of 3 and length 2 on unchanged text "hello" selects
                // "lo".
                if (text == newText && fs.SelectionStart + fs.SelectionLength <= newText.Length)
                    tb.Select(fs.SelectionStart, fs.SelectionLength);
                else // focus in end position
                    tb.Select(newText.Length, 0);
            }
        }
        protected class FocusState : IViewFocusState
        {
            public Control Control { get; }
            public string ControlName { get; }
            public int SelectionStart { get; }
            public int SelectionLength { get; }
            public string Text { get; }

            object IViewFocusState.Control => Control;

            public FocusState(Control control, int selectionStart, int selectionLength, string text)
            {
                this.Control = control;
                // The name is kept so that restoring can find a replacement control with the same
                // name.
                this.ControlName = control.Name;
                this.SelectionStart = selectionStart;
                this.SelectionLength = selectionLength;
                this.Text = text;
            }
        }

        #region Suspend/Resume Layout

        public override bool SuspendLayout(object control)
        {
            // The base manager handles suspension for some controls, and the WinForms call is made
            // only when it declines. Either way the result is true.
            if (!base.SuspendLayout(control))
                GetAsControl(control).SuspendLayout();

            return true;
        }
        public override bool ResumeLayout(object control, bool performLayout)
        {
            if (!base.ResumeLayout(control, performLayout))
                GetAsControl(control).ResumeLayout(performLayout);

            return true;
        }

        #endregion

        #region Helpers

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static Control GetAsControl(object control)
        {
            // The conversion used throughout: null for an object that is neither a Control nor an
            // IControl holding a control.
            return control as Control ?? (Control)(control as IControl)?.VisualController?.Control;
        }

        internal static string Diagnostics(object control)
        {
            var sb = new StringBuilder();
            var info = Default.GetControlInfo(control);

            // Parents
            sb.AppendLine("# Parents");
            sb.AppendLine();
            // Writes one block for each entry in the chain of parent layouts.
            foreach (var p in info.Recursive(x => x.GetParentLayout()))
            {
                DiagnosticsControl(sb, p);
                sb.AppendLine();
            }

            // Children
            sb.AppendLine("# Children");
            sb.AppendLine();
            DiagnosticsControlChildren(sb, info, 0);

            return sb.ToString();
        }
        private static void DiagnosticsControlChildren(StringBuilder sb, IControlVisualController info, int level)
        {
            // Walks the WinForms children depth-first, indenting each block by twice its nesting
            // level.
            foreach (Control ch in GetAsControl(info.Control).Controls)
            {
                var sbCh = new StringBuilder();
                DiagnosticsControl(sbCh, Default.GetControlInfo(ch));
                sb.AppendTab(level * 2, sbCh.ToString());
                sb.AppendLine();
                sb.AppendLine();

                DiagnosticsControlChildren(sb, Default.GetControlInfo(ch), level + 1);
            }
        }
        private static void DiagnosticsControl(StringBuilder sb, IControlVisualController info)
        {
            var c = GetAsControl(info.Control);
            var e = (c as IControlTarget)?.Proxy;

            sb.Append(c.GetType().Name);
            if (e != null)
                sb.Append(", proxy: " + e.GetType().Name);
            sb.AppendLine();

            var properties = new List<string>();
            properties.Clear();

            // Flags are listed only when present, on one comma-separated line.
            if ((info as WinFormsControlInfo)?.IsLayoutSuspended == true)
                properties.Add("Suspended");
            if (c.Dock != DockStyle.None)
                properties.Add(c.Dock.ToString());
            if (c.AutoSize)
                properties.Add("AutoSize");
            if ((c as ScrollableControl)?.AutoScroll == true)
                properties.Add("AutoScroll");
            if (properties.Count > 0)
                sb.AppendLine(string.Join(", ", properties));

            // Size
            sb.Append($"Width = {c.Size.Width}, Height = {c.Size.Height}");
            sb.AppendLine();
            // Location
            if (!c.Location.IsEmpty)
            {
                // The location is left out when it is 0,0.
                sb.Append($"X = {c.Location.X}, Y = {c.Location.Y}");
                sb.AppendLine();
            }
        }

        /// <summary>
        /// Descends through nested containers' active controls to the innermost one, returning null
        /// if a container has no active control.
        /// </summary>
        internal static Control FindFocusedControl(Control control)
        {
            while (control is ContainerControl cc)
                control = cc.ActiveControl;

            return control;
        }
        internal static ControlVisibilityState CalculateVisibilityState(object control)
        {
            // Walks up from the control and keeps the least visible state it meets, stopping at a
            // window, at the first hidden level or at the top.
            var result = ControlVisibilityState.Visible;

            while (control != null)
            {
                // A window ends the walk and returns Visible.
                if (control is IWindow)
                    return ControlVisibilityState.Visible;

                var c = control as IControl;
                var co = control as Control ?? (Control)c.VisualController.Control;
                // Framework controls report their controller's state; plain controls map Visible
                // to Visible or Hidden.
                var state = c != null ? c.VisualController.State : (co.Visible ? ControlVisibilityState.Visible : ControlVisibilityState.Hidden);
                // Keeps the lower value, so lower enum values count as less visible.
                if (result > state)
                    result = state;
                if (result == ControlVisibilityState.Hidden)
                    break;

                // The controller's parent is preferred, and the WinForms parent is used when it is
                // null.
                control = c != null
                    ? c.VisualController.Parent
                    : null;

                if (control == null)
                    control = co.Parent;
            }

            return result;
        }

        #endregion
    }
}
