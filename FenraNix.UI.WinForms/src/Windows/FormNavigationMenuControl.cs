/*
 * Shows menu items as a bottom-docked strip of buttons with an optional "more" button on the left.
 * Rebuild splits menu sections into tool items, with primary ones first, and other items, then
 * hands the combined list to a MenuSourceSynchManager whose refresh action is RefreshMenu.
 * RefreshMenu places top items into a right-to-left panel until the width runs out, disposes
 * buttons left over, and records the width range for which that layout stays valid. OnSizeChanged
 * relays out only when the width leaves that range. The more button works out how many items to
 * skip and opens a context menu of the rest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Common;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Controls.Panels;
using FenraNix.UI.WinForms.Resources;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;
using IButtonControl = FenraNix.UI.Controls.Common.IButtonControl;

namespace FenraNix.UI.WinForms.Windows
{
    internal class FormNavigationMenuControl : FrameControl
    {
        /// <summary>
        /// Passed as the count limit to every Refresh call on the synch manager.
        /// </summary>
        private const int TopButtonMaxCount = 12;

        private readonly FlowLayoutPanel _leftButtonsContainer;
        private readonly FlowLayoutPanel _rightButtonsContainer;
        private readonly MenuSourceSynchManager _synchManager;
        private int _maxPrimaryItemsCount;
        /// <summary>
        /// Width range kept by the last layout; both start at zero, so the first size change
        /// outside zero width triggers a layout.
        /// </summary>
        private int _minWidth;
        private int _maxWidth;
        /// <summary>
        /// Number of top items that did not fit in the last layout; the more button's skip count
        /// starts from it.
        /// </summary>
        private int _topButtonsSkipped;

        public FormNavigationMenuControl()
        {
            SuspendLayout();

            var sf = this.GetScaleFactor();
            Height = (int)(sf * 33);
            Visible = false;
            Dock = DockStyle.Bottom;
            // The top padding is at least 1 px, and at least 2 px once the scale factor exceeds 1.
            Padding = new Padding((int)(sf * 5), Math.Max(sf > 1 ? 2 : 1, (int)(sf * 1)), (int)(sf * 5), (int)(sf * 1));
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
            // Added before the left panel, so it sits first in the z-order and is docked last,
            // filling only the space the left-docked panel leaves.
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

            // Created after all the sizing above; setting Height raises OnSizeChanged while this
            // field is still null.
            _synchManager = new MenuSourceSynchManager
            {
                RefreshAction = RefreshMenu
            };
        }

        public void Rebuild(MenuSource menus)
        {
            var menuText = new List<MenuSourceItem>();
            var menuTools = new List<MenuSourceItem>();

            foreach (var s in menus.Sections)
            {
                // Tools sections and the raw section value 0x0800 both go to the tool list.
                if (s.Section == UICommandSection.Tools || (int)s.Section == 0x0800)
                    menuTools.AddRange(s.Items);
                else
                    menuText.AddRange(s.Items);
            }

            // OrderByDescending on a bool puts primary tool items first, keeping their relative
            // order; the other items follow all tool items.
            var menu = CollectionHelper.Combine(
                menuTools.OrderByDescending(x => x.Metadata.IsPrimary),
                menuText);

            // The number of tool items is what the synch manager gets as the primary count.
            _maxPrimaryItemsCount = menuTools.Count;
            _synchManager.Recreate(menu.ToList(), _maxPrimaryItemsCount);
        }
        private void RefreshMenu()
        {
            // Nothing is laid out when the manager's Refresh returns false.
            if (!_synchManager.Refresh(TopButtonMaxCount))
                return;

            SuspendLayout();
            _rightButtonsContainer.SuspendLayout();
            _leftButtonsContainer.SuspendLayout();
            // Native suspension needs a window handle; the same flag later decides whether
            // ResumeLayout lays out at once.
            var suspended = IsHandleCreated;
            if (suspended)
                Win32Native.Suspend(this);

            try
            {
                var w = Width;
                var len = (int)(100 * this.GetScaleFactor());
                // Width left for buttons after padding and a 100 px scaled reserve; for example,
                // at scale 1 with width 600 and padding 10, r is 490.
                var r = w - Padding.Horizontal - len;
                var more = 0;

                // Buttons
                var topButtonsUsed = 0;
                for (var i = 0; i < _synchManager.TopItems.Count; i++)
                {
                    // Items are taken last to first because the panel flows right to left, so the
                    // items read in order from the left; the first items are the ones that do not
                    // fit, which the synch manager's skip moves to the "more" items.
                    var ii = _synchManager.TopItems.Count - i - 1;
                    var item = _synchManager.TopItems[ii];

                    IButtonControl button;
                    bool attach;
                    // Existing buttons are reused by position, since control i was added on the
                    // i-th pass; only missing positions get a new button.
                    if (i < _rightButtonsContainer.Controls.Count && _rightButtonsContainer.Controls[i] is IButtonControl sbc)
                    {
                        button = sbc;
                        _synchManager.SynchButton(item, button);
                        attach = false;
                    }
                    else
                    {
                        button = CreateButton();
                        _synchManager.SynchButton(item, button);
                        attach = true;
                    }

                    var c = (Control)button.VisualController.Control;
                    var iw = c.Width + c.Margin.Horizontal;

                    // At the first button that does not fit, the overflow is stored, a button just
                    // created is disposed without being added, and the loop stops, so all earlier
                    // items are left out.
                    if (r - iw < 0)
                    {
                        more = iw - r;
                        if (attach)
                            c.Dispose();
                        break;
                    }

                    r -= iw;
                    topButtonsUsed++;
                    if (attach)
                        _rightButtonsContainer.Controls.Add(c);
                }

                // This width range is kept while the current layout is still valid. Example:
                // w=600, r=40 and an overflow of 30 give a range of 560 to 629.
                _minWidth = w - r;
                _maxWidth = more > 0 ? w + more - 1 : int.MaxValue;
                _topButtonsSkipped = _synchManager.TopItems.Count - topButtonsUsed;


                // Reset more items button and remove not used buttons
                while (_rightButtonsContainer.Controls.Count > topButtonsUsed)
                {
                    // Removing from the end drops the buttons beyond the used count.
                    var unused = _rightButtonsContainer.Controls[_rightButtonsContainer.Controls.Count - 1];
                    _rightButtonsContainer.Controls.RemoveAt(_rightButtonsContainer.Controls.Count - 1);
                    unused.Dispose();
                }

                // The more button is removed only when nothing was skipped and there are no more
                // items; otherwise it is created once and kept.
                if (_synchManager.MoreItems.Count == 0 && _synchManager.TopItems.Count - topButtonsUsed == 0)
                {
                    _leftButtonsContainer.Controls.ClearAndDispose();
                }
                else if (_leftButtonsContainer.Controls.Count == 0)
                {
                    var moreButton = CreateButton();
                    moreButton.Icon = UIPlatformIcons.Functions;
                    moreButton.Caption = Strings.Functions;
                    moreButton.Click += OnMoreButtonOnClick;
                    _leftButtonsContainer.Controls.Add((Control)moreButton);
                }

                // The strip hides itself when neither panel holds a button.
                Visible = _rightButtonsContainer.Controls.Count > 0 || _leftButtonsContainer.Controls.Count > 0;
            }
            finally
            {
                _rightButtonsContainer.ResumeLayout(suspended);
                _leftButtonsContainer.ResumeLayout(suspended);
                // The outer layout also runs when only the parent already has a handle.
                ResumeLayout(suspended || Parent?.IsHandleCreated == true);
                if (suspended)
                    Win32Native.Resume(this, true);
            }
        }
        private IButtonControl CreateButton()
        {
            var platform = WinFormsPlatform.Instance;
            var button = platform.ControlFactory.CreateButtonControl();
            var c = (Control)button;
            // Height and margin are fixed pixel values and are not scaled.
            c.Height = 21;
            c.Margin = new Padding(1, 3, 5, 3);
            return button;
        }
        private void OnMoreButtonOnClick(object s, EventArgs e)
        {
            var skip = _topButtonsSkipped;
            // Buttons that wrapped to another row sit more than 3 px from the first button's Y;
            // scanning back from the last button, each one adds to the skip count until one is
            // found on the first button's row.
            for (var i = _rightButtonsContainer.Controls.Count - 1; i >= 1; i--)
            {
                if (Math.Abs(_rightButtonsContainer.Controls[i].Location.Y - _rightButtonsContainer.Controls[0].Location.Y) <= 3)
                    break;
                skip++;
            }

            // Refresh is called with the extra skip so that MoreItems also holds the hidden and
            // wrapped items before the menu opens from the clicked button.
            _synchManager.Refresh(TopButtonMaxCount, skip, force: false);
            UIAppContext.Current.ShowContextMenuAsync(s, _synchManager.MoreItems, null);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            var w = Width;
            // The null check covers the size changes raised inside the constructor; inside the
            // stored range the current layout is kept.
            if (_synchManager == null || w >= _minWidth && w <= _maxWidth)
                return;

            RefreshMenu();
        }
    }
}
