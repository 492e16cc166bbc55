using System;
using System.Threading.Tasks;
using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;

namespace Dorbetor.Prileno.Framework.Xamarin.Services.Contracts
{
    /// <summary>
    /// Creates the page of a view model type and binds a view model resolved from the container to it.
    /// </summary>
    public interface IViewModelManager
    {
        Page CreatePage(Type viewModelType);

        Task CreateAndAssociateToView<TViewModel>(IView<TViewModel> view, ILifetimeScope container) where TViewModel : ViewModelBase;

        Task CreateAndAssociateToViewWithParameter<TViewModel, TParam>(IView<TViewModel> view, ILifetimeScope container, TParam parameter) where TViewModel : ViewModelBase;

        /// <summary>
        /// Same as the generic form, the view model type being the one of the IView&lt;TViewModel&gt; the view implements.
        /// </summary>
        Task CreateAndAssociateToView(IView view, ILifetimeScope container);

        Task CreateAndAssociateToViewWithParameter(IView view, ILifetimeScope container, object parameter);
    }
}
