/*
 * Builds the row template for the quiz travel list, where each row is a white card holding three
 * stacked labels bound to that row's data. The template factory runs once per cell, so every cell
 * gets its own controls, and its bindings resolve against that cell's binding context.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Services;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class QuizTravelView : ViewBase<QuizTravelViewModel, RootViewControl>
    {
        #region Private methods

        /// <summary>
        /// The lambda does not run here; the template calls it each time it creates a cell, so
        /// FindResource and Translate run once per cell.
        /// </summary>
        private DataTemplate LoadDataTemplate() =>
            new DataTemplate(() =>
            {
                var viewcell = new ViewCell();

                // The margin is left 20, top 10, right 10 and bottom 0, so stacked cards are
                // separated only by each card's top margin of 10.
                var viewStack = new StackLayout
                {
                    Margin = new Thickness(20, 10, 10, 0),
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10),
                    Spacing = 20,
                };

                var labelTravelText = new Label
                {
                    Style = (Style)FindResource("LabelNormalMidnightBlue"),
                };

                labelTravelText.SetBinding(Label.TextProperty, "QuizTravelText");

                var labelBcTexteCourt = new Label
                {
                    Style = (Style)FindResource("LabelNormalBoldMidnightBlue"),
                };

                labelBcTexteCourt.SetBinding(Label.TextProperty, "DonPossibleTexteCourt");

                var labelMoreInfos = new Label
                {
                    Style = (Style)FindResource("LabelNormalMidnightBlue"),
                };

                var moreInfos = new Span
                {
                    Text = Translate("QuizTravelMoreInfos"),
                };

                // A FormattedString puts the fixed translated prefix and the bound note together
                // in one label.
                var noteMiseAJourFormattedText = new FormattedString();

                var labelNoteMiseAJour = new Span();
                labelNoteMiseAJour.SetBinding(Span.TextProperty, "NoteMiseAJour");

                // Spans render in insertion order, so the prefix appears before the note.
                noteMiseAJourFormattedText.Spans.Add(moreInfos);
                noteMiseAJourFormattedText.Spans.Add(labelNoteMiseAJour);

                labelMoreInfos.SetValue(Label.FormattedTextProperty, noteMiseAJourFormattedText);

                viewStack.Children.Add(labelTravelText);
                viewStack.Children.Add(labelBcTexteCourt);
                viewStack.Children.Add(labelMoreInfos);

                viewcell.View = viewStack;

                return viewcell;
            });
        #endregion
    }
}
