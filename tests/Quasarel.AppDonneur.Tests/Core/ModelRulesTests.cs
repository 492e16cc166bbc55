/*
 * Unit tests for core models that need no user interface. They cover the form's keyed field
 * collection with its validity checks and change event, local notifications surviving both of
 * their stored forms, and the fixed ids of the eligibility reminder presets. Each test builds its
 * own objects. The only shared state touched is the current culture, which the notification test
 * sets and then restores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quasarel.AppDonneur.Core.Models;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Core
{
    public class ModelRulesTests
    {
        // Form: the keyed indexer keeps field order, validity and mandatory rules drive the buttons,
        // and field edits are reported.
        [Fact]
        public void FormKeepsOrderValidatesAndReportsChanges()
        {
            var form = new Form();
            form["name"] = new FieldEntry { IsMandatory = true };
            form["city"] = new FieldEntry();
            form["birth"] = new FieldDatePicker { SelectedDate = new DateTime(1990, 3, 15) };
            form["country"] = new FieldPicker();
            // Assigning to a key that already exists replaces the field in its slot, so city stays
            // second, Fields[1] reads the new value and the count stays at 4.
            form["city"] = new FieldEntry { Value = "Lyon" };
            Assert.Equal(4, form.Fields.Count);
            Assert.Equal("Lyon", form.Fields[1].Value);

            // The handler is subscribed only now, so the assignments above are not counted; the
            // name edit and the IsNotValid change below give the expected 2.
            int changes = 0;
            form.OnFieldChanged += (s, e) => changes++;
            // An empty mandatory field does not make the form invalid; only the mandatory check
            // fails, and only until name has a value.
            Assert.True(form.AllFieldsValide());
            Assert.False(form.AllFieldsValideWithMandatory());
            form["name"].Value = "Curie";
            Assert.True(form.AllFieldsValideWithMandatory());
            form["city"].IsNotValid = true;
            Assert.False(form.AllFieldsValide());
            Assert.Equal(2, changes);

            // The date picker exposes its date as text in day/month/year form, so parsing that
            // text with the same pattern gives the date back.
            Assert.Equal(new DateTime(1990, 3, 15), DateTime.ParseExact(form["birth"].Value, "dd/MM/yyyy", null));
            var picker = (FieldPicker)form["country"];
            picker.AddChoice("FR", "France");
            picker.AddChoice("BE", "Belgique");
            // Selecting by key sets Value to that key and SelectedIndex to its position in
            // insertion order, which is 1 for the second choice added.
            picker.SelectChoiceFromKey("BE");
            Assert.Equal(("BE", 1), (picker.Value, picker.SelectedIndex));
        }

        // LocalNotification: what the device stores (JSON, or the string list) gives the same
        // notification back; missing values keep defaults.
        [Fact]
        public void LocalNotificationRoundTrips()
        {
            var n = new LocalNotification("Titre", "Contenu", 42) { ShowDate = new DateTime(2030, 5, 6, 7, 8, 9, DateTimeKind.Local), DeepLink = "quasarel://mes-rdv" };
            var culture = CultureInfo.CurrentCulture;
            // This culture's date and number formats differ from the invariant ones, so both
            // stored forms are read back under it; finally restores the previous culture for the
            // other tests.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                // Both stored forms are checked: the JSON text, and the parameter list from
                // GetParams passed to the list constructor.
                foreach (var copy in new[] { LocalNotification.DeserializeNotification(n.Serialize()), new LocalNotification(n.GetParams()) })
                {
                    Assert.Equal((n.Id, n.Title, n.Content, n.ShowDate, n.DeepLink), (copy.Id, copy.Title, copy.Content, copy.ShowDate, copy.DeepLink));
                }
            }
            finally { CultureInfo.CurrentCulture = culture; }

            // A list of five nulls carries no values, and Id falls back to 0 and ShowDate to
            // DateTime.MinValue instead of the constructor failing.
            var empty = new LocalNotification(new List<string> { null, null, null, null, null });
            Assert.Equal((0, DateTime.MinValue), (empty.Id, empty.ShowDate));
        }

        // Eligibility presets use ids 2 to 8, the ids the profile cancels before scheduling again.
        [Fact]
        public void EligibilityPresetsUseIdsTwoToEight()
        {
            var ids = new[]
            {
                LocalNotification.UtilisateurEligibleSangLocalNotification, LocalNotification.UtilisateurEligiblePlasmaLocalNotification,
                LocalNotification.UtilisateurEligiblePlaquettesLocalNotification, LocalNotification.UtilisateurEligibleSangPlasmaLocalNotification,
                LocalNotification.UtilisateurEligibleSangPlaquettesLocalNotification, LocalNotification.UtilisateurEligiblePlasmaPlaquettesLocalNotification,
                LocalNotification.UtilisateurEligibleSangPlaquettesPlasmaLocalNotification,
            }.Select(n => n.Id).OrderBy(i => i);
            // The ids are sorted before comparing, so the presets may be declared in any order;
            // Range(2, 7) is 2 through 8, one id for each of the seven presets.
            Assert.Equal(Enumerable.Range(2, 7), ids);
        }
    }
}
