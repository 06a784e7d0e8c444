/*
 * Modal view model for editing a report template, with commands to open components and settings,
 * refresh, and reset to a fresh context. Save writes nothing itself: it sets SaveRequested and
 * closes the window, and closing through the window asks the user whether to save.
 */
using System.Linq;
using FenraNix.Reports.Settings;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.ViewModels
{
    [UIWindowEvents(OnClosing = nameof(OnClosing))]
    [UIWindow(UIWindowType.Modal)]
    internal class ReportTemplateEditorViewModel : ReportComponent
    {
        public bool SaveRequested { set; get; }


        public ReportTemplateEditorViewModel(ListReportContext context) : base(context)
        {

        }



        public IUICommandResult Save()
        {
            // The flag is set before the close result is returned, so whoever reads it after the
            // window closes sees the user's choice.
            SaveRequested = true;
            return UICommand.Close();
        }

        [UICommand(UICommandImage.Settings)]
        public void Components()
        {
            ShowComponents();
        }
        [UICommand(UICommandImage.Preferences)]
        public System.Threading.Tasks.Task Settings()
        {
            return ShowSettingsAsync();
        }

        [UICommand(UICommandImage.Refresh)]
        public void Refresh()
        {
            // Refresh here hides the base method with the same signature. Calling it without base.
            // would call this method again, endlessly.
            base.Refresh();
        }

        [UICommand(UICommandImage.NewWindow)]
        public void Reset()
        {
            // The new context is built over the same Directory. If it has no section data, it is
            // seeded with the directory's first five columns, so a directory with 8 columns gets
            // columns 1 to 5.
            var context = new ListReportContext(Context.Directory);
            if (context.SectionData.Count == 0)
            {
                var columns = context.Directory.GetColumns().Take(5).Select(x => new ListReportContextColumnSettings(x)).ToList();
                context.SectionData.AddRange(columns);
            }
            Context = context;
        }


        public IUICommandResult OnClosing()
        {
            // Choosing the save answer runs Save, which sets SaveRequested and closes the window.
            // Otherwise the flag keeps its previous value.
            return UICommand.Question(Resources.Names.SaveChangesQuestion, UICommand.Action(Save));
        }
    }
}
