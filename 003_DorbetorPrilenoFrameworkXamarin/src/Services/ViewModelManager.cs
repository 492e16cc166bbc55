/*
 * Creates view models from an Autofac scope, finds and instantiates the page for a view model by
 * naming convention, and binds the two. The generic methods do the work. The non-generic ones read
 * the view model type from the IView<> interface the view implements and call the matching generic
 * method by reflection. Binding initializes the view model before it is handed to the view.
 */
using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using System.Globalization;
using System.Linq;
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

            // The parameter is set only if the view model derives from ViewModelBase<TParam> for
            // exactly that TParam; otherwise the view model is still bound without it.
            if (viewModel is ViewModelBase<TParam> vmWithParam)
            {
                vmWithParam.Parameter = parameter;
            }

            return AssociateToView(viewModel, view);
        }

        /// <summary>
        /// Nothing is done for a null view.
        /// </summary>
        public Task CreateAndAssociateToView(IView view, ILifetimeScope container)
        {
            return InvokeForView(nameof(CreateAndAssociateToView), view, new object[] { view, container });
        }

        public Task CreateAndAssociateToViewWithParameter(IView view, ILifetimeScope container, object parameter)
        {
            // The parameter's runtime type becomes TParam, or object when the parameter is null.
            return InvokeForView(nameof(CreateAndAssociateToViewWithParameter), view, new object[] { view, container, parameter }, parameter?.GetType() ?? typeof(object));
        }

        /// <summary>
        /// Calls the generic method of that name, closed over the view model type of the IView&lt;TViewModel&gt; the view implements.
        /// </summary>
        private Task InvokeForView(string methodName, IView view, object[] arguments, params Type[] otherTypeArguments)
        {
            if (view == null)
            {
                return Task.FromResult(0);
            }

            // First throws if the view implements no IView<>; if it implements several, the first
            // one found is used.
            Type viewModelType = view.GetType().GetInterfaces()
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IView<>))
                .GetGenericArguments()[0];
            // Only the generic definition with that name matches, so the non-generic overload is
            // never called again here.
            return (Task)typeof(ViewModelManager).GetMethods()
                .First(m => m.Name == methodName && m.IsGenericMethodDefinition)
                .MakeGenericMethod(new[] { viewModelType }.Concat(otherTypeArguments).ToArray())
                .Invoke(this, arguments);
        }

        public async Task AssociateToView<TViewModel>(TViewModel viewModel, IView<TViewModel> view) where TViewModel : ViewModelBase
        {
            // A view model already initialized is bound too; it is not initialized again.
            if (view != null)
            {
                // Initialization finishes before Init, so the view receives a prepared view model.
                // With a null view the view model stays unbound and uninitialized.
                await viewModel.InitializeBeforeNavigationIfNecessaryAsync();
                view.Init(viewModel);
            }
        }

        public TViewModel CreateViewModel<TViewModel>(ILifetimeScope container) where TViewModel : ViewModelBase
        {
            return container.Resolve<TViewModel>();
        }

        public Type GetPageTypeForViewModel(Type viewModelType)
        {
            // Every occurrence of "Model" in the full name is removed, e.g.
            // App.ViewModels.LoginViewModel becomes App.Views.LoginView. That type is then looked
            // up in the view model's assembly.
            var viewName = viewModelType.FullName.Replace("Model", string.Empty);
            var viewModelAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            var viewAssemblyName = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewModelAssemblyName);
            // Type.GetType returns null when no such type exists, and CreatePage turns that into
            // an ArgumentException.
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
