/*
 * Simulates sign-in and a donor profile in memory. Connect accepts one fixed pair of credentials
 * and, on its first success, builds a fixed profile. GetProfile then returns that profile until
 * Disconnect clears it. The forgotten-id and forgotten-password checks each match a single fixed
 * value with an exact, case-sensitive comparison.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;

namespace Quasarel.AppDonneur.Core.Services.Mocks
{
    public class MockProfileService
    {
        private Colors colors = new Colors();
        /// <summary>
        /// Stays null until a successful Connect, and is reset to null by Disconnect, so GetProfile
        /// returns null at those times.
        /// </summary>
        private Donneur _profile = null;
        public async Task<bool> Connect(string id, string password)
        {
            await Task.FromResult(0);
            // The id is compared case-insensitively and the password case-sensitively, so
            // "quasarel" with "Quasarel123" succeeds.
            if (string.Equals(id,"Quasarel",StringComparison.OrdinalIgnoreCase) && password == "Quasarel123")
            {
                // A later successful Connect keeps the profile built the first time instead of
                // building it again.
                if (_profile != null)
                    return true;
                await GetProfileFromWebService(id);
                return true;
            }
            return false;
        }

        public async Task Disconnect()
        {
            await Task.FromResult(0);
            this._profile = null;
        }

        public async Task<bool> ForgetID(string email)
        {
            await Task.FromResult(0);
            if (email == "support@example.com")
                return true;
            return false;
        }

        public async Task<bool>  ForgetPassword(string identifiant)
        {
            await Task.FromResult(0);
            // Unlike the id check in Connect, this comparison is case-sensitive, so an identifier
            // with different casing returns false.
            if (identifiant == "quasarel")
                return true;
            return false;
        }

        public async Task<Donneur> GetProfile()
        {
            await Task.FromResult(0);
            return _profile;
        }

        /// <summary>
        /// The id is not used, so every caller gets the same profile. The new Donneur must already
        /// hold at least three donation-information entries, because ElementAt with index 0, 1 and
        /// 2 throws ArgumentOutOfRangeException otherwise.
        /// </summary>
        private async Task GetProfileFromWebService(string id)
        {
            await Task.FromResult(0);
            _profile = new Donneur
            {
                FirstName = "Camille",
                LastName = "MARTIN",
                BloodGroup = "AB+",
                IdentifiantMDD = "C100000000001",
                BirthdayDate = new DateTime(1986,6,12),
                Email = "camille.martin@example.com",
                MobilePhoneNumber = "0600000000",
                SettingsContactUser = new Preference()
            };
            // The counts are set before the loops because each loop below runs NumberOfDonation
            // times, which gives 14 blood, 4 plasma and 1 platelet donations.
            _profile.ListDonationInformation.ElementAt(0).NumberOfDonation = 14;
            _profile.ListDonationInformation.ElementAt(1).NumberOfDonation = 4;
            _profile.ListDonationInformation.ElementAt(2).NumberOfDonation = 1;
            for(int i = 0; i < _profile.ListDonationInformation.ElementAt(0).NumberOfDonation; i++)
            {
                // Each pass concatenates one donation onto the existing sequence and turns the
                // result into a new list. The day rises by one with i, so the 14 donations fall on
                // consecutive days. Donations must be non-null before the loop, because Concat
                // throws on a null source.
                _profile.ListDonationInformation.ElementAt(0).Donations = _profile.ListDonationInformation.ElementAt(0).Donations.Concat(new[] { new Donation
                {
                    Type = Donation.EDonationType.Sang,
                    Date = new DateTime(2017, 4, 2 + i),
                    Place = "Site de prélèvement de la Trinité"
                } }).ToList();
            }
            for (int i = 0; i < _profile.ListDonationInformation.ElementAt(1).NumberOfDonation; i++)
            {
                _profile.ListDonationInformation.ElementAt(1).Donations = _profile.ListDonationInformation.ElementAt(1).Donations.Concat(new[] { new Donation
                {
                    Type = Donation.EDonationType.Plasma,
                    Date = new DateTime(2016, 5, 2 + i),
                    Place = "Site de prélèvement de la Craponne"
                } }).ToList();
            }
            // With a count of 1, this loop runs only once.
            for (int i = 0; i < _profile.ListDonationInformation.ElementAt(2).NumberOfDonation; i++)
            {
                _profile.ListDonationInformation.ElementAt(2).Donations = _profile.ListDonationInformation.ElementAt(2).Donations.Concat(new[] { new Donation
                {
                    Type = Donation.EDonationType.Plaquettes,
                    Date = new DateTime(2014, 9, 4 + i),
                    Place = "Site de prélèvement de Brindas"
                } }).ToList();
            }
        }
    }
}
