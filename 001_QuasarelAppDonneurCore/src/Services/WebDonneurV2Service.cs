/*
 * Client for version 2 of the donor web API. Each public method turns one operation into an HTTP
 * call against a base URI read from AppConfig when the service is built. The operations cover the
 * donor account, connection dates, donations, groups and favourite places, preferences, contact
 * confirmation, reference lists and pledges. Most calls go through the private PostRequest,
 * PutRequest, GetRequest and GetRefRequest helpers, which resolve a relative action name against
 * that base and pass it to the inherited Get, Post, Put or Delete methods with an IsSecure flag.
 * The signed-in donor is kept in a static Profile that LoadDonneurAsync fills and UnloadProfile or
 * ClassicAuthUnloadProfile reset. Reference lists are kept in fields after they are first fetched.
 */
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities.WebDonneur;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Authentication;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using static Quasarel.AppDonneur.Core.Models.Authentication.AuthenticationResult;

namespace Quasarel.AppDonneur.Core.Services
{
    public sealed class WebDonneurV2Service : WebDonneurClientServiceBase, IProfileService
    {
        /// <summary>
        /// Action names are relative paths with no leading slash, so new Uri(_baseUri, name)
        /// appends them to the last directory of the base. For example, a base path ending in
        /// "api/" gives "api/Donneur/createdonneur".
        /// </summary>
        private const string _createDonneurActionName = "Donneur/createdonneur";
        private const string _reinitialisationMdpActionName = "Donneur/reinitialisationmdp";
        private const string _demandeReinitialisationIDActionName = "Donneur/demandereinitialisationid";
        private const string _demandeReinitialisationMdpActionName = "Donneur/demandereinitialisationmdp";
        private const string _getDonneurActionName = "Donneur/Info";
        private const string _setLoginDateActionName = "Donneur/setLoginDate";
        private const string _setLogoutDateActionName = "Donneur/setLogoutDate";
        private const string _getLoginDateActionName = "Donneur/getlogindate";
        private const string _getLogoutDateActionName = "Donneur/getlogoutdate";
        private const string _getConnectionDurationActionName = "Donneur/getconnectionduration";
        private const string _getDonneurDetailsActionName = "Donneur/getDonneurDetails";
        private const string _getDonorDonation = "Donneur/getdonneurdons";
        private const string _getContactInfoActionName = "Donneur/getContactInfo";
        private const string _updateDonneurActionName = "Donneur/updateDonneur";
        private const string _getIdEnsembleByGroupCodeActionName = "Donneur/getidensemblebygroupcode";
        private const string _getEnsembleById = "Donneur/getensemblebyid";
        private const string _addEnsembleActionName = "Donneur/addEnsemble";
        private const string _deleteEnsembleActionName = "Donneur/deleteEnsemble";
        private const string _getEnsembleActionName = "Donneur/getEnsemble";
        private const string _updatePreferenceActionName = "Donneur/updatePreference";
        private const string _getPreferenceActionName = "Donneur/getPreference";
        private const string _cloturerCompteActionName = "Donneur/cloturerCompte";
        private const string _modifierMdpActionName = "Donneur/modifierMdp";

        private const string _lieuFavoriActionName = "Donneur/lieuFavori";

        /// <summary>
        /// These actions sit under Coordonnee rather than Donneur and take the username as a query
        /// parameter.
        /// </summary>
        private const string _setEmailConfirmedActionName = "Coordonnee/SetEmailConfirmed";
        private const string _setPhoneConfirmedActionName = "Coordonnee/SetPhoneConfirmed";
        private const string _getCoordonneesConfirmedActionName = "Coordonnee/GetCoordonneesConfirmed";
        private const string _setLinkAccountCodeActionName = "Coordonnee/SetLinkAccountCode";
        private const string _setLinkedAccountActionName = "Coordonnee/SetLinkedAccount";

