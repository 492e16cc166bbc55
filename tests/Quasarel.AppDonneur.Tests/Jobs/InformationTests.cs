/*
 * Drives the app through AppHost's text commands from the side menu and checks the rendered text
 * of each information screen. It covers news and testimony lists with paging between details,
 * podcast playback against the shared CrossMediaManager player, FAQ tabs and search, the contact
 * centre picker, the about page and the social links. Most tests start the app first, so each
 * AppHost.Do screen builds on the commands before it in the same test. Calls handed to the device,
 * such as mail, phone or browser, are read back through AppHost.Outside.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using MediaManager;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    /// <summary>The menu's information jobs: news, testimonies, podcasts, FAQ, instructions, contact, about, social links.</summary>
    public class InformationTests
    {
        /// <summary>
        /// Image names of the paging arrows on a details screen. An arrow shows only when there is
        /// an item in that direction, so a missing arrow marks the first or last item.
        /// </summary>
        const string Right = "ic_arrow_right_white.png", Left = "ic_arrow_left_white.png";

        /// <summary>
        /// Starts the app, opens the menu and taps the entry, returning the resulting screen's
        /// text; later AppHost.Do calls in the test continue from that screen.
        /// </summary>
        static string Menu(string entry)
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            return AppHost.Do("tap " + entry);
        }

        /// <summary>The stand-in server stops (the device is offline for the app) until AppHost.StartServer.</summary>
        static void ServerDown() => AppHost.StopServer();

        [Fact]
        public void NewsListThenDetailsPagedToEitherEnd()
        {
            var screen = Menu("En ce moment");
            Assert.Contains("Les réserves de sang sont basses", screen);
            Assert.Contains("Donner son plasma, comment ça marche ?", screen);

            // The opened item is second of three. One Right tap reaches the last item, which has
            // no Right arrow, and two Left taps from there reach the first item, which has no Left
            // arrow.
            screen = AppHost.Do("tap Nouvelle maison du don à Créteil");
            Assert.Contains("La maison du don de Créteil vous accueille", screen);
            Assert.Contains(Left, screen);
            Assert.Contains(Right, screen);

            screen = AppHost.Do("tap " + Right);
            Assert.Contains("Le plasma sert à fabriquer des médicaments", screen);
            Assert.DoesNotContain(Right, screen);

            // The first Left tap returns to the opened item and only the second screen, the first
            // item, is checked.
            AppHost.Do("tap " + Left);
            screen = AppHost.Do("tap " + Left);
            Assert.Contains("Les réserves nationales couvrent moins de douze jours", screen);
            Assert.DoesNotContain(Left, screen);

            // Back leaves the details for the list; tapping the home tab then shows that tab
            // marked active.
            AppHost.Do("back");
            Assert.Contains("onglet: *Puis-je donner ?*", AppHost.Do("tap Puis-je donner ?"));
        }

        /// <summary>
        /// Each row pairs a menu entry with the error text its screen shows while the server is
        /// down, and with a text that appears only once the data has loaded.
        /// </summary>
        [Theory]
        [InlineData("En ce moment", "Aucune actualité pour le moment.", "Les réserves de sang sont basses")]
        [InlineData("Contactez-nous", "Connexion internet indisponible", "Sélectionner une Maison du don")]
        [InlineData("Podcasts", "Une erreur est survenue.", "Mon premier don | 7:00")]
        public void LoadFailureShowsRefreshWhichLoadsOnceTheServerAnswers(string entry, string error, string loaded)
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            // The server is stopped after the menu is open, so only the entry's own load fails.
            ServerDown();
            try
            {
                var screen = AppHost.Do("tap " + entry);
                Assert.Contains(error, screen);
                Assert.Contains("[Actualiser]", screen);
            }
            finally { AppHost.StartServer(); }
            // The finally restarts the server before this refresh tap, and also when an assertion
            // above fails, so later tests find it running. The refresh must then replace both the
            // error and its button with the loaded content.
            var after = AppHost.Do("tap Actualiser");
            Assert.Contains(loaded, after);
            Assert.DoesNotContain("[Actualiser]", after);
        }

        [Fact]
        public void TestimoniesListDetailsPagedAndOneSentByMail()
        {
            var screen = Menu("Témoignages");
            Assert.Contains("Sophie, 34 ans", screen);
            Assert.Contains("Lucie, 19 ans", screen);

            // One Right tap from this testimony reaches the last one, whose screen has no Right
            // arrow.
            screen = AppHost.Do("tap Karim, receveur");
            Assert.Contains("Après ma greffe", screen);
            Assert.Contains(Left, screen);
            screen = AppHost.Do("tap " + Right);
            Assert.Contains("Mon premier don s'est fait à l'université", screen);
            Assert.DoesNotContain(Right, screen);

            AppHost.Do("back");
            // Sending a testimony hands a mail to the device: recipient, an empty cc and the
            // subject.
            AppHost.Do("tap Envoyer un témoignage");
            Assert.Contains("mail: à testimony@donor-service.example cc  | Mon témoignage de donneur", AppHost.Outside());
        }

        [Fact]
        public void PodcastPlayedPausedSkippedAndStoppedThenTheShowLinkOpened()
        {
            // The process-wide player, whose State and Queue are checked directly alongside the
            // rendered buttons.
            var player = CrossMediaManager.Current;
            var screen = Menu("Podcasts");
            Assert.Contains("Mon premier don | 7:00", screen);
            Assert.Contains("Le plasma, ce médicament | 60:05", screen);

            screen = AppHost.Do("tap Dans les coulisses d'une collecte");
            Assert.Contains("Une journée avec l'équipe mobile.", screen);
            // Play turns the button into Pause and queues the episode's audio address under its
            // title.
            screen = AppHost.Do("tap Écouter");
            Assert.Contains("[Pause]", screen);
            Assert.Equal(MediaPlayerState.Playing, player.State);
            Assert.Contains("/podcasts/audio/", player.Queue.Current.MediaUri);
            Assert.Equal("Dans les coulisses d'une collecte", player.Queue.Current.Title);

            Assert.Contains("[Lecture]", AppHost.Do("tap Pause"));
            Assert.Equal(MediaPlayerState.Paused, player.State);
            AppHost.Do("tap Lecture");
            Assert.Equal(MediaPlayerState.Playing, player.State);

            // Next moves to the 60:05 episode. Until polls for the text rather than reading a
            // single screen, since the label only changes on its timer.
            AppHost.Do("tap Suivant");
            // The time code follows the player's position, once a second.
            Assert.Contains(" / 60:05", AppHost.Until(" / 60:05"));
            Assert.Equal("Le plasma, ce médicament", player.Queue.Current.Title);
            // Next again leaves the same episode current, because the queue does not move past it;
            // Previous then goes back one.
            AppHost.Do("tap Suivant");
            Assert.Equal("Le plasma, ce médicament", player.Queue.Current.Title);
            AppHost.Do("tap Précédent");
            Assert.Equal("Dans les coulisses d'une collecte", player.Queue.Current.Title);

            // Stop puts the player in Stopped and hides the transport buttons, Previous among
            // them.
            screen = AppHost.Do("tap Arrêt");
            Assert.Equal(MediaPlayerState.Stopped, player.State);
            Assert.DoesNotContain("[Précédent]", screen);

            AppHost.Do("back");
            // Subscribe lists the listening platforms; choosing one hands the show's address to
            // the device.
            screen = AppHost.Do("tap S'abonner");
            Assert.Contains("* Deezer", screen);
            AppHost.Do("tap Spotify");
            Assert.Contains("ouvre: https://open.spotify.com/show/les-voix-du-don", AppHost.Outside());
        }

        [Fact]
        public void FaqSectionTabsAnswerAndSearchSuggestion()
        {
            // The FAQ opens on one section tab, marked with *, and lists only that section's
            // questions.
            var screen = Menu("FAQ");
            Assert.Contains("* Don du plasma | Combien de temps dure un don de plasma ?", screen);
            Assert.DoesNotContain("Quand puis-je redonner mon sang ?", screen);

            screen = AppHost.Do("tap Don du sang");
            Assert.Contains("Faut-il être à jeun pour donner son sang ?", screen);
            screen = AppHost.Do("tap Après le don");
            Assert.Contains("Quand puis-je redonner mon sang ?", screen);
            Assert.DoesNotContain("Faut-il être à jeun", screen);
            screen = AppHost.Do("tap Puis-je faire du sport après un don ?");
            Assert.Contains("Évitez tout effort intense", screen);

            AppHost.Do("back");
            // Suggestions fill in after typing, so Until waits for them; the upper-case REDON
            // still matches.
            AppHost.Do("type \"Rechercher une question\" REDON");
            Assert.Contains("* Quand puis-je redonner mon sang ?", AppHost.Until("redonner"));
            screen = AppHost.Do("tap Quand puis-je redonner mon sang ?");
            Assert.Contains("Attendez au moins huit semaines entre deux dons de sang.", screen);
        }

        /// <summary>
        /// Rows cover case, a trailing space, two words whose matches add up, a prefix shared by
        /// two questions, and a word matching nothing. That last row's empty ids string splits to
        /// no ids, so an empty list is expected.
        /// </summary>
        [Theory]
        [InlineData("jeun", "sang-manger")]
        [InlineData("SPORT", "sang-sport")]
        [InlineData("sport ", "sang-sport")]
        [InlineData("sport plasma", "sang-sport,plasma-duree")]
        [InlineData("pla", "plasma-duree,plaquettes-frequence")]
        [InlineData("greffe", "")]
        public void FaqSuggestionsMatchAnyWordInAQuestionsKeywords(string typed, string ids)
        {
            // The service is used directly and needs no screen, so the app starts only if no
            // container exists yet.
            if (App.Container == null) AppHost.Start();
            // Blocks on the Task's Result. Both id lists are sorted before comparing, so only the
            // set of matches counts, not their order.
            var found = App.Container.Resolve<IFAQService>().GetFaqAutocompleteSuggestions(typed).Result.Select(s => s.Id_Question);
            Assert.Equal(ids.Split(',', StringSplitOptions.RemoveEmptyEntries).OrderBy(i => i), found.OrderBy(i => i));
        }

        [Fact]
        public void InstructionsAfterDonation()
        {
            // Post-donation instructions load as one screen with no paging or refresh.
            var screen = Menu("Consignes après le don");
            Assert.Contains("Signes d'infection (fièvre) jusqu'à 15 jours après votre don", screen);
            Assert.Contains("La carte de donneur", screen);
        }

        [Fact]
        public void ContactCentreChosenThenTollFreeCall()
        {
            Menu("Contactez-nous");
            // The centre picker is a popup with a search field. Typing filters the list, and
            // choosing an entry closes the popup and shows the choice on the contact screen.
            var screen = AppHost.Do("tap Sélectionner une Maison du don");
            Assert.Contains("* Paris (75)", screen);
            screen = AppHost.Do("type Rechercher val");
            Assert.Contains("* Val-de-Marne (94)", screen);
            Assert.DoesNotContain("* Paris (75)", screen);
            screen = AppHost.Do("tap Val-de-Marne (94)");
            Assert.DoesNotContain("---- popup ----", screen);
            Assert.Contains("Val-de-Marne (94)", screen);

            // The toll-free call is handed to the device as a tel: address.
            AppHost.Do("tap Appeler le numéro vert");
            Assert.Contains("ouvre: tel://0800000000", AppHost.Outside());
        }

        [Fact]
        public void AboutVersionLegalNoticeMailAndTerms()
        {
            Assert.Contains("Version 5.0.0", Menu("À propos"));
            // The legal notice screen holds the mail link; back then returns to the about screen.
            AppHost.Do("tap Mentions légales");
            AppHost.Do("tap Nous écrire");
            Assert.Contains("ouvre: mailto:", AppHost.Outside());

            AppHost.Do("back");
            // The terms open in a web view, whose text still appears in the rendered screen.
            var screen = AppHost.Do("tap Conditions générales d'utilisation");
            Assert.Contains("[web]", screen);
            Assert.Contains("1. Objet", screen);
        }

        [Fact]
        public void SocialNetworkLinksOpenedByTheDevice()
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            // The five icons are tapped in order. Outside joins the hand-offs with newlines, so
            // the exact array comparison checks the addresses, their order and that no other
            // hand-off appears.
            foreach (var network in new[] { "facebook", "twitter", "youtube", "linkedin", "instagram" }) AppHost.Do($"tap {network}.png");
            Assert.Equal(new[]
            {
                "ouvre: https://www.facebook.com/ExampleOrganisation", "ouvre: https://twitter.com/example_organisation",
                "ouvre: https://www.youtube.com/user/ExampleOrganisation", "ouvre: https://www.linkedin.com/company/example-organisation",
                "ouvre: https://www.instagram.com/example_organisation/",
            }, AppHost.Outside().Split('\n'));
        }
    }
}
