/*
 * Checks what happens from launch onward: a server status that blocks start for maintenance or an
 * old version, the consent screen and its 180-day renewal, and analytics and crash reports
 * following consent. It also covers the start-up information popup, deep links at launch and while
 * running, the hidden developer settings, and the version rule itself. Server status is set by
 * restarting the server with --status arguments through StartWithStatus, which restores the plain
 * server in finally. Some tests resolve services from App.Container after AppHost.Start to seed or
 * read state directly.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Autofac;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.TextDevice;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    /// <summary>Start, consent, start-up popup, deep links, developer settings, analytics as consented.</summary>
    public class StartAndLinksTests
    {
        /// <summary>Starts with the stand-in server given these status arguments, then puts the plain server back.</summary>
        static string StartWithStatus(Func<string> start, params string[] status)
        {
            // The plain server is restarted even when start throws, so the status arguments apply
            // to this call only.
            AppHost.StartServer(status);
            try { return start(); }
            finally { AppHost.StartServer(); }
        }

        /// <summary>
        /// Needs App.Container, which AppHost.Start builds.
        /// </summary>
        static T Resolve<T>() => App.Container.Resolve<T>();

        /// <summary>A text's {N:format} is the day N days from today, as the stand-in server's data counts its days.</summary>
        static string FromToday(string text)
            => Regex.Replace(text, @"\{(\d+):([^}]+)\}", m => DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)).ToString(m.Groups[2].Value));

        [Theory]
        [InlineData("--status:InMaintenance=true", "L'application est en maintenance", false)]
        [InlineData("--status:MinVersion=9.0", "Une nouvelle version de l'application est disponible", true)]
        public void MaintenanceOrNewerMinimumVersionBlocksTheStart(string status, string text, bool upgrade)
        {
            // Consent is left unanswered, so its screen would show if start got that far; its
            // absence shows the block comes first.
            var screen = StartWithStatus(() => AppHost.Start(consent: false), status);
            Assert.Contains(text, screen);
            Assert.DoesNotContain("onglet:", screen);
            Assert.DoesNotContain("Tout accepter", screen);
            Assert.Equal(upgrade, screen.Contains("[Mettre à jour]"));
            if (upgrade)
            {
                // The update button hands the store address with the app's id to the device.
                AppHost.Do("tap Mettre à jour");
                Assert.Contains("ouvre: market://details/?id=com.quasarel.appdonneur", AppHost.Outside());
            }
        }

        [Fact]
        public void ConsentCustomisedAtStartReopensFromTheMenuAndSavesBack()
        {
            AppHost.Start(consent: false);
            // Personnaliser opens per-purpose toggles, and each tap flips one between (oui) and
            // (non).
            AppHost.Do("tap Personnaliser");
            Assert.Contains("Statistiques d'utilisation\n(non)", AppHost.Do("tap Statistiques d'utilisation"));
            Assert.Contains("onglet: *Où donner ?*", AppHost.Do("tap Enregistrer"));
            AppHost.Do("tap Menu");
            var screen = AppHost.Do("tap Données personnelles");
            Assert.Contains("Statistiques d'utilisation\n(non)", screen);
            Assert.Contains("Diagnostics\n(oui)", screen);
            AppHost.Do("tap Diagnostics");
            Assert.Contains("À propos", AppHost.Do("tap Enregistrer"));
            // Read back from the settings service, both purposes are off after the two taps.
            var saved = Resolve<ISettingsService>().GetPersonalDataSettings().Result;
            Assert.False(saved.IsAnalyicsEnabled || saved.IsDiagnosticsEnabled);
            Assert.Contains("Diagnostics\n(non)", AppHost.Do("tap Données personnelles"));
        }

        [Theory]
        [InlineData(179, false)]
        [InlineData(181, true)]
        public void ConsentIsAskedAgainAfter180Days(int daysAgo, bool asked)
        {
            AppHost.Start();
            // Seeds the settings under the cache key with LastSaved set back by daysAgo.
            // Navigating to the loading screen on the UI thread then reruns the start-up check:
            // 179 days keeps the consent, 181 asks again.
            var old = new PersonalDataSettings { IsAnalyicsEnabled = true, IsDiagnosticsEnabled = true, LastSaved = DateTime.Now.AddDays(-daysAgo) };
            Resolve<ICacheService>().AddOrUpdateAsync("PersonalDataKey", old, CacheMode.Device).Wait();
            UiThread.Run(() => { _ = Resolve<INavigationService>().NavigateToAsync<LoadingScreenViewModel>(); });
            var screen = Touch.Settle();
            Assert.Equal(asked, screen.Contains("Tout accepter"));
            Assert.Equal(!asked, screen.Contains("onglet: *Où donner ?*"));
        }

        [Theory]
        [InlineData("Tout accepter", true)]
        [InlineData("Tout refuser", false)]
        public void AnalyticsAndCrashReportingFollowTheConsent(string choice, bool recorded)
        {
            AppHost.Start(consent: false);
            AppHost.Do("tap " + choice);
            // Counts are taken after the consent choice, so only events and errors from the
            // following steps are compared.
            int events = Analytics.TrackedEvents.Count, errors = Crashes.TrackedErrors.Count;
            AppHost.Do("tap Menu");
            AppHost.Do("tap À propos");
            Assert.Equal(recorded, Analytics.TrackedEvents.Skip(events).Any(e => e.Name == "Action menu plus"));
            // Podcast id 0 makes the load fail with an error whose message holds the show route.
            Assert.Contains("Une erreur est survenue", AppHost.Do("link quasarel://podcasts?Id=0"));
            Assert.Equal(recorded, Crashes.TrackedErrors.Skip(errors).Any(e => e.Exception.Message.Contains("/shows/0/")));
        }

        [Theory]
        [InlineData("quasarel://mes-rdv", "Découvrir", "onglet: *Rendez-vous*", null)]
        [InlineData("https://blood-donation.example/info", "Découvrir", "onglet: *Où donner ?*", "ouvre: https://blood-donation.example/info")]
        [InlineData("quasarel://mes-rdv", "Passer", "onglet: *Où donner ?*", null)]
        public void StartUpInformationPopupOpensItsAddressOrCloses(string action, string button, string landed, string handed)
        {
            // The popup's image and its action both come from the status arguments, and the image
            // points at the server's own address.
            var screen = StartWithStatus(() => AppHost.Start(), "--status:InfoScreen=" + AppHost.ServerUrl + "/info.png", "--status:InfoScreenAction=" + action);
            Assert.Contains("---- popup ----", screen);
            // Découvrir opens an app link inside the app. For a web address it hands the address
            // to the device and stays on the default tab, while Passer just closes the popup.
            screen = AppHost.Do("tap " + button);
            Assert.DoesNotContain("---- popup ----", screen);
            Assert.Contains(landed, screen);
            if (handed != null) Assert.Contains(handed, AppHost.Outside());
        }

        [Theory]
        [InlineData("quasarel://puis-je-donner", "onglet: *Puis-je donner ?*", "[Don de plasma]")]
        [InlineData("quasarel://mes-rdv", "onglet: *Rendez-vous*", "Vous n'avez aucun rendez-vous.")]
        [InlineData("quasarel://profil", "onglet: *Où donner ?*", "[Se connecter]")]
        [InlineData("quasarel://login", "onglet: *Où donner ?*", "[Se connecter]")]
        [InlineData("quasarel://faq?Id_Question=sang-age", "Quel âge faut-il avoir pour donner son sang ?", "Il faut avoir entre 18 et 70 ans.")]
        [InlineData("quasarel://trouver-une-collecte?IdPlace=4", "1 résultat", "Espace Landowski")]
        // Collect 203 opens 7 days from today: the calendar opens on that day's month, with that day active.
        [InlineData("quasarel://rdv?IdCollecte=203&TypeDon=Sang", "\n{7:MMMM}\nlun.", "\n[{7:%d}]\n", "[Valider] (inactif)")]
        [InlineData("quasarel://contre-indications-voyage?CountryCode=TH", "onglet: *Menu*", "Thaïlande", "Paludisme (zones frontalières)")]
        [InlineData("quasarel://podcasts?Id=1701", "onglet: *Menu*", "Mon premier don", "Dans les coulisses d'une collecte | 13:00")]
        [InlineData("quasarel://news-details?NewsIndex=1", "Nouvelle maison du don à Créteil", "La maison du don de Créteil vous accueille")]
        public void DeepLinkLandsOnItsScreenAtStartAndWhileRunning(string link, params string[] shows)
        {
            // Each link is checked twice: passed to a fresh start, then sent to the app already
            // running after a second plain start.
            var atStart = AppHost.Start(link);
            AppHost.Start();
            foreach (var screen in new[] { atStart, AppHost.Do("link " + link) })
            {
                // FromToday rewrites {7:MMMM} to the month name of the day seven days ahead and
                // {7:%d} to that day's number, with no leading zero.
                foreach (var text in shows) Assert.Contains(FromToday(text), screen);
                // Every target but the FAQ answer sits in the tabbed layout, so only the faq link
                // shows no tab line.
                Assert.Equal(!link.Contains("faq"), screen.Contains("onglet:"));
            }
        }

        [Fact]
        public void DeveloperSettingsAfterSevenTapsOnTheVersion()
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            AppHost.Do("tap À propos");
            // Six taps sent through Touch.Command and then settled still show no developer entry;
            // the seventh tap adds it.
            for (int i = 0; i < 6; i++) Touch.Command("tap Version 5.0.0");
            Assert.DoesNotContain("Paramètres développeur", Touch.Settle());
            AppHost.Do("tap Version 5.0.0");
            Assert.Contains("Test Popup Filter", AppHost.Do("tap Paramètres développeur"));

            // The cast exposes Pending, the ids of scheduled notifications; the cancellable test
            // notification is expected under 1000001.
            var notifications = (LocalNotificationService)Resolve<ILocalNotificationService>();
            AppHost.Do("tap Test notif. locale instantanée");
            Assert.Contains("notification: Test — Notification locale instantanée. → quasarel://mes-rdv", AppHost.Outside());
            AppHost.Do("tap Test notif. locale 10 secondes annulable");
            Assert.Contains(1000001, notifications.Pending);
            AppHost.Do("tap Annuler notification");
            Assert.DoesNotContain(1000001, notifications.Pending);

            foreach (var (button, shows) in new[] { ("Test Popup", "Message test"), ("Test Popup with image", "Test text popup"),
                ("Test Popup Dialog", "message dialog popup"), ("Test Popup Filter", "Afficher uniquement les prochaines collectes"),
                ("Test Popup Access error", "Compte introuvable"), ("Test Popup Form error", "Certains champs sont incrorrects"),
                ("Test Popup Dialog Link Buttons", "Title\nmessage\n") })
            {
                // Each test popup's text must appear after the popup marker, and back closes it
                // before the next button.
                var screen = AppHost.Do("tap " + button);
                Assert.Contains("---- popup ----", screen);
                Assert.Contains(shows, screen.Substring(screen.IndexOf("---- popup ----")));
                Touch.Command("back");
            }

            // A pushed notification is shown on the device; the share button then sends the token
            // and the last notification's details.
            AppHost.Do("push \"Collecte demain\" \"Venez donner\" quasarel://mes-rdv");
            Assert.Contains("notification: Collecte demain — Venez donner → quasarel://mes-rdv", AppHost.Outside());
            AppHost.Do("tap Partager Contenu dernière notif. et token FCM");
            // The token is read from the service so the expected share text matches whatever the
            // app holds.
            var token = Resolve<IFirebaseNotificationService>().GetRegistrationToken().Result;
            Assert.Contains($"partage: Registration Token : {token}\nLast notification recieved : \nTitle : Collecte demain", AppHost.Outside());
        }

        [Theory]
        [InlineData(new string[0], "5.0.0", false, false)]
        [InlineData(new[] { "--status:MinVersion=5.0" }, "5.0.0", false, false)]
        [InlineData(new[] { "--status:MinVersion=5.0.1" }, "5.0.0", true, false)]
        [InlineData(new[] { "--status:MinVersion=5.10" }, "5.9", true, false)]
        [InlineData(new[] { "--status:InMaintenance=true" }, "5.0.0", false, true)]
        public void MustUpgradeRuleComparesVersionsAndReportsMaintenance(string[] status, string appVersion, bool mustUpgrade, bool maintenance)
        {
            AppHost.Start();
            MustUpgradeInfos infos = null;
            // The version the rule compares is set through this variable and cleared in finally,
            // so later tests see the app's own version.
            Environment.SetEnvironmentVariable("QUASAREL_APP_VERSION", appVersion);
            // The rule is called inside StartWithStatus so the server answers with the row's
            // status; returning null only satisfies the Func.
            try { StartWithStatus(() => { infos = Resolve<IMustUpgradeService>().GetMustUpgrade(true).Result; return null; }, status); }
            finally { Environment.SetEnvironmentVariable("QUASAREL_APP_VERSION", null); }
            Assert.Equal(mustUpgrade, infos.MustUpgrade == true);
            Assert.Equal(maintenance, infos.InMaintenance);
        }
    }
}
