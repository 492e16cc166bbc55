/*
 * Lists six touch phases, valued 0 to 5 in declared order.
 */
namespace Quasarel.AppDonneur.Core.Controls.Effects
{
    public enum TouchActionType
    {
        Pressed,
        Entered,
        Moved,
        Released,
        Exited,
        Cancelled
    };
}
