namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// XCT Init caller
    /// </summary>
    internal sealed class XCTInitCaller
    {
        /// <summary>
        /// Calls the XCT Init method
        /// </summary>
        public void CallInit() => Helpers.XCT.Init();
    }
}
