/*
 * Provides a multi-line text editor with a vertical scroll bar whose height follows its line count
 * when the minimum and maximum line limits differ. In that case, text and font changes recompute
 * the height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Editors;

public class TextAreaEditControl : TextEditControl, ITextAreaEditControl
{
    public int MinimumHeightLines { get; set; }
    public int MaximumHeightLines { get; set; }

    public TextAreaEditControl()
    {
        AutoSize = false;
        Multiline = true;
        ScrollBars = ScrollBars.Vertical;
    }

    protected override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);

        if (ReadOnly)
            DeselectAll();
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);

        if (MinimumHeightLines != MaximumHeightLines)
            RefreshSize();
    }
    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);

        if (MinimumHeightLines != MaximumHeightLines)
            RefreshSize();
    }

    private void RefreshSize()
    {
        Height = GetSize();
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        return new Size(Width, GetSize());
    }
    public int GetSize()
    {
        // The line count is the index of the line holding the end of the text plus one, passed
        // through ValueToRange with the two limits. With 3 lines, a 15-pixel font and a 4-pixel
        // border, the result is 15 × 3 + 3 + 4 = 52.
        var lines = GetLineFromCharIndex(TextLength) + 1;
        lines = lines.ValueToRange(MinimumHeightLines, MaximumHeightLines);

        var border = Height - ClientSize.Height;

        return Font.Height * lines + 3 + border;
    }

    bool IControlWithReadOnly.ReadOnly { get => ReadOnly; set => ReadOnly = value; }
}
