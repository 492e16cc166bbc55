// Stands in for Xamarin.CommunityToolkit.UI.Views.CameraView and MediaCapturedEventArgs (Xamarin.CommunityToolkit is not served here).
// There is no camera headless: the host hands the view its sensor (CameraView.Sensor), and Shutter captures one frame from it.
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum CameraCaptureMode { Default, Photo, Video }

    public enum CameraFlashMode { Off, On, Auto, Torch }

    public enum CameraOptions { Default, Back, Front, External }

    public class MediaCapturedEventArgs : EventArgs
    {
        public MediaCapturedEventArgs(byte[] imageData = null, double rotation = 0)
        {
            ImageData = imageData;
            Rotation = rotation;
        }

        public byte[] ImageData { get; }

        public double Rotation { get; }
    }

    public class CameraView : View
    {
        public static readonly BindableProperty CaptureModeProperty =
            BindableProperty.Create(nameof(CaptureMode), typeof(CameraCaptureMode), typeof(CameraView), CameraCaptureMode.Default);

        public static readonly BindableProperty FlashModeProperty =
            BindableProperty.Create(nameof(FlashMode), typeof(CameraFlashMode), typeof(CameraView), CameraFlashMode.Off);

        public static readonly BindableProperty CameraOptionsProperty =
            BindableProperty.Create(nameof(CameraOptions), typeof(CameraOptions), typeof(CameraView), CameraOptions.Default);

        public static readonly BindableProperty IsAvailableProperty =
            BindableProperty.Create(nameof(IsAvailable), typeof(bool), typeof(CameraView), false);

        /// <summary>The device camera: given the lens and flash asked for, returns the encoded image and its rotation in degrees.</summary>
        public static Func<CameraOptions, CameraFlashMode, (byte[] Image, double Rotation)> Sensor { get; set; }

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        public CameraCaptureMode CaptureMode
        {
            get => (CameraCaptureMode)GetValue(CaptureModeProperty);
            set => SetValue(CaptureModeProperty, value);
        }

        public CameraFlashMode FlashMode
        {
            get => (CameraFlashMode)GetValue(FlashModeProperty);
            set => SetValue(FlashModeProperty, value);
        }

        public CameraOptions CameraOptions
        {
            get => (CameraOptions)GetValue(CameraOptionsProperty);
            set => SetValue(CameraOptionsProperty, value);
        }

        public bool IsAvailable
        {
            get => (bool)GetValue(IsAvailableProperty);
            set => SetValue(IsAvailableProperty, value);
        }

        /// <summary>Takes a photo (video is not recorded headless) and raises MediaCaptured with it; without an available camera
        /// or an image from the sensor nothing is captured.</summary>
        public void Shutter()
        {
            var sensor = Sensor;
            if (!IsAvailable || sensor == null || CaptureMode == CameraCaptureMode.Video)
                return;
            var (image, rotation) = sensor(CameraOptions, FlashMode);
            if (image == null)
                return;
            MediaCaptured?.Invoke(this, new MediaCapturedEventArgs(image, rotation));
        }
    }
}
