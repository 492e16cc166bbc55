/*
 * Shows a captured photo in a cropping canvas so the user can confirm it or start over. After the
 * view model is attached, its parameter's photo bytes fill the canvas; the validate button sends
 * the cropped result to the view model, and the restart button asks it to go back.
 */
using System;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakePictureValidateView : ViewBase<TakePictureValidateViewModel, RootViewControl>
    {
        /// <summary>
        /// Set only in OnViewModelAttached; both button handlers depend on it.
        /// </summary>
        private PhotoCropperCanvasView _photoCropperCanvasView;

        public TakePictureValidateView()
        {
            InitializeComponent();
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();

            // Built here, not in the constructor, because the photo bytes come from
            // ViewModel.Parameter.
            _photoCropperCanvasView = new PhotoCropperCanvasView(ViewModel.Parameter.PhotoBytes, 1f)
            {
                BackgroundColor = Xamarin.Forms.Color.White
            };

            viewPhotoCropContainer.Content = _photoCropperCanvasView;
        }
        
        private async void ValidateButton_Clicked(object sender, EventArgs e)
        {
            // The cropping call's return value is passed directly to ConfirmPhotoAsync without
            // being awaited here.
            await ViewModel.ConfirmPhotoAsync(_photoCropperCanvasView.GetCroppedBytesAsync());
        }

        private async void RecommencerButton_Clicked(object sender, EventArgs e)
        {
            await ViewModel.GoBackPhotoAsync();
        }
    }
}
