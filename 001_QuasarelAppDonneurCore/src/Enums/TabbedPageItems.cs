namespace Quasarel.AppDonneur.Core.Enums
{
    /// <summary>
    /// Index of the tabs of HomeView, in their order, for App.NavigateIntoTabbedPage.
    /// </summary>
    public static class TabbedPageItems
    {
        public const int Map = 0;
    }
}
