/*
 * Carries out the WinForms side of swapping the view shown in a dynamic section. Before the swap
 * it suspends painting and layout of the container and the outgoing content, and notes whether the
 * form held focus. After the swap it resumes layout of the controls gathered in a list that a
 * section shares with its sub-sections, lays out, resumes painting and gives focus back. A view
 * whose content is a Form stays invisible until shown, then is laid out, sized and revealed in two
 * steps posted with BeginInvoke. The class also colors controls by data state, completes pending
 * edits before commands and batches layout while variant visibility changes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Components;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Editors;
using FenraNix.UI.Controls.Layouts;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.UI.Design.Views;
using FenraNix.UI.Runtime;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;
using FenraNix.UI.WinForms.Windows;
using FenraNix.UI.Windows;
using FenraNix.Utils;
using FenraNix.Windows.Forms;

namespace FenraNix.UI.WinForms.Runtime
{
    internal class WinFormsDynamicViewSection : DynamicViewSection
    {
        /// <summary>
        /// Controls whose layout waits to be resumed. A root section creates the list and each
        /// sub-section reuses its parent's instance, so a top-level change also resumes the
        /// controls of nested views.
        /// </summary>
        private List<object> _resumeControls;
        /// <summary>
        /// Set only when a top view's container was suspended in OnCurrentViewChanging. It makes
        /// the default path resume and refresh the container rather than the content.
        /// </summary>
        private bool _containerPaintSuspended;
        /// <summary>
        /// Whether the form held focus when the old view was prepared for removal; true when no
        /// form was found.
        /// </summary>
        private bool _forceFocusRestore = true;
        /// <summary>
        /// Control to receive focus once the new view is ready; OnViewReplacedAndReady uses it once
        /// and then clears it.
        /// </summary>
        private Control _forceFocusOnControl;

        /// <summary>
        /// When Parent is set it must be a WinFormsDynamicViewSection; a section without a parent
        /// starts a new list.
        /// </summary>
        protected override void OnInitializing()
        {
            // Pass into sub-sections, skip when first for all sections
            _resumeControls = ((WinFormsDynamicViewSection)Parent)?._resumeControls ?? new List<object>();
        }

        protected override void OnCurrentViewChanging()
        {
            base.OnCurrentViewChanging();

            // Only a top view being initialized suspends its container, and only when the
            // container has a handle. Otherwise the flag stays false and the default path works on
            // the content alone.
            if (IsTopViewInitializing)
            {
                _containerPaintSuspended = false;

                var containerControl = WinFormsControlManager.GetAsControl(Container);
                if (containerControl != null && containerControl.IsHandleCreated)
                {
                    Win32Native.Suspend(containerControl);
                    WinFormsControlManager.Default.SuspendLayout(Container);
                    _containerPaintSuspended = true;
                }
            }
        }

        protected override void OnCurrentViewPrepareRemoving()
        {
            // Suspend Layout/Drawing (Paint)

            var v = View;
            var container = Container;
            var control = WinFormsControlManager.GetAsControl(Content);
            var containerControl = WinFormsControlManager.GetAsControl(container);

            // Content without a handle skips Win32Native.Suspend, but the view's SuspendControls
            // still get their layout suspended.
            if (control.IsHandleCreated)
                Win32Native.Suspend(control);

            foreach (var item in v.SuspendControls)
                WinFormsControlManager.Default.SuspendLayout(item);

            // The container's form is asked first, then the content's form; when neither exists
            // the result is true, so focus will be restored.
            _forceFocusRestore = (containerControl?.FindForm() ?? control.FindForm())?.ContainsFocus ?? true;
        }

        protected override void OnCurrentViewRemoving()
        {
            // Clear focus to prevent to early destroy

            if (IsPendingFocusRestore && WinFormsControlManager.GetAsControl(Root.Window) is Form form)
                form.ActiveControl = null;

            // Hide for smooth remove process

            var w = WinFormsControlManager.GetAsControl(Content);
            w.Visible = false;
        }

        protected override void OnCurrentViewChanged()
        {
            var currentView = View;
            var container = Container;
            var containerControl = WinFormsControlManager.GetAsControl(container);
            var iw = currentView != null ? Content as IWindow : null;
            var content = Content != null ? WinFormsControlManager.GetAsControl(Content) : null;

            // These handlers hold layout during a user resize and perform it once when the resize
            // ends.
            void FormOnResizeBegin(object sender, EventArgs m) => ((Control)sender).SuspendLayout();
            void FormOnResizeEnd(object sender, EventArgs n) => ((Control)sender).ResumeLayout(true);

            // Add view to resume controls collection
            if (currentView != null)
                _resumeControls.AddRange(currentView.SuspendControls);

            // The new view's SuspendControls were just added to the shared list for the resume
            // calls below. Focus goes back to the active control of the container's form, else of
            // the content's form, or to that form itself when nothing in it is active.
            if (!_forceFocusRestore)
                _forceFocusOnControl = null;
            else
            {
                _forceFocusOnControl = (containerControl?.FindForm())
                                       ?? content?.FindForm();
                _forceFocusOnControl = (_forceFocusOnControl as Form)?.ActiveControl
                                       ?? _forceFocusOnControl;
            }

            // Only the top view builds and resumes. A sub-view changed during root initialization
            // leaves its controls in the shared list for the top section to resume.
            if (!IsTopViewInitializing)
            {
                // A sub-view replaced on its own (no view above it is being built, which would
                // resume it) is resumed here.
                if (!Root.IsViewInitializing)
                {
                    ResumeLayoutInternal();
                    ClearResumeControls();
                    // Its layouts held while it was built are done, as a window's are.
                    if (content != null)
                        PerformLayoutControl(content);
                }
                // Sub-views raise the base notification here; top views raise it only once their
                // layout steps below have finished.
                base.OnCurrentViewChanged();
                return;
            }

            // Initial view, use pre-paint = SuspendLayout (necessary to initial paint for forms) and resume odd

            // New window logic
            var form = content as Form;
            // A new window is kept transparent and hidden while it is laid out, and its handlers
            // run the remaining steps once it is shown. The return skips both the default-view
            // path and the exception below.
            if (form != null)
            {
                form.Opacity = 0;
                form.Visible = false;
                Win32Native.SuspendWithCreate(content, null);
                form.VisibleChanged += FormOnVisibleChanged;
                form.ResizeBegin += FormOnResizeBegin;
                form.ResizeEnd += FormOnResizeEnd;
                return;

                // Unsubscribes first so the steps run only on the first visibility change. For a
                // maximized form, body2 is posted to the message queue rather than run inside the
                // event.
                void FormOnVisibleChanged(object sender, EventArgs e)
                {
                    ((Control)sender).VisibleChanged -= FormOnVisibleChanged;

                    if (form.WindowState == FormWindowState.Maximized)
                        form.BeginInvoke(new Action(body2));
                    else
                        body2();
                }

                // Lays out with layout resumed, sizes the form once, then suspends the shared
                // controls again and posts body3, so the final layout and paint happen in a later
                // message.
                void body2()
                {
                    ResumeLayoutInternal();
                    PerformLayoutControl(content, true);

                    // Form size, from the content laid out (shown, so that its controls count),
                    // about the same centre
                    if (iw is FormControllerBase fc && !fc.HasWindowSize)
                    {
                        // Keeps the old centre: X 100 and width 800, resized to 600, gives X = 100
                        // + 200 / 2 = 200. HasWindowSize limits this to a form that has no size
                        // yet.
                        var bounds = form.Bounds;
                        form.Size = GetPreferredFormSize(form);
                        if (form.StartPosition == FormStartPosition.CenterParent || form.StartPosition == FormStartPosition.CenterScreen)
                            form.Location = new Point(bounds.X + (bounds.Width - form.Width) / 2, bounds.Y + (bounds.Height - form.Height) / 2);
                        fc.HasWindowSize = true;
                    }
                    SuspendLayoutInternal();

                    content.BeginInvoke(new Action(body3));
                }

                // Final step for a new window: resumes and empties the shared list, lays out,
                // resumes painting, then reveals the form and restores focus.
                void body3()
                {
                    ResumeLayoutInternal();
                    ClearResumeControls();
                    // What the view changed while suspended (a member hidden, the menu shown) is
                    // laid out.
                    PerformLayoutControl(content, true);
                    Win32Native.Resume(content, true);

                    // A window whose content sizes itself grows until that content shows whole,
                    // also as its ribbon, menu or status bar take more of its client area (the
                    // area its layout's size names).
                    if (iw is FormControllerBase && WinFormsControlManager.GetAsControl(iw.Content) is Control { AutoSize: true } windowContent && windowContent.Parent is Control host)
                    {
                        // A preferred height of 400 plus padding 20, against a client height of
                        // 380, grows the form by 40; it is never shrunk. The check runs now and on
                        // every later size change of the host, which stays subscribed.
                        void ShowContentWhole(object sender, EventArgs e)
                        {
                            var missing = windowContent.GetPreferredSize(Size.Empty).Height + host.Padding.Vertical - host.ClientSize.Height;
                            if (missing > 0)
                                form.Height += missing;
                        }
                        host.SizeChanged += ShowContentWhole;
                        ShowContentWhole(host, EventArgs.Empty);
                    }

                    // Opacity returns to 1 unless the view asked to be shown transparent.
                    if (currentView?.InitialWindowOptions?.ShowTransparent != true)
                        form.Opacity = 1;

                    OnViewReplacedAndReady();
                    base.OnCurrentViewChanged();
                }
            }

            // Default view
            if (containerControl != null)
            {
                // Three cases. With the container suspended or no content, body99 runs at once.
                // When neither the content nor the container has a handle, nothing is on screen,
                // so layout is resumed and performed directly. Otherwise
                // Win32Native.SuspendWithCreate is given body99 to run.
                if (_containerPaintSuspended || content == null)
                    body99();
                else if (_containerPaintSuspended == false && content.IsHandleCreated == false && containerControl.IsHandleCreated == false)
                {
                    ResumeLayoutInternal();
                    ClearResumeControls();
                    content.PerformLayout();
                    OnViewReplacedAndReady();
                    base.OnCurrentViewChanged();
                }
                else
                    Win32Native.SuspendWithCreate(content, body99);

                return;

                // Resumes the shared controls, then lays out whichever was suspended, the
                // container or the content, resumes its painting and refreshes its parent (or
                // itself when it has no parent). It then empties the list and restores focus.
                void body99()
                {
                    ResumeLayoutInternal();

                    if (_containerPaintSuspended || content != null)
                    {
                        if (_containerPaintSuspended)
                        {
                            // Resume container to update layout
                            WinFormsControlManager.Default.ResumeLayout(container, false);
                            containerControl.PerformLayout();
                        }
                        else
                            content?.PerformLayout();

                        Win32Native.Resume(_containerPaintSuspended ? containerControl : content, false);
                        (_containerPaintSuspended
                            ? (containerControl.Parent ?? containerControl)
                            : (content?.Parent ?? content))?.Refresh();
                    }

                    ClearResumeControls();
                    OnViewReplacedAndReady();
                    base.OnCurrentViewChanged();
                }
            }


            // Reached only for a top view whose content is not a Form and whose container is not a
            // control.
            throw new NotSupportedException("Remove dynamic window.");

            // Suspends every control in the shared list again; used between the two steps for a
            // new window.
            void SuspendLayoutInternal()
            {
                foreach (var item in _resumeControls)
                    WinFormsControlManager.Default.SuspendLayout(item);
            }
            // The count is taken before the loop, and the loop condition reads the live count.
            // Controls appended while it runs are still resumed, but with false: with 3 items at
            // the start and one added, items 0 to 2 get true and item 3 false.
            void ResumeLayoutInternal()
            {
                var l = _resumeControls.Count;
                for (var i = 0; i < _resumeControls.Count; i++)
                {
                    var item = _resumeControls[i];
                    WinFormsControlManager.Default.ResumeLayout(item, i < l);
                }
            }
            void ClearResumeControls()
                => _resumeControls.Clear();
        }
        /// <summary>
        /// Activates the target's form before focusing the control. The field is cleared, so focus
        /// is given once per view change.
        /// </summary>
        private void OnViewReplacedAndReady()
        {
            if (_forceFocusOnControl != null)
            {
                _forceFocusOnControl.FindForm()?.Activate();
                _forceFocusOnControl.Focus();

                _forceFocusOnControl = null;
            }
        }
        [Conditional("DEBUG"), SuppressMessage("ReSharper", "UnusedMember.Local")]
        private void OnViewReplacedAndReadyDiagnostics()
        {
            var vctime = DateTime.Now - ViewReplaceStart;
            if (Debugger.IsAttached)
            {
                var controlRoot = View != null ? WinFormsControlManager.GetAsControl(View.Content) : null;
                if (controlRoot == null)
                    return;

                // Check suspend and resume
                var skip = new List<Control>(controlRoot.Recursive(x => x.Controls.Cast<Control>())
                    .Where(x => x.Visible)
                    .Where(x => ((WinFormsControlInfo)WinFormsControlManager.Default.GetControlInfo(x)).IsLayoutSuspended && x.GetType().Name != "FindLayoutControl"));
                if (skip.Count > 0)
                {
                    foreach (var item in skip)
                        _ = string.Join(" -> ", item.Recursive(x => x.Parent).Reverse().Select(x => x.GetType().Name + (((WinFormsControlInfo)WinFormsControlManager.Default.GetControlInfo(x)).IsLayoutSuspended ? " (S)" : "")));
                }
            }
        }

        /// <summary>
        /// Non-controls, container controls and layout controls are left untouched and return
        /// false. A default state color gives a white back (240,240,240 when disabled) and the
        /// platform font color; any other state color gives Brightness 0.8 and -0.48 of it.
        /// </summary>
        protected override bool SetStyleForDataState(object control, DataStateType stateType)
        {
            var c2 = WinFormsControlManager.GetAsControl(control);
            if (c2 == null || c2 is ContainerControl || c2 is ILayoutControl)
                return false;

            var color = UIColors.DataStateColor(stateType);
            UIColor backColor, foreColor;
            if (color.IsDefault)
            {
                backColor = UIColor.FromArgb((c2.Enabled ? Color.White : Color.FromArgb(240, 240, 240)).ToArgb());
                foreColor = UIColor.FromArgb(WinFormsPlatform.Instance.DefaultFontColor.ToArgb());
            }
            else
            {
                backColor = color.Brightness(0.8);
                foreColor = color.Brightness(-0.48);
            }

            // White and the platform font color serve as fallbacks for a UIColor that does not
            // convert.
            c2.BackColor = WinFormsTypesConverter.ToColor(backColor, Color.White);
            c2.ForeColor = WinFormsTypesConverter.ToColor(foreColor, WinFormsPlatform.Instance.DefaultFontColor);

            return true;
        }

        /// <summary>
        /// Looks up IBufferedEditControl on the focused control, or on its parent when that parent
        /// is a wrapper, and completes its changes before the command runs. Nothing happens without
        /// a focused control or that interface.
        /// </summary>
        protected internal override void OnBeforeCommandExecute()
        {
            base.OnBeforeCommandExecute();

            var focusedControl = Win32Native.GetFocusedControl();
            if (focusedControl != null)
            {
                // The focus is in the editor or in its wrapped box (a date editor's text box).
                var editControl = Manager.ControlManager.GetControlInterface<IBufferedEditControl>(focusedControl.Parent is IWrappedControl ? focusedControl.Parent : focusedControl);
                editControl?.CompleteChanges();
            }
        }

        /// <summary>
        /// While the view is initializing or data is preparing, visibility changes without layout
        /// batching. Otherwise each parent of a changed control is suspended once, since the set
        /// drops repeats. After all changes are made, the parents are resumed outermost first,
        /// ordered by depth.
        /// </summary>
        protected override void RefreshVariantVisible()
        {
            if (IsViewInitializing || IsDataPreparing)
                RefreshVariantVisibleCore(null);
            else
            {
                var suspended = new HashSet<object>();
                RefreshVariantVisibleCore(control =>
                {
                    var parentControl = WinFormsControlManager.GetAsControl(GetParentControl(control));
                    if (parentControl != null && suspended.Add(parentControl))
                        parentControl.SuspendLayout();
                });

                foreach (Control parent in suspended.OrderBy(x => GetLevel((Control)x)))
                    parent.ResumeLayout();
            }
        }

        /// <summary>
        /// Counts ancestors: a top-level form is 0 and a control placed directly on it is 1.
        /// </summary>
        private static int GetLevel(Control control)
        {
            int index = 0;
            var p = control.Parent;
            while (p != null)
            {
                index++;
                p = p.Parent;
            }
            return index;
        }

        /// <summary>
        /// The frame size is the outer size minus the client size and is added back at the end.
        /// Fill-docked content that does not size itself gets a fixed 650 x 550 client area.
        /// </summary>
        protected virtual Size GetPreferredFormSize(Form form)
        {
            var size = form.Size;
            var clientSize = form.ClientSize;
            var frameSize = new Size(size.Width - clientSize.Width, size.Height - clientSize.Height);

            var iw = (((form as IControlTarget)?.Proxy as IWindow)?.Content);
            var content = iw != null ? WinFormsControlManager.GetAsControl(iw) : null;
            if (content != null && !content.AutoSize && content.Dock == DockStyle.Fill)
                return new Size(650 + frameSize.Width, 550 + frameSize.Height);

            // Sums the heights of the form's other controls, skipping the content and any control
            // holding it directly; a ribbon counts as at least 250.
            var height = 0;
            var hasRibbon = false;
            foreach (Control c in form.Controls)
            {
                if (content == null || (c != content && !c.Controls.Contains(content)))
                {
                    if (c is IRibbonControl)
                    {
                        height += Math.Max(c.Height, 250);
                        hasRibbon = true;
                    }
                    else
                        height += c.Height;
                }
            }
            // Adds the content's preferred height when it sizes itself, else its current height,
            // plus its parent's vertical padding and 10; the content must have a parent.
            if (content != null)
            {
                var s = content.AutoSize ? content.GetPreferredSize(Size.Empty) : content.Size;
                height += s.Height;
                height += content.Parent.Padding.Vertical;
                height += 10;
            }

            // Height is capped at 550, else raised to 300 when there is a ribbon, else to at least
            // 100.
            if (height > 550)
                height = 550;
            else if (hasRibbon && height < 300)
                height = 300;
            else if (height < 100)
                height = 100;

            // Width is 1.5 times the height plus the frame width, never below the current width or
            // 480. A height of 200, a frame of 16 x 39 and a width of 300 give max(316, 300) =
            // 316, raised to 480, for a size of 480 x 239.
            var width = Math.Max((int)(height * 1.5) + frameSize.Width, size.Width);
            if (width < 480)
                width = 480;

            return new Size(width, height + frameSize.Height);
        }

        /// <summary>
        /// With perform true the control is laid out directly; with false a
        /// SuspendLayout/ResumeLayout pair is used instead. Recursion only enters children that are
        /// layout controls or scrollable controls, always with false.
        /// </summary>
        internal static void PerformLayoutControl(Control control, bool perform = true)
        {
            if (perform)
                control.PerformLayout();
            else
            {
                control.SuspendLayout();
                control.ResumeLayout();
            }

            foreach (Control child in control.Controls)
            {
                if (child is ILayoutControl || child is ScrollableControl)
                    PerformLayoutControl(child, false);
            }
        }
    }
}
