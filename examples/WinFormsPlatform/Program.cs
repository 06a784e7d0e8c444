/*
 * Describes a task-list dialog through attributes on a model class and hands it to the UI library,
 * which is run on WinForms. TaskModel names its controller, its window kind and its size. Each
 * property's UILayout gives a row and a column, and Notes spans both columns and fills the last
 * row. The TaskController methods receive the model as an argument and act on it directly. Main
 * initializes the platform and then passes Run an async callback that shows the window and writes
 * any exception to standard error.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.WinForms;

namespace WinFormsPlatformExample
{
    /// <summary>
    /// A task list: the editors, the list of notes and the commands come from the annotations.
    /// </summary>
    [UIController(typeof(TaskController)), UIWindow(UIWindowType.Dialog), UIWindowLayout(Width = 560, Height = 520)]
    public class TaskModel : INotifyPropertyChanged
    {
        private string _title = "Write the report";
        public event PropertyChangedEventHandler PropertyChanged;

        [UILayout(0, 0)]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
            }
        }
        [UILayout(0, 1), UIDateTime(UIDateTimeType.Date)]
        public DateTime Due { get; set; } = DateTime.Today.AddDays(7);
        [UILayout(1, 0)]
        public decimal Hours { get; set; } = 4;
        [UILayout(1, 1)]
        public bool Done { get; set; }
        [UILayout(2, 0, ColumnSpan = 2, RowSizeMode = SizeMode.Fill)]
        public ObservableCollection<Note> Notes { get; } = new ObservableCollection<Note> { new Note { Text = "Gather the figures" }, new Note { Text = "Ask for review" } };
    }

    public class Note
    {
        public string Text { get; set; }
    }

    public class TaskController
    {
        /// <summary>
        /// The new note is numbered from the count before it is added, so two existing notes give
        /// "Note 3".
        /// </summary>
        public void AddNote(TaskModel task) => task.Notes.Add(new Note { Text = "Note " + (task.Notes.Count + 1) });
        public void Save(TaskModel task) => Console.WriteLine("Saved: " + task.Title + ", due " + task.Due.ToShortDateString() + ", " + task.Notes.Count + " notes");
        /// <summary>
        /// A null or empty title disables saving, while a title made only of spaces still allows
        /// it.
        /// </summary>
        public bool CanSave(TaskModel task) => !string.IsNullOrEmpty(task.Title);
    }

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            WinFormsPlatform.Initialize();
            WinFormsPlatform.Run(async () =>
            {
                try
                {
                    await UIManager.ShowWindowAsync(new TaskModel());
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            });
        }
    }
}
