using Dorbetor.Prileno.Framework.Xamarin.ViewModels;

namespace Dorbetor.Prileno.Framework.Xamarin.Views
{
    /// <summary>
    /// A page bound to a view model.
    /// </summary>
    public interface IView
    {
        ViewModelBase ViewModel { get; set; }

        void UpdateNavigationVisibility();
    }

    /// <summary>
    /// A page bound to a view model of type TViewModel through its component.
    /// </summary>
    public interface IView<TViewModel> : IView where TViewModel : ViewModelBase
    {
        new TViewModel ViewModel { get; set; }

        IViewComponent<TViewModel> Component { get; }

        void Init(TViewModel viewModel);

        void OnViewModelAttached();
    }
}
