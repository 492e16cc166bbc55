/*
 * Holds the automation identifier for a profile view's donation button.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class ProfileView
    {
        public const string ButtonDonationAutomationId = "ButtonDonation";
    }

}
