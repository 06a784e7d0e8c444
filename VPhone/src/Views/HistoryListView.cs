/*
 * Shows a call history list whose view model is built lazily for the current filter and refreshed
 * when calls end. Setting Filter clears DataContext and asks the nested Refresher to build a new
 * HistoryListViewModel. When VoIP is enabled, loading subscribes the Refresher to call-end events
 * and unloading unsubscribes. On unload the view also records the last call ID, so a later load
 * refreshes only if a call happened while it was hidden.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using VPhone.Data;
using VPhone.ViewModels;

namespace VPhone.Views
{
    public partial class HistoryListView : UserControl
    {
        private bool m_loaded;
        /// <summary>
        /// Last call ID seen at unload; null until the first unload.
        /// </summary>
        private int? m_lastCallID;
        private Refresher m_refresher;

        public HistoryFilter Filter
        {
            get
            {
                return _filter;
            }

            set
            {
                if (_filter == value)
                    return;
                _filter = value;
                // Clearing DataContext first is needed, because CheckCreate builds a model only
                // while DataContext is null.
                DataContext = null;
                m_refresher.CheckCreate();
            }
        }
        private HistoryFilter _filter;

        public HistoryListView()
        {
            InitializeComponent();
            m_refresher = new Refresher(this);

            if (Program.VoipEnabled)
            {
                this.Loaded += HistoryListView_Loaded;
                this.Unloaded += HistoryListView_Unloaded;
            }
        }

        private void HistoryListView_Loaded(object sender, RoutedEventArgs e)
        {
            Program.Voip.PhoneCallEnded += m_refresher.Voip_PhoneCallEnded;

            // The first load skips the comparison, since no unload has recorded a call ID yet.
            if (m_loaded)
            {
                if (m_lastCallID != Program.Voip.LastCallID)
                    m_refresher.RefreshHistory();
            }

            this.m_loaded = true;
        }
        private void HistoryListView_Unloaded(object sender, RoutedEventArgs e)
        {
            Program.Voip.PhoneCallEnded -= m_refresher.Voip_PhoneCallEnded;

            this.m_lastCallID = Program.Voip.LastCallID;
        }

        /// <summary>
        /// Holds the view only through a weak reference, so the call-end subscription on
        /// Program.Voip does not keep the view alive.
        /// </summary>
        private class Refresher
        {
            public Refresher(HistoryListView owner)
            {
                this.m_owner = new WeakReference(owner);
            }


            public void CheckCreate()
            {
                lock (m_locker)
                {
                    var owner = this.m_owner.Target as HistoryListView;
                    if (owner == null)
                        return;

                    // Returns early when a model already exists or one is being built.
                    if (owner.DataContext != null || this.m_creatingDataContext)
                        return;
                    // The lock is reentrant on one thread, so this flag is what stops a nested
                    // call during model construction from building a second model.
                    this.m_creatingDataContext = true;
                    owner.DataContext = new HistoryListViewModel(owner.Filter);
                    this.m_creatingDataContext = false;
                }
            }
            public void RefreshHistory()
            {
                lock (m_locker)
                {
                    var owner = this.m_owner.Target as HistoryListView;
                    if (owner == null)
                    {
                        // Once the view has been collected, the handler detaches itself so later
                        // call-end events stop reaching it.
                        Program.Voip.PhoneCallEnded -= Voip_PhoneCallEnded;
                        return;
                    }
                    // Nothing to refresh before a model exists, for example right after Filter
                    // cleared it.
                    if (!(owner.DataContext is HistoryListViewModel dataContext))
                        return;

                    dataContext.Refresh(true, true);
                }
            }
            public void Voip_PhoneCallEnded(object sender, EventArgs e)
            {
                this.RefreshHistory();
            }


            private WeakReference m_owner;
            private bool m_creatingDataContext = false;

            private object m_locker = new object();
        }
    }
}
