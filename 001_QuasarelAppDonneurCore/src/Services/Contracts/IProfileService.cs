using Quasarel.AppDonneur.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    /// <summary>
    /// Service managing the donnor profile.
    /// </summary>
    public interface IProfileService
    {
        /// <summary>
        /// Occurs when the retrieved donnor profile changes.
        /// </summary>
        event EventHandler ProfileChanged;

        /// <summary>
        /// Gets a value indicating whether the donnor has signed in.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the currently loaded donnor profile.
        /// </summary>
        /// <value>
        /// The donnor  profile.
        /// </value>
        Donneur Profile { get; }

        /// <summary>
        /// Loads the authenticated donnor async.
        /// </summary>
        Task<Donneur> LoadDonneurAsync();

        /// <summary>
        /// Get the authenticated donor profile
        /// </summary>
        Task<Donneur> GetDonneurProfileAsync();

        /// <summary>
        /// Get the donor eligibilty/abptentoal donation status
        /// </summary>
        Task<Donneur> GetDonneurEligibilityAsync();

        /// <summary>
        /// Favourites are keyed by group code and lp code, as in AddFavoritePlace.
        /// </summary>
        Task<IEnumerable<FavoritePlace>> GetFavoritePlacesAsync();

        /// <summary>
        /// Unloads the profile.
        /// </summary>
        void UnloadProfile();

        /// <summary>
        /// Unloads the profile for a classic login; unlike UnloadProfile it is async.
        /// </summary>
        Task ClassicAuthUnloadProfile();

        /// <summary>
        /// Create donor account
        /// </summary>
        /// <returns>The creation status.</returns>
        Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input);
        
        /// <summary>
        /// Asks for a reset of the login id, sent to the given email.
        /// </summary>
        Task DemandeReinitialisationID(string email);

        /// <summary>
        /// Asks for a password reset for the given username.
        /// </summary>
        Task DemandeReinitialisationMdp(string username);

        /// <summary>
        /// Records when the user logged out.
        /// </summary>
        Task SetLogoutDate();

        /// <summary>
        /// Find the donation of the donor
        /// </summary>
        /// <returns></returns>
        Task<IDictionary<string, IEnumerable<Donation>>> GetDonorDonation();

        /// <summary>
        /// Update the donor account
        /// </summary>
        Task UpdateDonneur(Donneur input);

        /// <summary>
        /// Add a place to favorite 
        /// </summary>
        Task AddFavoritePlace(string groupCode, string lpCode);

        /// <summary>
        /// Remove a place to favorite 
        /// </summary>
        Task RemoveFavoritePlace(string groupCode, string lpCode);

        /// <summary>
        /// Modify several preferences (communication & place solicitation)
        /// </summary>
        Task UpdatePreference(UpdatePreferenceInput input);

        /// <summary>
        /// Get the donor preference
        /// </summary>
        Task<Preference> GetPreference();

        /// <summary>
        /// Delete a donor if no donation in the last 90day (the donor is thanked with a popup).
        /// If the donor block, his account is not removed. 
        /// The donor must confirm account deletion on web connection dashboard. After this, he have 7 days to reconsider is decision (then the account is completly removed).
        /// </summary>
        Task<bool> CloturerCompte(CloseAccount input);

        /// <summary>
        /// Modify the user password
        /// </summary>
        Task<bool> ModifierMdp(ModifierMdpInput input);

        /// <summary>
        /// Récupère la liste des départements, régions, emails
        /// </summary>
        /// <returns>return a list of departements, regions, emails for request access</returns>
        Task<IEnumerable<Ref_DepartementRegionEmail>> GetRefDepartementRegionEmail();

        /// <summary>
        /// Récupère la liste des pays (et la carte)
        /// </summary>
        /// <returns>return a list of pays</returns>
        Task<IEnumerable<Ref_Pays>> GetRefPays();

        /// <summary>
        /// The list of themes depends on whether the user is logged in.
        /// </summary>
        Task<IEnumerable<Ref_Theme>> GetRefThemes(bool isConnected);
 
        /// <summary>
        /// Checks whether the postal code is in the reference list.
        /// </summary>
        Task<bool> IsPostalCodeRefEligible(string postalCode);

        Task<IEnumerable<Ref_Ville>> GetRefVilleByZip(string cp);

        /// <summary>
        /// Saves a donation promise for the donor.
        /// </summary>
        Task CreatePromesse(Promesse promesses);
    }
}
