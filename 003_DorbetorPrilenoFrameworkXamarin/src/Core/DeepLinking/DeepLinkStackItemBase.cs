using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking
{
    /// <summary>
    /// A screen of a deep link: its view model type and, if any, the parameter built from the link's query.
    /// </summary>
    public abstract class DeepLinkStackItemBase
    {
        private readonly List<DeepLinkStackItemParameter> _parameters = new List<DeepLinkStackItemParameter>();

        protected DeepLinkStackItemBase(Type viewModelType, Type viewModelParameterType, bool isInner, int? multipageSelectedIndex = null)
        {
            ViewModelType = viewModelType;
            ViewModelParameterType = viewModelParameterType;
            IsInner = isInner;
            MultipageSelectedIndex = multipageSelectedIndex;
        }

        public Type ViewModelType { get; }

        public Type ViewModelParameterType { get; }

        public bool HasParameter => ViewModelParameterType != null;

        /// <summary>
        /// Built by InitParam, of type ViewModelParameterType.
        /// </summary>
        public object Parameter { get; private set; }

        /// <summary>
        /// True for a screen opened inside the tabbed page of its outer item.
        /// </summary>
        public bool IsInner { get; }

        /// <summary>
        /// Tab to select on a tabbed page.
        /// </summary>
        public int? MultipageSelectedIndex { get; }

        public IEnumerable<DeepLinkStackItemParameter> DeepLinkStackItemParametersList => _parameters;

        /// <summary>
        /// Creates the parameter and sets each property named by a parameter key to its value,
        /// converted to the property's type; a null value leaves the property unset.
        /// </summary>
        public void InitParam()
        {
            if (!HasParameter)
            {
                return;
            }

            object parameter = Activator.CreateInstance(ViewModelParameterType);
            foreach (DeepLinkStackItemParameter item in _parameters)
            {
                if (item.Value != null)
                {
                    PropertyInfo property = ViewModelParameterType.GetProperty(item.Key);
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(parameter, Convert.ChangeType(item.Value, type, CultureInfo.InvariantCulture));
                }
            }

            Parameter = parameter;
        }

        protected void AddParameter(DeepLinkStackItemParameter parameter)
        {
            _parameters.Add(parameter);
        }
    }
}
