using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autofac;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Configuration; 

namespace Quasarel.AppDonneur.Core.Views
{
	/// <summary>
	/// Home page
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeView : TabbedPage<HomeViewModel, Controls.RootViewControl>
	{
		/// <summary>
		/// Identifies the ForceUpdate bindable property
		/// </summary>
		public readonly static BindableProperty ForceUpdateProperty = BindableProperty.Create(
			propertyName: nameof(ForceUpdate),
			returnType: typeof(bool),
			declaringType: typeof(HomeView),
			defaultValue: false,
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Defines whether the Controller is already loaded (avoid reload in case of app running in the background)
		/// </summary>
		private bool _isLoaded;

		/// <summary>
		/// Defines whether the HomeView already has performed first navigation (OnCurrentPageChanged is executed thrice upon initial load)
		/// </summary>
		private bool _hasFirstNavigated;

		/// <summary>
		/// Interaction for choosing index of the main navigation page
		/// </summary>
		private IInteraction<int> _selectIndexInteraction;

		/// <summary>
		/// Initializes a new instance of the <see cref="Views.HomeView"/> class.
		/// </summary>
		public HomeView()
			: base(App.Container)
		{
			this.InitializeComponent();

			// disable swiping to change pages
			Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSwipePagingEnabled(this.On<Xamarin.Forms.PlatformConfiguration.Android>(), false);
			this._isLoaded = false;
			this.SelectedTabColor = Color.White;
		}

		/// <summary>
		/// _tabs
		/// </summary>
		private List<NavigationPage> _tabs = new List<NavigationPage>(4);

		/// <summary>
		/// ForceUpdate property
		/// </summary>
		public bool ForceUpdate
		{
			get => (bool)this.GetValue(ForceUpdateProperty);
			set => this.SetValue(ForceUpdateProperty, value);
		}

		/// <summary>
		/// Sets up the content of a child page.
		/// </summary>
		protected override void SetupContent(Page content, int index) {
			base.SetupContent(content,index);
		}

		/// <summary>
		/// Raises the appearing event.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// MyTabbedPage is only registered on the first appearance, so returning from the
			// background does not reassign it.
			if (!this._isLoaded && Application.Current != null)
			{
				(Application.Current as App).MyTabbedPage = this;
				this._isLoaded = true;
			}

			// Icons are refreshed on every appearance so the selected icon matches the current
			// tab.
			this.SetTabIcons();

			if(
				Config.AppConfig.IsClassicUserAuth
				&& !string.IsNullOrEmpty(App.AuthDeeplinkUrl)
			)
			{
				// The deep link is checked against the login return prefix first. A link that
				// matches neither return URL is ignored.
				if(App.AuthDeeplinkUrl.StartsWith(Config.AppConfig.ClassicUserAuthLoginReturnUrl))
				{
					// On platforms other than iOS, navigation waits 500 ms before leaving the
					// page.
					if(Device.RuntimePlatform != "iOS")
					{
						await Task.Delay(500);
					}

					// The deep link value is not cleared here, so every later appearance of this
					// page while it still starts with the login URL navigates again.
					await App.Container.Resolve<INavigationService>().NavigateToInsideParentAsync<AuthentificationViewModel>();
				}
				// NOTE : logout return url is intercepted first by Firabase redirect for a few seconds and finally redirected to another page
				// The URL catched wont contain LogoutReturnUrl
				else if(App.AuthDeeplinkUrl.StartsWith(Config.AppConfig.ClassicUserAuthLogoutReturnUrl))
				{
					await App.Container.Resolve<IProfileService>().ClassicAuthUnloadProfile();
				}
			}
		}

		/// <summary>
		/// Occurs when current page changed.
		/// </summary>
		protected async override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();
			var viewModel = this.ViewModel;
			if (viewModel != null)
			{
				viewModel.CurrentNavigationPage = this.CurrentPage as NavigationPage;
				// IndexOf returns -1 when CurrentPage is not one of the children, for example
				// while the tabs are still being added during load.
				viewModel.CurrentNavigationPageIndex = this.Children.IndexOf(this.CurrentPage);
			}

			if(this.Children.Any()) {
				// The first change during initial load only sets the flag, so analytics records
				// only tab switches made after the page is set up.
				if (_hasFirstNavigated)
				{
					// Stays "Plus" when the current page matches none of the first four children.
					string analyticsTapName = "Plus";			

					// iOS does not update the selected tab's icon by itself, so it is set here.
					this.SetTabIcons();
					
					// The analytics names follow the child order declared in the XAML: map, quiz,
					// appointments, menu. Reordering the tabs there changes which name is logged.
					if (this.CurrentPage == this.Children[0]) {
						analyticsTapName = "Carte";
					}
					else if (this.CurrentPage == this.Children[1]) {
						analyticsTapName = "Questionnaire";
					}
					else if (this.CurrentPage == this.Children[2]) {
						analyticsTapName = "Rdv";
					}
					else if (this.CurrentPage == this.Children[3]) {
						analyticsTapName = "Profil";
					}

					var analyticsService = App.Container.Resolve<IAnalyticsService>();
					analyticsService.LogEvent(string.Format("Clic onglet"), new Dictionary<string, string>() { { "Onglet", analyticsTapName } });
				}
				else
				{
					_hasFirstNavigated = true;
				}
			}
		}
		public override void OnViewModelAttached()
		{
			var viewModel = this.ViewModel;
			// Unlike OnCurrentPageChanged, this does not check ViewModel for null.
			viewModel.CurrentNavigationPage = this.CurrentPage as NavigationPage;
			viewModel.CurrentNavigationPageIndex = this.Children.IndexOf(this.CurrentPage);

			// Connects the view model's SelectIndexInteraction to OnSelectIndexRequested, which
			// lets the view model change the selected tab.
			this.SetInteraction(ref this._selectIndexInteraction, vm => vm.SelectIndexInteraction, new Interaction<int>(), this.OnSelectIndexRequested);
		}

		/// <summary>
		/// Called when the select index is requested
		/// </summary>
		private void OnSelectIndexRequested(object sender, ValueEventArgs<int> e)
		{
			// e.Value must be a valid index into Children (0 to 3 with the XAML tabs), or the
			// indexer throws.
			this.CurrentPage = this.Children[e.Value];
		}

		/// <summary>
		/// Update TabIcons to match look & feel specifications
		/// </summary>
		private void SetTabIcons()
		{
			if (Device.RuntimePlatform == "iOS") 
			{
				// Icons are set on the children themselves: reading a child's Navigation on a tabbed page can throw Java.Lang.IllegalArgumentException (don't use Children Navigation if not existing).
				this.Children[0].IconImageSource = this.CurrentPage == this.Children[0] ? "ic_ou_donner_selected.png" : "ic_ou_donner.png";
				this.Children[1].IconImageSource = this.CurrentPage == this.Children[1] ? "ic_questionnaire_selected.png" : "ic_questionnaire.png";
				this.Children[2].IconImageSource = this.CurrentPage == this.Children[2] ? "ic_rdv_selected.png" : "ic_rdv.png";
				this.Children[3].IconImageSource = this.CurrentPage == this.Children[3] ? "ic_menu_selected.png" : "ic_menu.png";
			}
		}
	}
}
