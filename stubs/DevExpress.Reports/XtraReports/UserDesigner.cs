// Plain stand-in for the DevExpress v19.2 XtraReports end-user designer (not served): a plain
// WinForms window with the report's bands and controls in a tree, a property grid, and Open / Save /
// Save As commands routed through the command handlers the host adds. No design surface is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
    /// <summary>Commands of the designer.</summary>
    public enum ReportCommand { OpenFile, SaveFile, SaveFileAs, VerbReportWizard, VerbEditBands, VariablesItem, ScriptsItem }

    /// <summary>Whether a command is offered.</summary>
    public enum CommandVisibility { None, All }

    /// <summary>Save state of the report in a design panel.</summary>
    public enum ReportState { None, Opened, Changed, Saved }

    /// <summary>Dock panels of the designer.</summary>
    public enum DesignDockPanelType { FieldList, PropertyGrid, ErrorList, GroupAndSort }

    /// <summary>Takes over designer commands.</summary>
    public interface ICommandHandler
    {
        bool CanHandleCommand(ReportCommand command, ref bool useNextHandler);
        void HandleCommand(ReportCommand command, object[] args);
    }

    /// <summary>A dock panel of the designer: its order among the panels.</summary>
    public class DesignDockPanel
    {
        internal DesignDockPanel(DesignDockPanelType type) { PanelType = type; }
        internal DesignDockPanelType PanelType { get; }
        internal bool Shown { get; set; } = true;
        public int Index { get; set; }
        /// <summary>
        /// Setting Visibility changes nothing on screen in this stub, unlike the DevExpress
        /// designer, where it docks, hides or auto-hides the panel.
        /// </summary>
        public DevExpress.XtraBars.Docking.DockVisibility Visibility { get; set; }
    }

    public class FieldListDockPanel : DesignDockPanel { internal FieldListDockPanel() : base(DesignDockPanelType.FieldList) { } }
    public class PropertyGridDockPanel : DesignDockPanel { internal PropertyGridDockPanel() : base(DesignDockPanelType.PropertyGrid) { } }
    public class ErrorListDockPanel : DesignDockPanel { internal ErrorListDockPanel() : base(DesignDockPanelType.ErrorList) { } }
    public class GroupAndSortDockPanel : DesignDockPanel { internal GroupAndSortDockPanel() : base(DesignDockPanelType.GroupAndSort) { } }

    /// <summary>The dock panels of a designer window.</summary>
    public class XRDesignDockManager
    {
        internal XRDesignDockManager()
        {
            Panels = new DesignDockPanel[] { new FieldListDockPanel { Index = 0 }, new PropertyGridDockPanel { Index = 1 }, new ErrorListDockPanel { Index = 2 }, new GroupAndSortDockPanel { Index = 3 } };
        }

        public DesignDockPanel[] Panels { get; }
    }

    /// <summary>Arguments of <see cref="XRDesignMdiController.DesignPanelLoaded"/>: the loaded panel's services.</summary>
    public class DesignerLoadedEventArgs : EventArgs
    {
        internal DesignerLoadedEventArgs(IServiceProvider host) { DesignerHost = host; }
        public IServiceProvider DesignerHost { get; }
    }

    public delegate void DesignerLoadedEventHandler(object sender, DesignerLoadedEventArgs e);

    /// <summary>Raises the designer's panel events.</summary>
    public class XRDesignMdiController
    {
        public event DesignerLoadedEventHandler DesignPanelLoaded;

        internal void OnDesignPanelLoaded(XRDesignPanel panel)
            => DesignPanelLoaded?.Invoke(this, new DesignerLoadedEventArgs(new PanelServices(panel)));

        private sealed class PanelServices : IServiceProvider
        {
            private readonly XRDesignPanel m_panel;
            public PanelServices(XRDesignPanel panel) { m_panel = panel; }
            /// <summary>
            /// Only the panel itself comes back, and only for a type it is an instance of; every
            /// other service type gives null, unlike the DevExpress designer host, which also
            /// serves design-time services such as IDesignerHost.
            /// </summary>
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(m_panel) ? m_panel : null;
        }
    }

    /// <summary>The panel that holds the report being designed and runs its commands.</summary>
    public class XRDesignPanel : Panel
    {
        private readonly List<ICommandHandler> m_handlers = new List<ICommandHandler>();
        private readonly Dictionary<ReportCommand, CommandVisibility> m_visibility = new Dictionary<ReportCommand, CommandVisibility>();
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Left, Width = 280, HideSelection = false };
        private readonly PropertyGrid m_grid = new PropertyGrid { Dock = DockStyle.Fill };

        public XRDesignPanel()
        {
            Controls.Add(m_grid);
            Controls.Add(m_tree);
            m_tree.AfterSelect += (s, e) => m_grid.SelectedObject = e.Node?.Tag;
            m_grid.PropertyValueChanged += (s, e) => ReportState = ReportState.Changed;
        }

        public XtraReport Report { get; private set; }
        public ReportState ReportState { get; set; }
        internal string FileName { get; set; }
        internal event EventHandler CommandVisibilityChanged;

        internal void OpenReport(XtraReport report)
        {
            Report = report;
            ReportState = ReportState.Opened;
            m_tree.Nodes.Clear();
            var root = new TreeNode(report.Name ?? "Report") { Tag = report };
            foreach (var band in report.Bands)
                root.Nodes.Add(Node(band));
            m_tree.Nodes.Add(root);
            root.ExpandAll();
            m_tree.SelectedNode = root;
        }

        private static TreeNode Node(XRControl c)
        {
            var node = new TreeNode(c.Name ?? c.GetType().Name) { Tag = c };
            IEnumerable<XRControl> children = c is XRTable t ? t.Rows : c is XRTableRow r ? r.Cells.Cast<XRControl>() : c.Controls;
            foreach (var child in children)
                node.Nodes.Add(Node(child));
            return node;
        }

        public void AddCommandHandler(ICommandHandler handler) => m_handlers.Insert(0, handler ?? throw new ArgumentNullException(nameof(handler)));

        public void SetCommandVisibility(ReportCommand command, CommandVisibility visibility)
        {
            m_visibility[command] = visibility;
            CommandVisibilityChanged?.Invoke(this, EventArgs.Empty);
        }

        internal CommandVisibility GetCommandVisibility(ReportCommand command)
            => m_visibility.TryGetValue(command, out var v) ? v : CommandVisibility.All;

        /// <summary>Runs a command: the last added handler that claims it, otherwise the panel's own action.</summary>
        internal void ExecCommand(ReportCommand command)
        {
            foreach (var handler in m_handlers)
            {
                bool useNext = true;
                bool can = handler.CanHandleCommand(command, ref useNext);
                if (can)
                {
                    handler.HandleCommand(command, new object[0]);
                    return;
                }
                if (!useNext)
                    return;
            }
            switch (command)
            {
                case ReportCommand.SaveFile when FileName != null:
                    Report.SaveLayoutToXml(FileName);
                    ReportState = ReportState.Saved;
                    break;
                case ReportCommand.SaveFile:
                case ReportCommand.SaveFileAs:
                    SaveReportAs();
                    break;
                case ReportCommand.OpenFile:
                    using (var dlg = new OpenFileDialog { Filter = "Report layout (*.repx)|*.repx|All files (*.*)|*.*" })
                    {
                        if (dlg.ShowDialog(this) != DialogResult.OK)
                            return;
                        var report = new XtraReport();
                        report.LoadLayout(dlg.FileName);
                        report.DataSource = Report?.DataSource;
                        FileName = dlg.FileName;
                        OpenReport(report);
                    }
                    break;
            }
        }

        /// <summary>Asks for a file and saves the report layout to it.</summary>
        public void SaveReportAs()
        {
            using (var dlg = new SaveFileDialog { Filter = "Report layout (*.repx)|*.repx|All files (*.*)|*.*", FileName = FileName })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                Report.SaveLayoutToXml(dlg.FileName);
                FileName = dlg.FileName;
                ReportState = ReportState.Saved;
            }
        }
    }

    /// <summary>The designer window.</summary>
    public class XRDesignForm : Form
    {
        private readonly Dictionary<DesignDockPanelType, bool> m_windows = new Dictionary<DesignDockPanelType, bool>();
        private readonly MenuStrip m_menu = new MenuStrip();

        public XRDesignForm()
        {
            Text = "Report Designer";
            Width = 1000;
            Height = 700;
            StartPosition = FormStartPosition.CenterScreen;
            ActiveDesignPanel = new XRDesignPanel { Dock = DockStyle.Fill };
            Controls.Add(ActiveDesignPanel);
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;
            ActiveDesignPanel.CommandVisibilityChanged += (s, e) => BuildMenu();
            BuildMenu();
        }

        public XRDesignDockManager DesignDockManager { get; } = new XRDesignDockManager();
        public XRDesignMdiController DesignMdiController { get; } = new XRDesignMdiController();
        public XRDesignPanel ActiveDesignPanel { get; }

        /// <summary>
        /// This only stores a flag because this stub draws no dock panels, unlike the DevExpress
        /// designer, which shows or hides the named panel.
        /// </summary>
        public void SetWindowVisibility(DesignDockPanelType panel, bool visible)
        {
            m_windows[panel] = visible;
            foreach (var p in DesignDockManager.Panels.Where(p => p.PanelType == panel))
                p.Shown = visible;
        }

        /// <summary>Opens the report in the design panel, then raises DesignPanelLoaded.</summary>
        public void OpenReport(XtraReport report)
        {
            ActiveDesignPanel.OpenReport(report ?? throw new ArgumentNullException(nameof(report)));
            DesignMdiController.OnDesignPanelLoaded(ActiveDesignPanel);
        }

        private void BuildMenu()
        {
            m_menu.Items.Clear();
            var file = new ToolStripMenuItem("File");
            void Add(string text, ReportCommand command, Keys keys)
            {
                if (ActiveDesignPanel.GetCommandVisibility(command) == CommandVisibility.None)
                    return;
                file.DropDownItems.Add(new ToolStripMenuItem(text, null, (s, e) => ActiveDesignPanel.ExecCommand(command)) { ShortcutKeys = keys });
            }
            Add("Open...", ReportCommand.OpenFile, Keys.Control | Keys.O);
            Add("Save", ReportCommand.SaveFile, Keys.Control | Keys.S);
            Add("Save As...", ReportCommand.SaveFileAs, Keys.None);
            m_menu.Items.Add(file);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (ActiveDesignPanel.ReportState == ReportState.Changed && ActiveDesignPanel.Report != null)
            {
                var answer = MessageBox.Show(this, "Save changes to the report?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Cancel)
                    e.Cancel = true;
                else if (answer == DialogResult.Yes)
                    ActiveDesignPanel.ExecCommand(ReportCommand.SaveFile);
            }
            base.OnFormClosing(e);
        }
    }
}
