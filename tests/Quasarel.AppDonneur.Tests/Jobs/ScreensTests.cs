using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using Quasarel.AppDonneur.Core;
using Quasarel.TextDevice;
using Xamarin.Forms;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    public class ScreensTests
    {
        [Fact]
        public void ClassicSignInReturnsToTheProfile()
        {
            Assert.Contains("[Se connecter]", AppHost.Start("quasarel://login"));
            AppHost.Do("tap Se connecter");

            // The browser tab: the donor signs in on the page the app opened, which sends back to the app.
            var authorize = AppHost.Outside().Split('\n').Last(l => l.StartsWith("navigateur: ")).Substring(12);
            var form = HttpUtility.ParseQueryString(new System.Uri(authorize).Query);
            var fields = form.AllKeys.ToDictionary(k => k, k => form[k]);
            fields["username"] = "1042QSRL";
            fields["password"] = "Claire-2026";
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                App.AuthDeeplinkUrl = http.PostAsync(AppHost.ServerUrl + "/connect/authorize", new FormUrlEncodedContent(fields)).Result.Headers.Location.ToString();
            // Back in front, the pages appear again.
            UiThread.Run(() => { Application.Current.MainPage.SendDisappearing(); Application.Current.MainPage.SendAppearing(); });

            // HomeView waits half a second before opening the sign-in screen again.
            System.Threading.Thread.Sleep(700);
            var screen = Touch.Settle();
            Assert.Contains("Claire Martin", screen);
            Assert.Contains("Mes lieux favoris", screen);
            // The return link is used once: the home page does not open the sign-in again.
            Assert.Null(App.AuthDeeplinkUrl);
        }
    }
}
