/*
 * View model of one chart or pivot template in the designer list. It keeps the template's name and
 * serialized layout, builds the live control for the parent's data source and shows it in a
 * modeless, topmost window. Name and layout changes are reported to the parent list, and the
 * layout is written back from the control when the window's view is destroyed. Moving the item
 * between lists saves each affected initialized list, and removing it disposes the window.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Controls.Charts;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Windows;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.Designer.ViewModels
{
    internal class ComponentTemplateViewModel : TreeRelationModelBase, IDisposable
    {
        /// <summary>
        /// Tracks the window shown by ShowWindow. The control is built by Prepare or ShowWindow,
        /// and both references are cleared once the window closes.
        /// </summary>
        private WindowModel _window;
        private object _control;

        private string _name;
        private string _layout;

        private ComponentTemplateListViewModel Parent { get; }
            
        [DisplayName("Typ")]
        [UIListColumn]
        public ComponentTemplateType Type { get; }

        [DisplayName("Nazwa")]
        [Required]
        [UIListColumn(true)]
        public string Name
        {
            get => _name;
            set
            {
                // The name is trimmed before storing, and notifications fire only when SetValue
                // reports a change.
                if (SetValue(ref _name, value?.Trim()))
                    OnNameChanged();
            }
        }
        [Browsable(false)]
        public string Layout
        {
            get => _layout;
            set
            {
                if (SetValue(ref _layout, value))
                    OnLayoutChanged();
            }
        }

        public ComponentTemplateViewModel(ComponentTemplateListViewModel parent, ComponentTemplateType type, string name, string layout)
        {
            Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            Type = type;

            _name = name;
            _layout = layout;
        }
        /// <summary>
        /// A null new parent means the item left the list, so its window is closed. Each
        /// initialized list on either side of the move is saved.
        /// </summary>
        protected override void OnParentChanged(TreeRelationObjectBase oldValue, TreeRelationObjectBase newValue)
        {
            if (newValue == null)
                Dispose();

            if (oldValue is ComponentTemplateListViewModel oldList && oldList.Initialized)
                oldList.Save();
            if (newValue is ComponentTemplateListViewModel newList && newList.Initialized)
                newList.Save();
        }

        private void OnNameChanged()
        {
            _window?.OnNameChanged();
            Parent?.OnComponentChanged(this);
        }
        private void OnLayoutChanged()
		{
            Parent?.OnComponentChanged(this);
		}

        /// <summary>
        /// Rebinds an existing control to the parent's current data source and does nothing without
        /// a control. For a pivot, the layout string is read before the data source is assigned and
        /// reapplied afterwards if not empty.
        /// </summary>
        public void OnDataSourceChanged()
        {
            if (_control == null)
                return;

            var ds = Parent?.DataSource;
            switch (_control)
            {
                case IChartControlOld c:
                    c.DataSource = ds;
                    break;
                case IPivotControl p:
                    var l = Layout;

                    p.DataSource = ds;

                    if (!string.IsNullOrEmpty(l))
                        StreamHelper.RestoreFromString(p.RestoreLayoutFromStream, l);
                    break;
            }
        }

        /// <summary>
        /// Builds the control up front so the controller can drop the template when creation fails.
        /// </summary>
        public bool Prepare(object dataSource)
        {
            _control = CreateControl(dataSource);
            return _control != null;
        }
        /// <summary>
        /// Does nothing while this template's window is still open. A tracked window that is no
        /// longer open leaves a stale control, which is discarded and rebuilt. Without a data
        /// source no window is shown; otherwise the control from Prepare is reused, or a new one is
        /// created.
        /// </summary>
        public async void ShowWindow()
		{
            if (_window != null)
			{
                var w = UIManager.FindWindowByContext(_window);
                if (w != null && w.IsOpen)
                    return;

                _control = null;
            }

            var ds = Parent?.DataSource;
            if (ds == null)
                return;

            if (_control == null)
            {
                _control = CreateControl(ds);
                if (_control == null)
                    return;
            }

            _window = new WindowModel(this, _control);

            // Completes when the window closes. Both references are then cleared so the next call
            // builds a fresh control.
            await UIManager.ShowWindowAsync(_window, new UIWindowOptions { ModelessMode = true, Topmost = true });

            _window = null;
            _control = null;
		}

        /// <summary>
        /// A chart with a stored layout restores it and then assigns the data source again. Without
        /// a layout the chart wizard runs, and cancelling it yields null. Otherwise the resulting
        /// layout is stored, which also notifies the parent. A pivot never runs a wizard and only
        /// restores a stored layout.
        /// </summary>
        private object CreateControl(object dataSource)
		{
            if (dataSource == null)
                return null;

            if (Type == ComponentTemplateType.Chart)
			{
                var c = (IChartControlOld)Parent.Platform.ControlFactory.CreateChartControl();
                if (c == null)
                    return null;

                c.DataSource = dataSource;

                if (!string.IsNullOrEmpty(Layout))
                {
                    StreamHelper.RestoreFromString(c.RestoreLayoutFromStream, Layout);
                    c.DataSource = dataSource;
                }
                else
                {
                    if (!c.ShowWizard())
                        return null;

                    Layout = StreamHelper.SaveToString(c.SaveLayoutToStream);
                }

                return c;
            }
            else
            {
                var p = Parent.Platform.ControlFactory.CreatePivotControl();
                if (p == null)
                    return null;

                p.DataSource = dataSource;
                if (!string.IsNullOrEmpty(Layout))
                    StreamHelper.RestoreFromString(p.RestoreLayoutFromStream, Layout);

                return p;
            }
        }
        /// <summary>
        /// Called from the window model when its view is destroyed. It writes the control's
        /// serialized layout into Layout, which notifies the parent when the value differs.
        /// Exceptions during saving are swallowed, leaving Layout as it was.
        /// </summary>
        private void SaveLayout(object control)
		{
            try
            {
                switch (control)
                {
                    case IChartControlOld c:
                        Layout = StreamHelper.SaveToString(c.SaveLayoutToStream);
                        break;
                    case IPivotControl p:
                        Layout = StreamHelper.SaveToString(p.SaveLayoutToStream);
                        break;
                    default:
                        Layout = Layout;
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Closes the window if one is tracked, ignoring errors, and always forgets it. The control
        /// reference is left untouched.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_window != null)
                {
                    var w = UIManager.FindWindowByContext(_window);
                    w?.Close();
                }
            }
            catch { }
            finally
            {
                _window = null;
            }
        }

        /// <summary>
        /// Window content holding the control. When its view is destroyed it hands the control back
        /// to the owner for layout saving, and its ToString shows the owner's name.
        /// </summary>
        [UIViewEvents(OnViewDestroyed = nameof(OnViewDestroyed))]
        [UIWindow(UIWindowType.Modal)]
        private class WindowModel : BindableObjectBase
        {
            private ComponentTemplateViewModel Owner { get; }

            [UILayout(213, RowSizeMode = SizeMode.FillParent)]
            [UILabel(false)]
            [UIControl]
            public object Control { get; }

            public WindowModel(ComponentTemplateViewModel owner, object control)
            {
                Owner = owner;
                Control = control;
            }

            public void OnViewDestroyed()
            {
                Owner.SaveLayout(Control);
            }
            /// <summary>
            /// Raises a general change notification after the owner is renamed, since ToString
            /// returns the owner's name.
            /// </summary>
            internal void OnNameChanged()
            {
                CallPropertyChanged("");
            }

            public override string ToString()
            {
                return Owner.Name;
            }
        }
    }
}
