/*
 * Pages through a list of tour steps one at a time, with a row of dots marking the current step.
 * The constructor builds one dot per step and shows the first step. ShowStep clamps the index,
 * fills the glyph, title and body, enables Back after the first step, labels Next as Done on the
 * last step, and recolours the dots. Next on the last step, Skip and Escape all close the window,
 * while the Left and Right arrows act as Back and Next.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Foundation.Shell.Ui.Localization;

namespace Foundation.Shell.Ui
{
    public partial class IntroTourWindow : Window
    {
        private readonly IReadOnlyList<TourStep> _steps;
        private readonly List<Ellipse> _dots = new();
        private int _index;

        public IntroTourWindow(IReadOnlyList<TourStep> steps)
        {
            InitializeComponent();
            // A null list is treated as empty, which makes ShowStep(0) call Close straight away.
            _steps = steps ?? Array.Empty<TourStep>();
            BuildDots();
            ShowStep(0);
        }

        private void BuildDots()
        {
            DotsPanel.Children.Clear();
            _dots.Clear();
            for (int i = 0; i < _steps.Count; i++)
            {
                var dot = new Ellipse
                {
                    Width = 8,
                    Height = 8,
                    Margin = new Thickness(4, 0, 4, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                };
                _dots.Add(dot);
                DotsPanel.Children.Add(dot);
            }
        }

        private void UpdateDots()
        {
            for (int i = 0; i < _dots.Count; i++)
            {
                // Resource references instead of fixed brushes, so the dot colours follow the
                // current theme resources; only the dot at _index gets the accent brush.
                _dots[i].SetResourceReference(
                    Shape.FillProperty,
                    i == _index ? "Brush.Accent.Default" : "Brush.Border.Default");
            }
        }

        private void ShowStep(int i)
        {
            if (_steps.Count == 0)
            {
                Close();
                return;
            }

            // Clamped into range: with five steps, ShowStep(9) shows index 4 and ShowStep(-1)
            // shows index 0.
            _index = Math.Max(0, Math.Min(i, _steps.Count - 1));
            var step = _steps[_index];
            GlyphText.Text = step.Glyph;
            TitleText.Text = step.Title;
            BodyText.Text = step.Body;

            BackButton.IsEnabled = _index > 0;
            bool last = _index == _steps.Count - 1;
            
            NextButton.Content = last ? LocalizationManager.Instance["IntroTour_Done"] : LocalizationManager.Instance["IntroTour_Next"];

            UpdateDots();
            // Keyboard focus returns to Next after every move.
            NextButton.Focus();
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            if (_index > 0) ShowStep(_index - 1);
        }

        private void OnNext(object sender, RoutedEventArgs e)
        {
            // On the last step Next closes the window instead of advancing.
            if (_index >= _steps.Count - 1) Close();
            else ShowStep(_index + 1);
        }

        private void OnSkip(object sender, RoutedEventArgs e) => Close();

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    // The arrow keys reuse the button handlers, so the first-step and last-step
                    // limits apply the same way.
                    OnBack(sender, e);
                    e.Handled = true;
                    break;
                case Key.Right:
                    OnNext(sender, e);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Close();
                    e.Handled = true;
                    break;
            }
        }
    }
}
