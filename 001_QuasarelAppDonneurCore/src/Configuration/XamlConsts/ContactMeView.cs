/*
 * AutomationId constants for the five contact-preference switches; each value is the constant's
 * name without its AutomationId suffix.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class ContactMeView
    {
        public const string SwitchEmailAutomationId = "SwitchEmail";
        public const string SwitchSMSAutomationId = "SwitchSMS";
        public const string SwitchPhoneAutomationId = "SwitchPhone";
        public const string SwitchDeliverAutomationId = "SwitchDeliver";
        public const string SwitchNotificationAutomationId = "SwitchNotification";
    }
}
