/*
 * Runs a camera page. Each time the page appears, the camera is shown and the shutter button is
 * enabled. A press triggers a capture, and the captured image's bytes and rotation go to the view
 * model to be rotated and saved.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    /// <summary>
    /// The take picture page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakePictureView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TakePictureView"/> class.
        /// </summary>
        public TakePictureView()
        {
            InitializeComponent();
        }

        /// <inheritdoc/>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Restored on every appearance because a capture leaves both hidden and disabled.
            this.cameraView.IsVisible = true;
            this.btnTakePicture.IsEnabled = true;
        }

        private void ButtonShutter_Clicked(object sender, System.EventArgs e)
        {
            this.cameraView.Shutter();
        }

        private async void CameraView_MediaCaptured(object sender, MediaCapturedEventArgs e)
        {
            // Done before the await so no second shutter press can start while the photo is saved.
            this.cameraView.IsVisible = false;
            this.btnTakePicture.IsEnabled = false;

            await this.ViewModel.RotateAndSavePhotoAsync(e.ImageData, e.Rotation);
        }
    }
}
