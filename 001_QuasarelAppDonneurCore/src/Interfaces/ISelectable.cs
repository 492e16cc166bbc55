/*
 * Marks items that expose a read-only selected flag.
 */
namespace Quasarel.AppDonneur.Core.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; }
    }
}
