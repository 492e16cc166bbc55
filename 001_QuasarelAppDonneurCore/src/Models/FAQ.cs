/*
 * Sorts FAQ question-answer entries into three category lists, and pairs a question with its
 * section for autocomplete display. FAQ.AddListToFAQ appends a batch to one list chosen by a
 * numeric index. FaqAutocompleteSuggestion exposes the question's title and id, and picks an icon
 * file from the section title.
 */
using System.Collections.Generic;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;

namespace Quasarel.AppDonneur.Core.Models
{
    public class FAQ
    {
        public List<QuestionAnswer> MainCriterion { get; set; } = new List<QuestionAnswer>();
        public List<QuestionAnswer> StateOfHealth { get; set; } = new List<QuestionAnswer>();
        public List<QuestionAnswer> WayOfLife { get; set; } = new List<QuestionAnswer>();

        /// <summary>
        /// 0 : MainCriterion
        /// 1 : StateOfHealth
        /// 2 : WayOfLife
        /// </summary>
        /// <param name="questionAnswers">List of question</param>
        /// <param name="index">Reaseon's index of the question</param>
        public void AddListToFAQ(IEnumerable<QuestionAnswer> questionAnswers, int index)
        {
            // Any index other than 0, 1 or 2 is silently ignored. Batches are appended, so adding
            // the same entries twice duplicates them.
            if (index == 0)
            {
                MainCriterion.AddRange(questionAnswers);
            }
            else if (index == 1)
            {
                StateOfHealth.AddRange(questionAnswers);
            }
            else if (index == 2)
            {
                WayOfLife.AddRange(questionAnswers);
            }
        }
    }

    public class FaqAutocompleteSuggestion
    {
        private EZFAQQuestion _entity;
        private EZFAQSection _section;

        /// <summary>
        /// Both arguments are stored as given. Titre, Id_Question and ImagePath read them on each
        /// access, so a null argument fails there rather than here.
        /// </summary>
        public FaqAutocompleteSuggestion(EZFAQQuestion question, EZFAQSection section)
        {
            _entity = question;
            _section = section;
        }

        public string Titre => _entity.Question;

        public string Id_Question => _entity.Id_question;

        public EZFAQQuestion Entity => _entity;


        public string ImagePath
        {
            get
            {
                // Titles are matched exactly and case-sensitively. Any other title, such as "Don
                // de sang", falls back to the blood icon.
                switch (_section.Titre)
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
}
