/*
 * End-to-end tests of the account features, driven through AppHost. Each step is a text command
 * such as tap, type, pick, back, sleep or resume, and returns the screen rendered as text. Outside
 * gives what the app sent outside itself, such as browser pages and opened files. The app talks to
 * the server at AppHost.ServerUrl, which holds the test accounts. Some tests create throwaway
 * accounts with random addresses, and one changes a password and then restores it. Shared process
 * state is touched through an environment variable holding a photo path and through a private
 * static field of App.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.TextDevice;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    public class AccountTests
    {
        readonly ITestOutputHelper output;

        public AccountTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        /// <summary>Starts the app, opens the sign-in screen from the header's profile icon, signs in on the browser's page.</summary>
        static string SignIn(string form = "username=1042QSRL&password=Claire-2026") => AppHost.SignIn(form);

        [Fact]
        public void SignInFromTheHeaderShowsTheProfileThenTheHeaderOpensIt()
        {
            var screen = SignIn();
            Assert.Contains("Mme Claire Martin", screen);
            // Sign-in goes through the server's authorize endpoint opened in the device browser,
            // which shows up in the outside log.
            Assert.Contains("navigateur: " + AppHost.ServerUrl + "/connect/authorize", AppHost.Outside());
            // The sign-in pages are gone, the tab's own page stays under the profile.
            screen = AppHost.Do("back");
            Assert.Contains("À propos", screen);
            Assert.DoesNotContain("[Se connecter]", screen);
            // After switching tab, the header's profile icon must land on the signed-in profile,
            // not on the sign-in screen.
            AppHost.Do("tap Où donner");
            Assert.Contains("Mes dons", AppHost.Do("tap ic_mon_profil"));
        }

        [Fact]
        public void WrongPasswordLeavesTheSignInScreen()
        {
            var screen = SignIn("username=1042QSRL&password=wrong");
            Assert.Contains("[Se connecter]", screen);
            Assert.Contains("Identifiant ou mot de passe incorrect.", AppHost.Outside());
        }

        [Theory]
        [InlineData("ID oublié", "Adresse e-mail", "claire.martin@example.org", "Votre demande a bien été envoyée.")]
        [InlineData("ID oublié", "Adresse e-mail", "claire.martin@", "adresse e-mail n'est pas valide")]
        [InlineData("ID oublié", "Adresse e-mail", "nobody@example.org", "pas dans notre base")]
        [InlineData("Mot de passe oublié", "Votre identifiant", "1042QSRL", "Votre demande a bien été envoyée.")]
        [InlineData("Mot de passe oublié", "Votre identifiant", "9999XXXX", "L'identifiant entré n'existe pas")]
        public void ForgottenIdentifierOrPassword(string link, string field, string value, string message)
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            AppHost.Do("tap ic_mon_profil");
            // The send button is listed as inactive until its field is filled.
            Assert.Contains("] (inactif)", AppHost.Do("tap " + link));
            AppHost.Do($"type \"{field}\" {value}");
            // The send button is named differently on the two recovery screens.
            Assert.Contains(message, AppHost.Do(link == "ID oublié" ? "tap Récupérer identifiant" : "tap Réinitialiser"));
        }

        [Theory]
        [InlineData("username=1042QSRL&password=Claire-2026", 16, "3\nDon de plasma\n1\n", true)]
        [InlineData("username=2077BRNT&password=Thomas-2026", 0, "1\nDon de plasma\n0\n", false)]
        public void ProfileShowsNextDonationDatesDonationsByTypeAndTheCardFromTwoDonations(string form, int bloodInDays, string donations, bool card)
        {
            var screen = SignIn(form);
            // The blood line depends on today's date: with 16 days left it shows today plus 16
            // days as dd/MM/yyyy, and with 0 it says the donor can give today.
            Assert.Contains("Don de sang " + (bloodInDays == 0 ? "Vous pouvez donner dès aujourd'hui" : "Vous pourrez donner à partir du " + DateTime.Today.AddDays(bloodInDays).ToString("dd/MM/yyyy")), screen);
            Assert.Contains("Don de plasma Vous pouvez donner dès aujourd'hui", screen);
            // Only the account with several donations gets the donor card entry; the account with
            // a single donation does not.
            Assert.Equal(card, screen.Contains("Ma carte donneur"));
            // Each type is rendered as its label line followed by its count, for example 3 blood,
            // 1 plasma and 0 platelet donations for the first account.
            Assert.Contains("Don de sang\n" + donations + "Don de plaquettes\n0", AppHost.Do("tap Mes dons"));
        }

        [Theory]
        [InlineData("Choisir dans la galerie")]
        [InlineData("Prendre une photo")]
        public void DonorCardPhotoIsCroppedSavedAndShownThenTheCardIsExportedToPdf(string source)
        {
            // The picture the user has: chosen in the gallery, or in front of the camera.
            var file = Path.Combine(Path.GetTempPath(), "quasarel-tests", "photo.jpg");
            // The source picture is 400 by 300, so a square saved photo can only come from
            // cropping.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var bitmap = new SKBitmap(400, 300))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                File.WriteAllBytes(file, data.ToArray());
            Environment.SetEnvironmentVariable("QUASAREL_PHOTO", file);
            SignIn();
            var screen = AppHost.Do("tap Ma carte donneur");
            // The card's photo button: add, or change the photo a former test saved.
            AppHost.Do(screen.Contains("[ic_add.png]") ? "tap ic_add" : "tap ic_edit");
            screen = AppHost.Do("tap " + source);
            // The camera route has its own shutter step before the validation screen.
            if (source == "Prendre une photo") screen = AppHost.Do("tap Prendre photo");
            Assert.Contains("Valider la photo", screen);
            Assert.Contains("[Confirmer]", AppHost.Do("tap Valider"));
            screen = AppHost.Do("tap Confirmer");
            Assert.Contains("[ic_edit.png]", screen);
            // The view model is read on the UI thread, through the bound context of the current
            // page.
            var profile = (ProfileViewModel)UiThread.Run(() => TextScreen.CurrentPage().BindingContext);
            // Decoding the stored image stream and comparing its width with its height checks the
            // crop.
            using (var photo = SKBitmap.Decode(UiThread.Run(() => ((StreamImageSource)profile.CardDonnorImageSource).Stream(CancellationToken.None)).Result))
                Assert.Equal(photo.Width, photo.Height);
            AppHost.Do("tap Exporter ma carte en PDF");
            // The PDF path is taken from the outside log line in which the file is opened.
            var pdf = Regex.Match(AppHost.Outside(), "ouvre: file://(.*carteDonneur.pdf)").Groups[1].Value;
            // The exported file's raw text must contain the donor's name as printed on the card.
            Assert.Contains("Mme Claire Martin", File.ReadAllText(pdf));
        }

        /// <summary>Turns the switch that follows the label.</summary>
        static void Toggle(string label) => UiThread.Run(() =>
        {
            // This finds the label's spot, then the first switch at or after it. FindIndex gives
            // -1 for a missing label, and Skip(-1) skips nothing, so the first switch on the
            // screen would be touched in that case.
            var spots = TextScreen.Spots();
            spots.Skip(spots.FindIndex(s => s.Text == label)).First(s => s.Element is Switch).Touch();
        });

        [Theory]
        [InlineData("Téléphone mobile", "0611223344", "0611223344")]
        [InlineData("Poids (kg)", "", "0")]
        public void PersonalInformationIsChangedAndSaved(string field, string value, string shown)
        {
            SignIn();
            AppHost.Do("tap Mes informations personnelles");
            AppHost.Do($"type \"{field}\" {value}");
            Assert.Contains("Votre profil a bien été mis à jour.", AppHost.Do("tap Je valide"));
            AppHost.Do("tap OK");
            // Fields render as label: [value], and an emptied weight comes back as 0 after saving.
            Assert.Contains($"{field}: [{shown}]", AppHost.Do("tap Mes informations personnelles"));
        }

        [Theory]
        [InlineData("Téléphone mobile", "12", "Le numéro de téléphone n'est pas au bon format.: []")]
        [InlineData("Téléphone mobile", "", "Le numéro de téléphone n'est pas valide.: []")]
        [InlineData("Adresse e-mail", "claire.martin@", "L'adresse e-mail n'est pas valide.")]
        public void PersonalInformationChecksPhoneAndEmail(string field, string value, string message)
        {
            SignIn();
            AppHost.Do("tap Mes informations personnelles");
            AppHost.Do($"type \"{field}\" {value}");
            var screen = AppHost.Do("tap Je valide");
            Assert.Contains(message, screen);
            // The validation message takes the place of the confirmation, so nothing was reported
            // as saved.
            Assert.DoesNotContain("mis à jour", screen);
        }

        [Fact]
        public void ContactPreferencesAreSavedOnLeaving()
        {
            SignIn();
            Assert.Contains("SMS\n(oui)", AppHost.Do("tap Paramètres de contact"));
            Toggle("SMS");
            AppHost.Do("back");
            Assert.Contains("SMS\n(non)", AppHost.Do("tap Paramètres de contact"));
        }

        [Theory]
        [InlineData("Thomas-2026", "court", "court", "Certains champs sont incrorrects")]
        [InlineData("Thomas-2026", "Thomas-2027", "Thomas-2028", "Les mots de passe ne correspondent pas.")]
        [InlineData("Mauvais-2026", "Thomas-2027", "Thomas-2027", "Une erreur est survenue.")]
        public void ChangePasswordChecks(string old, string password, string confirm, string message)
        {
            SignIn("username=2077BRNT&password=Thomas-2026");
            AppHost.Do("tap Modifier mon mot de passe");
            AppHost.Do("type \"Mot de passe\" " + old);
            // Two fields share the label Mot de passe; #2 addresses the second one, which holds
            // the new password.
            AppHost.Do("type \"Mot de passe#2\" " + password);
            AppHost.Do("type \"Confirmez le mot de passe\" " + confirm);
            Assert.Contains(message, AppHost.Do("tap Je valide"));
        }

        [Fact]
        public void ChangePasswordOnTheServer()
        {
            SignIn("username=2077BRNT&password=Thomas-2026");
            // The password is changed and then changed back, so the account still signs in with
            // its usual form in the other tests.
            foreach (var (old, password) in new[] { ("Thomas-2026", "Thomas-2027"), ("Thomas-2027", "Thomas-2026") })
            {
                AppHost.Do("tap Modifier mon mot de passe");
                AppHost.Do("type \"Mot de passe\" " + old);
                AppHost.Do("type \"Mot de passe#2\" " + password);
                AppHost.Do("type \"Confirmez le mot de passe\" " + password);
                Assert.Contains("Votre demande a bien été envoyée.", AppHost.Do("tap Je valide"));
                // OK returns to the profile, where the next pass starts.
                Assert.Contains("Mes dons", AppHost.Do("tap OK"));
            }
        }

        [Fact]
        public void FavouritePlacesListDeleteButNotTheLastAndBook()
        {
            SignIn();
            var screen = AppHost.Do("tap Mes lieux favoris");
            Assert.Contains("* Maison du don Saint-Antoine (Paris)", screen);
            Assert.Contains("* Mairie du 11e arrondissement (Paris)", screen);
            AppHost.Do("tap close.png");
            // Deleting asks for confirmation first, and after Oui the place is gone from the list.
            Assert.DoesNotContain("Saint-Antoine", AppHost.Do("tap Oui"));
            // With one place left, a further delete is refused with a message and the list is
            // unchanged.
            Assert.Contains("Vous devez garder au moins un lieu favori.", AppHost.Do("tap close.png"));
            AppHost.Do("tap OK");
            AppHost.Do("back");
            // Leaving and reopening the list shows that the deletion was kept.
            Assert.DoesNotContain("Saint-Antoine", AppHost.Do("tap Mes lieux favoris"));
            // The remaining favourite opens the appointment calendar.
            Assert.Contains("Date et heure du rendez-vous", AppHost.Do("tap Je prends rendez-vous"));
        }

        /// <summary>Fills the first-connection form from the sign-in screen and sends it; returns the screen after.</summary>
        static string RequestAccess(string email, string confirmEmail = null, string zip = "75011", string password = "Jeanne-2026")
        {
            // This starts from the sign-in screen. A null confirmEmail repeats email, so callers
            // pass it only to test a mismatch.
            AppHost.Do("tap Ma première connexion");
            AppHost.Do("type Nom Petit");
            AppHost.Do("type Prénom Jeanne");
            AppHost.Do("pick datePicker 03/05/1990");
            AppHost.Do("type \"Adresse e-mail\" " + email);
            AppHost.Do("type \"Confirmez votre e-mail\" " + (confirmEmail ?? email));
            AppHost.Do("type \"Code postal\" " + zip);
            AppHost.Do("type \"Mot de passe\" " + password);
            AppHost.Do("type \"Confirmez le mot de passe\" " + password);
            return AppHost.Do("tap Valider");
        }

        [Fact]
        public void RequestAccessCreatesTheAccountThenReportsAnExistingOne()
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            AppHost.Do("tap ic_mon_profil");
            // The address is new each run, so the first request creates an account and the second
            // one, with the same details, hits the account that now exists.
            var email = Guid.NewGuid().ToString("N") + "@example.org";
            Assert.Contains("Votre demande a bien été envoyée.", RequestAccess(email));
            Assert.Contains("[Se connecter]", AppHost.Do("tap OK"));
            Assert.Contains("Un compte existe déjà pour ces informations.", RequestAccess(email));
        }

        [Theory]
        [InlineData("jeanne@example.org", "autre@example.org", "75011", "Jeanne-2026", "les adresses mails doivent être identiques: []")]
        [InlineData("jeanne@example", "jeanne@example", "75011", "Jeanne-2026", "Entrer votre adresse Email: []")]
        [InlineData("jeanne@example.org", "jeanne@example.org", "750", "Jeanne-2026", "Entrer un code postal valide: []")]
        [InlineData("jeanne@example.org", "jeanne@example.org", "75011", "jeanne", "Le mot de passe ne respecte pas les règles.: []")]
        public void RequestAccessChecks(string email, string confirmEmail, string zip, string password, string message)
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            AppHost.Do("tap ic_mon_profil");
            var screen = RequestAccess(email, confirmEmail, zip, password);
            // Each row breaks one field, so its message shows next to that field and no request is
            // reported as sent.
            Assert.Contains(message, screen);
            Assert.DoesNotContain("Votre demande a bien été envoyée.", screen);
        }

        [Fact]
        public void LogOutThenTheHeaderOpensTheSignIn()
        {
            SignIn();
            // Signing out leaves the profile for the results page and opens the server's
            // end-session page in the browser.
            Assert.Contains("résultats", AppHost.Do("tap Se déconnecter"));
            Assert.Contains("navigateur: " + AppHost.ServerUrl + "/connect/endsession", AppHost.Outside());
            Assert.Contains("[Se connecter]", AppHost.Do("tap ic_mon_profil"));
        }

        [Fact]
        public void CloseAccountCancelKeepsItConfirmClosesItAndLogsOut()
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            AppHost.Do("tap ic_mon_profil");
            var email = Guid.NewGuid().ToString("N") + "@example.org";
            // The closing is done on a throwaway account, so the shared test accounts stay usable.
            RequestAccess(email);
            AppHost.Do("tap OK");
            var form = "username=" + email + "&password=Jeanne-2026";
            Assert.Contains("Jeanne", SignIn(form));
            Assert.Contains("Voulez-vous vraiment désactiver votre compte ?", AppHost.Do("tap Désactiver mon compte"));
            // Annuler keeps the session, as the sign-out button is still shown.
            Assert.Contains("[Se déconnecter]", AppHost.Do("tap Annuler"));
            AppHost.Do("tap Désactiver mon compte");
            Assert.Contains("résultats", AppHost.Do("tap Oui"));
            Assert.Contains("[Se connecter]", AppHost.Do("tap ic_mon_profil"));
            // Once the account is closed, signing in with the same form leaves the app on the
            // sign-in screen.
            Assert.Contains("[Se connecter]", SignIn(form));
        }

        [Theory]
        [InlineData(9, true)]
        [InlineData(11, false)]
        public void SignedOutAfterMoreThanTenMinutesInTheBackground(int minutes, bool connected)
        {
            SignIn();
            // sleep sends the app to the background, and the app keeps the time at which that
            // happened.
            AppHost.Do("sleep");
            // Later: the app was put in the background that many minutes ago.
            typeof(App).GetField("_inactiveDatetime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.Now.AddMinutes(-minutes));
            AppHost.Do("resume");
            Thread.Sleep(1000);
            AppHost.Do("tap Où donner");
            // After 9 minutes the session is kept and after 11 it is ended, so the limit lies
            // between the two.
            Assert.Contains(connected ? "Mes dons" : "[Se connecter]", AppHost.Do("tap ic_mon_profil"));
        }
    }
}
