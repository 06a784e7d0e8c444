/*
 * Handles commands for the designer's template list: adding chart or pivot templates, removing the
 * focused one and opening its window. It works on the injected ComponentTemplateListViewModel.
 * Each Can* method gates its command, and a new template is kept only when its control could be
 * prepared.
 */
using System;
using System.Linq;
using FenraNix.Reports.UI.Designer.ViewModels;
using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace FenraNix.Reports.UI.Designer.Controllers
{
    [UIDisplay(typeof(Resources.Names))]
	internal class ComponentTemplateListController
	{
        [UIInject]
		public ComponentTemplateListViewModel Model { get; set; }

		#region Add

		/// <summary>
		/// Offers a menu with chart and pivot entries. Each entry closes the current view, then
		/// names the template after the count of that type plus one, so two existing charts give
		/// Chart 3.
		/// </summary>
		[UICommand("Templates", UICommandSection.Top)]
		[UIIcon(typeof(UIPlatformIcons), nameof(UIPlatformIcons.Add), "Green")]
		public IUICommandResult Add()
        {
            return new UIMenu
            {
                { null, "Chart", () => UICommand
                    .Close()
                    .Then(() =>
                    {
                        var name = "Chart " + (Model.Templates.Count(x => x.Type == ComponentTemplateType.Chart) + 1);
                        var item = new ComponentTemplateViewModel(Model, ComponentTemplateType.Chart, name, null);
                        Add(item);
                    })
                },
                { null, "Pivot", () => UICommand
                    .Close()
                    .Then(() =>
                    {
                        var name = "Pivot " + (Model.Templates.Count(x => x.Type == ComponentTemplateType.Pivot) + 1);
                        var item = new ComponentTemplateViewModel(Model, ComponentTemplateType.Pivot, name, null);
                        Add(item);
                    })
                }
            };
        }
        public bool CanAdd()
        {
            return Model.DataSource != null;
        }
		#endregion

		#region Remove

		[UICommand("Templates", UICommandSection.Bottom)]
		[UIIcon(typeof(UIPlatformIcons), nameof(UIPlatformIcons.Remove), "Red")]
		public void Remove()
        {
            Model.Templates.Remove(Model.TemplatesFocusedItem);
        }
        /// <summary>
        /// With nothing focused the command is unavailable. Otherwise removal asks for
        /// confirmation, with wording that differs for pivots and other templates.
        /// </summary>
        public IUICommandStatus CanRemove()
		{
			if (Model.TemplatesFocusedItem == null)
				return UICommandStatus.Unavailable;

			return UICommandStatus.CreatePrompt("Czy na pewno usunąć wybrany " + (Model.TemplatesFocusedItem.Type == ComponentTemplateType.Pivot ? "pivot" : "wykres") + "?");
		}

		#endregion

		#region Select

		/// <summary>
		/// Closes the current view and then opens the focused template's window. CanSelect ensures
		/// an item is focused.
		/// </summary>
		[UICommand(UICommandSection.Default)]
		public IUICommandResult Select()
		{
			return UICommand
				.Close()
				.Then(Model.TemplatesFocusedItem.ShowWindow);
		}
		public bool CanSelect()
		{
			return Model.TemplatesFocusedItem != null;
		}

		#endregion

		/// <summary>
		/// Prepare builds the control for the current data source. When that fails (no data source,
		/// no control from the factory, or a cancelled chart wizard), the item is disposed and
		/// never added. Otherwise it is added to the list before its window is shown.
		/// </summary>
		void Add(ComponentTemplateViewModel item)
		{
			if (!item.Prepare(Model.DataSource))
			{
				item.Dispose();
				return;
			}

			Model.Templates.Add(item);
			item.ShowWindow();
		}
    }
}
