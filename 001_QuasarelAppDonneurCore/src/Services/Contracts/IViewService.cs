using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    /// <summary>
    /// Builds a page from its ViewModel type, so pages are not made by hand.
    /// </summary>
    public interface IViewService
    {
        /// <summary>
        /// Creates a page for the given ViewModel
        /// </summary>
        /// <typeparam name="TViewModel">Reference to the <see cref="ViewModelBase"/> with which the view needs to be created</typeparam>
        /// <returns></returns>
        Task<Page> CreatePage<TViewModel>() where TViewModel : ViewModelBase;
    };
}
