/*
 * Hosts a DevExpress recent item control behind IRecentViewControl. The constructor registers the
 * control with DevFormsStyleController, docks it to fill its parent, and installs new stack panels
 * as the main and default content panels. Factory methods return wrappers around new DevExpress
 * items of each kind. When the control is created, it selects the first main-panel item if that
 * item is a tab.
 */
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using FenraNix.UI.Controls.Ribbons;

// ReSharper disable once CheckNamespace
namespace FenraNix.UI.DevForms.Controls.Ribbons
{
    internal class DvRecentViewControl : RecentItemControl, IRecentViewControl
    {
        private IRecentViewPanel _mainPanel;
        private IRecentViewPanel _defaultContentPanel;

        /// <summary>
        /// Each panel wrapper is made on first read and reused after that; it wraps whichever panel
        /// was set at that moment.
        /// </summary>
        IRecentViewPanel IRecentViewControl.MainPanel => _mainPanel ?? (_mainPanel = new DvRecentViewPanel(MainPanel));
        IRecentViewPanel IRecentViewControl.DefaultContentPanel => _defaultContentPanel ?? (_defaultContentPanel = new DvRecentViewPanel(DefaultContentPanel));
        /// <summary>
        /// Showing the content panel is mapped onto the base control's splitter visibility.
        /// </summary>
        public bool ShowContentPanel { get => ShowSplitter; set => ShowSplitter = value; }

        public DvRecentViewControl()
        {
            DevFormsStyleController.Register(this);

            Dock = DockStyle.Fill;
            MainPanel = new RecentStackPanel();
            DefaultContentPanel = new RecentStackPanel();
        }

        public IRecentViewTabItem CreateTabItem()
        {
            return new DvRecentViewTabItem(new RecentTabItem());
        }
        public IRecentViewLabelItem CreateLabelItem()
        {
            // Not selectable until a click handler subscribes.
            return new DvRecentViewLabelItem(new RecentLabelItem { AllowSelect = DevExpress.Utils.DefaultBoolean.Default });
        }
        public IRecentViewButtonItem CreateButtonItem()
        {
            return new DvRecentViewButtonItem(new RecentButtonItem());
        }
        public IRecentViewItemSeparator CreateSeparator()
        {
            return new DvRecentViewItemSeparator(new RecentSeparatorItem());
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            
            // Only index 0 is checked, so a tab that follows a label or button is not selected
            // automatically.
            if (MainPanel.Items.Count > 0 && MainPanel.Items[0] is RecentTabItem ti)
                SelectedTab = ti;
        }

        #region IRecentView

        /// <summary>
        /// Explicit interface members forward Title and Tag to the control's own properties.
        /// </summary>
        string IRecentViewControl.Title
        {
            get => Title;
            set => Title = value;
        }
        object IRecentViewControl.Tag
        {
            get => Tag;
            set => Tag = value;
        }

        #endregion
    }
}
