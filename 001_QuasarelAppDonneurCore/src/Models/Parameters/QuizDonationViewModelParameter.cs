/*
 * Passes quiz steps, a selected index and an optional donation type, where null leaves the type
 * unset.
 */
using Quasarel.AppDonneur.Core.Models.QuizDonation;
using System.Collections.ObjectModel;

namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class QuizDonationViewModelParameter
    {
        public ObservableCollection<QuizStep> Steps { get; set; }
        public int SelectedIndex { get; set; }

        public Donation.EDonationType? DonnationType { get; set; }
    }
}
