/*
 * An outer screen of a deep link, always built with IsInner false. It can hold inner items, opened
 * inside its tabbed page, and query keys that fill its parameter. Each Add method returns the
 * item, so a link is declared as one chained expression.
 */
using System;
using System.Collections.Generic;

namespace Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking
{
    /// <summary>
    /// A screen pushed as its own section, with the screens to open inside it.
    /// </summary>
    public class DeepLinkStackItem : DeepLinkStackItemBase
    {
        private readonly List<DeepLinkStackItemInner> _stackItemInnerList = new List<DeepLinkStackItemInner>();

        /// <summary>
        /// No parameter type is given, so InitParam creates nothing for this screen.
        /// </summary>
        public DeepLinkStackItem(Type viewModelType) : base(viewModelType, null, false)
        {
        }

        /// <summary>
        /// multipageSelectedIndex is the tab to select.
        /// </summary>
        public DeepLinkStackItem(Type viewModelType, int multipageSelectedIndex) : base(viewModelType, null, false, multipageSelectedIndex)
        {
        }

        /// <summary>
        /// The keys added through Add fill the properties of viewModelParameterType when InitParam
        /// runs.
        /// </summary>
        public DeepLinkStackItem(Type viewModelType, Type viewModelParameterType) : base(viewModelType, viewModelParameterType, false)
        {
        }

        public bool HasStackItemInner => _stackItemInnerList.Count > 0;

        public IEnumerable<DeepLinkStackItemInner> StackItemInnerList => _stackItemInnerList;

        public DeepLinkStackItem AddInner(DeepLinkStackItemInner stackItemInner)
        {
            _stackItemInnerList.Add(stackItemInner);
            return this;
        }

        public DeepLinkStackItem Add(DeepLinkStackItemParameter parameter)
        {
            AddParameter(parameter);
            return this;
        }
    }
}
