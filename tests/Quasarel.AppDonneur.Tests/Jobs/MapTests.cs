/*
 * Checks the map tab end to end, acting through AppHost text commands (tap, type, enter, pick,
 * back) and reading the resulting screen, on the places the test server returns. Expected dates
 * are built from today in dd/MM/yyyy, so that they match the rows on screen. Tests that change
 * shared state (the position environment variable, the signed-in profile, the server's data) put
 * it back in finally blocks. Two tests reach into the MapViewModel and the Map control on the UI
 * thread, to move the map or to watch property changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Autofac;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.TextDevice;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    /// <summary>The map tab (where to give), on the stand-in server's places around Paris, the device being in Paris.</summary>
    public class MapTests
    {
        /// <summary>
        /// Computed once, when the class is first used, in the same day/month/year form the screen
        /// shows.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");
        /// <summary>
        /// For example, Day(3) is the date three days from today, the date of the Mairie du 11e
        /// collect in the expected rows.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

        [Fact]
        public void PlacesAroundTheDeviceAreListedWithDistanceTypesAndDates()
        {
            var screen = AppHost.Start();
            Assert.Contains("3 résultats", screen);
            // Line returns the first line containing the text, so the name must pick out exactly
            // the row wanted.
            var row = Line(screen, "Saint-Antoine");
            // Only the start and the end of the row are checked, and whatever lies between the
            // types and the dates is left unasserted.
            Assert.StartsWith("* Paris (Maison du don Saint-Antoine) | 2,39 km | Site fixe | Sang | Plasma | Plaquettes | ", row);
            Assert.EndsWith($" | du {Today} au {DateTime.Today.AddMonths(1):dd/MM/yyyy} 08:30-12:30 / 13:30-17:00", row);
            row = Line(screen, "Mairie du 11e");
            Assert.StartsWith("* Paris (Mairie du 11e arrondissement) | 2,00 km | Collecte mobile | Sang | ", row);
            Assert.EndsWith($" | {Day(3)} 10:00-13:00 / 14:30-18:30", row);
        }

        [Fact]
        public void RefusedLocationSearchesAroundTheDefaultPositionAndTheEmptyAreaSaysSo()
        {
            // The variable is set before AppHost.Start so that the start sees location refused,
            // and it is cleared afterwards so later tests get the device position.
            Environment.SetEnvironmentVariable("QUASAREL_POSITION", "refused");
            try
            {
                var screen = AppHost.Start();
                Assert.Contains("Aucun résultat", screen);
                Assert.Contains("0 résultat", screen);
                // The view model's UserPosition must equal its default constant, and no place lies
                // in the area around it.
                Assert.Equal(MapViewModel.DEFAULT_POSTION, Map().UserPosition);
            }
            finally { Environment.SetEnvironmentVariable("QUASAREL_POSITION", null); }
        }

        [Fact]
        public void MovingTheMapSearchesTheZoneShown()
        {
            AppHost.Start();
            // Descendants walks the logical tree from the current page to find the map control,
            // and the walk runs on the UI thread.
            var map = UiThread.Run(() => Descendants(TextScreen.CurrentPage()).OfType<Xamarin.Forms.Maps.Map>().First());
            // The bound lists change on the main thread only.
            var offMainThread = new List<string>();
            // Only changes raised off the UI thread are recorded; the list is locked because
            // handlers on several threads could add at once.
            Map().PropertyChanged += (s, e) => { if (!UiThread.IsCurrent) lock (offMainThread) offMainThread.Add(e.PropertyName); };
            // A 20 km radius around central Paris takes in six places, Saint-Denis among them,
            // while the later 1 km radius around Créteil leaves one.
            UiThread.Run(() => map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(48.8566, 2.3522), Distance.FromKilometers(20))));
            var screen = Screen();
            Assert.Contains("6 résultats", screen);
            Assert.Contains("Saint-Denis (Université Paris 8)", screen);
            UiThread.Run(() => map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(48.7904, 2.4556), Distance.FromKilometers(1))));
            Assert.Contains("1 résultat\n* Créteil (Maison du don Créteil)", Screen());
            Assert.Empty(offMainThread);
        }

        [Fact]
        public void SearchByCityOrPostcodeMovesTheMap()
        {
            AppHost.Start();
            // A single letter brings no Paris suggestion, while typing 92 lists
            // Boulogne-Billancourt.
            Assert.DoesNotContain("Paris (75012)", AppHost.Do("type Rechercher P"));
            var screen = AppHost.Do("type Rechercher 92");
            Assert.Contains("* Boulogne-Billancourt (92100)", screen);
            screen = AppHost.Do("tap Boulogne-Billancourt (92100)");
            Assert.Contains("1 résultat", screen);
            Assert.Contains("Boulogne-Billancourt (Espace Landowski) | 8,47 km", screen);
            AppHost.Do("type Rechercher Crét");
            // Enter on a partial name moves the map to Créteil, so the earlier Boulogne place
            // leaves the list.
            screen = AppHost.Do("enter Rechercher");
            Assert.Contains("Créteil (Maison du don Créteil)", screen);
            Assert.DoesNotContain("Espace Landowski", screen);
            Assert.DoesNotContain("Aucun lieu trouvé", screen);
            AppHost.Do("type Rechercher zzqx");
            // An unknown name shows the not-found message and keeps the places of the zone already
            // shown.
            screen = AppHost.Do("enter Rechercher");
            Assert.Contains("Aucun lieu trouvé", screen);
            Assert.Contains("Créteil (Maison du don Créteil)", screen);
            // Back closes the suggestions first.
            Assert.Contains("[Annuler]", screen);
            screen = AppHost.Do("back");
            Assert.DoesNotContain("[Annuler]", screen);
            Assert.Contains("onglet: *Où donner ?*", screen);
        }

        [Fact]
        public void FilterPopupKeepsThePlacesOfTheChosenTypesAndDates()
        {
            AppHost.Start();
            // Leaving the popup without Appliquer applies nothing.
            AppHost.Do("tap ic_filter.png");
            AppHost.Do("tap Don de sang");
            Assert.Contains("Mairie du 11e", AppHost.Do("back"));
            AppHost.Do("tap ic_filter.png");
            AppHost.Do("tap Don de sang");
            // The range from today plus 4 to today plus 10 excludes the mobile collect three days
            // out, while the fixed site, which is open for a month, remains.
            AppHost.Do($"pick DatePickerMin {Day(4)}");
            AppHost.Do($"pick DatePickerMax {Day(10)}");
            var screen = AppHost.Do("tap Appliquer");
            Assert.DoesNotContain("Mairie du 11e", screen);
            Assert.Contains("Maison du don Saint-Antoine", screen);
            AppHost.Do("tap ic_filter.png");
            AppHost.Do("tap Don de sang");
            // After a second Appliquer, the Mairie is still absent and Créteil is listed.
            screen = AppHost.Do("tap Appliquer");
            Assert.DoesNotContain("Mairie du 11e", screen);
            Assert.Contains("Maison du don Créteil", screen);
        }

        [Fact]
        public void PlaceDetailsShowAddressHoursDatesTypesAndOpenTheCalendar()
        {
            AppHost.Start();
            var screen = AppHost.Do("tap Maison du don Saint-Antoine");
            Assert.Contains("184 rue du Faubourg Saint-Antoine, 75012 Paris", screen);
            Assert.Contains("samedi 08:30 - 12:30 / 13:30 - 17:00", screen);
            Assert.Contains($"* du {Today} au {DateTime.Today.AddMonths(1):dd/MM/yyyy} 08:30-12:30 / 13:30-17:00 | Sang | Plasma | Plaquettes", screen);
            AppHost.Do("back");
            screen = AppHost.Do("tap Mairie du 11e");
            Assert.Contains("12 place Léon Blum, 75011 Paris", screen);
            // The trailing newline makes sure Sang is the last type listed on that date's row.
            Assert.Contains($"* {Day(3)} 10:00-13:00 / 14:30-18:30 | Sang\n", screen);
            Assert.Contains($"* {Day(24)} 10:00-13:00 / 14:30-18:30 | Sang\n", screen);
            Assert.DoesNotContain("[Prendre rendez-vous]", screen);
            // Choosing a collect date is what brings up the appointment button.
            Assert.Contains("[Prendre rendez-vous]", AppHost.Do($"tap {Day(3)}"));
            // Back clears the chosen collect first, then closes the place.
            screen = AppHost.Do("back");
            Assert.DoesNotContain("[Prendre rendez-vous]", screen);
            Assert.Contains("12 place Léon Blum", screen);
            Assert.DoesNotContain("12 place Léon Blum", AppHost.Do("back"));
            AppHost.Do("tap Mairie du 11e");
            AppHost.Do($"tap {Day(3)}");
            screen = AppHost.Do("tap Prendre rendez-vous");
            Assert.Contains("Date et heure du rendez-vous", screen);
            // The appointment screen shows the day number of today plus 3 in brackets, on a line
            // of its own.
            Assert.Matches($@"\n\[{DateTime.Today.AddDays(3).Day}\]\n", screen);
        }

        [Fact]
        public void SharingAPlaceHandsItsShortenedAddressToTheShareSheet()
        {
            AppHost.Start();
            AppHost.Do("tap Mairie du 11e");
            AppHost.Do("tap Partager");
            // AppHost.Outside gives what the app handed outside itself, and exactly one of its
            // lines must be the share.
            var shared = AppHost.Outside().Split('\n').Single(l => l.StartsWith("partage: "));
            Assert.Contains("Mairie du 11e arrondissement", shared);
            // The shortened link is a /s/ path on the local server; with redirects turned off, the
            // test reads the Location header, which must lead to collect 20.
            var link = Regex.Match(shared, @"http://127\.0\.0\.1:\d+/s/\w+$").Value;
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                Assert.Contains("/collecte/20", http.GetAsync(link).Result.Headers.Location.ToString());
        }

        [Fact]
        public void SignedInDonorAddsAPlaceToTheFavouritesOfTheProfile()
        {
            AppHost.Start();
            // Signed out, the Montparnasse details offer no favourites button.
            Assert.DoesNotContain("Ajouter à mes lieux favoris", AppHost.Do("tap Montparnasse"));
            AppHost.Do("back");
            AppHost.SignIn();
            try
            {
                AppHost.Do("tap Où donner ?");
                // Signed in, the Mairie still offers none, Montparnasse does, and tapping it
                // removes the button.
                Assert.DoesNotContain("Ajouter à mes lieux favoris", AppHost.Do("tap Mairie du 11e"));
                AppHost.Do("back");
                AppHost.Do("tap Montparnasse");
                Assert.DoesNotContain("Ajouter à mes lieux favoris", AppHost.Do("tap Ajouter à mes lieux favoris"));
                AppHost.Do("tap ic_mon_profil.png");
                var screen = AppHost.Do("tap favoris");
                Assert.Contains("Maison du don Montparnasse", screen);
            }
            finally
            {
                // Signed out and the server's data back as it was, for the next tests.
                App.Container.Resolve<IProfileService>().ClassicAuthUnloadProfile().Wait();
                AppHost.StartServer();
            }
        }

        static string Screen() => AppHost.Do("screen");

        /// <summary>
        /// First() throws when no line contains the text, which fails the test.
        /// </summary>
        static string Line(string screen, string text) => screen.Split('\n').First(l => l.Contains(text));

        /// <summary>
        /// Yields the element itself, then every logical child depth first, reached through
        /// IElementController.
        /// </summary>
        static IEnumerable<Element> Descendants(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        /// <summary>
        /// Reads the current page's binding context on the UI thread and casts it, so the cast
        /// holds only while the map page is on screen.
        /// </summary>
        static MapViewModel Map() => (MapViewModel)UiThread.Run(() => TextScreen.CurrentPage().BindingContext);

    }
}
