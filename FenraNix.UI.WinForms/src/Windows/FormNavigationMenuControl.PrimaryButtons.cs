/*
 * Shows a window's command buttons in a bar docked to the bottom with a top border line. Rebuild
 * puts the items of WindowToolbar and Custom sections first, with IsPrimary items leading, and
 * hands the whole list to a MenuSourceSynchManager. The manager calls RefreshMenu back.
 * RefreshMenu fits as many primary items as the width allows into right-aligned buttons, reusing
 * existing buttons. Items that do not fit go behind a single Functions button on the left, which
 * opens them in a popup. A width change refreshes the bar only when the number of buttons that fit
 * changes. The bar is hidden while it has no buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Windows;

internal class FormNavigationMenuControl : FrameControl
{
    private readonly FlowLayoutPanel _rightButtonsContainer;
    private readonly FlowLayoutPanel _leftButtonsContainer;
    private readonly MenuSourceSynchManager _synchManager;
    private int _lastPrimaryItemCount;
    private int _maxPrimaryItemsCount;

    public FormNavigationMenuControl()
    {
        SuspendLayout();
        // The bar starts hidden; RefreshMenu shows it once at least one button exists.
        Height = 33;
        Visible = false;

        Dock = DockStyle.Bottom;
        Padding = new Padding(5, 1, 5, 1);
        Margin = Padding.Empty;
        BackColor = Color.WhiteSmoke;
        Edges = FrameControlEdge.Top;

        _rightButtonsContainer = new FlowLayoutPanel();
        _rightButtonsContainer.SuspendLayout();
        _rightButtonsContainer.AutoSize = false;
        _rightButtonsContainer.Height = Height;
        _rightButtonsContainer.Dock = DockStyle.Fill;
        _rightButtonsContainer.FlowDirection = FlowDirection.RightToLeft;
        _rightButtonsContainer.Padding = Padding.Empty;
        _rightButtonsContainer.Margin = Padding.Empty;
        // The Fill container is added before the Left one, so WinForms docks the Left container
        // first and the right buttons take the remaining width.
        Controls.Add(_rightButtonsContainer);

        _leftButtonsContainer = new FlowLayoutPanel();
        _leftButtonsContainer.SuspendLayout();
        _leftButtonsContainer.AutoSize = true;
        _leftButtonsContainer.Height = Height;
        _leftButtonsContainer.Dock = DockStyle.Left;
        _leftButtonsContainer.FlowDirection = FlowDirection.LeftToRight;
        _leftButtonsContainer.Padding = Padding.Empty;
        _leftButtonsContainer.Margin = Padding.Empty;
        Controls.Add(_leftButtonsContainer);

        _rightButtonsContainer.ResumeLayout(false);
        _leftButtonsContainer.ResumeLayout(false);
        ResumeLayout(false);

        // Created last. Setting Height earlier raises OnSizeChanged while this field is still
        // null, which is why OnSizeChanged uses null-conditional access.
        _synchManager = new MenuSourceSynchManager()
        {
            RefreshAction = RefreshMenu,
            ShowPopup = FormContextMenuHelper.Show
        };
    }

    public void Rebuild(MenuSource menus)
    {
        var items = new List<MenuSourceItem>();
        var primaryItems = new List<MenuSourceItem>();
        foreach (var item in menus.Sections)
        {
            // Only toolbar and custom sections can become top buttons; every other section is
            // appended after them.
            if (item.Section is UICommandSection.WindowToolbar or UICommandSection.Custom)
                primaryItems.AddRange(item.Items);
            else
                items.AddRange(item.Items);
        }

        // OrderByDescending on a bool puts IsPrimary items first and keeps the original order
        // within each group.
        var result = CollectionHelper.Combine(
            primaryItems.OrderByDescending(x => x.Metadata.IsPrimary),
            items);

        // Caps the number of top buttons at the number of items from toolbar and custom sections.
        _maxPrimaryItemsCount = primaryItems.Count;
        _synchManager.Recreate(result.ToList());
    }

    private void RefreshMenu()
    {
        _lastPrimaryItemCount = GetMaxPrimaryButtons();
        // If Refresh returns false, the buttons are left as they are.
        if (!_synchManager.Refresh(_lastPrimaryItemCount, _maxPrimaryItemsCount - 1, false, false))
            return;

        SuspendLayout();
        _rightButtonsContainer.SuspendLayout();
        _leftButtonsContainer.SuspendLayout();
        var isHandleCreated = IsHandleCreated;
        if (isHandleCreated)
            Win32Native.Suspend(this);
        try
        {
            for (var i = 0; i < _synchManager.TopItems.Count; i++)
            {
                // The container flows right to left, so slot 0 is rightmost. Filling it from the
                // end of TopItems makes the buttons read in TopItems order from left to right.
                var source = _synchManager.TopItems[_synchManager.TopItems.Count - i - 1];
                // Existing buttons are reused by position and only re-synchronised. New ones are
                // created only for slots beyond the current count.
                var button = i < _rightButtonsContainer.Controls.Count ? _rightButtonsContainer.Controls[i] as FenraNix.UI.Controls.Common.IButtonControl : null;
                if (button != null)
                {
                    _synchManager.SynchButton(source, button);
                }
                else
                {
                    button = CreateButton();
                    _synchManager.SynchButton(source, button);
                    _rightButtonsContainer.Controls.Add((Control)button);
                }
            }

            // Drops surplus buttons from the end, which is the leftmost side, when fewer top items
            // remain.
            while (_rightButtonsContainer.Controls.Count > _synchManager.TopItems.Count)
                _rightButtonsContainer.Controls.RemoveAt(_rightButtonsContainer.Controls.Count - 1);

            // The left container holds at most one Functions button. It is created once and
            // removed when no overflow items remain.
            if (_synchManager.MoreItems.Count == 0)
            {
                _leftButtonsContainer.Controls.Clear();
            }
            else if (_leftButtonsContainer.Controls.Count == 0)
            {
                var moreButton = CreateButton();
                moreButton.Icon = UIPlatformIcons.Functions;
                moreButton.Caption = Resources.Strings.Functions;
                moreButton.Click += OnMore;
                _leftButtonsContainer.Controls.Add((Control)moreButton);
            }

            // Visibility follows whether any button exists, so an empty menu hides the bar.
            Visible = _rightButtonsContainer.Controls.Count > 0 || _leftButtonsContainer.Controls.Count > 0;
        }
        finally
        {
            // Layout runs again only when handles exist; before that, the first layout picks up
            // the changes.
            _rightButtonsContainer.ResumeLayout(isHandleCreated);
            _leftButtonsContainer.ResumeLayout(isHandleCreated);
            ResumeLayout(isHandleCreated || Parent?.IsHandleCreated == true);
            if (isHandleCreated)
                Win32Native.Resume(this, true);
        }
    }

    private FenraNix.UI.Controls.Common.IButtonControl CreateButton()
    {
        var button = WinFormsPlatform.Instance.ControlFactory.CreateButtonControl();

        var c = (Control)button;
        // Height 21 plus the 3-pixel top and bottom margins gives 27, which fits the 33-pixel bar
        // less its 1-pixel top line and 2 pixels of vertical padding.
        c.Height = 21;
        c.Margin = new Padding(1, 3, 5, 3);

        return button;
    }

    private void OnMore(object? sender, EventArgs e)
    {
        // The popup is anchored to the first control in the left container, the Functions button.
        var control = _leftButtonsContainer.Controls
            .Cast<Control>()
            .FirstOrDefault();

        FormContextMenuHelper.Show(control, _synchManager.MoreItems);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);

        // Also skipped when the menu is empty.
        if (_synchManager?.TopItems.Count > 0 || _synchManager?.MoreItems.Count > 0)
        {
            // Example: going from width 400 to 450 keeps the cap at 3, so no refresh happens.
            if (_lastPrimaryItemCount != GetMaxPrimaryButtons())
                RefreshMenu();
        }
    }

    private int GetMaxPrimaryButtons()
    {
        // Reserves 95 pixels for the Functions button and allows 95 pixels per top button. Width
        // 400 gives (400-95)/95 = 3. Integer division gives 0 for any width below 190.
        return Math.Min(_maxPrimaryItemsCount, (Width - 95) / 95);
    }
}
