namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// Base page of the app's popups: the Rg popup page, styled by the Stl.PopupPage styles.
    /// </summary>
    public class PopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
    }
}
