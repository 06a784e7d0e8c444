/*
 * Builds a tab control of data pages whose view content is created only when first needed, and
 * sends navigation requests to the right page. The constructor registers one PageInfo per page and
 * then adds a TabItem for each, in registration order. The chat page and the VoIP-dependent pages
 * are registered only when Program allows them. GoToPage finds the page, makes sure its content
 * exists, passes it the parameter, sets its visibility and selects it. Picking a tab by hand also
 * creates any missing content. The m_pages list links each page type to its TabItem and is the
 * state all methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using VPhone.Data;
using VPhone.ViewModels.Object.Client;
using VPhone.ViewModels.Object.ClientPerson;
using VPhone.ViewModels.Object.Employee;

namespace VPhone.Views
{
    public partial class DataPanelView
    {
        public DataPanelView()
        {
            InitializeComponent();

            // The caller page and the object page at the end both use ObjectView and start hidden;
            // they become visible only when opened with a non-null parameter.
            m_pages.Add(new PageInfo
            {
                Title = "Rozmówca",
                Type = ViewPageType.CallerView,
                ClassType = typeof(ObjectView),
                DefaultVisibility = false,
                OpenWithParameter = (view, p) => ((ObjectView)view).ShowModel(p)
            });

            if (Program.CanAccessChat)
            {
                m_pages.Add(new PageInfo
                {
                    Title = "Chat",
                    Type = ViewPageType.Chat,
                    ClassType = typeof(ChatRoomView),
                    OpenWithParameter = (view, p) =>
                    {
                        // Only an int parameter, taken as a user ID, opens a direct conversation;
                        // any other parameter is ignored.
                        if (p is int)
                        {
                            int userId = (int)p;
                            ((ChatRoomView)view).Model.GetOrCreateDirectConversation(userId);
                        }
                    }
                });
            }

            m_pages.Add(new PageInfo { Title = "Pracownicy", Type = ViewPageType.EmployeeList, ClassType = typeof(EmployeeListView) });
            
            if (Program.CanAccessVoip)
            {
                m_pages.Add(new PageInfo { Title = "Klienci", Type = ViewPageType.ClientList, ClassType = typeof(ClientListView) });
                m_pages.Add(new PageInfo { Title = "Ludzie klienta", Type = ViewPageType.ClientPersonList, ClassType = typeof(ClientPersonListView) });
                m_pages.Add(new PageInfo
                {
                    Title = "Historia",
                    Type = ViewPageType.History,
                    ClassType = typeof(HistoryListView),
                    Refresh = (x) =>
                    {
                        // This runs on every content check, so the default filter for the current
                        // user is set once, while the filter is still null, and never overwrites a
                        // later filter.
                        var hl = x as HistoryListView;
                        if (hl != null && hl.Filter == null)
                            hl.Filter = new HistoryFilter
                            {
                                UserID = ApplicationInfo.AllarenUserId
                            };
                    }
                });
            }

            m_pages.Add(new PageInfo { Title = "Logi", Type = ViewPageType.Log, ClassType = typeof(LogListView) });

            m_pages.Add(new PageInfo
            {
                Title = null,
                Type = ViewPageType.ObjectView,
                ClassType = typeof(ObjectView),
                DefaultVisibility = false,
                OpenWithParameter = (view, p) => ((ObjectView)view).ShowModel(p)
            });

            // Tab content is left empty here; CheckPageContent fills it on first navigation or
            // selection.
            foreach (var page in m_pages)
            {
                page.Item = new TabItem
                {
                    Header = page.Title,
                    Visibility = page.DefaultVisibility ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed
                };

                TC_Tabs.Items.Add(page.Item);
            }
        }

        public void GoToPage(ViewPageType pageType, object parameter)
        {
            // FirstOrDefault takes the first registered page of that type; a type that was not
            // registered, such as chat without access, makes the call return without doing
            // anything.
            var page = m_pages.FirstOrDefault(x => x.Type == pageType);
            if (page == null)
                return;

            this.CheckPageContent(page);

            // CheckPageContent above ensures Content is non-null before it is handed to
            // OpenWithParameter.
            if (page.OpenWithParameter != null && parameter != null)
                page.OpenWithParameter(page.Item.Content, parameter);

            // A page with DefaultVisibility false is shown only while opened with a parameter; a
            // later call with a null parameter collapses it again.
            page.Item.Visibility = page.DefaultVisibility || parameter != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            // Selection is skipped only when a chat view is already the selected content and the
            // chat page is requested again.
            if (((TC_Tabs.SelectedItem as TabItem)?.Content?.GetType() != typeof(ChatRoomView)) || pageType != ViewPageType.Chat)
                TC_Tabs.SelectedItem = page.Item;
        }

        private void CheckPageContent(PageInfo page)
        {
            // Activator.CreateInstance requires ClassType to have a public parameterless
            // constructor.
            if(page.Item.Content == null)
                page.Item.Content = Activator.CreateInstance(page.ClassType);

            page.Refresh?.Invoke(page.Item.Content);
        }

        private void TC_Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first added TabItem is handled; OfType drops any added items of other
            // types.
            TabItem tab = e.AddedItems.OfType<TabItem>().FirstOrDefault();
            // Refresh is not run here for tabs whose content already exists, only when content is
            // created.
            if(tab != null && tab.Content == null)
            {
                var page = m_pages.FirstOrDefault(x => x.Item == tab);
                if (page != null)
                    this.CheckPageContent(page);
            }
        }

        private class PageInfo
        {
            public string Title { get; set; }
            public ViewPageType Type { get; set; }
            public Type ClassType { get; set; }
            public TabItem Item { get; set; }
            public Action<object, object> OpenWithParameter { get; set; }
            public Action<object> Refresh { get; set; }
            /// <summary>
            /// Pages are visible by default; hidden pages appear only through GoToPage with a
            /// parameter.
            /// </summary>
            public bool DefaultVisibility { get; set; } = true;
        }

        private List<PageInfo> m_pages = new List<PageInfo>();
    }
}
