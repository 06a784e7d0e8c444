/*
 * Provides a drop-down-only combo box whose entries show an optional image followed by text, each
 * entry keyed by an arbitrary object. SelectedKey finds the entry by key and selects it, and every
 * selected-index change the base reports is passed on through SelectedKeyChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.Editors;

[System.ComponentModel.DefaultProperty("SelectedKey")]
public class ImageComboBox : ComboBox
{
    public event EventHandler SelectedKeyChanged;

    public object SelectedKey
    {
        get => SelectedItem is ImageComboBoxItem item ? item.Key : null;
        set
        {
            // Linear scan using object.Equals, so the first item with a matching key wins and a
            // null value matches an item whose Key is null. With no match, the selection is
            // cleared.
            foreach (var item in Items)
            {
                if (item is ImageComboBoxItem && object.Equals(((ImageComboBoxItem)item).Key, value))
                {
                    SelectedItem = item;
                    return;
                }
            }

            SelectedIndex = -1;
        }
    }

    public ImageComboBox()
    {
        DrawMode = DrawMode.OwnerDrawFixed;
        DropDownStyle = ComboBoxStyle.DropDownList;
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        e.DrawBackground();
        e.DrawFocusRectangle();

        if (e.Index >= 0)
        {
            Image image = null;
            String text = null;

            // Entries that are not ImageComboBoxItem fall back to their ToString text with no
            // image.
            var item = Items[e.Index] as ImageComboBoxItem;
            if (item != null)
            {
                image = item.Image;
                text = item.Text;
            }
            else if (Items[e.Index] != null)
                text = Items[e.Index].ToString();

            if (image != null)
                e.Graphics.DrawImage(image, e.Bounds.Left, e.Bounds.Top);

            if (!String.IsNullOrWhiteSpace(text))
            {
                // Text starts right of the image, so a 16-pixel-wide image puts it at Left + 16,
                // two pixels below the top.
                using (var brush = new SolidBrush(e.ForeColor))
                    e.Graphics.DrawString(text, e.Font, brush, e.Bounds.Left + (image != null ? image.Width : 0), e.Bounds.Top + 2);
            }
        }

        base.OnDrawItem(e);
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
        base.OnSelectedIndexChanged(e);

        if (SelectedKeyChanged != null)
            SelectedKeyChanged.Invoke(this, e);
    }
}

public class ImageComboBoxItem
{
    public object Key { get; }
    public String Text { get; }
    public Image Image { get; }

    public ImageComboBoxItem(object key, string text, Image image)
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
