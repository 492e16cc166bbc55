// The host's part, as MainActivity.OnCreate does it on Android: fr-FR culture, the inits, the app with the
// device's registrations and the deep link of the start (first argument, as the intent's extra), then start.
// The device stand-in then shows the screen as text and takes the user's touches from standard input.
using System;
using System.Globalization;
using System.Threading;
using Quasarel.AppDonneur.Core;
using Quasarel.TextDevice;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

static class Program
{
    static void Main(string[] args)
    {
        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
        Platform.Init();
        MediaManager.CrossMediaManager.Current.Init();
        TextScreen.Popups = () => PopupNavigation.Instance.PopupStack;
        Touch.PopPopup = () => PopupNavigation.Instance.PopAsync();
        var deeplink = args.Length > 0 && Uri.IsWellFormedUriString(args[0], UriKind.Absolute) ? new Uri(args[0]) : null;
        UiThread.Run(() =>
        {
            var app = new App(DeviceServices.RegisterSpecific, deeplink);
            Application.Current = app;
            app.SendStart();
        });
        Touch.Run(Console.In, Console.Out);
    }
}
