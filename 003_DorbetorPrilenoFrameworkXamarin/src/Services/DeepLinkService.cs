/*
 * Maps an incoming deep-link URI to the navigation stack items declared for it in a
 * DeepLinkProtocol, which Configure must supply first. GetStackItemsFromDeepLink checks the URI
 * prefix, picks the DeepLink whose Link equals the URI host, and fills every declared parameter
 * from the query string. Nested inner items are filled the same way. The filled objects are the
 * ones held by the configured protocol, so they are returned as-is and are refilled on the next
 * call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;

namespace Dorbetor.Prileno.Framework.Xamarin.Services
{
    public class DeepLinkService : IDeepLinkService
    {
        /// <summary>
        /// Protocol d'application
        /// </summary>
        public DeepLinkProtocol Protocol { get; set; }

        #region IDeepLinkService implementation

        /// <summary>
        /// permet de configurer le protocole d'ouverture de l'application
        /// </summary>
        /// <param name="protocol">protocol d'application</param>
        public void Configure(DeepLinkProtocol protocol)
        {
            Protocol = protocol;
        }

        /// <summary>
        /// permet de récupérer le DeepLink à partir d'un lien
        /// </summary>
        public List<DeepLinkStackItemBase> GetStackItemsFromDeepLink(Uri deeplink)
        {
            // Configure must be called before any lookup, otherwise this explicit exception is
            // raised.
            if (Protocol == null)
            {
                throw new NullReferenceException("Le protocole n'est pas configuré, un appel à Configure() est nécésssaire");
            }

            // A plain string prefix test on the full URI text; a URI that does not start with the
            // protocol falls through to the null return.
            if (deeplink.ToString().StartsWith(Protocol.Protocol))
            {
                DeepLink deepLinkData = Protocol.DeepLinksList.FirstOrDefault<DeepLink>(dl => dl.Link == deeplink.Host);
                string queryString = deeplink.Query;
                // For the query "?id=5&tab=2" this gives a collection with id = "5" and tab = "2".
                NameValueCollection nameValueCollection = System.Web.HttpUtility.ParseQueryString(queryString);
                if (deepLinkData != null)
                {
                    List<DeepLinkStackItemBase> stackItemsResult = new List<DeepLinkStackItemBase>();
                    foreach (DeepLinkStackItemBase item in deepLinkData.StackItems)
                    {
                        if (item.DeepLinkStackItemParametersList.Any<DeepLinkStackItemParameter>())
                        {
                            foreach (DeepLinkStackItemParameter param in item.DeepLinkStackItemParametersList)
                            {
                                // A key absent from the query string reads back as null,
                                // overwriting any value left by an earlier link.
                                param.Value = nameValueCollection[param.Key];
                            }

                        }
                        // Only DeepLinkStackItem instances carry inner items; other
                        // DeepLinkStackItemBase subclasses skip this block.
                        if (item is DeepLinkStackItem && ((DeepLinkStackItem)item).HasStackItemInner)
                        {
                            foreach (DeepLinkStackItemInner itemInner in ((DeepLinkStackItem)item).StackItemInnerList)
                            {
                                if (itemInner.DeepLinkStackItemParametersList.Any<DeepLinkStackItemParameter>())
                                {
                                    foreach (DeepLinkStackItemParameter param in itemInner.DeepLinkStackItemParametersList)
                                    {
                                        param.Value = nameValueCollection[param.Key];
                                    }

                                }
                                // InitParam runs only after the inner item's parameter values are
                                // assigned, and before the outer item's own InitParam.
                                itemInner.InitParam();
                            }
                        }
                        item.InitParam();
                        stackItemsResult.Add(item);
                    }
                    return stackItemsResult;
                }
            }
            // Null means either a prefix mismatch or no definition for the host.
            return null;
        }

       

        #endregion

    }
}
