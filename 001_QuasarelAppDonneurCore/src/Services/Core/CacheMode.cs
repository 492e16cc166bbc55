namespace Quasarel.AppDonneur.Core.Services.Core
{
    /// <summary>
    /// Mode list of the store cache mode 
    /// </summary>
    public enum CacheMode
    {
        /// <summary>
        /// Secure = Store in cache named "DemoApp.Secure". Use key chain on iOS and encrypted shared preferences on Android.
        /// </summary>
        Secure,
        /// <summary>
        /// User = Store in cache named the current user id. Must login in normal cache type, and store in DemoApp.Default cache otherwise by default.
        /// </summary>
        User,
        /// <summary>
        /// Device = Store in cache named "DemoApp.Default".
        /// </summary>
        Device,
        /// <summary>
        /// InMemory = Store in memory. Cache is cleared if system memory is low.
        /// </summary>
        InMemory
    }
}
