/*
 * Walks the eligibility quiz under the "Puis-je donner ?" tab through AppHost's text commands. It
 * covers the steps of each donation type, excluding answers with their dialog, the travel step
 * whose return date decides when one may give again, and the contraindication screen reached from
 * the menu. The helpers chain: FirstStepAnswered starts the app and answers the first step,
 * TravelStep goes on to the travel step, and Trip fills one trip and submits it, each continuing
 * from the screen the previous one left. Dates are built from DateTime.Today so expected texts
 * match what the app computes on the day the tests run.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    public class QuizTests
    {
        /// <summary>Home, tab "Puis-je donner ?", the donation type, and the first step answered (a man of age and weight).</summary>
        static string FirstStepAnswered(string type)
        {
            AppHost.Start();
            AppHost.Do("tap Puis-je donner ?");
            AppHost.Do("tap " + type);
            AppHost.Do("tap Un homme");
            // Oui and Oui#2 answer the step's two yes/no questions; the #2 suffix picks the second
            // Oui on the screen.
            AppHost.Do("tap Oui");
            AppHost.Do("tap Oui#2");
            return AppHost.Do("tap Suivant");
        }

        /// <summary>From the platelets quiz's last step, "Oui" to travels: the travel step.</summary>
        static string TravelStep()
        {
            // On the platelets quiz's second screen, which holds the dental and travel questions,
            // Non answers the first and the second Oui opens the travel step.
            FirstStepAnswered("Don de plaquettes");
            AppHost.Do("tap Non");
            return AppHost.Do("tap Oui#2");
        }

        /// <summary>The taps choosing the place, the return date so many days ago, and the result.</summary>
        static string Trip(int daysAgo, params string[] taps)
        {
            foreach (var tap in taps) AppHost.Do("tap " + tap);
            // The date is entered as dd/MM/yyyy, counted back daysAgo from today; for example, 10
            // gives the date ten days before today.
            AppHost.Do("pick datePicker " + DateTime.Today.AddDays(-daysAgo).ToString("dd/MM/yyyy"));
            return AppHost.Do("tap Suivant");
        }

        [Fact]
        public void BloodQuizAnsweredStepByStepEndsOnTheMap()
        {
            AppHost.Start();
            AppHost.Do("tap Puis-je donner ?");
            var screen = AppHost.Do("tap Don de sang");
            Assert.Contains("POIDS", screen);
            // The info button opens a dialog, which the following OK closes.
            Assert.Contains("Information Poids", AppHost.Do("tap Plus d'informations"));
            AppHost.Do("tap OK");
            Assert.Contains("[*Une femme*]", AppHost.Do("tap Une femme"));
            AppHost.Do("tap Oui");
            AppHost.Do("tap Oui#2");
            screen = AppHost.Do("tap Suivant");
            Assert.Contains("GROSSESSE", screen);
            // Précédent returns to the weight step, and Suivant then comes back to the pregnancy
            // step, which only a woman's answers lead to.
            Assert.Contains("POIDS", AppHost.Do("tap Précédent"));
            AppHost.Do("tap Suivant");
            // Three Non answer the pregnancy step's three questions.
            AppHost.Do("tap Non");
            AppHost.Do("tap Non#2");
            AppHost.Do("tap Non#3");
            Assert.Contains("VOYAGES", AppHost.Do("tap Suivant"));
            AppHost.Do("tap Non");
            screen = AppHost.Do("tap Suivant");
            Assert.Contains("vous pouvez donner", screen);
            screen = AppHost.Do("tap Où donner ?");
            Assert.Contains("onglet: *Où donner ?*", screen);
            Assert.Contains("résultats", screen);
        }

        [Theory]
        [InlineData("Don de sang", true, false)]
        [InlineData("Don de plasma", false, false)]
        [InlineData("Don de plaquettes", true, true)]
        public void EachDonationTypeLoadsItsOwnSteps(string type, bool dental, bool travel)
        {
            // The first step is answered as a man, so no row reaches pregnancy. The second screen
            // then differs by type: dental care for blood and platelets, travel only for
            // platelets, neither for plasma.
            var screen = FirstStepAnswered(type);
            Assert.DoesNotContain("GROSSESSE", screen);
            Assert.Equal(dental, screen.Contains("SOINS DENTAIRES"));
            Assert.Equal(travel, screen.Contains("VOYAGES"));
        }

        [Fact]
        public void AStepSeenAgainAnswersOnce()
        {
            // Leaving the step and entering it again, then tapping Oui, must put exactly one popup
            // on the screen.
            FirstStepAnswered("Don de plaquettes");
            AppHost.Do("tap Précédent");
            AppHost.Do("tap Suivant");
            Assert.Single(Regex.Matches(AppHost.Do("tap Oui"), "---- popup ----"));
        }

        [Fact]
        public void ExcludingAnswerShowsItsDialogWithLinksAndLeavesTheStepIncomplete()
        {
            AppHost.Start();
            AppHost.Do("tap Puis-je donner ?");
            AppHost.Do("tap Don de sang");
            // Suivant with the step unanswered shows a warning dialog, closed with OK.
            Assert.Contains("ATTENTION", AppHost.Do("tap Suivant"));
            AppHost.Do("tap OK");
            AppHost.Do("tap Une femme");
            AppHost.Do("tap Oui#2");
            // Non to the age question excludes: a dialog gives the age limit and links to the
            // conditions page.
            var screen = AppHost.Do("tap Non");
            Assert.Contains("Don impossible", screen);
            Assert.Contains("Le don est ouvert aux personnes de 18 à 70 ans.", screen);
            AppHost.Do("tap Les conditions pour donner");
            Assert.Contains("ouvre: https://donor-org.example/conditions-du-don", AppHost.Outside());
            AppHost.Do("tap OK");
            // After the exclusion the step stays incomplete, so Suivant warns again and stays on
            // the weight step.
            screen = AppHost.Do("tap Suivant");
            Assert.Contains("ATTENTION", screen);
            Assert.Contains("POIDS", screen);
        }

        [Fact]
        public void TravelStepGivesTheDateOneMayGiveAgainThenTheQuizEnds()
        {
            TravelStep();
            // A return today from a place with no delay allows giving at once.
            var screen = Trip(0, "Sélectionner un Pays", "Belgique");
            Assert.Contains("Belgique, Toutes les régions", screen);
            Assert.Contains("Vous pouvez donner.", screen);
            AppHost.Do("tap Ajouter un autre voyage");
            // The second trip, ten days back to a region with malaria, adds a four-month delay,
            // and both trips stay listed.
            screen = Trip(10, "Sélectionner un Pays", "Brésil", "Sélectionner une Région", "Amazonas");
            Assert.Contains("Belgique, Toutes les régions", screen);
            Assert.Contains($"Brésil, Amazonas\nRetour le {DateTime.Today.AddDays(-10):dd/MM/yyyy}", screen);
            Assert.Contains("Don possible 4 mois après votre retour (Paludisme).", screen);
            screen = AppHost.Do("tap Suivant");
            Assert.Contains("Don ajourné", screen);
            // The expected date counts a month as 31 days: a return 10 days ago plus 4 * 31 days
            // gives 114 days from today.
            Assert.Contains($"à partir du {DateTime.Today.AddDays(-10 + 4 * 31):dd/MM/yyyy}", screen);
            AppHost.Do("tap OK");
            // Closing the deferral leaves the step incomplete, so Suivant warns again.
            Assert.Contains("ATTENTION", AppHost.Do("tap Suivant"));
            AppHost.Do("tap OK");

            // The travel question is answered again, and a single trip with no delay lets the quiz
            // go on to its end.
            AppHost.Do("tap Oui#2");
            Assert.Contains("Vous pouvez donner.", Trip(0, "Sélectionner un Pays", "Belgique"));
            AppHost.Do("tap Suivant");
            Assert.Contains("vous pouvez donner", AppHost.Do("tap Suivant"));
            // Restarting the quiz returns to the donation type choice.
            Assert.Contains("[Don de plaquettes]", AppHost.Do("tap Recommencer le questionnaire"));
            // The answered steps are gone: back at the quiz's root leaves for the first tab.
            Assert.Contains("onglet: *Où donner ?*", AppHost.Do("back"));
        }

        [Fact]
        public void TravelResultWeighsTheRegionAndTheReturnDate()
        {
            TravelStep();
            // A delay over by now, one still running, the country outside its listed regions; back returns to the choices.
            Assert.Contains("Vous pouvez donner.", Trip(40, "Sélectionner un Pays", "Brésil", "Sélectionner une Région", "Rio de Janeiro"));
            AppHost.Do("back");
            // Trip(10) with no taps keeps the Rio de Janeiro region and changes only the date. Ten
            // days ago falls within the 28-day dengue delay, whereas forty days ago was past it.
            Assert.Contains("28 jours après votre retour (Dengue)", Trip(10));
            AppHost.Do("back");
            // Choosing Autres régions drops the delay, even though the return is the same ten days
            // ago.
            Assert.Contains("Vous pouvez donner.", Trip(10, "Rio de Janeiro", "Autres régions"));
        }

        [Fact]
        public void ContraindicationsByCountryThenRegionFromTheMenu()
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            // Choosing France asks for a region. Each of that region's contraindications lists its
            // update notes and its plasma rule.
            AppHost.Do("tap Contre-indication");
            AppHost.Do("tap Sélectionner un Pays");
            var screen = AppHost.Do("tap France");
            Assert.Contains("Sélectionner une région", screen);
            AppHost.Do("tap Sélectionner une Région");
            screen = AppHost.Do("tap Guyane");
            Assert.Contains("Paludisme | Note de mise à jour | Mise à jour trimestrielle | Don possible sans ajournement | Don de plasma possible", screen);
            Assert.Contains("Dengue", screen);
            // Tapping the shown country reopens the picker; Belgium lists no contraindication.
            AppHost.Do("tap France");
            screen = AppHost.Do("tap Belgique");
            Assert.DoesNotContain("Paludisme", screen);
            Assert.Contains("Aucune contre-indication", screen);
        }

        [Fact]
        public void ContraindicationsWithoutDataSaySoAndRetry()
        {
            // The server's data without its contraindications: their route then fails.
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "QuasarelAppDonneur.sln"))) root = Path.GetDirectoryName(root);
            // root is now the folder holding the solution file, found by climbing parent folders.
            // If none holds it, GetDirectoryName reaches null and Path.Combine throws. The server
            // data read from there then loses its contraindications key and is written to a temp
            // file.
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "stubs", "Server", "data.json"))).AsObject();
            data.Remove("contraindications");
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToJsonString());
            try
            {
                // Restarts the server on the reduced file. The finally restores the plain server
                // even on failure, so the refresh after it finds the data.
                AppHost.StartServer("--data", file);
                AppHost.Start();
                AppHost.Do("tap Menu");
                AppHost.Do("tap Contre-indication");
                AppHost.Do("tap Sélectionner un Pays");
                var screen = AppHost.Do("tap Sénégal");
                Assert.Contains("Les contre-indications ne sont pas disponibles pour le moment.", screen);
            }
            finally { AppHost.StartServer(); }
            // After the restore, refreshing loads the contraindications.
            Assert.Contains("Paludisme", AppHost.Do("tap Actualiser"));
        }
    }
}
