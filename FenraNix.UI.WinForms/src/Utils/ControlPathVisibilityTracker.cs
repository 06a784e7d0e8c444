/*
 * Watches a control and each ancestor up to the top, and calls the callback when the control's
 * computed visibility state changes. The path list holds the tracked control at index 0, followed
 * by its parents in order, and every entry is subscribed to handle destruction, parent changes and
 * visibility changes (through the VisualController for IControl). A parent change rebuilds the
 * part of the path above the control that moved. Destroying any tracked handle unsubscribes
 * everything. State is calculated once in the constructor, so the callback fires only on later
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.WinForms.Controls;

namespace FenraNix.UI.WinForms.Utils
{
    internal class ControlPathVisibilityTracker : IDisposable
    {
        #region Fields

        private readonly Action _onChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Last computed state; compared with a fresh calculation on every event so the callback
        /// fires only on a real change.
        /// </summary>
        public ControlVisibilityState State { get; private set; }

        #endregion

        #region Fields

        private readonly List<Control> _path = new List<Control>();

        #endregion

        #region Ctor

        public ControlPathVisibilityTracker(Control control, Action onChanged)
        {
            _onChanged = onChanged;

            _path.Add(control);
            Track(control);
            Recreate(control);

            State = WinFormsControlManager.CalculateVisibilityState(control);
        }

        #endregion

        #region Support

        /// <summary>
        /// Entries after the moved control are untracked and dropped, then its current parent chain
        /// is appended. Example: path [button, panel, form]; panel moves into form2, so index is 1,
        /// form at index 2 is dropped and form2 is added, giving [button, panel, form2]. Unknown
        /// controls are ignored.
        /// </summary>
        private void Recreate(Control control)
        {
            var index = _path.IndexOf(control);
            if (index < 0)
                return;

            if (index + 1 < _path.Count)
                Drop(index + 1);

            for (var child = control.Parent; child != null; child = child.Parent)
            {
                _path.Add(child);
                Track(child);
            }
        }
        /// <summary>
        /// Walks from the end backwards so RemoveAt never shifts entries that are still to be
        /// visited.
        /// </summary>
        private void Drop(int index)
        {
            for (var i = _path.Count - 1; i >= index; i--)
            {
                Untrack(_path[i]);
                _path.RemoveAt(i);
            }
        }
        private void Track(Control control)
        {
            control.HandleDestroyed += OnHandleDestroyed;
            control.ParentChanged += OnParentChanged;

            if (control is IControl iControl)
                iControl.VisualController.VisibleChanged += OnVisibleChanged;
            else
                control.VisibleChanged += OnVisibleChanged;
        }
        private void Untrack(Control control)
        {
            control.HandleDestroyed -= OnHandleDestroyed;
            control.ParentChanged -= OnParentChanged;

            if (control is IControl iControl)
                iControl.VisualController.VisibleChanged -= OnVisibleChanged;
            else
                control.VisibleChanged -= OnVisibleChanged;
        }

        private void OnHandleDestroyed(object sender, EventArgs e)
        {
            // Any handle destroyed anywhere on the path ends tracking, so later ancestor changes
            // are not reported.
            Dispose();
        }
        private void OnParentChanged(object sender, EventArgs e)
        {
            if (sender is Control control)
                Recreate(control);
            // A control taken out of its parent (a closed page) is no longer seen.
            OnVisibleChanged(sender, e);
        }
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // The tracked control is the first entry; after Dispose the path is empty and nothing
            // is recalculated.
            if (_path?.FirstOrDefault() is Control control)
            {
                var newState = WinFormsControlManager.CalculateVisibilityState(control);
                if (State != newState)
                {
                    State = newState;
                    _onChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Unsubscribes from every control on the path and empties it; the tracker cannot be reused
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Drop(0);
        }
    }
}
