/*
 * Shows the desktop's window identities as a navigation bar of groups and clickable items, and
 * keeps its layout. A NavModel snapshot sits at the centre. CreateStateModel reads groups, their
 * expansion, item window ids and the hidden list off the control. LoadStateModel rebuilds the
 * control from such a snapshot, placing saved entries first and then appending every other listed
 * window under its definition group. Saving, restoring, resetting, the settings dialog and each
 * change to the desktop's window collection all go through this pair.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Zalledor;
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.DevForms.Controls.Navigations;
using FenraNix.UI.Drawing;
using ELMEVEX.ComponentModel;
using ELMEVEX.Data;
using ELMEVEX.Drawing;
using ELMEVEX.Reflection;
using Zalledor.UI;

namespace ELMEVEX.App.Windows.Toolboxes
{
  class NavMenuToolbar : Panel, IAppWindowWithSettings, IAppWindowWithState
  {
    #region IAppWindowWithState

    /// <summary>
    /// Returns true unconditionally; no comparison with a saved snapshot is made.
    /// </summary>
    public bool StateChanged
    {
      get { return true; }
    }

    /// <summary>
    /// Rebuilding from a snapshot of the current control keeps the user's order, expansion and
    /// hidden list, adds windows that appeared since and drops ones that are gone.
    /// </summary>
    private void Reload()
    {
      var model = CreateStateModel();
      LoadStateModel(model);
    }

    public void SaveState(Stream stream)
    {
      ModelManager<NavModel>.ToStream(CreateStateModel(), stream);
    }
    public void RestoreState(Stream stream)
    {
      LoadStateModel(ModelManager<NavModel>.FromStream(stream));
    }
    /// <summary>
    /// The null model becomes an empty one, so every listed window is laid out by its definition
    /// group and none is hidden.
    /// </summary>
    public void ResetState()
    {
      LoadStateModel(null);
    }

    #endregion
    #region IAppWindowWithSettings

    public void ShowSettings()
    {
      var settingsModel = new NavMenuToolbarSettings(this);
      var dynamicWindow = AllarenUIManager.CreateDynamicWindow(settingsModel);
      // Nothing changes unless the dialog is accepted. With reset chosen the layout starts from an
      // empty model; otherwise the current layout is kept and only its hidden list is replaced by
      // the ids of unchecked entries.
      if (dynamicWindow.ShowDialog() == true && dynamicWindow.AcceptedModel != null)
      {
        var stateModel = settingsModel.ResetToDefaultState ? new NavModel() : CreateStateModel();
        stateModel.IgnoredWindows.Clear();
        stateModel.IgnoredWindows.AddRange(settingsModel.Items.Where(x => !x.Visible).Select(x => x.Id));
        LoadStateModel(stateModel);
      }
    }

    #endregion

    public AppDesktopWindow Window { get; set; }
    public INavBarControl Control { get; }
    public Func<AppWindowIdentity, bool> WindowIdentitySelector { get; }

    public NavMenuToolbar(AppDesktopWindow window, Func<AppWindowIdentity, bool> windowIdentitySelector)
    {
      AllarenGuard.ArgumentNotNull(window, nameof(window));

      Window = window;
      WindowIdentitySelector = windowIdentitySelector;

      Control = (INavBarControl)Activator.CreateInstance(typeof(DvNavBarControlWithSearch));
      var navControl = (Control)Control;
      navControl.Dock = DockStyle.Fill;
      Controls.Add(navControl);

      // The rebuild is posted instead of run inline and is skipped until the control has a handle;
      // any exception raised here is swallowed.
      EventHandler windowsCollectionChanged = (s, e) =>
      {
        try
        {
          if (((Control)Control).IsHandleCreated)
            AllarenUIManager.Post(Reload);
        }
        catch
        {
        }
      };
      var windowsProvider = Window.Desktop.WindowsProvider;
      windowsProvider.CollectionChanged += windowsCollectionChanged;
      // The handler is detached both when this panel's handle is destroyed and when the hosting
      // window closes.
      HandleDestroyed += (s, e) => windowsProvider.CollectionChanged -= windowsCollectionChanged;
      Window.Closed += (s, e) => windowsProvider.CollectionChanged -= windowsCollectionChanged;
    }

    #region IO

    /// <summary>
    /// With no selector every identity from the provider is listed; otherwise only those the
    /// selector accepts.
    /// </summary>
    internal IEnumerable<AppWindowIdentity> GetWindows()
    {
      IEnumerable<AppWindowIdentity> windows = Window.Desktop.WindowsProvider.GetIdentities();
      if (WindowIdentitySelector != null)
        windows = windows.Where(WindowIdentitySelector);

      return windows;
    }
    internal IEnumerable<IAppWindowGroup> GetGroups()
    {
      return Window.Desktop.WindowsProvider.GetGroups();
    }

    /// <summary>
    /// Groups not tagged with an IAppWindowGroup are recorded with an empty Id, and items not
    /// tagged with an AppWindowIdentity are left out. The hidden list comes from the control's Tag,
    /// where LoadStateModel stores it.
    /// </summary>
    internal NavModel CreateStateModel()
    {
      var model = new NavModel();

      foreach (var group in Control.Groups)
      {
        var idGroup = GetTag(group) as IAppWindowGroup;

        var navGroup = new NavGroupModel();
        if (idGroup != null)
          navGroup.Id = idGroup.Id;
        navGroup.Expanded = group.Expanded;

        foreach (var item in group.Items)
        {
          var windowId = GetTag(item) as AppWindowIdentity;
          if (windowId != null)
          {
            var navItem = new NavItemModel();
            navItem.WindowId = windowId.Id;

            var customCaption = AllarenDataHelper.FirstNotNullOrEmpty(windowId.CustomCaption, windowId.Definition.Caption);

            navGroup.Items.Add(navItem);
          }
        }

        model.Groups.Add(navGroup);
      }

      var ignoredWindows = ((Control)Control).Tag as IList<Guid>;
      if (ignoredWindows != null)
        model.IgnoredWindows.AddRange(ignoredWindows);

      return model;
    }
    /// <summary>
    /// Each window id leaves the dictionary once it is placed, so a window appears at most once
    /// even if the model lists it twice. ToDictionary throws if two windows or two groups share an
    /// Id.
    /// </summary>
    internal void LoadStateModel(NavModel model)
    {
      if (model == null)
        model = new NavModel();

      var standardIconsUsed = false;
      var windows = GetWindows().ToDictionary(x => x.Id);
      var groups = GetGroups().ToDictionary(x => x.Id);
      // Hidden ids leave the dictionary here, so neither placement pass can show them.
      windows.RemoveRange(model.IgnoredWindows);

      // Groups whose tag is not an IAppWindowGroup are kept, so groups tagged otherwise survive a
      // reload; their items go, as the passes below place every window again.
      Method.Invoke(Control, "BeginUpdate", false);
      try
      {
        for (var i = Control.Groups.Count - 1; i >= 0; i--)
        {
          if (GetTag(Control.Groups[i]) is IAppWindowGroup)
            Control.Groups.RemoveAt(i);
          else
            Control.Groups[i].Items.Clear();
        }

        foreach (var modelGroup in model.Groups)
        {
          // A saved group is restored only if its Id still resolves to a provider group or it has
          // a custom caption. Otherwise it is skipped, and its windows fall through to the append
          // pass below.
          var group = modelGroup.Id != Guid.Empty ? groups.TryGetValueDefault(modelGroup.Id) : null;
          if (group != null || !String.IsNullOrEmpty(modelGroup.CustomCaption))
          {
            var navBarGroup = Control.Groups.FirstOrDefault(x => GetTag(x) == group) ?? Control.CreateGroup();
            navBarGroup.Caption = AllarenDataHelper.FirstNotNullOrEmpty(modelGroup.CustomCaption, group?.Caption);
            navBarGroup.Icon = ImageHelper.GetIconImage(group?.Image, UIIconSize.Default16, IconSizeSerachMode.RoundDown, out standardIconsUsed);
            navBarGroup.Expanded = modelGroup.Expanded;
            SetTag(navBarGroup, group);

            foreach (var modelItem in modelGroup.Items)
            {
              // Windows that are gone, filtered out, hidden or already placed miss this lookup and
              // are skipped.
              var windowId = windows.TryGetValueDefault(modelItem.WindowId);
              if (windowId != null)
              {
                windows.Remove(modelItem.WindowId);

                var navBarItem = Control.CreateItem();
                navBarItem.Caption = AllarenDataHelper.FirstNotNullOrEmpty(modelItem.CustomCaption, windowId.CustomCaption, windowId.Definition.Caption);
                navBarItem.Icon = windowId.Definition.Image.GetIconImage(UIIconSize.Default16, IconSizeSerachMode.RoundDown, out standardIconsUsed);
                SetTag(navBarItem, windowId);
                navBarItem.Click += NavItem_Click;

                navBarGroup.Items.Add(navBarItem);
              }
            }

            Control.Groups.Add(navBarGroup);
          }
        }

        if (windows.Count > 0)
        {
          // Leftover windows are bucketed by their definition group. Known groups come before
          // windows with no known group, then buckets order by group Order, captioned groups
          // before uncaptioned ones, then by caption. For example, leftovers in G1 (Order 2), G0
          // (Order 1) and an unknown group give G0, G1, then the fallback group.
          var windowsWithGroups = windows.Values
            .Select(x => Tuple.Create(x, groups.TryGetValueDefault(x.Definition.GroupId)))
            .GroupBy(x => x.Item2)
            .OrderBy(x => x.Key == null)
            .ThenBy(x => x.Key?.Order)
            .ThenBy(x => x.Key?.Caption == null)
            .ThenBy(x => x.Key?.Caption);

          foreach (var group in windowsWithGroups)
          {
            // A bar group with the same tag is reused, so leftovers join a saved group instead of
            // duplicating it.
            var navBarGroup = Control.Groups.FirstOrDefault(x => GetTag(x) == group.Key);
            if (navBarGroup == null)
            {
              navBarGroup = Control.CreateGroup();
              navBarGroup.Caption = group.Key?.Caption ?? "Pozostałe";
              navBarGroup.Icon = ImageHelper.GetIconImage(group.Key?.Image, UIIconSize.Default16, IconSizeSerachMode.RoundDown, out standardIconsUsed);
              SetTag(navBarGroup, group.Key);

              Control.Groups.Add(navBarGroup);
            }

            foreach (var item in group.OrderBy(x => x.Item1.Definition.Order).ThenBy(x => x.Item1.Definition.Caption))
            {
              var navBarItem = Control.CreateItem();
              navBarItem.Caption = AllarenDataHelper.FirstNotNullOrEmpty(item.Item1.CustomCaption, item.Item1.CustomCaption, item.Item1.Definition.Caption);
              navBarItem.Icon = item.Item1.Definition.Image.GetIconImage(UIIconSize.Default16, IconSizeSerachMode.RoundDown, out standardIconsUsed);
              SetTag(navBarItem, item.Item1);
              navBarItem.Click += NavItem_Click;

              navBarGroup.Items.Add(navBarItem);
            }
          }
        }

        // Remove empty groups
        for (var i = Control.Groups.Count - 1; i >= 0; i--)
        {
          var group = GetTag(Control.Groups[i]) as IAppWindowGroup;
          // Only empty groups tagged with an IAppWindowGroup whose Order is not -1 are removed;
          // groups with any other tag, or with Order -1, stay even when empty.
          if (Control.Groups[i].Items.Count == 0 && group != null && (int)group.Order != -1)
            Control.Groups.RemoveAt(i);
        }

        ((Control)(object)Control).Tag = model.IgnoredWindows;
        // The hidden list now sits in the control's Tag for CreateStateModel to read back; a lone
        // group is forced open.
        if (Control.Groups.Count == 1)
          Control.Groups[0].Expanded = true;
      }
      finally
      {
        Method.Invoke(Control, "EndUpdate", false);
      }
    }

    /// <summary>
    /// Opens a new desktop window from the stored identity's definition, address and instance id,
    /// using the item's displayed caption as its custom caption. Senders that are not nav items, or
    /// that carry no identity, are ignored.
    /// </summary>
    private void NavItem_Click(object sender, EventArgs e)
    {
      var navBarItem = sender as INavBarItem;
      if (navBarItem == null)
        return;

      var windowId = GetTag(navBarItem) as AppWindowIdentity;
      if (windowId == null)
        return;

      Window.Desktop.AddWindow(new AppWindowIdentity(windowId.Definition, windowId.Address, windowId.InstanceId, navBarItem.Caption), true);
    }

    /// <summary>
    /// Tag is read and written by name through reflection, so groups, items and the control are
    /// handled alike whatever their static type.
    /// </summary>
    private object GetTag(object obj)
    {
      return Property.GetValue(obj, "Tag", false);
    }
    private void SetTag(object obj, object value)
    {
      Property.SetValue(obj, "Tag", false, value);
    }

    #endregion

    /// <summary>
    /// Serialised by SaveState and RestoreState; the order of the group and item lists is the
    /// display order.
    /// </summary>
    internal class NavModel
    {
      public IList<NavGroupModel> Groups { get; } = new List<NavGroupModel>();
      public IList<Guid> IgnoredWindows { get; } = new List<Guid>();
    }
    internal class NavGroupModel
    {
      public Guid Id { get; set; }
      public string CustomCaption { get; set; }
      public bool Expanded { get; set; }
      public IList<NavItemModel> Items { get; } = new List<NavItemModel>();
    }
    internal class NavItemModel
    {
      public Guid WindowId { get; set; }
      public string CustomCaption { get; set; }
    }
  }
}
