/*
 * Lists for the record tabs: employees, clients, contact people, call history and the log. Each
 * database list passes its table settings to its base and starts loading in its constructor.
 * RefreshInner queries its repository with the current Condition and SortData, then assigns Items
 * through CallOnUIThread. The log list instead takes LogManager.Logs and reassigns it whenever an
 * entry is added.
 */
using System.Collections.Generic;
using VPhone.Data;
using VPhone.Logic;
using VPhone.Models;
using VPhone.Settings;

namespace VPhone.ViewModels
{
    /// <summary>
    /// The employee list, searched in the database.
    /// </summary>
    public class EmployeeListViewModel : IdentityListViewModel
    {
        private IList<EmployeeListModel> _items;

        public IList<EmployeeListModel> Items
        {
            get { return _items; }
            private set { SetValue(() => Items, ref _items, value); }
        }

        public EmployeeListViewModel()
            : base(IdentityType.Employee, ApplicationSettings.EmployeeTableSettings)
        {
            // Starts the first load from the constructor, so the list fills without a search.
            Refresh(true);
        }

        protected override void RefreshInner(bool reload)
        {
            // The query may run on a worker thread; only the assignment goes to the UI thread, so
            // the bound list changes there.
            var items = EmployeeRepository.GetList(Condition, SortData);
            CallOnUIThread(() => Items = items);
        }
    }

    /// <summary>
    /// The client list, searched in the database.
    /// </summary>
    public class ClientListViewModel : IdentityListViewModel
    {
        private IList<ClientModel> _items;

        public IList<ClientModel> Items
        {
            get { return _items; }
            private set { SetValue(() => Items, ref _items, value); }
        }

        public ClientListViewModel()
            : base(IdentityType.Client, ApplicationSettings.ClientTableSettings)
        {
            // Loads the client list as soon as the view model is made.
            Refresh(true);
        }

        protected override void RefreshInner(bool reload)
        {
            // Clients matching the search text, in the chosen order.
            var items = ClientRepository.GetList(Condition, SortData);
            CallOnUIThread(() => Items = items);
        }
    }

    /// <summary>
    /// The list of clients' contact people, searched in the database.
    /// </summary>
    public class ClientPersonListViewModel : IdentityListViewModel
    {
        private IList<ClientPersonModel> _items;

        public IList<ClientPersonModel> Items
        {
            get { return _items; }
            private set { SetValue(() => Items, ref _items, value); }
        }

        public ClientPersonListViewModel()
            : base(IdentityType.ClientPerson, ApplicationSettings.ClientPersonTableSettings)
        {
            // Loads the contact people as soon as the view model is made.
            Refresh(true);
        }

        protected override void RefreshInner(bool reload)
        {
            // Contact people matching the search text, in the chosen order.
            var items = ClientPersonRepository.GetList(Condition, SortData);
            CallOnUIThread(() => Items = items);
        }
    }

    /// <summary>
    /// The call history, narrowed by the filter (user, client or contact person).
    /// </summary>
    public class HistoryListViewModel : ListViewModel
    {
        private readonly HistoryFilter m_filter;
        private IList<HistoryRepository.HistoryItem> _items;

        public IList<HistoryRepository.HistoryItem> Items
        {
            get { return _items; }
            private set { SetValue(() => Items, ref _items, value); }
        }

        public HistoryListViewModel(HistoryFilter filter)
            : base(ApplicationSettings.HistoryTableSettings)
        {
            // The filter is stored before Refresh, because the background load reads m_filter and
            // must not see it null.
            m_filter = filter;
            // Runs on a separate task, so the constructor returns while Items is still null.
            Refresh(true);
        }

        protected override void RefreshInner(bool reload)
        {
            // The filter, the search text and the sort are all applied by the repository query.
            var items = HistoryRepository.GetList(m_filter, Condition, SortData);
            CallOnUIThread(() => Items = items);
        }
    }

    /// <summary>
    /// The program's log, kept up to date as entries are added.
    /// </summary>
    public class LogListViewModel : MyViewModelBase
    {
        private IList<LogData> _items;

        public IList<LogData> Items
        {
            get { return _items; }
            private set { SetValue(() => Items, ref _items, value); }
        }

        public LogListViewModel()
        {
            // Starts with the entries logged so far.
            Items = LogManager.Logs;
            // On each added entry, Items is set again from LogManager.Logs on the UI thread.
            LogManager.LogAdded += log => CallOnUIThread(() => Items = LogManager.Logs);
        }
    }
}
