using System.Collections.Generic;

namespace Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking
{
    /// <summary>
    /// One link, named by the host part of the address, and the screens it stacks: back stack first,
    /// the screen to show last.
    /// </summary>
    public class DeepLink
    {
        private readonly List<DeepLinkStackItemBase> _stackItems = new List<DeepLinkStackItemBase>();

        public DeepLink(string link)
        {
            Link = link;
        }

        public string Link { get; }

        public IEnumerable<DeepLinkStackItemBase> StackItems => _stackItems;

        public DeepLink Add(DeepLinkStackItem stackItem)
        {
            _stackItems.Add(stackItem);
            return this;
        }
    }
}
