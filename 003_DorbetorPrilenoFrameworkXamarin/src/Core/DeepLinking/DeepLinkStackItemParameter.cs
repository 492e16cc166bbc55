namespace Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking
{
    /// <summary>
    /// A query key of the link; Key is also the name of the parameter property it fills.
    /// </summary>
    public class DeepLinkStackItemParameter
    {
        public DeepLinkStackItemParameter(string key)
        {
            Key = key;
        }

        public string Key { get; }

        /// <summary>
        /// The key's value in the last link read, null when absent.
        /// </summary>
        public string Value { get; set; }
    }
}
