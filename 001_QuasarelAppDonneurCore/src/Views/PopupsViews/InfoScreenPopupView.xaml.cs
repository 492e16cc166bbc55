using System;
using Autofac;
using Quasarel.AppDonneur.Core.Controls;
using Rg.Plugins.Popup.Services;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InfoScreenPopupView : PopupPage
	{
		public static readonly BindableProperty InfoSourceProperty = BindableProperty.Create("InfoSource", typeof(string), typeof(InfoScreenPopupView), null, BindingMode.OneWay, null, InfoSourceChanged);
		public string InfoSource
		{
			get { return (string)GetValue(InfoSourceProperty); }
			set { SetValue(InfoSourceProperty, value); }
		}

		private static void InfoSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// On object operands this compares references, so equal strings held in separate
			// instances still get through.
			if (oldValue == newValue)
			{
				return;
			}

			// A null new value matches no pattern, so clearing InfoSource leaves the previous
			// image in place.
			if (bindable is InfoScreenPopupView view &&
				newValue is string uri)
			{
				view.imgInfo.Source = new UriImageSource
				{
					Uri = new Uri(uri),
					CacheValidity = TimeSpan.FromSeconds(60),
					CachingEnabled = true
				};
			}
		}

		public static readonly BindableProperty ActionUrlProperty = BindableProperty.Create("ActionUrl", typeof(string), typeof(InfoScreenPopupView), null, BindingMode.OneWay, null, ActionUrlChanged);
		public string ActionUrl
		{
			get { return (string)GetValue(ActionUrlProperty); }
			set { SetValue(ActionUrlProperty, value); }
		}

		private static void ActionUrlChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (oldValue == newValue)
			{
				return;
			}

			if (bindable is InfoScreenPopupView view &&
				newValue is string uri)
			{
				view.btnOpen.IsVisible = !string.IsNullOrEmpty(uri);
			}
		}

		public InfoScreenPopupView()
		{
			InitializeComponent();
		}

		private async void BtnOpen_Clicked(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(ActionUrl))
			{
				// The popup is closed before the link is handled, so it is gone even if opening
				// the link throws.
				await PopupNavigation.Instance.PopAsync();
				try
				{
					if (ActionUrl.StartsWith("quasarel://"))
					{
						await App.RequestDeeplink(new Uri(ActionUrl));
					}
					else
					{
						await Launcher.OpenAsync(ActionUrl);
					}
				}
				catch (Exception ex)
				{
					App.Container.Resolve<ILog>().Log(LogLevel.Error, null, ex);
				}
			}
		}

		private async void BtnClose_Clicked(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PopAsync();
		}

		private void ImgInfo_ImageLoaded(object sender, EventArgs e)
		{
			double widthControl = this.imgInfo.Width;
			// For example, an 800x400 cached image gives a ratio of 2, so a control 300 wide gets
			// a height request of 150.
			double RatioWidthHeight = (double)this.imgInfo.CacheImage.Width.Value / (double)this.imgInfo.CacheImage.Height.Value;

			this.imgInfo.HeightRequest = widthControl / RatioWidthHeight;
		}
	}
}
