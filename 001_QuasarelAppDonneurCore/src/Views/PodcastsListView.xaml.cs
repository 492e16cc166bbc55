/*
 * Code-behind for a Xamarin.Forms page that binds a PodcastsListViewModel to a RootViewControl
 * through the generic ViewBase, with its XAML layout compiled at build time.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Views
{
    using System.ComponentModel;
    using Controls;
    using ViewModels;
    using System;
    using Quasarel.AppDonneur.Core.Models;
    using Quasarel.AppDonneur.Core.Services;
    using Xamarin.Essentials;
    using Xamarin.Forms.Xaml;
    using Grid = Xamarin.Forms.Grid;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PodcastsListView : Dorbetor.Prileno.Framework.Xamarin.Views.ViewBase<PodcastsListViewModel, RootViewControl>
    {

        public PodcastsListView()
        {
            // Builds the elements declared in the matching XAML, so named elements and event
            // handlers exist only after this call.
            InitializeComponent();
        }

        private void MediaElement_MediaEnded(object sender, System.EventArgs e)
        {
        }

        private void MediaElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
            }
            else
            {
            }
        }

    }
}
