/*
 * Talks to the version 4 donor web API and turns its replies into the same Donneur, Preference,
 * FavoritePlace and reference types that the profile contract uses. The SetRequestHeaders override
 * adds an "api-version: 4" header to each request built through the base class. A donor is
 * assembled from two calls, Donneur/Informations and Donneur/Profil. LoadDonneurAsync then
 * attaches preferences and favourite places to the cached Profile, and donation history and
 * profile refreshes also write into that same object. Account actions go to the OIDC service.
 * Country, department and town lists are fetched on each call; themes and postal eligibility
 * return fixed values without any request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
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
    /// Implements IProfileService against API v4. Each instance holds one Profile and raises
    /// ProfileChanged when that reference changes.
    /// </summary>
    internal class WebDonneurV4Service : WebDonneurClientServiceBase, IProfileService
    {
        #region private fields

        private const string _lieuFavoriActionName = "lieuxprelevement";
        /// <summary>
        /// The same path is read by GetPreference and patched by UpdatePreference.
        /// </summary>
        private const string _getPreferences = "Donneur/preferences";

        private const string _getDonorDonation = "Donneur/Dons";
        private const string _getDonneurActionName = "Donneur/Informations";
        /// <summary>
        /// Read by both GetDonneur and GetDonneurProfileAsync; UpdateDonneur patches the same path
        /// through the constant below.
        /// </summary>
        private const string _getDonneurProfilActionName = "Donneur/Profil";
        private const string _updateDonneurActionName = "Donneur/Profil";


        private const string _getDepartementRegionEmailActionName = "Reference/DepartementRegionEmail";
        private const string _getPaysActionName = "Reference/Pays";
        private const string _getVilleByZipActionName = "Reference/Villes";
        private const string _isPostalCodeEligibleActionName = "reference/postalcode"; // API v3
        private const string _getThemesActionName = "reference/themes"; // not implemented in v4

        private const string _promesseActionName = "Promesse";

        private readonly Uri _baseUri;
        private readonly ILog _log;
        private readonly IOidcService _oidcService;
        private Donneur _profile;

        #endregion private fields

        #region constructor

        public WebDonneurV4Service(
            IAuthentificationService authentificationService,
            IUserAuthentificationService userAuthentificationService,
            ILog log,
            IOidcService oidcService)
            : base(userAuthentificationService, authentificationService)
        {
            // Donor paths are concatenated onto this URI's text, while CreatePromesse resolves
            // against it as a Uri.
            _baseUri = new Uri(AppConfig.ApiWebDonneurV4Url);
            _log = log;
            _oidcService = oidcService;
        }

        #endregion constructor

        #region public methods

        public event EventHandler ProfileChanged;

        /// <summary>
        /// Check if Profile is non null
        /// </summary>
        public bool IsConnected => Profile != null;

        public Donneur Profile
        {
            get => _profile
                ;
            private set
            {
                // Raises only on a reference change, so UnloadProfile on an empty service raises
                // nothing.
                if (_profile != value)
                {
                    _profile = value;
                    ProfileChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Methode pour queryWeb
        /// </summary>
        public async Task ClassicAuthUnloadProfile()
        {
            // Revocation comes first. If it throws, Profile is kept and no event is raised.
            await AuthentificationService.RevokeUserTokenAsync();
            Profile = null;
        }
        
        public async Task<bool> CloturerCompte(CloseAccount input)
        {
            // Passes through the OIDC result as the closure outcome.
            return await _oidcService.DeleteMe();
        }

        public async Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input)
        {
            // The creation status comes straight from the OIDC service.
            return await _oidcService.CreateDonneur(input);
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

            var result = await this.Get<IDictionary<string, IEnumerable<Donation>>>(actionUri.ToString(),
                IsSecure: true);

            // With a loaded profile, the history is also stored on it and flagged as loaded.
            // Without one, the result is only returned.
            if (Profile != null)
            {
                Profile.SetDonationHistory(result);
                Profile.IsDonnationHistoryLoaded = true;
            }

            return result;
        }

        public async Task<Preference> GetPreference()
        {
            var actionUri = new Uri($"{_baseUri}{_getPreferences}");

            // The v4 preferences shape is converted into the shared Preference model.
            var preference = await Get<DonneurPreferencesV4>(actionUri.ToString(), IsSecure: true);

            return new Preference(preference);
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
                var donorOutput = await GetDonneur();

                if (donorOutput != null)
                {
                    // Profile is assigned before preferences and places because both are written
                    // onto it. ProfileChanged therefore fires before they are attached, and it is
                    // not raised again afterwards.
                    Profile = donorOutput;

                    var prefs = await GetPreference();
                    Profile.SettingsContactUser = prefs;

                    // The returned list is ignored here; the call fills Profile.FavoritesPlaces as
                    // a side effect.
                    await GetFavoritePlacesAsync();
                }
            }

            return Profile;
        }


        // Get User Profile in Cache
        public async Task<Donneur> GetDonneurProfileAsync()
        {
            // Without a loaded profile, null is returned and nothing is requested. With one, the
            // address, contact, height and weight fields are refreshed in place from
            // Donneur/Profil, with the same mapping as GetDonneur.
            if (Profile != null)
            {
                var actionUriProfil = new Uri($"{_baseUri}{_getDonneurProfilActionName}");
                var resultProfil = await Get<DonneurProfilV4>(actionUriProfil.ToString(), IsSecure: true);

                Profile.BP = resultProfil.BoitePostale;
                Profile.CP = resultProfil.CodePostal;
                Profile.Email = resultProfil.Email;
                Profile.Etage = resultProfil.Etage;
                Profile.Immeuble = resultProfil.Immeuble;
                Profile.PaysIso = resultProfil.PaysISO;
                Profile.Poids = resultProfil.Poids;
                Profile.Rue = resultProfil.Rue;
                Profile.Taille = (int) resultProfil.Taille;
                Profile.PersonalPhoneNumber = resultProfil.TelephoneFixe;
                Profile.MobilePhoneNumber = resultProfil.TelephoneMobile;
                Profile.ProfessionalPhoneNumber = resultProfil.TelephoneProfessionnel;
                Profile.Ville = resultProfil.Ville;
            }

            return Profile;
        }


        /// <summary>
        /// 4.7.1 	PACD001 Récupération des données de l'écran d’éligibilité
        /// </summary>
        /// <returns></returns>
        public async Task<Donneur> GetDonneurEligibilityAsync()
        {
            // Always fetches both donor endpoints, even when a profile is cached.
            var donneur = await GetDonneur();

            // Tous ensemble profil n'est pas en cache on l'affecte donc on retourne directement
            if (Profile == null)
            {
                Profile = donneur;
            }
            else // les donations sont affectés au profile "Principal"
            {
                // The existing profile keeps its identity. Only its three donation objects are
                // overwritten via CopyForm, and ProfileChanged is not raised.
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
        public async Task<IEnumerable<FavoritePlace>> GetFavoritePlacesAsync()
        {
            var actionUri = new Uri($"{_baseUri}{_lieuFavoriActionName}");
            // Each v4 entry is converted to a FavoritePlace, and null entries are skipped.
            var result = await Get<IEnumerable<FavoritePlaceEnsembleV4>>(actionUri.ToString(), IsSecure: true);

            var places = new List<FavoritePlace>();
            foreach (var favoriteV4 in result)
            {
                if (favoriteV4 != null)
                    places.Add(favoriteV4.ToFavoritePlace());
            }

            // "Clean" bad groupCode (not usable in API)
            if (Profile != null && places != null)
            {
                // Only the copy stored on Profile drops places that lack an LpCode or GroupCode;
                // the returned list keeps them. For example, with three places of which one has an
                // empty GroupCode, Profile holds two and the caller gets three.
                Profile.FavoritesPlaces = new ObservableCollection<FavoritePlace>(places.Where(f =>
                    !string.IsNullOrEmpty(f.LpCode) && !string.IsNullOrEmpty(f.GroupCode)));
            }

            return places;
        }


        /// <summary>
        /// 2.17.2 	PAMM001 Modification d'un mot de passe
        /// </summary>
        public async Task<bool> ModifierMdp(ModifierMdpInput input)
        {
            if (input?.NouveauMotDePasse == input?.ConfirmationMotDePasse)
            {
                await _oidcService.ChangePassword(input.AncienMotDePasse, input.NouveauMotDePasse);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Ajout d'un lieux favoris
        /// </summary>
        public async Task AddFavoritePlace(string groupCode, string lpCode)
        {
            var actionUri = new Uri($"{_baseUri}{_lieuFavoriActionName}");
            var data = new FavoritePlaceInputV3
            {
                GrCode = groupCode,
                LpCode = lpCode,
                Duid = (Profile?.GuidDonneur).GetValueOrDefault().ToString(),
                IdMdd = Profile?.IdentifiantMDD
            };
            // POST with the ids from the cached profile. A missing profile leaves IdMdd null.
            await this.Post<JObject, FavoritePlaceInputV3>(actionUri.ToString(), data, true);
        }


        /// <summary>
        /// Delete a favorite place
        /// </summary>
        /// <returns></returns>
        public async Task RemoveFavoritePlace(string groupCode, string lpCode)
        {
            var actionUri = new Uri($"{_baseUri}{_lieuFavoriActionName}");
            // Here Duid comes from the profile's Duid property, whereas AddFavoritePlace builds it
            // from GuidDonneur.
            var data = new FavoritePlaceInputV3
            {
                GrCode = groupCode,
                LpCode = lpCode,
                Duid = Profile?.Duid,
                IdMdd = Profile?.IdentifiantMDD
            };
            await this.Delete<JObject, FavoritePlaceInputV3>(actionUri.ToString(), data, true);
        }


        public Task SetLogoutDate()
        {
            // Completes at once without any request.
            return Task.CompletedTask;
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

            // The v3 input shape is reused for the v4 PATCH, and the cached Profile is not
            // updated.
            var data = new DonneurInputV3(input);
            await this.Patch<JObject, DonneurInputV3>(actionUri.ToString(), data, true);
        }

        public async Task UpdatePreference(UpdatePreferenceInput input)
        {
            var actionUri = new Uri($"{_baseUri}{_getPreferences}");

            // The shared input is converted to the v4 patch body before it is sent.
            await this.Patch<JObject, DonneurPreferencesInputV4>(actionUri.ToString(), input.ToUserPreferencesPatchV4(), true);
        }



        #region Referentiels
        
        public async Task<IEnumerable<Ref_DepartementRegionEmail>> GetRefDepartementRegionEmail()
        {
            var actionUri = new Uri($"{_baseUri}{_getDepartementRegionEmailActionName}");
            // Fetched on every call; nothing is cached in this class.
            var result = await Get<IEnumerable<Ref_DepartementRegionEmail>>(actionUri.ToString());

            return result;
        }
        
        public async Task<IEnumerable<Ref_Pays>> GetRefPays()
        {
            var actionUri = new Uri($"{_baseUri}{_getPaysActionName}");
            var result = await Get<Dictionary<string, string>>(actionUri.ToString());

            // Each dictionary key fills both Key and PaysIso, and its value fills Text. For
            // example, "FR" mapped to "France" gives Key "FR", PaysIso "FR" and Text "France".
            // Select is deferred, so each enumeration of the result builds new Ref_Pays objects.
            return result.Select(kv => new Ref_Pays
            {
                Key = kv.Key,
                PaysIso = kv.Key, // PaysISO = Key
                Text = kv.Value,
            });
        }

        public Task<IEnumerable<Ref_Theme>> GetRefThemes(bool isConnected)
        {
            // No request is made. It completes with a null list for either isConnected value.
            return Task.FromResult((IEnumerable<Ref_Theme>) null);
        }

        public Task<bool> IsPostalCodeRefEligible(string postalCode)
        {
            // No request is made. Every postal code, including empty or null, is reported as
            // eligible.
            return Task.FromResult(true);
        }


        public async Task<IEnumerable<Ref_Ville>> GetRefVilleByZip(string cp)
        {
            // The postal code becomes the last path segment, for example "Reference/Villes/75001".
            var actionUri = new Uri($"{_baseUri}{_getVilleByZipActionName}/{cp}");
            var result = await Get<IEnumerable<Ref_Ville>>(actionUri.ToString());

            return result;
        }

        #endregion Referentiels

        public async Task CreatePromesse(Promesse promesse)
        {
            // Resolved with Uri(base, relative) rather than concatenation. The final flag is
            // false, unlike the donor calls, which pass true.
            var actionUri = new Uri(_baseUri, _promesseActionName);
            await Post<JObject, Promesse>(actionUri.ToString(), promesse, false);
        }
        
        #endregion  public method

        #region protected method

        protected override HttpRequestMessage SetRequestHeaders(HttpRequestMessage httpRequest)
        {
            // Retrieve back the Base class and add a custom header
            httpRequest = base.SetRequestHeaders(httpRequest);
            // Added after the headers that the base class sets, on every request passing through
            // this override.
            httpRequest.Headers.Add("api-version", "4");
            return httpRequest;
        }

        #endregion

        #region private methods

        /// <summary>
        /// 2.17.11 	PEEL001 Récupération informations donneur
        /// </summary>
        /// <returns></returns>
        private async Task<Donneur> GetDonneur()
        {
            // The two requests run one after the other, and a failure in either one ends the load.
            var uriInfos =  new Uri($"{_baseUri}{_getDonneurActionName}");
            var donneurInfoV4 = await Get<DonneurInfoV4>(uriInfos.ToString(), IsSecure: true);

            var uriProfil = new Uri($"{_baseUri}{_getDonneurProfilActionName}");
            var donneurProfilV4 = await Get<DonneurProfilV4>(uriProfil.ToString(), IsSecure: true);

            // The Informations reply is converted first. The lines below then overwrite its
            // address, contact, height and weight fields with the Profil values.
            var donneur = donneurInfoV4.ToDonneur();

            // Update the Donneur with the  "Profil"
            donneur.BP = donneurProfilV4.BoitePostale;
            donneur.CP = donneurProfilV4.CodePostal;
            donneur.Email = donneurProfilV4.Email;
            donneur.Etage = donneurProfilV4.Etage;
            donneur.Immeuble = donneurProfilV4.Immeuble;
            donneur.PaysIso = donneurProfilV4.PaysISO;
            donneur.Poids = donneurProfilV4.Poids;
            donneur.Rue = donneurProfilV4.Rue;
            donneur.Taille = (int) donneurProfilV4.Taille;
            donneur.PersonalPhoneNumber = donneurProfilV4.TelephoneFixe;
            donneur.MobilePhoneNumber = donneurProfilV4.TelephoneMobile;
            donneur.ProfessionalPhoneNumber = donneurProfilV4.TelephoneProfessionnel;
            donneur.Ville = donneurProfilV4.Ville;
            
            return donneur;
        }



        #endregion private methods
    }
}
