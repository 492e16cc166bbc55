/*
 * Offers two ways to get a photo. The camera command opens the camera page, while the gallery
 * command asks the media picker for image bytes inside ProcessDataLoad. When bytes come back, it
 * passes them to the validation page as its navigation parameter.
 */
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class TakePictureRulesViewModel : QuasarelViewModelBase
    {
        /// <summary>
        /// Only used by PickPhotoAsync; assigned once in the constructor.
        /// </summary>
        private IMediaPickerService _mediaPickerService;

        #region Public Properties

        /// <summary>
        /// Take photo with camera command
        /// </summary>
        public ICommand CameraCommand => new Command(async () => await NavigationService.NavigateToAsync<TakePictureViewModel>());

        /// <summary>
        /// Pick a photo from user gallery command
        /// </summary>
        public ICommand GalleryCommand => new Command(async () =>
        {
            // Runs inside the base class's ProcessDataLoad, whereas the camera command navigates
            // directly.
            await ProcessDataLoad(PickPhotoAsync);
        });

        #endregion

        #region Public Constructors

        public TakePictureRulesViewModel(INavigationService navigationService,
            ILogProvider logService,
            IMediaPickerService mediaPickerService)
            : base(logService, navigationService)
        {
            _mediaPickerService = mediaPickerService;
        }
        #endregion

        #region Public Overrides

        public override string Title => "Prise de photo";

        #endregion Public Overrides

        #region Inherited methods

        public override Task InitializeAfterNavigationAsync() => Task.CompletedTask;

        public override Task InitializeBeforeNavigationAsync() => Task.CompletedTask;

        #endregion

        #region Private Method

        /// <summary>
        /// Prise de photo
        /// </summary>
        /// <returns></returns>
        private async Task PickPhotoAsync()
        {
            byte[] photoBytes = await _mediaPickerService.PickPhotoAsync();

            // A null result leaves the user on this page without navigating; an empty array is not
            // null and still navigates.
            if (photoBytes != null)
            {
                await NavigationService
                     .NavigateToAsync<TakePictureValidateViewModel, TakePictureValidateViewModelParameter>(new TakePictureValidateViewModelParameter { PhotoBytes = photoBytes });
            }
        }
        #endregion
    }
}
