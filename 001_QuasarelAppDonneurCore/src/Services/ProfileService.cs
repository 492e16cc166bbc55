/*
 * Forwards every profile operation to one implementation chosen on first use from the
 * WebDonneurVersion reported by IMustUpgradeService: "4" and "3" get their own services, and any
 * other value gets the V2 service. The chosen instance is kept in _current, and each public method
 * first awaits GetCurrentAsync and then calls the same member on it. Profile and the
 * ProfileChanged event are driven by a handler attached to that instance, so Profile stays null
 * until the inner service raises its event.
 */
using Autofac;
using Quasarel.AppDonneur.Core.Interfaces;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services
{
    class ProfileService : IProfileService
    {
        /// <summary>
        /// The selected inner implementation; null until the first GetCurrentAsync call completes,
        /// then reused for the life of this object.
        /// </summary>
        private IProfileService _current;
        private readonly IAuthentificationService _authentificationService;
        private readonly IUserAuthentificationService _userAuthentificationService;
        private readonly ICacheService _cacheService;
        private readonly ILog _log;
        private readonly IPopupService _popupService;
        private readonly IOidcService _oidcService;

        /// <inheritdoc/>
        public event EventHandler ProfileChanged;

        public ProfileService(
            IUserAuthentificationService userAuthentificationService,
            IAuthentificationService authentificationService,
            ICacheService cacheService,
            ILog log,
            IPopupService popupService,
            IOidcService oidcService)
        {
            _authentificationService = authentificationService;
            _userAuthentificationService = userAuthentificationService;
            _cacheService = cacheService;
            _log = log;
            _popupService = popupService;
            _oidcService = oidcService;
        }

        /// <summary>
        /// Selection only runs while _current is null; afterwards the same instance is returned
        /// without asking for the version again.
        /// </summary>
        public async Task<IProfileService> GetCurrentAsync()
        {
            if (_current is null)
            {
                // Resolved from the global container at call time rather than injected, so the
                // container must be built before the first profile call.
                var externalParameterService = App.Container.Resolve<IMustUpgradeService>();
                var infos = await externalParameterService.GetMustUpgrade();

                // Exact string match: "4" gives V4, "3" gives V3, and null, "2" or "5" all fall
                // through to V2. V2 takes the popup and cache services, while V3 and V4 take the
                // OIDC service instead.
                if (infos.WebDonneurVersion == "4")
                {
                    _current = new WebDonneurV4Service(_authentificationService, _userAuthentificationService, _log, _oidcService);
                }
                else if (infos.WebDonneurVersion == "3")
                {
                    _current = new WebDonneurV3Service(_authentificationService, _userAuthentificationService, _log, _oidcService);
                }
                else
                {
                    _current = new WebDonneurV2Service(_popupService, _cacheService, _authentificationService, _userAuthentificationService, _log);
                }

                // Profile is copied before the event is raised, so handlers that read Profile
                // already see the new value. The sender passed on is the inner service, not this
                // wrapper.
                _current.ProfileChanged += (s, e) =>
                {
                    Profile = _current.Profile;
                    ProfileChanged?.Invoke(s, e);
                };
            }

            return _current;
        }

        /// <summary>
        /// True only when a profile has been received and it is not empty; before the first
        /// ProfileChanged it is false.
        /// </summary>
        public bool IsConnected => Profile is not null && !Profile.IsEmpty;
        public Donneur Profile { get; private set; }

        public async Task AddFavoritePlace(string groupCode, string lpCode)
        {
            // Like every wrapper below, this awaits the selection first, so whichever profile call
            // comes first triggers the version lookup.
            await (await GetCurrentAsync()).AddFavoritePlace(groupCode, lpCode);
        }

        public async Task ClassicAuthUnloadProfile()
        {
            await (await GetCurrentAsync()).ClassicAuthUnloadProfile();
        }

        public async Task<bool> CloturerCompte(CloseAccount input)
        {
            return await (await GetCurrentAsync()).CloturerCompte(input);
        }

        public async Task<DonneurCreationStatus> CreateDonneur(CreateDonneurInput input)
        {
            return await (await GetCurrentAsync()).CreateDonneur(input);
        }

        public async Task DemandeReinitialisationID(string email)
        {
            await (await GetCurrentAsync()).DemandeReinitialisationID(email);
        }

        public async Task DemandeReinitialisationMdp(string username)
        {
            await (await GetCurrentAsync()).DemandeReinitialisationMdp(username);
        }

        public async Task<IDictionary<string, IEnumerable<Donation>>> GetDonorDonation()
        {
            return await (await GetCurrentAsync()).GetDonorDonation();
        }

        public async Task<Preference> GetPreference()
        {
            return await (await GetCurrentAsync()).GetPreference();
        }

        public async Task<Donneur> LoadDonneurAsync()
        {
            return await (await GetCurrentAsync()).LoadDonneurAsync();
        }

        public async Task<bool> ModifierMdp(ModifierMdpInput input)
        {
            return await (await GetCurrentAsync()).ModifierMdp(input);
        }

        public async Task RemoveFavoritePlace(string groupCode, string lpCode)
        {
            await (await GetCurrentAsync()).RemoveFavoritePlace(groupCode, lpCode);
        }

        public async Task SetLogoutDate()
        {
            await (await GetCurrentAsync()).SetLogoutDate();
        }

        /// <summary>
        /// Runs on the thread pool without being awaited. The method returns before the unload has
        /// happened, and exceptions from it do not reach the caller.
        /// </summary>
        public void UnloadProfile()
        {
            Task.Run(async () =>
            {
                (await GetCurrentAsync()).UnloadProfile();
            });
        }

        public async Task UpdateDonneur(Donneur input)
        {
            await (await GetCurrentAsync()).UpdateDonneur(input);
        }

        public async Task UpdatePreference(UpdatePreferenceInput input)
        {
            await (await GetCurrentAsync()).UpdatePreference(input);
        }

        public async Task<IEnumerable<Ref_DepartementRegionEmail>> GetRefDepartementRegionEmail()
        {
            return await (await GetCurrentAsync()).GetRefDepartementRegionEmail();
        }

        public async Task<IEnumerable<Ref_Pays>> GetRefPays()
        {
            return await (await GetCurrentAsync()).GetRefPays();
        }

        public async Task<IEnumerable<Ref_Theme>> GetRefThemes(bool isConnected)
        {
            return await (await GetCurrentAsync()).GetRefThemes(isConnected);
        }

        public async Task<bool> IsPostalCodeRefEligible(string postalCode)
        {
            return await (await GetCurrentAsync()).IsPostalCodeRefEligible(postalCode);
        }

        public async Task<IEnumerable<Ref_Ville>> GetRefVilleByZip(string cp)
        {
            return await (await GetCurrentAsync()).GetRefVilleByZip(cp);
        }

        public async Task CreatePromesse(Promesse promesses)
        {
            await (await GetCurrentAsync()).CreatePromesse(promesses);
        }

        public async Task<Donneur> GetDonneurProfileAsync()
        {
            return await (await GetCurrentAsync()).GetDonneurProfileAsync();
        }

        public async Task<IEnumerable<FavoritePlace>> GetFavoritePlacesAsync()
        {
            return await (await GetCurrentAsync()).GetFavoritePlacesAsync();
        }

        public async Task<Donneur> GetDonneurEligibilityAsync()
        {
            return await (await GetCurrentAsync()).GetDonneurEligibilityAsync();
        }
    }
}
