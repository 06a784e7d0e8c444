/*
 * Adapts a DevExpress backstage tab item to IBackstageViewTabItem. The constructor makes sure the
 * tab has a content control, creating a BackstageViewClientControl when none is set. It then
 * subscribes to that control's Load event and re-raises it as ContentLoaded, with the wrapper as
 * sender. Controls exposes the content control's child controls as a list of object, built by
 * CollectionHelper with casts between Control and object.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;
using FenraNix.Utils;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvBackstageViewTabItem : DvBackstageViewItem, IBackstageViewTabItem
    {
        private IList<object> _controls;
        private object _controlsSource;

        public new BackstageViewTabItem RealItem => (BackstageViewTabItem)base.RealItem;
        public IList<object> Controls
        {
            get
            {
                var realControlsSource = RealItem.ContentControl?.Controls;
                // The list is cached and rebuilt only when the content control's Controls
                // collection is a different object from the one last wrapped. It also becomes null
                // when there is no content control.
                if (_controls == null || _controlsSource != realControlsSource)
                {
                    if (realControlsSource == null)
                    {
                        _controlsSource = null;
                        _controls = null;
                    }
                    else
                    {
                        _controlsSource = RealItem.ContentControl.Controls;
                        _controls = CollectionHelper.ToTransformProxyListFormCollection<System.Windows.Forms.Control, object>(RealItem.ContentControl.Controls, x => x, x => (System.Windows.Forms.Control)x, x => (System.Windows.Forms.Control)x);
                    }
                }

                return _controls;
            }
        }

        public event EventHandler ContentLoaded;

        public DvBackstageViewTabItem(BackstageViewTabItem realItem) : base(realItem)
        {
            // Creating a content control here gives Controls and the Load subscription below a
            // control to work with.
            if (realItem.ContentControl == null) 
                realItem.ContentControl = new BackstageViewClientControl();

            realItem.ContentControl.Load += ContentControl_Load;
        }

        private void ContentControl_Load(object sender, EventArgs e)
        {
            ContentLoaded?.Invoke(this, e);
        }
    }
}
