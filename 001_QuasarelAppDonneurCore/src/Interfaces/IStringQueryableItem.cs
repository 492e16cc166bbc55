/*
 * Exposes a read-only Tag string, the item type taken by IPopupService's search list popup.
 */
namespace Quasarel.AppDonneur.Core.Interfaces
{
    public interface IStringQueryableItem
    {
        string Tag { get; }
    }
}
