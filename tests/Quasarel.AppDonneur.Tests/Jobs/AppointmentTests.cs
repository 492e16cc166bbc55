/*
 * End-to-end tests of appointments driven through AppHost and checked against the server. Taken
 * reads a collect's booked slots over HTTP before and after each action, and the one slot added or
 * freed is the one the app booked, moved or cancelled. Reminders and Pending read the app's own
 * state through its Autofac container: the stored day-before reminders and the ids of
 * notifications still scheduled. Most bookings go to collect 102 from its place on the map,
 * without signing in. The pledge tests open the form from the developer settings or from a
 * favourite place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using Autofac;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.TextDevice;
using Xamarin.Forms;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    /// <summary>Appointments (book, list, change, cancel, add to the calendar), local reminders and the pledge form.</summary>
    public class AppointmentTests
    {
        /// <summary>
        /// These are the sign-in forms of the two test accounts, sent as they are to the server's
        /// sign-in page.
        /// </summary>
        const string Claire = "username=1042QSRL&password=Claire-2026", Thomas = "username=2077BRNT&password=Thomas-2026";
        static readonly HttpClient http = new HttpClient();

        static string SignIn(string form)
        {
            // A new run of the app: the profile schedules its reminders once a run.
            typeof(Quasarel.AppDonneur.Core.ViewModels.ProfileViewModel).GetField("_hasSentNotif", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            return AppHost.SignIn(form);
        }

        /// <summary>The collect's booked slots on the server, by id (slots of other donation types may start at the same time), with their starts.</summary>
        static Dictionary<int, DateTime> Taken(int collect)
        {
            using var doc = JsonDocument.Parse(http.GetStringAsync($"{AppHost.ServerUrl}/rdv-api/v1/Collectes/{collect}").Result);
            // Only slots marked unavailable are kept, and their starts are parsed in the invariant
            // culture so the current culture cannot change them.
            return doc.RootElement.GetProperty("créneaux").EnumerateArray().Where(s => !s.GetProperty("estDisponible").GetBoolean())
                .ToDictionary(s => s.GetProperty("ID").GetInt32(), s => DateTime.Parse(s.GetProperty("dateHeureDébut").GetString(), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A calendar line holding only a bracketed day number is an open day, and the group
        /// captures the number to tap.
        /// </summary>
        const string OpenDay = @"^\[(\d+)\]$";

        /// <summary>On the calendar: taps its open day of this rank (in the next month when the month shown, near its end, has too
        /// few left), then that day's first free slot; returns the slot's time.</summary>
        static string PickSlot(int day = 0)
        {
            // Until waits for the weekday header, so the calendar is rendered before its lines are
            // matched.
            var open = Regex.Matches(AppHost.Until("dim."), OpenDay, RegexOptions.Multiline);
            // For example, asking for rank 2 with only ranks 0 and 1 left this month moves to the
            // next month and takes its third open day.
            if (open.Count <= day) open = Regex.Matches(AppHost.Do("tap ic_next_grey.png"), OpenDay, RegexOptions.Multiline);
            var screen = AppHost.Do("tap " + open[day].Groups[1].Value);
            // The day's slots are listed one time per line, and the first one found is taken.
            var time = Regex.Match(screen, @"^\d{1,2}:\d{2}$", RegexOptions.Multiline).Value;
            // Choosing a time must turn the Valider button active.
            Assert.DoesNotContain("[Valider] (inactif)", AppHost.Do("tap " + time));
            return time;
        }

        static string Fill(string name, string email, string mobile)
        {
            foreach (var touch in new[] { "type Nom " + name, "type Prénom Marie", "type \"Adresse e-mail\" " + email, "type \"Téléphone mobile\" " + mobile })
                AppHost.Do(touch);
            // The screen after the last field is returned, so callers can see whether Valider
            // became active.
            return AppHost.Do("pick datePicker 02/03/1990");
        }

        /// <summary>The month the calendar shows, from its month picker.</summary>
        static DateTime Month(string screen)
            => DateTime.ParseExact(Regex.Match(screen, @"^champ: \[(.+)\] v$", RegexOptions.Multiline).Groups[1].Value, "MMMM yyyy", CultureInfo.CurrentCulture);

        /// <summary>Without signing in, books from its place on the map the first free slot of the third open day of collect 102 (its reminder,
        /// the day before, still to come), of the donation type and in the month after the one the calendar opens on when a type is
        /// given; returns its time and its start on the server.</summary>
        static (string Time, DateTime Start) Book(string type = null)
        {
            AppHost.Start();
            var before = Taken(102);
            AppHost.Do("tap Maison du don Montparnasse");
            AppHost.Do("tap Prendre rendez-vous");
            DateTime? month = null;
            if (type != null)
            {
                // Month parses the picker line champ: [month year] v using the current culture's
                // month names. The month after the one shown on opening must be what the next
                // arrow reaches once the type is chosen.
                month = Month(AppHost.Until("dim.")).AddMonths(1);
                Assert.Contains("pickerDummy: [" + type + "]", AppHost.Do("pick pickerDummy " + type));
                Assert.Equal(month, Month(AppHost.Do("tap ic_next_grey.png")));
            }
            var time = PickSlot(2);
            Assert.Contains("Demande de rendez-vous", AppHost.Do("tap Valider"));
            Fill("Durand", "marie@example.org", "06 11 22 33 44");
            Assert.Contains("Votre demande de rendez-vous a bien été envoyée.", AppHost.Do("tap Valider"));
            AppHost.Do("tap OK");
            // Except works on key and value pairs, so it leaves only the slot this booking took.
            var start = Assert.Single(Taken(102).Except(before)).Value;
            // The time shown on screen and the start on the server agree, in H:mm form.
            Assert.Equal(time, start.ToString("H:mm"));
            if (month != null) Assert.Equal(month.Value.Month, start.Month);
            return (time, start);
        }

        /// <summary>
        /// Services come from the running app's own container, so reads see the app's current
        /// state.
        /// </summary>
        static T Service<T>() => App.Container.Resolve<T>();

        /// <summary>The day-before reminders kept for the appointments, by the date they show.</summary>
        static Dictionary<DateTime, int> Reminders()
            => (Service<IAppPropertiesService>().GetValue<Dictionary<int, LocalNotification>>(AppPropertiesConfig.LOCAL_NOTIFICATIONS_RDV_KEY) ?? new Dictionary<int, LocalNotification>())
                .Values.ToDictionary(n => n.ShowDate, n => n.Id);

        /// <summary>
        /// The cast to the concrete service is needed to read Pending, the ids of notifications
        /// still scheduled.
        /// </summary>
        static IReadOnlyList<int> Pending() => ((LocalNotificationService)Service<ILocalNotificationService>()).Pending;

        /// <summary>On the appointments tab, changes the appointment to the first free slot of the fourth open day; returns its new
        /// start on the server.</summary>
        static DateTime Change()
        {
            var before = Taken(102);
            AppHost.Do("tap ic_edit.png");
            var time = PickSlot(3);
            Assert.Contains("Votre rendez-vous a bien été modifié.", AppHost.Do("tap Valider"));
            Assert.Contains("à " + time, AppHost.Do("tap OK"));
            var start = Assert.Single(Taken(102).Except(before)).Value;
            // Exactly one slot is freed and one is taken, so the appointment was moved rather than
            // duplicated.
            Assert.Single(before.Except(Taken(102)));
            return start;
        }

        [Fact]
        public void BookAPlasmaSlotNextMonthFromAPlaceThenItIsInMyAppointments()
        {
            var (time, start) = Book("Don de plasma");
            // Reminders keys the stored reminders by the date they show, so the one for the day
            // before the start is looked up, and it must be among the scheduled ids.
            Assert.Contains(Reminders()[start.AddDays(-1)], Pending());
            var screen = AppHost.Do("tap Rendez-vous");
            Assert.Contains("Maison du don Montparnasse (Paris) | [close.png] | Site fixe | Plasma", screen);
            // Each list row shows the weekday, the date in d/M/yyyy form and the time.
            Assert.Contains(start.ToString("dddd d/M/yyyy") + " | à " + time, screen);
        }

        [Fact]
        public void BookFromAFavouriteSignedInWithThePrefilledForm()
        {
            SignIn(Thomas);
            AppHost.Do("tap Mes lieux favoris");
            AppHost.Until("Je prends rendez-vous");
            AppHost.Do("tap Je prends rendez-vous");
            PickSlot();
            var screen = AppHost.Do("tap Valider");
            // The form is prefilled from the signed-in profile.
            foreach (var value in new[] { "Nom: [Bernard]", "Prénom: [Thomas]", "Adresse e-mail: [thomas.bernard@example.org]", "Téléphone mobile: [0698765432]", "datePicker: [03/11/1995]" })
                Assert.Contains(value, screen);
            Assert.Contains("Votre demande de rendez-vous a bien été envoyée.", AppHost.Do("tap Valider"));
            // The server lists the new appointment under the donor's identifier.
            var booked = http.GetStringAsync($"{AppHost.ServerUrl}/rdv-api/v1/RendezVous/WebDonneur/2077BRNT").Result;
            Assert.Contains("thomas.bernard@example.org", booked);
        }

        [Theory]
        [InlineData("Du2rand", "marie@example.org", "0611223344", "Certains champs sont incrorrects")]
        [InlineData("Durand", "marie@example", "0611223344", "Certains champs sont incrorrects")]
        [InlineData("Durand", "marie@example.org", "06112", "Le numéro de téléphone n'est pas au bon format.")]
        [InlineData("Durand", "", "0611223344", "[Valider] (inactif)")]
        public void FormChecksShowTheirMessageAndBookNothing(string name, string email, string mobile, string message)
        {
            AppHost.Start("quasarel://rdv?IdCollecte=102");
            var before = Taken(102);
            PickSlot();
            AppHost.Do("tap Valider");
            var screen = Fill(name, email, mobile);
            // When a field leaves Valider inactive, as the empty email does, the screen already
            // holds the expected text and no tap is made.
            if (!screen.Contains("[Valider] (inactif)")) screen = AppHost.Do("tap Valider");
            Assert.Contains(message, screen);
            Assert.DoesNotContain("Merci !", screen);
            // The booked slots are the same before and after, so nothing reached the server.
            Assert.Equal(before, Taken(102));
        }

        /// <summary>
        /// Collect 206 has no free slot left, and a link with only a donation type cannot load
        /// slots. Each row names the button to tap and the text expected afterwards.
        /// </summary>
        [Theory]
        [InlineData("quasarel://rdv?IdCollecte=206", "Il n'y a plus de créneau disponible.", "tap Retour", "résultats")]
        [InlineData("quasarel://rdv?TypeDon=Sang", "Les créneaux n'ont pas pu être chargés.", "tap Ouvrir le site", "ouvre: http")]
        public void ALinkToACollectWithoutFreeSlotSaysSo(string link, string message, string touch, string then)
        {
            AppHost.Start(link);
            Assert.Contains(message, AppHost.Until(message));
            // The screen and the outside log are joined, because the second row's result is a page
            // opened outside the app.
            Assert.Contains(then, AppHost.Do(touch) + AppHost.Outside());
        }

        [Fact]
        public void ChangeAnAppointmentReplacesItsDayBeforeReminder()
        {
            var (_, booked) = Book();
            var reminder = Reminders()[booked.AddDays(-1)];
            AppHost.Do("tap Rendez-vous");
            var start = Change();
            // Moving the appointment drops the old day-before reminder from both storage and
            // scheduling, and schedules a new one for the new start.
            Assert.False(Reminders().ContainsKey(booked.AddDays(-1)));
            Assert.DoesNotContain(reminder, Pending());
            Assert.Contains(Reminders()[start.AddDays(-1)], Pending());
        }

        [Fact]
        public void CancelAnAppointmentOnlyOnYes()
        {
            var (_, start) = Book();
            var reminder = Reminders()[start.AddDays(-1)];
            AppHost.Do("tap Rendez-vous");
            var taken = Taken(102);
            Assert.Contains("Voulez-vous vraiment annuler ce rendez-vous ?", AppHost.Do("tap close.png"));
            // Non closes the question and keeps the appointment, on screen and on the server.
            Assert.Contains("Maison du don Montparnasse", AppHost.Do("tap Non"));
            Assert.Equal(taken, Taken(102));
            AppHost.Do("tap close.png");
            Assert.Contains("Vous n'avez aucun rendez-vous.", AppHost.Do("tap Oui"));
            // Oui frees exactly the booked slot and unschedules its reminder.
            Assert.Equal(start, Assert.Single(taken.Except(Taken(102))).Value);
            Assert.DoesNotContain(reminder, Pending());
        }

        [Fact]
        public void AddAnAppointmentToTheDevicesCalendar()
        {
            var (_, start) = Book();
            AppHost.Do("tap Rendez-vous");
            AppHost.Do("tap Ajouter au calendrier");
            var entry = AppHost.Outside().Split('\n').Single(l => l.StartsWith("agenda: "));
            // The entry sent to the device calendar holds the title, the start to the start plus
            // 20 minutes in the g format, and then the address.
            Assert.StartsWith($"agenda: Rendez-vous don de sang | {start:g} - {start.AddMinutes(20):g} | 8 rue du Départ", entry);
            // A link to the modification page is also sent outside the app.
            Assert.Contains("/mon-rdv/collecte/modification/", AppHost.Outside());
        }

        [Theory]
        [InlineData(null, "Vous n'avez aucun rendez-vous.")]
        [InlineData(Claire, "Maison du don Saint-Antoine (Paris)")]
        public void MyAppointmentsHasTheDonorsFromTheServer(string signIn, string expected)
        {
            // Without signing in the tab is empty; with an account it lists that donor's
            // appointments from the server.
            if (signIn == null) AppHost.Start(); else SignIn(signIn);
            Assert.Contains(expected, AppHost.Do("tap Rendez-vous"));
        }

        [Fact]
        public void SignedInTheBirthdayReminderIsScheduledAndTheDueEligibilityOneShown()
        {
            SignIn(Thomas);
            // Thomas was born on 3 November: from 10:00 that day his birthday reminder is due, so shown at once.
            var due = DateTime.Today.Month == 11 && DateTime.Today.Day == 3 && DateTime.Now.Hour >= 10;
            Assert.Equal(!due, Pending().Contains(1));
            Assert.Equal(due, AppHost.Outside().Contains("notification: Joyeux anniversaire !"));
            // The eligibility notification due at sign-in is shown at once and covers all three
            // donation types.
            Assert.Contains("notification: Vous pouvez de nouveau donner — Vous êtes à nouveau éligible au don de sang, de plasma et de plaquettes.", AppHost.Outside());
        }

        /// <summary>Fills the pledge form shown; its types show once their switch is on.</summary>
        static string FillPledge(string zip, string mobile)
        {
            // The type switches stay hidden until the type section is opened.
            Assert.DoesNotContain("Plaquettes", AppHost.Do("screen"));
            Assert.Contains("Plaquettes", AppHost.Do("tap Je choisis le type de don"));
            foreach (var touch in new[] { "pick Civilité Mme", "type Nom Durand", "type Prénom Marie", "type \"Numéro et rue\" 3 rue des Lilas",
                "type \"Code postal\" " + zip, "type Ville Paris", "pick Pays France", "type \"Adresse e-mail\" marie@example.org", "type \"Téléphone mobile\" " + mobile, "tap Sang" })
                AppHost.Do(touch);
            return AppHost.Do("tap Je valide");
        }

        [Fact]
        public void PledgeFromDeveloperSettingsChecksItsFieldsThenIsSent()
        {
            AppHost.Start();
            AppHost.Do("tap Menu");
            AppHost.Do("tap À propos");
            // Seven taps on Version unlock the developer menu.
            for (int i = 0; i < 7; i++) AppHost.Do("tap Version");
            AppHost.Do("tap Développeur");
            Assert.Contains("Promesse de don", AppHost.Do("tap Test Formulaire"));
            var screen = FillPledge("7501", "06123");
            Assert.Contains("Le code postal n'est pas valide.", screen);
            Assert.Contains("Le numéro de téléphone n'est pas au bon format.", screen);
            Assert.DoesNotContain("Succès", screen);
            // The invalid zip field now carries its error message as its label, so it is addressed
            // by that text.
            AppHost.Do("type \"Le code postal n'est pas valide.\" 75011");
            Assert.Contains("Votre demande a bien été envoyée.", AppHost.Do("tap Je valide"));
        }

        [Fact]
        public void PledgeFromAFavouritePlaceIsPrefilledAndSent()
        {
            SignIn(Claire);
            AppHost.Do("tap Mes lieux favoris");
            AppHost.Until("Je fais une promesse de don");
            var screen = AppHost.Do("tap Je fais une promesse de don");
            Assert.Contains("Nom: [Martin]", screen);
            Assert.Contains("Code postal: [75011]", screen);
            Assert.Contains("Votre demande a bien été envoyée.", FillPledge("75011", "0612345678"));
            // The shared server log is locked while it is scanned, and a logged request must carry
            // the donor's GuidDonneur.
            lock (AppHost.ServerLog) Assert.Contains(AppHost.ServerLog, l => l != null && l.Contains("\"GuidDonneur\":\"6f1c2b7e-3d41-4c0e-9a55-1b2f7c9d0a11\""));
        }
    }
}
