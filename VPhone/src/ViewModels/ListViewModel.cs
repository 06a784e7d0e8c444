using System.Threading.Tasks;

using VPhone.Data;
using VPhone.Settings;
using VPhone.Commands;

namespace VPhone.ViewModels
{
    public abstract class ListViewModel : MyViewModelBase
    {
        private bool m_refreshing = false;
        
        private TableSettings m_settings;

        private string _condition = null;
        private ListSortData _sortData = null;

        private RelayCommand<string> _searchCommand = null;
        private RelayCommand<string> _refreshCommand = null;

        /// <summary>
        /// Pobiera wartość określającą, czy wyszukiwanie ma być wykonywane za pomocą zapytania do bazy danych.
        /// </summary>
        protected virtual bool RemoteSearch { get { return true; } }

        /// <summary>
        /// Setting a different condition reloads the list, in the background when RemoteSearch is
        /// true; setting the same value does nothing.
        /// </summary>
        public string Condition
        {
            get { return this._condition; }
            protected set
            {
                if (this._condition == value)
                    return;
                this._condition = value;
                this.Refresh(this.RemoteSearch, true);
            }
        }

        public ListSortData SortData
        {
            get { return this._sortData; }
            // The chosen sort is also written back to the table settings, so it is kept with them.
            set
            {
                if (this._sortData == value)
                    return;
                this._sortData = value;
                this.m_settings.SortColumn = value;
                this.Refresh(this.RemoteSearch, true);
            }
        }

        /// <summary>
        /// Pobiera polecenie, które wykonuje wyszukiwanie, jako parametr przyjmuje tekst jaki ma być wyszukany.
        /// </summary>
        public RelayCommand<string> SearchCommand
        {
            get
            {
                return this._searchCommand ?? (this._searchCommand = new RelayCommand<string>(condtition =>
                {
                    this.Condition = condtition;
                }));
            }
        }

        public RelayCommand<string> RefreshCommand
        {
            get
            {
                return this._refreshCommand ?? (this._refreshCommand = new RelayCommand<string>(condtition =>
                {
                    // Writes the field directly so the setter's own refresh is skipped, then
                    // always reloads in the background, even if the text is unchanged.
                    this._condition = condtition;
                    this.Refresh(true, true);
                }));
            }
        }


        public ListViewModel(TableSettings settings)
        {
            this.m_settings = settings;
            // Starts with the sort stored in the settings; setting it here does not trigger a
            // refresh.
            this._sortData = settings.SortColumn;
        }

        /// <summary>  
        /// Odświeża dane w tabeli.  
        /// </summary>  
        /// <param name="onThread">Wartość określająca, czy odświeżenie ma być wykonywane w osobnym wątku</param>  
        /// <param name="reload">Wartość określająca, czy dane maja być automatycznie ponownie wczytane, czy dane mają być wczytane tylko w przypadku przewijania zawartości tabeli</param>  
        public void Refresh(bool onThread, bool reload = true)
        {
            if (!onThread)
                this.Refresh(reload);
            else
            {
                // The task is not awaited, so the caller returns before the data is loaded.
                Task task = new Task(() => this.Refresh(reload));
                task.Start();
            }
        }

        private object m_locker = new object();

        private void Refresh(bool reload)
        {
            // Only one refresh runs at a time; one requested while another is in progress is
            // dropped, not queued.
            lock (this.m_locker)
            {
                if (this.m_refreshing)
                    return;
                // If RefreshInner throws, the flag is still cleared so later refreshes can run.
                this.m_refreshing = true;
                try
                {
                    this.RefreshInner(reload);
                }
                finally
                {
                    this.m_refreshing = false;
                }
            }
        }

        /// <summary>
        /// Derived lists load their data here; it may run on a worker thread.
        /// </summary>
        protected virtual void RefreshInner(bool reload)
        { }
    }
}
