/*
 * Code-behind for the side menu view, typed to SideMenuViewModel and RootViewControl through its
 * base class, which keeps iOS content inside the safe area and then builds its XAML.
 */
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Quasarel.AppDonneur.Core.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SideMenuView : global::Dorbetor.Prileno.Framework.Xamarin.Views.ViewBase<global::Quasarel.AppDonneur.Core.ViewModels.SideMenuViewModel, global::Quasarel.AppDonneur.Core.Controls.RootViewControl> {
        
        public SideMenuView()
        {
            // iOS Specific Implementation
            On<global::Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // Builds the controls declared in the XAML, which is compiled ahead of time because of
            // the XamlCompilation attribute.
            InitializeComponent();
        }
    }
}
