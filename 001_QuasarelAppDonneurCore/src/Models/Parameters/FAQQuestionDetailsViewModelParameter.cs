/*
 * Identifies a FAQ question for the details page, either by its id or as an already loaded
 * question.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class FAQQuestionDetailsViewModelParameter
    {
        public FAQQuestionDetailsViewModelParameter() { }
        /// <summary>
        /// Each constructor fills just one property and leaves the other null.
        /// </summary>
        public FAQQuestionDetailsViewModelParameter(string id_Question) =>  Id_Question = id_Question;

        public FAQQuestionDetailsViewModelParameter(FaqQuestion question) => Question = question;

        public string Id_Question { get; set; }
        public FaqQuestion Question { get; set; }
    }
}
