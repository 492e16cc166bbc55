/*
 * AutomationId string kept as a constant so XAML and other code use one spelling.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class AuthentificationView
    {
        public const string ButtonRequestAccessAutomationId = "ButtonRequestAccess";
    }
}