        /// <summary>
        /// Reference actions are read through GetRefRequest, which puts any parameter in the path
        /// rather than in the query string.
        /// </summary>
        private const string _getDepartementRegionEmailActionName = "reference/ref_departementregionemail";
        private const string _getPaysActionName = "reference/ref_pays";
        private const string _getVilleByZipActionName = "reference/villes";
        private const string _isPostalCodeEligibleActionName = "reference/postalcode";
        private const string _getThemesActionName = "reference/themes";

        private const string _promesseActionName = "promesse";

        private const string _rdvListKey = "rdvList";

        /// <summary>
        /// Built once from AppConfig.ApiWebDonneurV2Url. Every action URI in this class is resolved
        /// against it.
        /// </summary>
        private readonly Uri _baseUri;
        private readonly IPopupService _popupService;
        private readonly ICacheService _cacheService;
        /// <summary>
        /// The reference caches use null to mean "not fetched yet", so a fetch that yields null is
        /// tried again on the next call.
        /// </summary>
        private IEnumerable<Ref_DepartementRegionEmail> _ref_DepartementRegionEmails = null;
        private IEnumerable<Ref_Pays> _ref_Pays = null;
        private IEnumerable<Ref_Theme> _ref_Themes = null;
        /// <summary>
        /// Records which connection state _ref_Themes was fetched for, because the themes request
        /// depends on it.
        /// </summary>
        private bool _ref_ThemesIsConnected;
        private IEnumerable<Ref_Ville> _ref_Villes = null;
        /// <summary>
        /// Postal code that _ref_Villes belongs to. Only the towns of one code are kept at a time.
        /// </summary>
        private string _ref_VillesCp = null;

        /// <summary>
        /// Favourite places taken from the last GetDonneur response. GetFavoritePlacesAsync returns
        /// this value without making a request.
        /// </summary>
        private IEnumerable<FavoritePlace> _wsFavoritePlace = null;
        private readonly ILog _log;

        public WebDonneurV2Service(IPopupService popupService, ICacheService cacheService, IAuthentificationService authentificationService, IUserAuthentificationService userAuthentificationService, ILog log)
            : base(userAuthentificationService, authentificationService)
        {
            // The Uri constructor throws if the configured URL is not an absolute URI, so a bad
            // setting fails when the service is created.
            _baseUri = new System.Uri(AppConfig.ApiWebDonneurV2Url);
            _popupService = popupService;
            _cacheService = cacheService;
            _log = log;
        }

        #region Events
        /// <summary>
        /// Raised by the Profile setter whenever the stored donor object is replaced by a different
        /// one.
        /// </summary>
        public event EventHandler ProfileChanged;
        #endregion

        #region Properties
        /// <summary>
        /// The donor counts as connected once the profile carries a non-empty GuidDonneur.
        /// LoadDonneurAsync uses this to skip reloading.
        /// </summary>
        public bool IsConnected => Profile.GuidDonneur != Guid.Empty;

        /// <summary>
        /// Static, so every instance of this service reads and replaces the same donor object.
        /// </summary>
        private static Donneur _profile = new Donneur();

