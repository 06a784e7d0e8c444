/*
 * Lists the shapes of the active layer of a ShapeViewerVM as a grid of ShapeInfoRow items and
 * keeps it matching the viewer. The constructor attaches one handler to the workspace's add,
 * remove, change, mode and active-layer events and to the viewer's ShapeSelected, and each event
 * rebuilds all rows. Focusing a row with a different shape id selects that shape on the canvas
 * through the parent, and the toolbar commands pass drawing and removal to the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Allaren.Sketchbook.Enums;
using Allaren.Sketchbook.Logic;
using Allaren.Sketchbook.Models;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;
using FenraNix.UI.Threading;
using Allaren.Sketchbook.ResourceClasses;

namespace Allaren.Sketchbook.UI.ViewModels
{
    [UIWindow(UIWindowType.Designer)]
    public class ShapesInfoVM : WorkspaceView
    {
        /// <summary>
        /// Backing field for Focused, compared by shape id rather than by row object.
        /// </summary>
        private ShapeInfoRow _focused;
        
        private bool CanEditInternal { get; set; }
        public event EventHandler RowEnter;

        [Browsable(false)]
        [DisplayName("Wybierz")]
        public void OnRowEnter()
        {
            // Returns when the list is empty or no row is focused; otherwise raises RowEnter with
            // the focused row.
            if (Items?.Count < 1) return;
            if (Focused == null) return;

            var e = new ShapeInfoRowEventArgs {Row = Focused};
            RowEnter?.Invoke(this, e);
        }

        /// <summary>
        /// Without a parent this is a new empty list; with one it is the active layer's shape list,
        /// which is null when the workspace or active layer is missing.
        /// </summary>
        public List<ShapeInfo> Info => Parent == null ? new List<ShapeInfo>() : Parent.Workspace?.ActiveLayer?.Shapes;
        public ShapeViewerVM Parent { get; }

        public override Workspace Workspace
        {
            // Not stored; read through Parent each time.
            get { return Parent?.Workspace; }
        }

        public bool CanEdit { get; private set; }

        public ShapeInfoRow Focused
        {
            get => _focused;
            set
            {
                // Only a change of shape id calls Parent.SetActiveObject; a new row with the same
                // id, as each Refresh sets, just replaces the stored row without re-sending
                // selection to the canvas.
                if (_focused?.Info?.Model?.Id != value?.Info?.Model?.Id)
                {
                    _focused = value;
                    if (_focused?.Info?.Model != null)
                    {
                        Parent.SetActiveObject(_focused.Info.Model.Id);
                    }
                }
                _focused = value;
            }
        }

        [UIGroup] //przyciski dostępne w grupie
        [UICommandSection(UICommandSection.Toolbar)]
        public string Tools => Names.Section_Name_Tools;       

        protected override bool ShowDefaultButtons { get; set; } = true;

        [UIList(ViewType = UIListViewType.Grid, ShowMenu = false, FocusedItemProperty = nameof(Focused),
            EditableProperty = nameof(CanEdit), EnterCommand = nameof(OnRowEnter))]
        public IList<ShapeInfoRow> Items { get; private set; } = new List<ShapeInfoRow>();

        internal ShapeInfoRow GetItem(string itemId)
        {   
            // Returns null when no row has that shape id.
            return Items?.FirstOrDefault(x => x?.Info?.Model?.Id == itemId);
        }

        public void SetEditable(bool canEdit)
        {
            CanEdit = canEdit;
        }

        public void Refresh(List<ShapeInfo> info, bool withDialogRefresh = true)
        {
            if (Items == null)
                Items = new List<ShapeInfoRow>();

            // Rows are rebuilt from scratch on every call.
            Items.Clear();

            // A null list leaves the grid empty and returns early, so Focused, CanEdit and the
            // notifications stay as they were.
            if (info == null)
                return;

            foreach (var e in info)
            {
                Items.Add(new ShapeInfoRow(e));
            }

            
            
            // Focus follows the workspace's active shape by id; a shape on another layer has no
            // row here, so Focused becomes null.
            if (Parent?.Workspace?.ActiveShape == null)
            {
                //brak zaznaczonego obiektu
                Focused = null;
            }
            else
            {
                var foundItem = Items?.FirstOrDefault(x => x.Info.Model.Id.Equals(Parent.Workspace.ActiveShape.Model.Id));
                Focused = foundItem;
            }
            // Rows are editable only in Design mode.
            CanEdit = Workspace?.Model?.Mode == eSketchMode.Design;
            
            // With false the rows are rebuilt without notifying the view.
            if (withDialogRefresh)
            {
                CallPropertyChanged(nameof(Items));
                CallPropertyChanged(nameof(Focused));
            }
        }

        public void ViewChanged(object sender, EventArgs e)
        {
            // One handler for every subscribed event; the event arguments are ignored.
            Refresh(Info);
        }



        [UICommand(117)]
        [UIGroup(nameof(Tools))]
        [UIIcon("DrawSquare")]
        [DisplayName("Dodaj kwadrat")]
        public void SetRectangle()
        {
            // Adds at 0.5, 0.5, which the parent divides by the scale factors.
            Parent.AddShape(eShapeType.Rectangle, 0.5, 0.5);
        }

        public IUICommandStatus CanSetRectangle()
        {
            return GetStatus();
        }


        [UICommand(129)]
        [UIGroup(nameof(Tools))]
        [UIIcon("DrawCircle")]
        [DisplayName("Dodaj okrąg")]
        public void SetCircle()
        {
            Parent.AddShape(eShapeType.Circle, 0.5, 0.5);
        }

        public IUICommandStatus CanSetCircle()
        {
            return GetStatus();
        }


        [UICommand(141)]
        [UIGroup(nameof(Tools))]
        [UIIcon("Minus")]
        [DisplayName("Usuń kształt")]
        public void RemoveSelected()
        {
            // Needs a focused row, but the parent removes whatever is selected on the canvas.
            if (Focused == null) return;
            Parent.RemoveSelected();
        }

        public IUICommandStatus CanRemoveSelected()
        {
            return GetStatus();
        }

        public override string ToString()
        {
            return "Kształty";
        }

        public ShapesInfoVM(ShapeViewerVM parent, bool showDefaultButtons = true)
        {
            ShowDefaultButtons = showDefaultButtons;
            //eventsy tej klasy
            parent.Workspace.ShapeAdded += ViewChanged;
            parent.ShapeSelected += ViewChanged;
            parent.Workspace.ActiveLayerSet += ViewChanged;
            parent.Workspace.ShapeRemoved += ViewChanged;
            parent.Workspace.ShapeChanged += ViewChanged;
            parent.Workspace.ModeChanged += ViewChanged;
            Parent = parent;
            // Fills the rows once at creation; later updates come only through the subscribed
            // events.
            Refresh(Info, true);
        }
    }
}
