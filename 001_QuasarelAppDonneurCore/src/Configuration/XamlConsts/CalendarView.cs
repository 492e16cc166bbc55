/*
 * Constant AutomationId for the calendar control, kept in one place.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class CalendarView
    {
        public const string CalendarControlAutomationId = "CalendarControl";
    }
}
