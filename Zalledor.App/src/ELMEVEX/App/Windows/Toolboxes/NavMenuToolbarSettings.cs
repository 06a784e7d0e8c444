/*
 * Builds the settings dialog model with one entry per window the toolbar lists. Each entry carries
 * its provider group caption, its custom or definition caption, and whether it is absent from the
 * toolbar's current hidden list. Entries are sorted by group name, then by name.
 * RestoreDefaultSettings marks every entry visible and sets ResetToDefaultState, which
 * NavMenuToolbar.ShowSettings reads after the dialog is accepted to start from an empty layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Zalledor;
using FenraNix.UI.Annotations;
using ELMEVEX.App.Windows.Toolboxes;
using ELMEVEX.ComponentModel;
using ELMEVEX.Data;

namespace ELMEVEX.App.Windows.Toolboxes
{
  [UIController]
  class NavMenuToolbarSettings : FenraNix.UI.Components.TreeRelationModelBase
  {
    private ChildCollection<NavMenuToolbarSettingsEntry> _items;

    [Browsable(false)]
    public bool ResetToDefaultState { get; private set; }

    [UIGroup("Tabs/Items")]
    [UIList(ReadOnly = true, ViewType = UIListViewType.Detail, ShowMenu = false, ShowFind = true)]
    public IList<NavMenuToolbarSettingsEntry> Items => GetOrCreateChildCollection(ref _items);

    public NavMenuToolbarSettings(NavMenuToolbar navMenuToolbar)
    {
      AllarenGuard.ArgumentNotNull(navMenuToolbar, nameof(navMenuToolbar));

      var stateModel = navMenuToolbar.CreateStateModel();

      var windows = navMenuToolbar.GetWindows();
      var groups = navMenuToolbar.GetGroups().ToDictionary(x => x.Id);
      var items = new List<NavMenuToolbarSettingsEntry>();
      foreach (var windowModel in windows)
      {
        // A group id that matches no provider group gives a null group name. Only a null custom
        // caption falls back to the definition caption; an empty one is kept.
        var group = groups.TryGetValueDefault(windowModel.Definition.GroupId);
        var item = new NavMenuToolbarSettingsEntry(
          windowModel.Id,
          group?.Caption, 
          windowModel.CustomCaption ?? windowModel.Definition.Caption, 
          !stateModel.IgnoredWindows.Contains(windowModel.Id));
        items.Add(item);
      }

      Items.AddRange(items
        .OrderBy(x => x.GroupName)
        .ThenBy(x => x.Name)
      );
    }

    public void RestoreDefaultSettings()
    {
      foreach (var item in Items)
        item.Visible = true;

      ResetToDefaultState = true;
    }

    public override string ToString()
    {
      return "Settings";
    }
  }
}
