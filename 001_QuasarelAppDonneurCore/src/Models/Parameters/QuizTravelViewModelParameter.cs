/*
 * Passes a travel quiz question, its chosen answer, and the current and total step counts.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    using QuizDonation;

    public class QuizTravelViewModelParameter
    {
        public QuizQuestion TravelQuestion { get; set; }
        public QuizAnswer TravelSelectedAnswer { get; set; }
        public int CurrentStep { get; set; }
        public int TotalSteps { get; set; }
    }
}
