using System;
using System.Collections.Generic;
using Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking;

namespace Dorbetor.Prileno.Framework.Xamarin.Services.Contracts
{
    /// <summary>
    /// Turns an application link into the stack of screens to open.
    /// </summary>
    public interface IDeepLinkService
    {
        void Configure(DeepLinkProtocol protocol);

        List<DeepLinkStackItemBase> GetStackItemsFromDeepLink(Uri deeplink);
    }
}
