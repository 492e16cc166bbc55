/*
 * Carries one flag asking the profile page to clear the navigation back stack.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class ProfileViewModelParameter
    {
        public bool ClearBackStack { get; set; }
    }
}
