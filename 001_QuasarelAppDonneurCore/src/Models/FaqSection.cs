/*
 * Builds the view model of one FAQ section from its platform entity. The constructor copies the
 * title and wraps each non-null category, then takes the first three questions across all
 * categories, in category order, as the top questions. Each top question points back to this
 * section and shares the same open command, so tapping either one hands the command the section.
 * IsEven drives the background colour, and the title chooses the icon.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// A FAQ section as shown on the FAQ home page: its title, icon, categories and first
    /// questions, on a background that alternates with IsEven.
    /// </summary>
    public class FaqSection : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Example: categories holding 2 and 5 questions give both questions of the first category
        /// and the first question of the second.
        /// </summary>
        private const int TopQuestionsCount = 3;
        private bool _isEven;

        public FaqSection(EZFAQSection entity, ICommand openCommand)
        {
            Titre = entity.Titre;
            OnFaqSectionCommand = openCommand;
            // A null Category_list gives an empty list, so TopQuestions is then empty too.
            Categories = (entity.Category_list?.Values ?? Enumerable.Empty<EZFAQCategory>())
                .Where(c => c != null)
                .Select(c => new FaqCategory(c))
                .ToList();
            // This must run after Categories is set, because it reads it. Only the question at
            // index 0 gets IsFirst true.
            TopQuestions = Categories.SelectMany(c => c.Questions)
                .Take(TopQuestionsCount)
                .Select((q, i) => new FaqTopQuestion(q.Question, i == 0, this, openCommand))
                .ToList();
        }

        public string Titre { get; }

        /// <summary>
        /// The section itself, so the tap command receives a FaqSection.
        /// </summary>
        public FaqSection Entity => this;

        public ICommand OnFaqSectionCommand { get; }

        public IEnumerable<FaqCategory> Categories { get; }

        public IEnumerable<FaqTopQuestion> TopQuestions { get; }

        public string LabelSeeAllQuestions => "Voir toutes les questions";

        public bool IsEven
        {
            get => _isEven;
            set
            {
                if (SetProperty(ref _isEven, value))
                {
                    // BackgroundColor is computed from IsEven, so bound views are told to refresh
                    // it here.
                    NotifyPropertyChanged(nameof(BackgroundColor));
                }
            }
        }

        /// <summary>
        /// When the WhiteSmoke resource is missing, even sections fall back to white like odd ones.
        /// </summary>
        public Color BackgroundColor => IsEven && Application.Current?.Resources.TryGetValue("WhiteSmoke", out var color) == true ? (Color)color : Color.White;

        public string ImagePath
        {
            get
            {
                // Titles must match exactly, case included. Any other title gets the blood icon.
                switch (Titre)
                {
                    case "Don du sang":
                        return "ic_blood.png";
                    case "Don du plasma":
                        return "ic_plasma.png";
                    case "Don de plaquette":
                        return "ic_platelet.png";
                    case "Don de moelle osseuse":
                        return "ic_questionnaire.png";
                    default:
                        return "ic_blood.png";
                }
            }
        }
    }

    /// <summary>
    /// One of the first questions of a section; tapping it opens the section.
    /// </summary>
    public class FaqTopQuestion
    {
        public FaqTopQuestion(string question, bool isFirst, FaqSection section, ICommand onFaqSectionCommand)
        {
            Question = question;
            IsFirst = isFirst;
            Section = section;
            OnFaqSectionCommand = onFaqSectionCommand;
        }

        public string Question { get; }

        public bool IsFirst { get; }

        public FaqSection Section { get; }

        public ICommand OnFaqSectionCommand { get; }
    }
}
