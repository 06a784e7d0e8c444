using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using Zalledor.Data.DB.Entity.Models;

namespace Zalledor.UI.Reports.ViewModels
{
    /// <summary>
    /// The report pages of the main window (ListReportManager.Pages): a page is added, named and
    /// given the view of the company unit it lists, or removed. The windows provider offers each
    /// page as a window of the desktop.
    /// </summary>
    [UIWindow(UIWindowType.Dialog)]
    [UIController]
    public class ReportPageListViewModel : BindableObjectBase
    {
        private PageRow _focusedPage;

        [UIList(Editable = true, ShowMenu = false, FocusedRowProperty = nameof(FocusedPage), AddCommand = nameof(Add), DeleteCommand = nameof(Delete))]
        public IList<PageRow> Pages { get; }

        [Browsable(false)]
        public PageRow FocusedPage
        {
            get => _focusedPage;
            set
            {
                if (_focusedPage != value)
                {
                    _focusedPage = value;
                    CallPropertyChanged(nameof(FocusedPage));
                }
            }
        }

        public ReportPageListViewModel()
        {
            Pages = new BindingList<PageRow>(ListReportManager.GetPages().Select(x => new PageRow(x)).ToList());
        }

        /// <summary>
        /// A new page takes the id after the highest one and lists nothing until a view is named.
        /// </summary>
        public void Add()
        {
            var page = new ZakladkaRaportowa
            {
                ID = ListReportManager.Pages.Select(x => x.ID).DefaultIfEmpty(0).Max() + 1,
                Nazwa = "Report page",
                ZrodloSzablonuTyp = ZakladkaRaportowaZrodloSzablonu.Lista
            };
            ListReportManager.Pages.Add(page);
            ListReportManager.SavePage(page);
            var row = new PageRow(page);
            Pages.Add(row);
            FocusedPage = row;
        }

        public void Delete()
        {
            var row = FocusedPage;
            if (row == null)
                return;
            ListReportManager.Pages.Remove(row.Page);
            ListReportManager.DeletePage(row.Page);
            Pages.Remove(row);
            FocusedPage = Pages.LastOrDefault();
        }

        public override string ToString() => "Report pages";

        public class PageRow
        {
            [Browsable(false)]
            public ZakladkaRaportowa Page { get; }

            [UIListColumn(0)]
            public string Name
            {
                get => Page.Nazwa;
                set
                {
                    Page.Nazwa = value;
                    ListReportManager.SavePage(Page);
                }
            }
            [UIListColumn(1)]
            public string ViewName
            {
                get => Page.NazwaWidoku;
                set
                {
                    Page.NazwaWidoku = value;
                    ListReportManager.SavePage(Page);
                }
            }

            public PageRow(ZakladkaRaportowa page)
            {
                Page = page;
            }
        }
    }
}
