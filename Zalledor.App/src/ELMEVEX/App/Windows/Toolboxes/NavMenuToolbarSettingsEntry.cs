/*
 * One row of the settings list: a window's Id, group name and caption are fixed at construction,
 * and only Visible can change.
 */
using System;
using System.ComponentModel;
using Zalledor;
using FenraNix.UI.Annotations;
using ELMEVEX.App.Windows.Toolboxes;
using ELMEVEX.ComponentModel;

namespace ELMEVEX.App.Windows.Toolboxes
{
  class NavMenuToolbarSettingsEntry : FenraNix.UI.Components.TreeRelationObjectBase
  {
    private bool _visible;

    [Browsable(false)]
    public Guid Id { get; }

    [UIListColumn(15, Order = 0, SizeMode = UIListColumnSizeMode.Fixed, Size = 100)]
    public bool Visible
    {
      get { return _visible; }
      // Edits go through the base SetValue with the property name, while the constructor writes
      // the field directly.
      set { SetValue(nameof(Visible), ref _visible, value); }
    }

    [UIListColumn(22, Order = 1, SizeMode = UIListColumnSizeMode.Fill, Size = 1)]
    public string GroupName { get; }
    [UIListColumn(25, Order = 2, SizeMode = UIListColumnSizeMode.Fill, Size = 2)]
    public string Name { get; }

    public NavMenuToolbarSettingsEntry(Guid id, string groupName, string name, bool visible)
    {
      Id = id;
      GroupName = groupName;
      Name = name;
      _visible = visible;
    }
  }
}
