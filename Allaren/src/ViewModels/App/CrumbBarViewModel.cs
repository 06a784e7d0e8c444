/*
 * Keeps a stack of screens in one window: AddCrumbView pushes a screen and makes it Current,
 * BackCommand pops the last one and shows the one below. Path joins the screens' texts with " > "
 * and its change is raised after every push and pop.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Zalledor.UI;
using Zalledor.UI.Attributes;
using Allaren.ViewModels.Common.Controllers;

namespace Allaren.ViewModels.App
{
    /// <summary>
    /// A window that shows one screen at a time: screens opened from it are added as crumbs, Back
    /// returns to the previous one.
    /// </summary>
    [UIWindow(UIWindowType.Window)]
    [UIWindowLayout(MinWidth = 1000, MinHeight = 600)]
    public class CrumbBarViewModel : BaseViewModel
    {
        private readonly List<BaseViewModel> _crumbs = new List<BaseViewModel>();
        private BaseViewModel _current;

        public CrumbBarViewModel(BaseViewModel view, CrumbBarAddOptions options = null)
        {
            // The first screen is the bottom crumb; Back never removes it because CanBackCommand
            // needs two.
            AddCrumbView(view, options);
        }

        [UILayout(0, 0)]
        [UILabel(Show = false)]
        [UIText]
        public string Path => string.Join(" > ", _crumbs.Select(i => i.ToString()));

        [UILayout(1, 0, RowSizeMode = SizeMode.Fill)]
        [UILabel(Show = false)]
        public BaseViewModel Current { get => _current; private set => SetValue(ref _current, value); }

        public IReadOnlyList<BaseViewModel> Crumbs => _crumbs;

        public void AddCrumbView(BaseViewModel view, CrumbBarAddOptions options = null)
        {
            _crumbs.Add(view);
            Current = view;
            // Path is computed, so its change is raised by hand.
            OnPropertyChanged(nameof(Path), null, Path);
        }

        [UICommand(UICommandSection.Common, 0), AllarenUIIcon(nameof(AllarenIcons.ArrowUp)), DisplayName("Wstecz")]
        public void BackCommand()
        {
            // Relies on CanBackCommand keeping at least two crumbs, so one remains for Last.
            _crumbs.RemoveAt(_crumbs.Count - 1);
            Current = _crumbs.Last();
            OnPropertyChanged(nameof(Path), null, Path);
        }
        public IUICommandStatus CanBackCommand() => _crumbs.Count > 1 ? UICommandStatus.Available : UICommandStatus.Unavailable;

        /// <summary>
        /// Gives the current screen's text, or null when there is none.
        /// </summary>
        public override string ToString() => Current?.ToString();
    }
}
