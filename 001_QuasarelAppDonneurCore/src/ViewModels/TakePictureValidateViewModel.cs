/*
 * Holds the photo on the validation page and saves the final cropped version to the device cache.
 * ConfirmPhotoAsync awaits the cropped bytes handed in, turns them into an ImageSource and shows
 * the confirmation. SavePhotoCommand then stores CroppedPhotoBytes under a key built from the
 * profile's identifier and unwinds navigation. While the confirmation is visible, both BackCommand
 * and the hardware back key only hide it instead of leaving the page.
 */
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class TakePictureValidateViewModel : QuasarelViewModelBase<TakePictureValidateViewModelParameter>
    {
        private readonly ICacheService _cacheService;
        private readonly IProfileService _profileService;
        private ImageSource _photoImageSource;
        private byte[] _photoBytes;
        private bool _isConfirmationVisible;
        /// <summary>
        /// Set by ConfirmPhotoAsync and read by SavePhotoAsync, so saving before any confirmation
        /// passes null to the cache.
        /// </summary>
        private byte[] _croppedPhotoBytes;
        private ImageSource _croppedPhotoImageSource;

        public TakePictureValidateViewModel(INavigationService navigationService,
                                            ILogProvider logService,
                                            ICacheService cacheService,
                                            IProfileService profileService)
            : base(logService, navigationService)
        {
            _cacheService = cacheService;
            _profileService = profileService;
        }

        /// <summary>
        /// Save photo command
        /// </summary>
        public ICommand SavePhotoCommand => new Command(async () =>
        {
            await SavePhotoAsync();
        });

        /// <summary>
        /// Demande d'annulation de la nouvelle photo a ajouter en carte donneur
        /// </summary>
        public ICommand BackCommand => new Command(() =>
        {
            IsConfirmationVisible = false;
        });

        #region Inherited methods

        public override string Title => Labels.TakePictureValidateTitle;

        #region public propertyChanged
        public ImageSource PhotoImageSource
        {
            get => _photoImageSource;
            set => SetProperty(ref _photoImageSource, value);
        }

        public byte[] PhotoBytes
        {
            get => _photoBytes;
            set => SetProperty(ref _photoBytes, value);
        }

        public byte[] CroppedPhotoBytes
        {
            get => _croppedPhotoBytes;
            set => SetProperty(ref _croppedPhotoBytes, value);
        }

        public ImageSource CroppedPhotoImageSource
        {
            get => _croppedPhotoImageSource;
            set => SetProperty(ref _croppedPhotoImageSource, value);
        }

        /// <summary>
        /// Drives the confirmation display and also decides how OnBackKeyPressed behaves.
        /// </summary>
        public bool IsConfirmationVisible
        {
            get => _isConfirmationVisible;
            set => SetProperty(ref _isConfirmationVisible, value);
        }

        #endregion

        #endregion

        #region Inherited methods

        public override Task InitializeAfterNavigationAsync()
        {
            PhotoBytes = _photoBytes;

            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync() => Task.CompletedTask;

        /// <summary>
        /// Returning true marks the back press as handled, so the page stays and only the
        /// confirmation is dismissed; otherwise the base class decides.
        /// </summary>
        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            if (IsConfirmationVisible)
            {
                IsConfirmationVisible = false;
                return true;
            }
            else
            {
                return base.OnBackKeyPressed(source, parameter);
            }
        }

        /// <summary>
        /// The crop task is awaited inside ProcessDataLoad, so the wrapped work covers both
        /// producing the bytes and building the image. The confirmation becomes visible only after
        /// both complete without throwing.
        /// </summary>
        public async Task ConfirmPhotoAsync(Task<byte[]> imageDataTask)
        {
            await ProcessDataLoad(async () =>
            {
                CroppedPhotoBytes = await imageDataTask;

                CroppedPhotoImageSource = await GetImageSourceFromBytes(CroppedPhotoBytes);

                IsConfirmationVisible = true;
            });
        }

        public async Task SavePhotoAsync()
        {
            await ProcessDataLoad(async () =>
            {
                await SavePhotoInternalAsync(CroppedPhotoBytes);
            });
        }

        public async Task GoBackPhotoAsync()
        {
            await ProcessDataLoad(async () =>
            {
                await NavigationService.GoBackAsync();
            });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Requires a loaded profile: a null Profile throws before anything is cached. Example: an
        /// identifier of 123 gives the key CardDonnorPhoto_123, so each profile has its own entry
        /// and a later save for the same profile reuses that key.
        /// </summary>
        private async Task SavePhotoInternalAsync(byte[] imageData)
        {
            var key = $"CardDonnorPhoto_{_profileService.Profile.IdentifiantMDD}";

            await _cacheService.AddOrUpdateAsync(key, imageData, CacheMode.Device);

            // The cache write finishes before any navigation. The back stack is trimmed to its
            // root first, and GoBackAsync then runs on the trimmed stack.
            await NavigationService.RemoveBackStackExceptRootAsync();

            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// The stream is built on a thread-pool thread. The MemoryStream is created once, and the
        /// factory lambda hands back that same instance.
        /// </summary>
        private Task<ImageSource> GetImageSourceFromBytes(byte[] bytes)
        {
            return Task.Run(() =>
            {
                var memoryStream = new MemoryStream(CroppedPhotoBytes);

                return ImageSource.FromStream(() => memoryStream);
            });
        }

        #endregion
    }
}
