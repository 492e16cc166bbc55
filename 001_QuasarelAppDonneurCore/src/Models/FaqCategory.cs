using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// A FAQ category and its questions.
    /// </summary>
    public class FaqCategory : NotifyPropertyChangedBase
    {
        protected FaqCategory(FaqCategory category)
        {
            Titre = category.Titre;
            Questions = category.Questions;
        }

        public FaqCategory(EZFAQCategory entity)
        {
            Titre = entity.Titre;
            Questions = (entity.Question_list?.Values ?? Enumerable.Empty<EZFAQQuestion>())
                .Where(q => q != null)
                .Select(q => new FaqQuestion(q))
                .ToList();
        }

        public string Titre { get; }

        public IEnumerable<FaqQuestion> Questions { get; }
    }

    /// <summary>
    /// A category shown as a tab of the section page; the selected tab gets the bold style.
    /// </summary>
    public class FaqCategoryTab : FaqCategory
    {
        private bool _isSelectedTab;

        public FaqCategoryTab(FaqCategory category, ICommand tabCommand) : base(category)
        {
            TabCommand = tabCommand;
        }

        public ICommand TabCommand { get; }

        /// <summary>
        /// The tab itself, so the tab command receives a FaqCategoryTab.
        /// </summary>
        public FaqCategoryTab Entity => this;

        public bool IsSelectedTab
        {
            get => _isSelectedTab;
            set
            {
                if (SetProperty(ref _isSelectedTab, value))
                {
                    NotifyPropertyChanged(nameof(TabLabelStyle));
                }
            }
        }

        public Style TabLabelStyle => Application.Current?.Resources.TryGetValue(IsSelectedTab ? "LabelNormalBoldMidnightBlue" : "LabelNormalMidnightBlue", out var style) == true ? style as Style : null;
    }

    /// <summary>
    /// A FAQ question with its answer, as text and as HTML.
    /// </summary>
    public class FaqQuestion
    {
        public FaqQuestion(EZFAQQuestion entity)
        {
            Entity = entity;
        }

        public EZFAQQuestion Entity { get; }

        public string Id_question => Entity?.Id_question;

        public string Question => Entity?.Question;

        public string Reponse => Entity?.Reponse;

        public string ReponseHtml => Entity?.Reponse;
    }
}
