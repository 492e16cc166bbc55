using System.Collections.Generic;

namespace Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking
{
    /// <summary>
    /// The application's link scheme (e.g. "app://") and the links it opens.
    /// </summary>
    public class DeepLinkProtocol
    {
        private readonly List<DeepLink> _deepLinksList = new List<DeepLink>();

        public DeepLinkProtocol(string protocol)
        {
            Protocol = protocol;
        }

        public string Protocol { get; }

        public IEnumerable<DeepLink> DeepLinksList => _deepLinksList;

        public DeepLinkProtocol Add(DeepLink deepLink)
        {
            _deepLinksList.Add(deepLink);
            return this;
        }
    }
}
