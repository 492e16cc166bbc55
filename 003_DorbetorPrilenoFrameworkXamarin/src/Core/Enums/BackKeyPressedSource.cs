namespace Dorbetor.Prileno.Framework.Xamarin.Core.Enums
{
    /// <summary>
    /// Where a back press comes from: the navigation bar button or the system (hardware) key.
    /// </summary>
    public enum BackKeyPressedSource
    {
        BackKey,
        SystemBackKey
    }
}
