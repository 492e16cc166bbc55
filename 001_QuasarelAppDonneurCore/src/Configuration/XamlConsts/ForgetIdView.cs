/*
 * Holds the automation identifier for a view's request-access button.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class ForgetIdView
    {
        public const string ButtonRequestAccessAutomationId = "ButtonRequestAccess";
    }
    
}
