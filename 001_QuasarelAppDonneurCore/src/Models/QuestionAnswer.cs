/*
 * Plain holder for a question, an answer title and an answer.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class QuestionAnswer
    {
        public string Question { get; set; }
        public string TitleAnswer { get; set; }
        public string Answer { get; set; }
    }
}
