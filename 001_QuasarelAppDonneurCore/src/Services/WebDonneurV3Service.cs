/*
 * Talks to the version 3 donor web API. Profile, preference, donation, favourite-place, reference
 * and pledge requests go through the base class's Get, Post, Patch and Delete helpers, with paths
 * joined to a base URI read from configuration. Account creation, closure, password change and
 * username or password recovery are handed to the OIDC service instead. The loaded donor is held
 * in Profile: LoadDonneurAsync and GetDonneurEligibilityAsync fill it, the unload methods clear
 * it, and each change of that reference raises ProfileChanged. The department, country and theme
 * lists are kept in fields after the first non-null fetch, so later calls return the same objects
 * without a request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities.WebDonneur;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Newtonsoft.Json.Linq;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Implements IProfileService against API v3. The profile and the reference caches belong to
    /// the instance, so a new instance starts with nothing loaded and every call goes to the
    /// network at first.
    /// </summary>
    public class WebDonneurV3Service : WebDonneurClientServiceBase, IProfileService
    {
        #region private fields

        /// <summary>
        /// Relative action paths appended to _baseUri. The favourite-places path serves both adding
        /// (POST) and removal (DELETE); the preferences path serves both reading (GET) and updating
        /// (PATCH).
        /// </summary>
        private const string _lieuFavoriActionName = "lieuxprelevement";
        private const string _getPreferences = "Donneur/getPreference";
        private const string _getDonorDonation = "Donneur/Dons";
        private const string _getDonneurActionName = "Donneur/Info";
        private const string _updateDonneurActionName = "Donneur/Profil";

        private const string _getDepartementRegionEmailActionName = "reference/ref_departementregionemail";
        private const string _getPaysActionName = "reference/ref_pays";
        private const string _getVilleByZipActionName = "reference/villes";
        private const string _isPostalCodeEligibleActionName = "reference/postalcode";
        private const string _getThemesActionName = "reference/themes";

        private const string _promesseActionName = "promesse";

        private readonly Uri _baseUri;
        private readonly ILog _log;
        private readonly IOidcService _oidcService;
        /// <summary>
        /// Backing field for Profile. Write through the property so that ProfileChanged is raised.
        /// </summary>
        private Donneur _profile;

        // Items cached 
        private IEnumerable<Ref_DepartementRegionEmail> _ref_DepartementRegionEmails = null;

        private IEnumerable<Ref_Pays> _ref_Pays = null;
        private IEnumerable<Ref_Theme> _ref_Themes = null;
        /// <summary>
        /// Records the isConnected value that the cached _ref_Themes were fetched for.
        /// </summary>
        private bool _ref_ThemesIsConnected;
        /// <summary>
        /// Holds only the result of the latest GetRefVilleByZip call. It is overwritten on every
        /// call and is not read back as a cache.
        /// </summary>
        private IEnumerable<Ref_Ville> _ref_Villes = null;

        #endregion private fields

        #region constructor

        public WebDonneurV3Service(
            IAuthentificationService authentificationService,
            IUserAuthentificationService userAuthentificationService,
            ILog log,
            IOidcService oidcService)
            : base(userAuthentificationService, authentificationService)
        {
            // Donor paths such as "Donneur/Info" are appended directly after this URI's text, with
            // no separator inserted between the two.
            _baseUri = new Uri(AppConfig.ApiWebDonneurV3Url);
            _log = log;
            _oidcService = oidcService;
        }

        #endregion constructor

        #region public methods

        /// <summary>
        /// True exactly while a profile is held. LoadDonneurAsync relies on it to skip the network
        /// when a profile is already loaded.
        /// </summary>
        public bool IsConnected => Profile != null;

        public Donneur Profile
        {
            get => _profile;
            private set
            {
                // Raises only on a real change. Assigning null twice, or the same instance again,
                // raises ProfileChanged once.
                if (_profile != value)
                {
                    _profile = value;
                    ProfileChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ProfileChanged;

        /// <summary>
        /// Ajout d'un lieu favori
        /// </summary>
        /// <param name="groupCode"></param>
        /// <param name="lpCode"></param>
        /// <returns></returns>
        public async Task AddFavoritePlace(string groupCode, string lpCode)
        {
            // The body carries donor ids from the cached Profile. With no profile loaded, IdMdd is
            // null and Duid falls back to the nullable's default value.
            var actionUri = new Uri($"{_baseUri}{_lieuFavoriActionName}");
            var data = new FavoritePlaceInputV3
            {
                GrCode = groupCode,
                LpCode = lpCode,
                Duid = (Profile?.GuidDonneur).GetValueOrDefault().ToString(),
                IdMdd = Profile?.IdentifiantMDD
            };

            // The last argument is true here, as in all the donor calls; CreatePromesse passes
            // false.
            await this.Post<string, FavoritePlaceInputV3>(actionUri.ToString(), data, true);
        }


        /// <summary>
        /// Methode pour queryWeb
        /// </summary>
        public async Task ClassicAuthUnloadProfile()
        {
            // The token is revoked before the profile is cleared. If revocation throws, Profile
            // stays set and ProfileChanged is not raised.
            await AuthentificationService.RevokeUserTokenAsync();
            Profile = null;
        }

        
        public async Task<bool> CloturerCompte(CloseAccount input)
        {
            // Returns true whenever DeleteMe completes without throwing. The CloseAccount argument
            // is not passed on.
            await _oidcService.DeleteMe();
            return true;
        }

        public async Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input)
        {
            // Reports Created whenever the OIDC call completes, so a failure surfaces only as an
            // exception, never as another status.
            await _oidcService.CreateDonneur(input);
            return DonneurCreationStatus.Created;
        }

        /// <summary>
        /// 2.13 DemandeReinitialisationID
        /// </summary>
        public async Task DemandeReinitialisationID(string email)
        {
            await _oidcService.ForgotUsername(email);
        }

        /// <summary>
        /// 2.12 DemandeReinitialisationMdp
        /// </summary>
        public async Task DemandeReinitialisationMdp(string username)
        {
            await _oidcService.ForgotPassword(username);
        }

        public async Task<IDictionary<string, IEnumerable<Donation>>> GetDonorDonation()
        {
            var actionUri = new Uri($"{_baseUri}{_getDonorDonation}");

            // The dictionary keys group the donations. The result is returned as is and Profile is
            // not touched.
            var result = await this.Get<IDictionary<string, IEnumerable<Donation>>>(actionUri.ToString(),
                IsSecure: true);

            return result;
        }

        public async Task<Preference> GetPreference()
        {
            var actionUri = new Uri($"{_baseUri}{_getPreferences}");

            var result = await this.Get<Preference>(actionUri.ToString(), IsSecure: true);

            return result;
        }

        /// <summary>
        /// 3.9.3 	PAHG001 Accès au profil du donneur
        /// Utilisé par les pages mon Compte et preferences + Mes lieux favoris pour récuperer le profil du donneur
        /// </summary>
        /// <returns></returns>
        public async Task<Donneur> LoadDonneurAsync()
        {
            if (!IsConnected)
            {
                // Preferences are requested only once a non-null donor comes back. A null reply
                // leaves Profile null, nothing else is requested, and the method returns null.
                var donorOutput = await GetDonneur();

                if (donorOutput != null)
                {
                    Profile = donorOutput;

                    var prefs = await GetPreference();
                    // Preferences are attached after the setter has already raised ProfileChanged
                    // for the bare donor.
                    Profile.SettingsContactUser = prefs;

                    // Raised a second time so that listeners see the profile with
                    // SettingsContactUser filled in.
                    ProfileChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            return Profile;
        }

        
        // Get User Profile in Cache
        public Task<Donneur> GetDonneurProfileAsync()
        {
            // No request is made. Returns whatever Profile holds, which is null before
            // LoadDonneurAsync or after an unload.
            return Task.FromResult(Profile);
        }


        /// <summary>
        /// 4.7.1 	PACD001 Récupération des données de l'écran d’éligibilité
        /// </summary>
        /// <returns></returns>
        public async Task<Donneur> GetDonneurEligibilityAsync()
        {
            // Always fetches, even when a profile is already cached.
            var donneur = await GetDonneur();

            // Tous ensemble profil n'est pas en cache on l'affecte donc on retourne directement
            if (Profile == null)
            {
                Profile = donneur;
            }
            else if (donneur != null) // les donations sont affectés au profile "Principal"
            {
                // Copies into the existing donation objects instead of replacing Profile. The same
                // Donneur instance stays in place, ProfileChanged is not raised, and the other
                // fields of the freshly fetched donor are discarded.
                Profile.BloodDonation.CopyForm(donneur.BloodDonation);
                Profile.PlasmaDonation.CopyForm(donneur.PlasmaDonation);
                Profile.PlateletDonation.CopyForm(donneur.PlateletDonation);
            }

            return Profile;
        }

        /// <summary>
        /// Get Favorite Places
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<FavoritePlace>> GetFavoritePlacesAsync()
        {
            // Served from the cached profile without a request. It needs a loaded Profile.
            return Task.FromResult(Profile.FavoritesPlaces as IEnumerable<FavoritePlace>);
        }
        

        /// <summary>
        /// 2.17.2 	PAMM001 Modification d'un mot de passe
        /// </summary>
        public async Task<bool> ModifierMdp(ModifierMdpInput input)
        {
            // Only the new password and its confirmation are compared. On a mismatch nothing is
            // sent and false is returned.
            if (input?.NouveauMotDePasse == input?.ConfirmationMotDePasse)
            {
                await _oidcService.ChangePassword(input.AncienMotDePasse, input.NouveauMotDePasse);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delete a favorite place
        /// </summary>
        /// <returns></returns>
        public async Task RemoveFavoritePlace(string groupCode, string lpCode)
        {
            var actionUri = new Uri($"{_baseUri}{_lieuFavoriActionName}");
            var data = new FavoritePlaceInputV3
            {
                GrCode = groupCode,
                LpCode = lpCode,
                Duid = (Profile?.GuidDonneur).GetValueOrDefault().ToString(),
                IdMdd = Profile?.IdentifiantMDD
            };

            // Same body as AddFavoritePlace, sent to the same path with DELETE.
            await this.Delete<string, FavoritePlaceInputV3>(actionUri.ToString(), data, true);
        }

        
        public Task SetLogoutDate()
        {
            // Completes at once without any request.
            return Task.CompletedTask;
        }

        
        public Task SetPhoneConfirmed(string username)
        {
            return null;
        }

        
        public Task<bool> TryUpdatePreference(UpdatePreferenceInput input)
        {
            return null;
        }
        
        /// <summary>
        /// Methode pour QueryWeb
        /// </summary>
        public void UnloadProfile()
        {
            Profile = null;
        }

        
        /// <summary>
        /// 2.17.1 	PAMM001 Modification du profil
        /// </summary>
        public async Task UpdateDonneur(Donneur input)
        {
            var actionUri = new Uri($"{_baseUri}{_updateDonneurActionName}");

            // The donor is wrapped in DonneurInputV3 and sent as a PATCH to Donneur/Profil. The
            // cached Profile is left as it was.
            var data = new DonneurInputV3(input);
            await this.Patch<JObject, DonneurInputV3>(actionUri.ToString(), data, true);
        }

        public async Task UpdatePreference(UpdatePreferenceInput input)
        {
            var actionUri = new Uri($"{_baseUri}{_getPreferences}");

            // Same path as GetPreference, but here the input is sent unchanged with a PATCH.
            await this.Patch<JObject, UpdatePreferenceInput>(actionUri.ToString(), input, true);
        }

        #region Referentiel

        public async Task<IEnumerable<Ref_DepartementRegionEmail>> GetRefDepartementRegionEmail()
        {
            // The first non-null result is kept for the instance's lifetime. A null result leaves
            // the field null, so the next call tries again.
            if (_ref_DepartementRegionEmails == null)
            {
                _ref_DepartementRegionEmails =
                    await GetRefRequest<IEnumerable<Ref_DepartementRegionEmail>>(_getDepartementRegionEmailActionName);
            }

            return _ref_DepartementRegionEmails;
        }

        public async Task<IEnumerable<Ref_Pays>> GetRefPays()
        {
            if (_ref_Pays == null)
            {
                _ref_Pays = await GetRefRequest<IEnumerable<Ref_Pays>>(_getPaysActionName);
            }

            // Key is refilled from GuidPays on every call, including calls served from the cache.
            // Each country's Key therefore always equals the text form of its GuidPays.
            if (_ref_Pays != null)
            {
                foreach (var refPays in _ref_Pays)
                {
                    refPays.Key = refPays.GuidPays.ToString();
                }
            }

            return _ref_Pays;
        }

        public async Task<IEnumerable<Ref_Theme>> GetRefThemes(bool isConnected)
        {
            if (_ref_Themes == null || _ref_ThemesIsConnected != isConnected)
            {
                // Cached for the last isConnected value requested; a call with the other value
                // fetches its own list. The flag is sent as lowercase "true" or "false".
                _ref_Themes = await GetRefRequest<IEnumerable<Ref_Theme>>(_getThemesActionName, isConnected.ToString().ToLower());
                _ref_ThemesIsConnected = isConnected;
            }

            return _ref_Themes;
        }

        public async Task<IEnumerable<Ref_Ville>> GetRefVilleByZip(string cp)
        {
            // Not cached, so every call makes a request. For example, cp "75001" requests
            // "reference/villes/75001" resolved against the base URI.
            _ref_Villes = await GetRefRequest<IEnumerable<Ref_Ville>>(_getVilleByZipActionName, cp);

            return _ref_Villes;
        }

        public async Task<bool> IsPostalCodeRefEligible(string postalCode)
        {
            // The code is appended as a path segment, for example "reference/postalcode/75001". A
            // synchronous failure inside GetRefRequest yields false.
            return await GetRefRequest<bool>(_isPostalCodeEligibleActionName, postalCode);
        }
        #endregion referentiel


        public async Task CreatePromesse(Promesse promesse)
        {
            // Resolved with Uri(base, relative). The base's last path segment is kept only when
            // the base ends with a slash.
            var actionUri = new Uri(_baseUri, _promesseActionName);
            // The last argument is false here, whereas the donor calls pass true.
            await Post<JObject, Promesse>(actionUri.ToString(), promesse, false);
        }
        
        #endregion public methods

        #region private methods

        /// <summary>
        /// 2.17.11 	PEEL001 Récupération informations donneur
        /// </summary>
        /// <returns></returns>
        public async Task<Donneur> GetDonneur()
        {
            var actionUri = new Uri($"{_baseUri}{_getDonneurActionName}");

            var result = await this.Get<JObject>(actionUri.ToString(), IsSecure: true);

            // Only the "donneur" member of the JSON reply becomes the Donneur; any other members
            // are dropped.
            return result["donneur"].ToObject<Donneur>();
        }

        private Task<T> GetRefRequest<T>(string actionName, string parameters = null)
        {
            try
            {
                // Parameters become one extra path segment. For example ("reference/villes",
                // "75001") gives "reference/villes/75001", and null adds nothing.
                var uri = actionName;

                if (parameters != null)
                {
                    uri += "/" + parameters;
                }

                // Resolved relative to _baseUri rather than concatenated onto it, unlike the donor
                // calls.
                var actionUri = new Uri(_baseUri, uri);
                // Get is called without the IsSecure argument that the profile calls pass.
                var result = Get<T>(actionUri.ToString());
                return result;
            }
            catch (Exception)
            {
                // The catch only sees exceptions thrown while building the URI or starting Get. A
                // fault inside the returned task reaches the caller that awaits it.
                return Task.FromResult(default(T));
            }
        }
        #endregion private methods
    }

}
