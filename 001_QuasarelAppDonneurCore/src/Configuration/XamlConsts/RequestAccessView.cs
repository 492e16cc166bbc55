/*
 * Holds the automation identifier for a request-access view's introduction element.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class RequestAccessView
    {
        public const string RequestAccessIntroductionAutomationId = "RequestAccessIntroduction";
    }
    
}
