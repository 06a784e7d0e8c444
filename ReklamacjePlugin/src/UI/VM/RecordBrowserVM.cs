using FenraNix.Collections.ObjectModel;
using Zalledor.UI;
using ReklamacjePlugin.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalledor.Internal.Enums;
using Zalledor.UI.Attributes;
using Zalledor.UI.ViewModels;
using ReklamacjePlugin.Models.Tables;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using Allaren.Localization;

namespace ReklamacjePlugin.UI.VM
{
    /// <summary>
    /// Przeglądarka rekordów
    /// </summary>
    /// <typeparam name="T">Typ rekordu</typeparam>
    public class RecordBrowserVM<T,U>: AllarenViewModelWithSettings where T: TableBase
    {
        /// <summary>
        /// UI window.
        /// </summary>
        public AllarenUIManager.IDynamicWindow Instance { get; set; }
        /// <summary>
        /// ViewModel on the view which asked for picking a record
        /// </summary>
        private readonly U _vm;
        /// <summary>
        /// Func returning records to display in browser
        /// </summary>
        private readonly Func<U, int, DateTime, DateTime, T[]> _refreshFunc;
        /// <summary>
        /// Data od.
        /// </summary>
        private DateTime _from = DateTime.Now.AddYears(-1);
        /// <summary>
        /// Data do.
        /// </summary>
        private DateTime _to = DateTime.Now;
        /// <summary>
        /// Czy rekordy dla danej daty powinny być przefiltrowane? 
        /// </summary>
        private readonly bool _useDateFilter;
        /// <summary>
        /// Czy rekordy dla danego klienta powinny być przefiltrowane?
        /// </summary>
        private readonly bool _useClientFilter;
        /// <summary>
        /// Id klienta, dla którego przefiltrować rekordy
        /// </summary>
        private int _clientId;
        /// <summary>
        /// Rekordy do wyświetlenia na widoku
        /// </summary>
        [UILayout(2),UILabel(false),UIList(SelectMode = UIListSelectMode.Single,ShowFind = true,ShowMenu = false,FocusedItemProperty = nameof(ItemsFocused),EnterCommand = nameof(Ok))]
        public ObservableListCollection<T> Items { get; } = new ObservableListCollection<T>();
        /// <summary>
        /// Constructor
        /// </summary>
        public RecordBrowserVM(in U vm, int defaultClientId,Func<U, int, DateTime, DateTime, T[]> refreshFunc,bool useDateFilter, bool useClientFilter)
        {
            // These fields must be assigned before Refresh runs below, because it reads the
            // function, the view model and the client id.
            _vm = vm;
            _refreshFunc = refreshFunc;
            _useDateFilter = useDateFilter;
            _useClientFilter = useClientFilter;
            _clientId = defaultClientId;
            // ButtonsBottom is get-only, so it can be filled only here.
            ButtonsBottom = new List<ButtonModelBase>() {
                new ButtonModelBase(AllarenLocalizerExtensions._TX("Odśwież"),AllarenIcons.Refresh,new UIAction(Refresh)),
                new ButtonModelBase(AllarenLocalizerExtensions._TX("Ok"), AllarenIcons.Add, new UIAction(Ok))
            };
            // The first load uses the default range, one year back until now, and the given
            // client.
            Refresh();
        }
        

        /// <summary>
        /// Data od.
        /// </summary>
        [UILayout(51, Column = 0, Row = 0), DisplayName("Data od"), UIDateTime(UIDateTimeType.Date)]
        public DateTime DateFrom
        {
            get => _from;
            set
            {
                // Equal values skip the reload. Every real change triggers a full call to the
                // refresh function.
                if (_from == value)
                    return;

                _from = value;
                Refresh();
            }
        }

        
        /// <summary>
        /// Czy w view po stronie NCL powinny pojawić się pola z filtrem daty? 
        /// </summary>
        public bool DateFromCanRead => _useDateFilter;


        /// <summary>
        /// Data do.
        /// </summary>
        [UILayout(65, Column = 1, Row = 0), DisplayName("Data do"), UIDateTime(UIDateTimeType.Date)]
        public DateTime DateTo
        {
            get => _to;
            set
            {
                if (_to == value)
                    return;

                _to = value;
                Refresh();
            }
        }
        
        /// <summary>
        /// Czy w view po stronie NCL powinny pojawić się pola z filtrem daty? 
        /// </summary>
        public bool DateToCanRead => _useDateFilter;

        /// <summary>
        /// Id klienta.
        /// </summary>
        [UILayout(79, Row = 1, ColumnSpan = 2), DisplayName("Klient"), AllarenUIRecord(eDataType.Kontrahent)]
        public int ClinetId
        {
            get => _clientId;
            set
            {
                // Same rule as the dates: only a different client id reloads the records.
                if (_clientId == value)
                    return;

                _clientId = value;
                Refresh();
            }
        }

        /// <summary>
        /// Obecnie focusowany rekord
        /// </summary>
        public T ItemsFocused { get; set; }
        
        /// <summary>
        /// Odsyłacz do wybranego przez użytkownika rekordu
        /// </summary>
        public int? SelectedRecordId { get; set; }
        
        /// <summary>
        /// Dodatkowe przyciski na dole AbstractRecordBrowserView (dodatkowo będą te "podstawowe" Ok i anuluj)
        /// </summary>
        [UILayout(3), UIButtons(UIButtonsViewType.LinkIconCaptionBar, "Link", "Icon", "Caption", Alignment = UIAlignment.End, ButtonWidth = 120, ButtonHeight = 30)]
        public List<ButtonModelBase> ButtonsBottom { get; }

        /// <summary>
        /// Wybór rekordu i zamknięcie browsera
        /// </summary>
        [UICommand(Shortcut = UIKey.Enter)]
        public void Ok()
        {
            // Stays null when no row is focused, so a close without a choice can be told apart.
            SelectedRecordId = ItemsFocused?.Id;
            // Instance must be assigned before Ok runs.
            Instance.Close();
        }

        /// <summary>
        /// Odświeżenie przeglądarki aktualnymi rekordami z filtrami
        /// </summary>
        public void Refresh()
        {
            // The range is widened by one day on both sides. If DateFrom is on day D at any hour,
            // from becomes D-1 at 23:59:59. DateTo keeps its time of day and moves one full day
            // forward.
            var from = new DateTime(DateFrom.Year, DateFrom.Month, DateFrom.Day, 23, 59, 59).AddDays(-1);
            var to = DateTo.AddDays(1);
            // The list is cleared first, so if the refresh function throws, the browser shows no
            // records.
            Items.Clear();
            // The client id and the widened dates are passed on every call.
            Items.AddRange(_refreshFunc.Invoke(_vm,_clientId,from,to));
        }

        /// <summary>
        /// Pusty tytuł okna
        /// </summary>
        public override string ToString() => string.Empty;
    }
}
