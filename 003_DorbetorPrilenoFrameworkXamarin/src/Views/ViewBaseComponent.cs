/*
 * Implements the page helper for a Xamarin.Forms Page that is also an IView. Content and
 * HasNavigationBar read and write bindable properties on the host page, and the change callbacks
 * push new values into the root control created by InitRoot. Init attaches the view-model and
 * forwards page lifecycle events to it. SetInteraction keeps a view field and a view-model
 * property pointing at one interaction object, with a single handler subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Xamarin.Forms;
using Dorbetor.Prileno.Framework.Xamarin.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;

namespace Dorbetor.Prileno.Framework.Xamarin.Views
{
    public class ViewBaseComponent<TView, TViewModel> : IViewComponent<TViewModel> where TView : Page, IView<TViewModel> where TViewModel : ViewModelBase
    {
        private readonly TView _hostView;
        private readonly BindableProperty _hasNavigationBarProperty;
        private readonly BindableProperty _contentProperty;

        /// <summary>
        /// The two bindable properties must be declared on the host page type, since values are
        /// stored on the host.
        /// </summary>
        public ViewBaseComponent(TView attachTo, BindableProperty contentPropertyChanged, BindableProperty hasNavigationBarProperty)
        {
            _hostView = attachTo;
            _contentProperty = contentPropertyChanged;
            _hasNavigationBarProperty = hasNavigationBarProperty;
        }

        #region Properties
        public View Content
        {
            get => (View)_hostView.GetValue(_contentProperty);
            set => _hostView.SetValue(_contentProperty, value);
        }

        public bool HasNavigationBar
        {
            get => (bool)_hostView.GetValue(_hasNavigationBarProperty);
            set => _hostView.SetValue(_hasNavigationBarProperty, value);
        }

        public IRootViewControl Root
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Uses the component of the page passed in, so InitRoot must already have run on it;
        /// non-View values are ignored.
        /// </summary>
        public void ContentPropertyChanged(IView<TViewModel> uc, object oldValue, object newValue)
        {
            if (oldValue != newValue && newValue is View newContent && uc != null)
            {
                uc.Component.Root.SetContent(newContent);
            }
        }

        public void HasNavigationBarChanged(IView<TViewModel> uc, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                // The bindable property is expected to hold a bool, as this cast fails for any
                // other value.
                bool hasNavigationBar = (bool)newValue;
                if (uc != null)
                {
                    uc.Component.Root.SetHasNavigationBar(hasNavigationBar);
                }
            }
        }

        public void ViewAppearing(object sender, EventArgs e)
        {
            _hostView.ViewModel?.ViewAppearing();
        }

        public void ViewDisappearing(object sender, EventArgs e)
        {
            _hostView.ViewModel?.ViewDisappearing();
        }

        /// <summary>
        /// The view-model is set before the handlers are hooked and before OnViewModelAttached, so
        /// both see it; each call subscribes the handlers again.
        /// </summary>
        public void Init(TViewModel viewModel)
        {
            _hostView.ViewModel = viewModel;
            _hostView.Appearing += ViewAppearing;
            _hostView.Disappearing += ViewDisappearing;
            _hostView.OnViewModelAttached();
        }

        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor; only a
        /// ContentPage gets the root as its content, and a root that is not a View leaves that
        /// content null.
        /// </summary>
        public void InitRoot<TRootControl>() where TRootControl : IRootViewControl
        {
            Root = Activator.CreateInstance<TRootControl>();

            if (_hostView is ContentPage contentPage)
            {
                contentPage.Content = Root as View;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the same instance is assigned again. The handler
        /// is moved from the old interaction to the new one, so value must not be null. The
        /// expression body must be a plain member access to a property, such as vm =&gt;
        /// vm.Confirm, or the casts throw, and Init must have set the view-model first.
        /// </summary>
        public bool SetInteraction(ref IInteraction fromViewProperty, Expression<Func<TViewModel, IInteraction>> toViewModelProperty, IInteraction value, EventHandler eventHandler)
        {
            if (EqualityComparer<IInteraction>.Default.Equals(fromViewProperty, value))
            {
                return false;
            }
            if (fromViewProperty != null)
            {
                fromViewProperty.Requested -= eventHandler;
            }

            fromViewProperty = value;
            fromViewProperty.Requested += eventHandler;
            MemberExpression memberExpression = (MemberExpression)toViewModelProperty.Body;
            PropertyInfo propertyInfo = (PropertyInfo)memberExpression.Member;
            propertyInfo.SetValue(_hostView.ViewModel, value);
            return true;
        }

        /// <summary>
        /// Same steps as the non-generic overload, for interactions that carry a typed context.
        /// </summary>
        public bool SetInteraction<T>(ref IInteraction<T> fromViewProperty, Expression<Func<TViewModel, IInteraction<T>>> toViewModelProperty, IInteraction<T> value, EventHandler<ValueEventArgs<T>> eventHandler)
        {
            if (EqualityComparer<IInteraction<T>>.Default.Equals(fromViewProperty, value))
            {
                return false;
            }
            if (fromViewProperty != null)
            {
                fromViewProperty.Requested -= eventHandler;
            }

            fromViewProperty = value;
            fromViewProperty.Requested += eventHandler;
            MemberExpression memberExpression = (MemberExpression)toViewModelProperty.Body;
            PropertyInfo propertyInfo = (PropertyInfo)memberExpression.Member;
            propertyInfo.SetValue(_hostView.ViewModel, value);
            return true;
        }

        public bool OnBackButtonPressed()
        {
            // Unlike the other forwarders this assumes a view-model is attached.
            return _hostView.ViewModel.OnBackKeyPressed(BackKeyPressedSource.SystemBackKey);
        }

        public void UpdateNavigationVisibility()
        {
            // Does nothing until Init has attached a view-model.
            _hostView.ViewModel?.UpdateNavigationVisibility(_hostView);
        }
        #endregion
    }
}
