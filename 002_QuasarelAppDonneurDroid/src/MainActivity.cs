/*
 * Android entry activity that prepares the shared Xamarin.Forms app: it sets the toolbar and tab
 * layouts, forces French culture, initializes the UI and media plugins, reads an optional deeplink
 * from the launch intent, and loads App with a callback that registers Android implementations in
 * its Autofac container. It then starts the local notification and Firebase messaging services, so
 * these run only after the application has been loaded.
 */
using System;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Autofac;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Droid.Services;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XamForms.Controls.Droid;
using Platform = Xamarin.Essentials.Platform;

namespace Quasarel.AppDonneur.Droid
{
    /// <summary>
    /// SingleTop means an intent sent while this activity is already on top reuses it instead of
    /// running OnCreate again. ScreenSize changes are handled in place rather than by recreating
    /// the activity.
    /// </summary>
    [Activity(Icon = "@drawable/icon", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
		/// <summary>
		/// Log tag used by every Log call in this class.
		/// </summary>
		private const string _tag = "Quasarel.AppDonneur.Droid.MainActivity";

		protected override void OnCreate(Bundle bundle)
        {
            // Both layouts must be assigned before base.OnCreate, which uses them when building
            // the Forms activity views.
            ToolbarResource = Resource.Layout.toolbar;
            TabLayoutResource = Resource.Layout.tabs;

            base.OnCreate(bundle);

            // pour avoir le formatage établie dans la version Windows
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");

            // Initialisation des composants
            Popup.Init(this);
            // Forms must be initialized before LoadApplication creates App and its pages.
            Forms.Init(this, bundle);
            Platform.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            MediaManager.CrossMediaManager.Current.Init();
            Calendar.Init();

            // Null when the intent carries no usable deeplink; App receives that value as is.
            var deeplink = GetIntentDeeplinkUri(Intent);

            // RegisterSpecific is handed over as a method, letting App add these platform services
            // to its own container builder.
            LoadApplication(new App(RegisterSpecific, deeplink));

            // lancement des services local notification et firebase
            Intent intentLocalNotificationService = new Intent(this, typeof(LocalNotificationService));
            StartService(intentLocalNotificationService);

            Intent intentFireBaseMessagingService = new Intent(this, typeof(FirebaseCloudMessagingService));
            StartService(intentFireBaseMessagingService);
        }

        /// <summary>
        /// Délégué
        /// </summary>
        /// <param name="builder"></param>
        private void RegisterSpecific(ContainerBuilder builder)
        {
            // RegisterInstance shares one prebuilt object, and the ones built with this keep a
            // reference to the activity; RegisterType with InstancePerLifetimeScope lets the
            // container create one object per lifetime scope.
            builder.RegisterInstance<ICalendarConnectorService>(new CalendarConnectorService(this));
            builder.RegisterInstance<IBrowserService>(new ChromeCustomTabsService(this));
            builder.RegisterType<AppInfoService>().InstancePerLifetimeScope().As<IAppInfoService>();
            builder.RegisterInstance<ILocalNotificationService>(new LocalNotificationService());
            builder.RegisterType<FirebaseNotificationService>().InstancePerLifetimeScope().As<IFirebaseNotificationService>();
            builder.RegisterInstance<IEmailService>(new EmailService(this));
            builder.RegisterType<PdfConverterService>().InstancePerLifetimeScope().As<IPdfConverterService>();
            builder.RegisterType<MediaPickerService>().InstancePerLifetimeScope().As<IMediaPickerService>();
			builder.RegisterType<ImageResizerService>().InstancePerLifetimeScope().As<IImageResizerService>();
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding the result lets pending Xamarin.Essentials permission requests complete;
            // the base call still runs for Forms.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /*
         * Multiples déclanchements
         */
        internal static Uri GetIntentDeeplinkUri(Intent intent)
		{
			// Lien original https://docs.microsoft.com/fr-fr/xamarin/xamarin-forms/app-fundamentals/navigation/deep-linking?tabs=android

			Log.Info(_tag, "MainActivity.GetIntentDeeplinkUri()");

			// Checking Extras first avoids calling ContainsKey on a null bundle.
			if (intent.Extras != null && intent.Extras.ContainsKey("deeplink"))
			{
				/// récupération de l'extra "efsappdonneur://portal"
				// Il ne faut surtout pas utiliser intent.DataString qui fait exploser l'application
				// non identifié dans les erreurs de logcat ! Il a fallut débugué pour s'en rendre compte
				string deeplink = intent.GetStringExtra("deeplink");

				Log.Debug(_tag, $"MainActivity.GetIntentDeeplinkUri() deeplink='{deeplink}'");

				// Only an absolute, well-formed string becomes a Uri; a relative value such as
				// "portal" fails this test and ends in null.
				if (!string.IsNullOrEmpty(deeplink) && Uri.IsWellFormedUriString(deeplink, UriKind.Absolute))
					return new Uri(deeplink);
            }

			Log.Debug(_tag, "MainActivity.GetIntentDeeplinkUri() Finished !");

			// Reached when the extra is missing, empty or not an absolute URI.
			return null;
		}

	}
}
