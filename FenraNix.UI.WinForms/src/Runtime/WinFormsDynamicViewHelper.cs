/*
 * Routes window-level command keys. Shortcut keys go first to the dynamic-view section holding the
 * focused control, then to each of its parent sections. Escape closes a secondary form, and
 * Ctrl+0, Ctrl+minus and Ctrl+plus change a shared font delta. F4 under a debugger opens a
 * control-tree view of the control under the cursor. A second entry point turns Return into Tab in
 * most single-line inputs. The static font delta is limited to a range, rebuilds the platform
 * default font, applies it to open forms and raises FontDeltaChanged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Runtime;

public static class WinFormsDynamicViewHelper
{
    #region Static

    /// <summary>
    /// Walks the control and its parents from the innermost outward, and checks each against every
    /// section that has a view, scanning from the end of the list. The first control whose
    /// reference equals a view's Content decides the section. If nothing matches, the root section
    /// is used.
    /// </summary>
    private static DynamicViewSection FindSection(IDynamicViewManager manager, Control control)
    {
        var controls = CollectionHelper.Recursive(control, x => x.Parent).ToList();
        var sections = CollectionHelper.Recursive(manager.Root, x => x.Sections).Where(x => x.View is not null).ToList();
        DynamicViewSection section = null;

        for (var i = 0; i < controls.Count && section is null; i++)
        {
            for (var j = sections.Count - 1; j >= 0; j--)
            {
                if (ReferenceEquals(controls[i], sections[j].View.Content))
                {
                    section = sections[j];
                    break;
                }
            }
        }

        if (section is null)
            section = manager.Root;

        return section;
    }

    public static bool ProcessWindowCmdKey(Control control, IDynamicViewManager manager, Keys keyData)
    {
        var modifiers = keyData & Keys.Modifiers;
        var simpleKey = modifiers == Keys.None;

        var key = keyData & Keys.KeyCode;
        // Without modifiers, Tab, Back and the D0–Z range are typed normally, so plain "A" is not
        // a shortcut but F5 is. With modifiers, bare modifier keys and Tab are excluded, and Shift
        // with D0–Z still counts as typing, so Shift+A is not a shortcut but Ctrl+A is.
        var isShortcut = simpleKey
            ? key is not (Keys.Tab or Keys.Back) && (key < Keys.D0 || key > Keys.Z)
            : key is not (Keys.None or Keys.ControlKey or Keys.ShiftKey or Keys.Menu or Keys.Tab) &&
              (modifiers != Keys.Shift || key < Keys.D0 || key > Keys.Z);

        if (isShortcut)
        {
            var focusedControl = WinFormsControlManager.FindFocusedControl(Form.ActiveForm);
            var focusedSection = FindSection(manager, focusedControl);
            // Offers the key to the focused section and then to each parent in turn; the first
            // section that accepts it consumes the key.
            foreach (var section in CollectionHelper.Recursive(focusedSection, x => x.Parent))
            {
                if (section.BeginExecuteShortcut(keyData))
                    return true;
            }
        }

        switch (keyData)
        {
            case Keys.Escape:
                {
                    // Closes only a form whose handle exists, while more than one form is open,
                    // and never the first form in OpenForms.
                    if (control is Form f && keyData is Keys.Escape or (Keys.Escape | Keys.NumLock)) 
                        if (f.IsHandleCreated && Application.OpenForms.Count > 1 && Application.OpenForms[0] != f)
                        {
                            f.Close();

                            return true;
                        }

                    break;
                }
        }


        if (EnabledFontDeltaShortcuts && modifiers == Keys.Control)
        {
            switch (key)
            {
                case Keys.D0:
                case Keys.OemMinus:
                case Keys.Oemplus:
                    // Ctrl+0 resets to 0 and minus or plus step by one. For example, 2 with
                    // Ctrl+minus gives 1; the setter limits the result.
                    FontDelta = key == Keys.D0
                        ? 0
                        : key == Keys.OemMinus ? FontDelta - 1 : FontDelta + 1;
                    return true;
            }
        }

        // Descends GetChildAtPoint under the cursor until no child is found or a control returns
        // itself. The view opens through BeginInvoke so it appears after key handling ends. F4 is
        // consumed even when no form is found.
        if (keyData == Keys.F4 && Debugger.IsAttached)
        {
            var form = control.FindForm();
            if (form != null)
            {
                Control ctrl = form;
                var c = ctrl.GetChildAtPoint(ctrl.PointToClient(Cursor.Position));
                while (c != null && !ReferenceEquals(ctrl, c))
                {
                    ctrl = c;
                    c = ctrl.GetChildAtPoint(ctrl.PointToClient(Cursor.Position));
                }

                control.BeginInvoke(new Action(() => { UIManager.ShowWindowAsync(new ControlTreeViewModel(ctrl)); }));
            }

            return true;
        }


        return false;
    }
    /// <summary>
    /// Return becomes a Tab press, moving focus on, except in a RichTextBox, a multiline TextBox, a
    /// TextBox whose parent type is named FindEditWLabel, or a control of a type named
    /// TextBoxMaskBox. Return is consumed even if SendKeys throws.
    /// </summary>
    public static bool ProcessWindowCmdKeyAfter(Control control, IDynamicViewManager manager, Keys keyData)
    {
        if (keyData == Keys.Return)
        {
            var focused = Utils.Win32Native.GetFocusedControl();
            if (focused != null)
            {
                if (focused is not RichTextBox && (focused is not TextBox textBox || !textBox.Multiline && textBox.Parent?.GetType().Name != "FindEditWLabel")
                                               && focused.GetType().Name != "TextBoxMaskBox")
                {
                    try
                    {
                        SendKeys.Send("{TAB}");
                    }
                    catch
                    {
                        // Ignore
                    }

                    return true;
                }
            }
        }

        return false;
    }

    private static readonly KeysConverter s_keysConverter = new();

    #endregion
    #region FontDelta

    public static event EventHandler FontDeltaChanged;

    /// <summary>
    /// Gates the Ctrl+0, minus and plus handling in ProcessWindowCmdKey; the setter itself works
    /// regardless.
    /// </summary>
    public static bool EnabledFontDeltaShortcuts { get; set; }
    public static int FontDelta
    {
        get => s_fontDelta;
        set
        {
            // Bounded to -2..4 before comparing, so out-of-range requests change nothing once a
            // bound is reached.
            value = value.ValueToRange(-2, 4);
            if (s_fontDelta != value)
            {
                s_fontDelta = value;
                var font = WinFormsPlatform.Instance.DefaultFont;
                // Keeps the current family at 8.25 points plus the delta, from 6.25 to 12.25; a
                // delta of 2 gives 10.25. It reads FontDelta after s_fontDelta was stored.
                font = new System.Drawing.Font(font.FontFamily, 8.25f + FontDelta);

                WinFormsPlatform.Instance.DefaultFont = font;

                foreach (var form in System.Windows.Forms.Application.OpenForms.OfType<System.Windows.Forms.Form>())
                {
                    // Progress screens keep their own font.
                    if (form is not UI.Screens.IExecutionPlanProgressScreen)
                        form.Font = font;
                }

                // The sender is null because the property is static.
                FontDeltaChanged?.Invoke(null, EventArgs.Empty);
            }
        }
    }
    private static int s_fontDelta;

    #endregion
}
