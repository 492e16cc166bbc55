using System;

namespace Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking
{
    /// <summary>
    /// A screen opened inside the tabbed page of its outer item.
    /// </summary>
    public class DeepLinkStackItemInner : DeepLinkStackItemBase
    {
        public DeepLinkStackItemInner(Type viewModelType) : base(viewModelType, null, true)
        {
        }

        public DeepLinkStackItemInner(Type viewModelType, Type viewModelParameterType) : base(viewModelType, viewModelParameterType, true)
        {
        }

        public DeepLinkStackItemInner Add(DeepLinkStackItemParameter parameter)
        {
            AddParameter(parameter);
            return this;
        }
    }
}
