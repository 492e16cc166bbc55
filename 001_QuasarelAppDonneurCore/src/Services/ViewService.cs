/*
 * Builds the page for a view model type. It gets the view-model manager from the app's Autofac
 * container, asks it for the page, then makes a view model and links it to that page before
 * returning.
 */
using Autofac;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using System.Threading.Tasks;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services
{
    public class ViewService : IViewService
    {
        public async Task<Page> CreatePage<TViewModel>()
            where TViewModel : ViewModelBase
        {
            var vmManager = App.Container.Resolve<IViewModelManager>();

            var page = vmManager.CreatePage(typeof(TViewModel));
            await vmManager.CreateAndAssociateToView<TViewModel>(page as IView<TViewModel>, App.Container);

            return page;
        }
    }
}