        public Donneur Profile
        {
            get
            {
                return _profile;
            }
            private set
            {
                // Replacing the profile with a value equal by != raises no event. Updates made to
                // the existing object's members do not raise ProfileChanged either.
                if (_profile != value)
                {
                    _profile = value;
                    ProfileChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion
        public async Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input)
        {
            try
            {
                System.Uri actionUri = new Uri(_baseUri, _createDonneurActionName);
                // Awaiting Task.Run rethrows the request's exception itself rather than an
                // AggregateException, so the ApiException catch below can see it.
                await Task.Run(async () =>
                {
                    await Post<string, object>(actionUri.ToString(), new CreateDonneurInputV2(input), false);
                });
                return DonneurCreationStatus.Created;
            }
            catch (ApiException ex)
            {
                // Maps the API's HTTP status to a creation result: 409 means the donor already
                // exists, 404 maps to ErrorNotFound, and any other status or exception type gives
                // ErrorOther.
                switch (ex.StatusCode)
                {
                    case System.Net.HttpStatusCode.Conflict:
                        return DonneurCreationStatus.ErrorAlreadyExists;

                    case System.Net.HttpStatusCode.NotFound:
                        return DonneurCreationStatus.ErrorNotFound;

                    default:
                        return DonneurCreationStatus.ErrorOther;
                }
            }
            catch (Exception)
            {
                return DonneurCreationStatus.ErrorOther;
            }
        }

        public async Task<bool> ReinitialisationMdp(ReinitialisationMdpInput input)
        {
            try
            {
                // PostRequest only catches failures raised before the request starts. A failed
                // request surfaces at this await, and the catch here turns it into false.
                await PostRequest<bool>(_reinitialisationMdpActionName, input, false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task DemandeReinitialisationID(string email)
        {
            // The email is URL-encoded here before GetRequest builds the query from the dictionary
            // through SetQuery.
            var data = new Dictionary<string, string>
            {
                { "Email", HttpUtility.UrlEncode(email )}
            };

            // Runs unauthenticated (IsSecure false), because the user cannot sign in while
            // recovering the identifier. The string response is discarded.
            await Task.Run(async () =>
            {
                await GetRequest<string>(_demandeReinitialisationIDActionName, data, false);
            });
        }

        public async Task DemandeReinitialisationMdp(string username)
        {
            var data = new Dictionary<string, string>
            {
                { "username", HttpUtility.UrlEncode(username )}
            };

            // The response is ignored. Only an exception tells the caller that the request failed.
            await Task.Run(async () =>
            {
                await GetRequest<string>(_demandeReinitialisationMdpActionName, data, false);
            });
        }

        public async Task<Donneur> GetDonneur()
        {
            var actionUri = new Uri(_baseUri, _getDonneurActionName);
            // Uses the full action URI. GetRequest then resolves it against _baseUri, and an
            // absolute URI resolves to itself.
            var output = await GetRequest<GetDonneurOutput>(actionUri.ToString());
            // Refreshes the favourite-place cache on every fetch. If the response or its donor is
            // null, the cache is set to null.
            _wsFavoritePlace = output?.Donneur?.FavoritesPlaces;
            return output?.Donneur;
        }

        public Task SetLoginDate()
        {
            // Sends a PUT with a null body to the setLoginDate action. The non-generic PutRequest
            // always uses the action path.
            return PutRequest(_setLoginDateActionName, null);
        }

        public Task SetLogoutDate()
        {
            return PutRequest(_setLogoutDateActionName, null);
        }

        public Task<TimeSpan> GetLoginDate()
        {
            // A non-null empty dictionary sends GetRequest down the SetQuery branch rather than
            // the plain-URI one.
            var data = new Dictionary<string, string>
            {
            };
            return TryAction(() => GetRequest<TimeSpan>(_getLoginDateActionName, data, true));
        }

        public Task<TimeSpan> GetLogoutDate()
        {
            var data = new Dictionary<string, string>
            {
            };
            return TryAction(() => GetRequest<TimeSpan>(_getLogoutDateActionName, data, true));
        }

        public Task<TimeSpan> GetConnectionDuration()
        {
            var data = new Dictionary<string, string>
            {
            };
            return TryAction(() => GetRequest<TimeSpan>(_getConnectionDurationActionName, data, true));
        }

        [Obsolete]
        public Task<GetDonneurOutput> GetDonneurDetails()
        {
            var data = new Dictionary<string, string>
            {
            };
            return TryAction(() => GetRequest<GetDonneurOutput>(_getDonneurDetailsActionName, data, true));
        }
        public async Task<IDictionary<string, IEnumerable<Models.Donation>>> GetDonorDonation()
        {
            var data = new Dictionary<string, string>
            {
            };
            // Keys of the result group the donations. The result is both returned and stored on
            // the shared profile.
            var result = await GetRequest<IDictionary<string, IEnumerable<Models.Donation>>>(_getDonorDonation, data, true);
            if (Profile != null)
            {
                Profile.SetDonationHistory(result);
                // Marks the history as loaded so callers can tell an empty history from one that
                // has not been fetched.
                Profile.IsDonnationHistoryLoaded = true;
            }
            return result;
        }
        public Task<ContactInfo> GetContactInfo()
        {
            try
            {
                var data = new Dictionary<string, string>
                {
                };
                return TryAction(() => GetRequest<ContactInfo>(_getContactInfoActionName, data, true));
            }
            catch (Exception)
            {

                return null;
            }
        }
        public async Task UpdateDonneur(Donneur input)
        {
            // Wraps the donor in DonneurInputV2 to give the PUT body the shape this API version
            // expects. The generic PutRequest targets the action path because the body is
            // non-null.
            await PutRequest<string>(_updateDonneurActionName, new DonneurInputV2(input));
        }

        public Task<int> GetIdEnsembleByGroupCode(string groupCode)
        {
            var data = new Dictionary<string, string>
            {
                { "groupCode", groupCode }
            };
            // The group code is added to the query as given, with no URL-encoding here.
            return TryAction(() => GetRequest<int>(_getIdEnsembleByGroupCodeActionName, data));
        }

        public Task<Ensemble> GetEnsembleById(int id)
        {
            var data = new Dictionary<string, string>
            {
                { "id", id.ToString() }
            };
            return TryAction(() => GetRequest<Ensemble>(_getEnsembleById, data));
        }

        public async Task<bool> AddEnsemble(AddEnsembleInput input)
        {
            try
            {
                // Any failure, whether raised at the start or through the awaited task, shows an
                // error popup and returns false instead of throwing.
                await PostRequest<string>(_addEnsembleActionName, input);
                return true;
            }
            catch
            {
                await _popupService.ShowPopup("Erreur", "Nous n'avons pas pu ajouter ce lieu à vos favoris", null, "Ok", TextAlignment.Center);
                return false;
            }
        }

        public async Task<bool> DeleteEnsemble(AddEnsembleInput input)
        {
            var actionUri = new Uri(_baseUri, _deleteEnsembleActionName);
            try
            {
                // Calls Delete directly with the full URI and sends the input as the request's
                // payload, instead of going through a helper.
                await Delete<string, AddEnsembleInput>(actionUri.ToString(), input);
                return true;
            }
            catch
            {
                await _popupService.ShowPopup("Erreur", "Nous n'avons pas pu supprimer ce lieu de vos favoris", null, "Ok", TextAlignment.Center);

                return false;
            }
        }
        public async Task AddFavoritePlace(string groupCode, string lpCode)
        {
            var actionUri = new Uri(_baseUri, _lieuFavoriActionName);

            var uriBuilder = new UriBuilder(actionUri);

            // Parsing the empty query of a fresh builder gives a collection whose ToString
            // URL-encodes values. For example, lpCode "A B" and groupCode "G1" give
            // "lpcode=A+B&grCode=G1".
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["lpcode"] = lpCode;
            query["grCode"] = groupCode;
            uriBuilder.Query = query.ToString();
            var actionUriWithParam = uriBuilder.ToString();
            // Sends a POST with no body, because both codes travel in the query string. Unlike
            // AddEnsemble, failures propagate to the caller.
            await Post<string, object>(actionUriWithParam, null);
        }

        public async Task RemoveFavoritePlace(string groupCode, string lpCode)
        {
            var actionUri = new Uri(_baseUri, _lieuFavoriActionName);

            var uriBuilder = new UriBuilder(actionUri);

            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["lpcode"] = lpCode;
            query["grCode"] = groupCode;
            uriBuilder.Query = query.ToString();
            var actionUriWithParam = uriBuilder.ToString();
            // Same URI shape as AddFavoritePlace. Only the HTTP verb tells adding from removing.
            await Delete<string, object>(actionUriWithParam, null);
        }

        public Task<IEnumerable<Ensemble>> GetEnsemble(GetEnsembleInput input)
        {
            // The input object's properties become query parameters through ToDictionary, with
            // each property name used as the key.
            return TryAction(() => GetRequest<IEnumerable<Ensemble>>(_getEnsembleActionName, input));
        }

        public async Task UpdatePreference(UpdatePreferenceInput input)
        {
            // The generic PutRequest sends a null input to _baseUri itself rather than to the
            // updatePreference path.
            await PutRequest<string>(_updatePreferenceActionName, input);
        }

        public async Task<bool> TryUpdatePreference(UpdatePreferenceInput input)
        {
            try
            {
                // Wraps UpdatePreference so that UI callers get false plus an error popup instead
                // of an exception.
                await UpdatePreference(input);
                return true;
            }
            catch (Exception)
            {
                await _popupService.ShowPopup("Erreur", "Nous n'avons pas pu mettre à jour vos informations", null, "Ok", TextAlignment.Center);
                return false;
            }
        }

        public Task<Preference> GetPreference()
        {
            // An empty dictionary rather than null, so the request goes through the SetQuery
            // branch of GetRequest.
            var data = new Dictionary<string, string>();
            return TryAction(() => GetRequest<Preference>(_getPreferenceActionName, data));
        }

        public async Task<bool> CloturerCompte(CloseAccount input)
        {
            var actionUri = new Uri(_baseUri, _cloturerCompteActionName);
            // Returns true once the PUT completes. A failure surfaces as an exception, not as
            // false.
            await Put(actionUri.ToString(), true);
            return true;
        }


        public async Task<bool> ModifierMdp(ModifierMdpInput input)
        {
            try
            {
                // Any failure, including errors reported through the awaited task, is turned into
                // false without a popup.
                await PostRequest<string>(_modifierMdpActionName, input);
                return true;

            }
            catch
            {
                return false;
            }
        }

        private Task<TResult> PostRequest<TResult>(string actionName, object parameters, bool IsSecure = true)
        {
            // The try only covers building the URI and starting the call. Exceptions carried by
            // the returned task are not caught here and reach the caller's await.
            try
            {

                var actionUri = new Uri(_baseUri, actionName);
                return Post<TResult, object>(actionUri.ToString(), parameters, IsSecure);
            }
            catch
            {

                // A synchronous failure yields a task that has already completed with
                // default(TResult), such as null or false, instead of an error.
                return Task.FromResult(default(TResult));
            }
        }
        private Task<TResult> PutRequest<TResult>(string actionName, object parameters, bool IsSecure = true)
        {
            try
            {
                Uri actionUri = null;
                // When parameters is null, the request goes to _baseUri itself and actionName is
                // not used. Otherwise it goes to the resolved action path.
                if (parameters is null)
                {
                    actionUri = _baseUri;
                }
                else
                {
                    actionUri = new Uri(_baseUri, actionName);
                }
                return Put<TResult, object>(actionUri.ToString(), parameters, IsSecure);
            }
            catch
            {

                return Task.FromResult(default(TResult));
            }
        }

        private Task PutRequest(string actionName, object parameters, bool IsSecure = true)
        {
            try
            {
                var actionUri = new Uri(_baseUri, actionName);
                return Put<object>(actionUri.ToString(), parameters, IsSecure);
            }
            catch
            {

                // Task.FromResult(0) serves as an already-completed Task for the non-generic
                // return type.
                return Task.FromResult(0);
            }
        }
        private Task<TResult> GetRequest<TResult>(string actionName, object parameters = null, bool IsSecure = true)
        {
            try
            {
                var actionUri = new Uri(_baseUri, actionName);

                // A null parameters object leaves the URI without a query. Any other object, even
                // an empty dictionary, is flattened by ToDictionary and applied through SetQuery.
                if (parameters == null)
                {
                    return Get<TResult>(actionUri.ToString(), IsSecure);
                }

                var uriWithParam = new UriBuilder(actionUri).SetQuery(ToDictionary(parameters));

                return Get<TResult>(uriWithParam.Uri.ToString(), IsSecure);
            }
            catch
            {

                return Task.FromResult(default(TResult));
            }

        }

        #region profil
        public async Task<Donneur> LoadDonneurAsync()
        {
            if (!IsConnected)
            {
                // GetDonneur also refreshes the favourite-place cache, so LoadDonneurAsync fills
                // both the profile and _wsFavoritePlace.
                var donorOutput = await GetDonneur();
                if (donorOutput != null)
                {

                    // The login date is recorded before the profile is replaced, so ProfileChanged
                    // fires only after the server knows about the login.
                    await SetLoginDate();

                    // Setting Profile raises ProfileChanged before the preferences below are
                    // attached, so handlers may see SettingsContactUser unset.
                    Profile = donorOutput;
                    var prefs = await GetPreference();
                    Profile.SettingsContactUser = prefs;
                }
            }
            return Profile;
        }

        public Task<Donneur> GetDonneurProfileAsync()
        {
            // Returns the cached profile without any network call. The profile may be a fresh
            // empty Donneur if nothing has been loaded.
            return Task.FromResult(Profile);
        }

        public async Task<Donneur> GetDonneurEligibilityAsync()
        {
            // Always calls the API, even when a profile is already loaded, because eligibility
            // depends on the latest donation data.
            var donneur = await GetDonneur();
            if (Profile == null)
            {
                Profile = donneur;
            }
            else if (donneur != null)
            {
                // Copies only the blood, plasma and platelet sections into the existing object.
                // The reference stays the same and no ProfileChanged is raised.
                Profile.BloodDonation.CopyForm(donneur.BloodDonation);
                Profile.PlasmaDonation.CopyForm(donneur.PlasmaDonation);
                Profile.PlateletDonation.CopyForm(donneur.PlateletDonation);
            }
            return Profile;
        }

        public Task<IEnumerable<FavoritePlace>> GetFavoritePlacesAsync()
        {
            // Returns whatever the last GetDonneur stored, which is null before any fetch or after
            // UnloadProfile.
            return Task.FromResult(_wsFavoritePlace);
        }

        public void UnloadProfile()
        {
            // A fresh Donneur replaces the old one, which raises ProfileChanged, and the favourite
            // places are cleared with it.
            Profile = new Donneur();
            _wsFavoritePlace = null;
        }

        public async Task ClassicAuthUnloadProfile()
        {
            // The user token is revoked before the profile is reset. If revocation throws, the
            // profile is kept.
            await AuthentificationService.RevokeUserTokenAsync();
            Profile = new Donneur();
        }

        private static Dictionary<string, string> ToDictionary(object obj)
        {
            // Round-trips through JSON, so each serialized property becomes a key. For example,
            // new { id = 3, name = "x" } gives { "id": "3", "name": "x" }, with numbers read back
            // as strings.
            var json = JsonConvert.SerializeObject(obj);
            var dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            return dictionary;
        }


        public async Task SetEmailConfirmed(string username)
        {
            var actionUri = new Uri(_baseUri, _setEmailConfirmedActionName);
            var uriBuilder = new UriBuilder(actionUri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["username"] = username;
            uriBuilder.Query = query.ToString();
            var actionUriWithParam = uriBuilder.ToString();

            // The username is sent both in the query string and as the PUT body.
            await Put<string>(actionUriWithParam, username);
        }

        public async Task SetPhoneConfirmed(string username)
        {
            var actionUri = new Uri(_baseUri, _setPhoneConfirmedActionName);
            var uriBuilder = new UriBuilder(actionUri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["username"] = username;
            uriBuilder.Query = query.ToString();
            var actionUriWithParam = uriBuilder.ToString();

            await Put<string>(actionUriWithParam, username);
        }

        public async Task<CoordonneeConfirmed> GetCoordonneesConfirmed(string username)
        {
            var actionUri = new Uri(_baseUri, _getCoordonneesConfirmedActionName);
            var uriBuilder = new UriBuilder(actionUri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["username"] = username;
            uriBuilder.Query = query.ToString();
            var actionUriWithParam = uriBuilder.ToString();

            // Uses the inherited Get directly with its default security setting, rather than going
            // through GetRequest.
            return await Get<CoordonneeConfirmed>(actionUriWithParam);
        }

        public async Task SetLinkAccountCode(string username, string linkedAccountCode)
        {
            var actionUri = new Uri(_baseUri, _setLinkAccountCodeActionName);
            var uriBuilder = new UriBuilder(actionUri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["username"] = username;
            query["linkAccountCode"] = linkedAccountCode;
            uriBuilder.Query = query.ToString();
            var actionUriWithParam = uriBuilder.ToString();

            // The response is deserialized as AuthenticationResult and then discarded. Only
            // success or an exception reaches the caller.
            await Put<AuthenticationResult, string>(actionUriWithParam, username);
        }

        public async Task SetLinkedAccount(string username, bool isLinked)
        {
            var actionUri = new Uri(_baseUri, _setLinkedAccountActionName);
            var uriBuilder = new UriBuilder(actionUri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["username"] = username;
            // bool.ToString gives "True" or "False", so the query carries linked=True or
            // linked=False.
            query["linked"] = isLinked.ToString();
            uriBuilder.Query = query.ToString();
            var actionUriWithParam = uriBuilder.ToString();

            await Put<AuthenticationResult, string>(actionUriWithParam, username);
        }

        public async Task<IEnumerable<Ref_DepartementRegionEmail>> GetRefDepartementRegionEmail()
        {
            if (_ref_DepartementRegionEmails == null)
            {
                    // Fetched unauthenticated through GetRefRequest with no path parameter, then
                    // kept for the life of this instance.
                    _ref_DepartementRegionEmails = await GetRefRequest<IEnumerable<Ref_DepartementRegionEmail>>(_getDepartementRegionEmailActionName, null);
            }

            return _ref_DepartementRegionEmails;
        }

        public async Task<IEnumerable<Ref_Pays>> GetRefPays()
        {
            if (_ref_Pays == null)
            {
                _ref_Pays = await GetRefRequest<IEnumerable<Ref_Pays>>(_getPaysActionName, null);
            }

            return _ref_Pays;
        }
        public async Task<IEnumerable<Ref_Theme>> GetRefThemes(bool isConnected)
        {
            // Cached for the last connection state requested, so after the user logs in or out
            // the list for the new state is fetched.
            if (_ref_Themes == null || _ref_ThemesIsConnected != isConnected)
            {
                // The flag becomes a lowercase path segment, for example "reference/themes/true"
                // when connected.
                _ref_Themes = await GetRefRequest<IEnumerable<Ref_Theme>>(_getThemesActionName, isConnected.ToString().ToLower());
                _ref_ThemesIsConnected = isConnected;
            }

            return _ref_Themes;
        }

        public async Task<IEnumerable<Ref_Ville>> GetRefVilleByZip(string cp)
        {
            // The town list is cached for the last postal code requested, so a later call with
            // another code fetches the towns of that code.
            if (_ref_Villes == null || _ref_VillesCp != cp)
            {
                // The postal code becomes a path segment. For example, cp "75001" requests
                // "reference/villes/75001".
                _ref_Villes = await GetRefRequest<IEnumerable<Ref_Ville>>(_getVilleByZipActionName, cp);
                _ref_VillesCp = cp;
            }

            return _ref_Villes;
        }

        public Task<bool> IsPostalCodeRefEligible(string postalCode)
        {
            // Not cached, so each call asks the API. A request that fails while starting yields
            // false through GetRefRequest.
            return GetRefRequest<bool>(_isPostalCodeEligibleActionName, postalCode);
        }

        public async Task CreatePromesse(Promesse promesse)
        {
            var actionUri = new Uri(_baseUri, _promesseActionName);

            // Posted unauthenticated. The JObject response is read but not returned.
            await Post<JObject, Promesse>(actionUri.ToString(), promesse, false);
        }

        private Task<T> GetRefRequest<T>(string actionName, string parameters = null)
        {
            try
            {
                string actionNameWithParams = actionName;
                if (parameters != null)
                {
                    // The parameter is appended as a path segment without encoding, so a value
                    // containing "/" adds extra segments.
                    actionNameWithParams += $"/{parameters}";
                }

                var actionUri = new Uri(_baseUri, actionNameWithParams);

                // Reference data is always requested with IsSecure false.
                return Get<T>(actionUri.ToString(), false);
            }
            catch (Exception)
            {

                // As in the other helpers, only synchronous failures become default(T). Failures
                // of the request itself reach the caller through the task.
                return Task.FromResult(default(T));
            }
        }
        #endregion


    }
}
