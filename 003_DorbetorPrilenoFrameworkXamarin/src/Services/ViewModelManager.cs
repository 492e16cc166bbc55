using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorbetor.Prileno.Framework.Xamarin.Services
{
    public class ViewModelManager : IViewModelManager
    {
        public Task CreateAndAssociateToView<TViewModel>(IView<TViewModel> view, ILifetimeScope container) where TViewModel : ViewModelBase
        {
            var viewModel = CreateViewModel<TViewModel>(container);

            return AssociateToView(viewModel, view);
        }

        public Task CreateAndAssociateToViewWithParameter<TViewModel, TParam>(IView<TViewModel> view, ILifetimeScope container, TParam parameter)
            where TViewModel : ViewModelBase
        {
            var viewModel = CreateViewModel<TViewModel>(container);

            // A parameter whose type does not match the view model's parameter type is silently
            // dropped.
            if (viewModel is ViewModelBase<TParam> vmWithParam)
            {
                vmWithParam.Parameter = parameter;
            }

            return AssociateToView(viewModel, view);
        }

        public async Task AssociateToView<TViewModel>(TViewModel viewModel, IView<TViewModel> view) where TViewModel : ViewModelBase
        {
            // The view is bound only when before-navigation initialization returns true; otherwise
            // the page keeps no view model.
            if (view != null &&
                await viewModel.InitializeBeforeNavigationIfNecessaryAsync())
            {
                view.Init(viewModel);
            }
        }

        public TViewModel CreateViewModel<TViewModel>(ILifetimeScope container) where TViewModel : ViewModelBase
        {
            return container.Resolve<TViewModel>();
        }

        public Type GetPageTypeForViewModel(Type viewModelType)
        {
            // Maps a name by dropping every "Model"; e.g. App.ViewModels.HomeViewModel becomes
            // App.Views.HomeView. The page must be in the same assembly.
            var viewName = viewModelType.FullName.Replace("Model", string.Empty);
            var viewModelAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            var viewAssemblyName = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewModelAssemblyName);
            var viewType = Type.GetType(viewAssemblyName);
            return viewType;
        }

        public Page CreatePage(Type viewModelType)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                throw new ArgumentException($"Cannot locate page type for {viewModelType}");
            }

            // Needs a public parameterless constructor; a type that is not a Page gives null.
            return Activator.CreateInstance(pageType) as Page;
        }
    }
}
