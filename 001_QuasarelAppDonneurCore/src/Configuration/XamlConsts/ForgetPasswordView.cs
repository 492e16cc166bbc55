/*
 * Holds a button automation identifier with the same value as the ForgetIdView constant.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class ForgetPasswordView
    {
        public const string ButtonRequestAccessAutomationId = "ButtonRequestAccess";
    }
}
