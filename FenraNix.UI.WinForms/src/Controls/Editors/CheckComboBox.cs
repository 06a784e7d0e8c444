/*
 * Provides a combo box where the user can tick several items in a context menu that replaces the
 * native list. Items come from DataSource as wrapped CheckComboBoxItem entries, and each entry's
 * Checked flag holds the selection. SelectedKeys reads those flags; its setter rewrites them,
 * rebuilds the comma-joined summary kept in Text and raises SelectedKeysChanged. OnDropDown builds
 * a fresh menu each time it opens, and every check change goes through ChangeSelected back into
 * the SelectedKeys setter. OnDrawItem paints the summary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.Editors;

[System.ComponentModel.DefaultProperty("SelectedKeys")]
public class CheckComboBox : ComboBox
{
    private string _text;
    private object _dataSource;

    public event EventHandler SelectedKeysChanged;

    public object[] SelectedKeys
    {
        get => TypedItems.Where(i => i.Checked).Select(i => i.Key).ToArray();
        set
        {
            var sb = new StringBuilder();

            // Null or empty clears every check, and the empty summary becomes "Any" below. Keys
            // with no matching item are ignored, so a value naming only absent keys also yields
            // "Any".
            if (value == null || value.Length == 0)
            {
                foreach (var item in TypedItems)
                    item.Checked = false;
            }
            else
            {
                foreach (var item in TypedItems)
                {
                    // Keys match by Equals, and texts are appended in item order rather than in
                    // the order of the keys passed in.
                    var checkedItem = value.Any(x => item.Key.Equals(x));
                    item.Checked = checkedItem;

                    if (checkedItem)
                    {
                        if (sb.Length > 0)
                            sb.Append(", ");

                        sb.Append(item.Text);
                    }
                }
            }

            if (sb.Length == 0)
                sb.Append("Any");

            Text = sb.ToString();
            // Raised on every assignment, even when nothing changed, including the constructor's
            // call.
            SelectedKeysChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private IEnumerable<CheckComboBoxItem> TypedItems => Items.Cast<Object>().Where(i => i is CheckComboBoxItem).Select(i => (CheckComboBoxItem)i);

    public override String Text
    {
        get => _text;
        set => _text = value;
    }
    public object DataSource
    {
        get => _dataSource;
        set
        {
            // Values that are not enumerable are ignored, and the previous source and items stay.
            // Each element is wrapped with its ToString as text and no image, so earlier checks
            // are lost with the cleared items, and Text is not recomputed here.
            if (value is System.Collections.IEnumerable)
            {
                _dataSource = value;
                Items.Clear();

                var enumerable = ((System.Collections.IEnumerable)value);
                foreach (var item in enumerable)
                    Items.Add(new CheckComboBoxItem(item, item.ToString(), null));
            }
        }
    }

    public CheckComboBox()
    {
        DrawMode = DrawMode.OwnerDrawVariable;
        // A one-pixel drop-down height leaves the native list effectively empty, and OnDropDown
        // shows its own menu in its place.
        DropDownHeight = 1;
        DropDownStyle = ComboBoxStyle.DropDownList;

        SelectedKeys = null;
    }

    protected override void OnDropDown(EventArgs e)
    {
        base.OnDropDown(e);

        var cms = new ContextMenuStrip { Width = Width };

        var any = new ToolStripMenuItem("Any");
        any.Checked = TypedItems.All(x => !x.Checked);
        any.MouseDown += delegate
        {
            any.Checked = true;
            SelectedKeys = null;
            cms.Close();
        };

        cms.Items.Add(any);
        cms.Items.Add(new ToolStripSeparator());

        foreach (var item in TypedItems)
        {
            var node = new ToolStripMenuItem(item.Text, item.Image)
            {
                CheckOnClick = true,
                Checked = item.Checked,
                Tag = item.Key
            };
            node.CheckStateChanged += delegate
            {
                // ChangeSelected returns true once the set is empty, for example after unchecking
                // the only checked key, so Any is ticked again.
                if (ChangeSelected(node.Tag, node.Checked))
                    any.Checked = true;
                else
                    any.Checked = false;
            };

            cms.Items.Add(node);
        }

        cms.Closing += (s, e2) =>
        {
            // Cancelling closes caused by item clicks keeps the menu open so several items can be
            // toggled in one visit.
            if (e2.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e2.Cancel = true;
        };

        // Disposal is deferred with BeginInvoke so the menu is not disposed inside its own Closed
        // handler.
        cms.Closed += (s, e2) => cms.BeginInvoke(new Action(cms.Dispose));

        cms.Show(this, 0, Height);
    }

    private bool ChangeSelected(Object key, Boolean add)
    {
        var l = new HashSet<object>(SelectedKeys);
        if (add)
            l.Add(key);
        else
            l.Remove(key);

        SelectedKeys = l.ToArray();

        return l.Count == 0;
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        e.DrawBackground();
        e.DrawFocusRectangle();

        using (var brush = new SolidBrush(e.ForeColor))
            e.Graphics.DrawString(Text, e.Font, brush, e.Bounds.Left, e.Bounds.Top + 2);

        base.OnDrawItem(e);
    }
}

public class CheckComboBoxItem
{
    public Boolean Checked { get; internal set; }
    public Object Key { get; }
    public String Text { get; }
    public Image Image { get; }

    public CheckComboBoxItem(Object key, String text, Image image)
    {
        Key = key;
        Text = text;
        Image = image;
    }

    public override String ToString()
    {
        return Text;
    }
}
