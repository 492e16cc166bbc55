/*
 * Grid-based image view that downloads an image from a URI through a resolved
 * IImageDownloadService and shows it in the inner imageView while a spinner runs. A load starts
 * when Source changes or when the control's size changes, but only once the first SizeChanged has
 * arrived, because the optional resize targets use the rendered Height and Width. Each load takes
 * a new version number, and a result that returns after a newer load has begun is dropped. A
 * finished load stores its result in CacheImage, hides the spinner and raises ImageLoaded.
 */
using Autofac;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AsyncImageControl : Grid
    {
        /// <summary>
        /// Stays false until the first SizeChanged; loads requested before then are skipped, and
        /// that first size change loads the current Source.
        /// </summary>
        bool _isSizeAllocated;
        /// <summary>
        /// Incremented by each load that passes the size check, so only the most recent request may
        /// apply its result.
        /// </summary>
        int _loadVersion;

        public event EventHandler ImageLoaded;

        public AsyncImageControl()
        {            
            // Every size change, not only the first, starts a fresh load with the new dimensions.
            SizeChanged += ImageView_SizeChanged;
            InitializeComponent();
        }

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            propertyName: "Source",
            returnType: typeof(UriImageSource),
            declaringType: typeof(AsyncImageControl),
            defaultValue: default(UriImageSource),
            propertyChanged: ImageSourceChanged);

        public CacheImage CacheImage {get; private set;}

        public UriImageSource Source
        {
            get => (UriImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        private static async void ImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            // A null or non-URI source starts no load, so the image already shown stays.
            if (bindable is AsyncImageControl uc && newValue is UriImageSource newSource)
            {
                await uc.LoadImageAsync(newSource);
            }
        }

        public static readonly BindableProperty AspectProperty = BindableProperty.Create(
            propertyName: "Aspect",
            returnType: typeof(Aspect),
            declaringType: typeof(AsyncImageControl),
            defaultValue: Aspect.AspectFit,
            propertyChanged: AspectPropertyChanged);

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        private static void AspectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            if (bindable is AsyncImageControl uc && newValue is Aspect newAspect)
            {
                uc.imageView.Aspect = newAspect;
            }
        }

        /// <summary>
        /// Read only when a load starts; changing it does not trigger a reload by itself.
        /// </summary>
        public static readonly BindableProperty IsCacheResizedProperty = BindableProperty.Create(
            propertyName: "IsCacheResized",
            returnType: typeof(bool),
            declaringType: typeof(AsyncImageControl),
            defaultValue: false);

        public bool IsCacheResized
        {
            get => (bool)GetValue(IsCacheResizedProperty);
            set => SetValue(IsCacheResizedProperty, value);
        }

        public static readonly BindableProperty IsSpinnerEnabledProperty = BindableProperty.Create(
            propertyName: "IsSpinnerEnabled",
            returnType: typeof(bool),
            declaringType: typeof(AsyncImageControl),
            defaultValue: true);

        public bool IsSpinnerEnabled
        {
            get => (bool)GetValue(IsSpinnerEnabledProperty);
            set => SetValue(IsSpinnerEnabledProperty, value);
        }

        /// <summary>
        /// The default -1 is below any real size, so Math.Max in LoadImageAsync falls back to the
        /// rendered height.
        /// </summary>
        public static readonly BindableProperty CacheHeightRequestProperty = BindableProperty.Create(
            propertyName: "CacheHeightRequest",
            returnType: typeof(float),
            declaringType: typeof(AsyncImageControl),
            defaultValue: -1.0f);

        public float CacheHeightRequest
        {
            get => (float)GetValue(CacheHeightRequestProperty);
            set => SetValue(CacheHeightRequestProperty, value);
        }

        public static readonly BindableProperty CacheWidthRequestProperty = BindableProperty.Create(
            propertyName: "CacheWidthRequest",
            returnType: typeof(float),
            declaringType: typeof(AsyncImageControl),
            defaultValue: -1.0f);

        public float CacheWidthRequest
        {
            get => (float)GetValue(CacheWidthRequestProperty);
            set => SetValue(CacheWidthRequestProperty, value);
        }

        private async Task LoadImageAsync(UriImageSource newSource)
        {
            if (_isSizeAllocated)
            {
                spinner.IsVisible = IsSpinnerEnabled;

                float? height = null;
                float? width = null;
                bool? keepAspectRatio = null;
                if (IsCacheResized)
                {
                    // Resize targets are the larger of the rendered size and the request: Height
                    // 120 with request -1 gives 120, and with request 300 gives 300.
                    height = Math.Max((float)Height, CacheHeightRequest);
                    width = Math.Max((float)Width, CacheWidthRequest);
                    keepAspectRatio = true;
                }
                
                var imageDownloadService = App.Container.Resolve<IImageDownloadService>();
                // The version is taken before the await so that a load started in the meantime can
                // be detected afterwards.
                int version = ++_loadVersion;
                var cacheImage = await imageDownloadService.GetOrFetchResizedImageBytesFromURL(newSource.Uri.ToString(), newSource.CacheValidity, height, width, keepAspectRatio);
                // A newer load has started; returning leaves the spinner, CacheImage and the
                // ImageLoaded event to that newer load.
                if (version != _loadVersion)
                    return;
                CacheImage = cacheImage;
                // With a null result the previous image stays, but the spinner is still hidden and
                // ImageLoaded is still raised.
                if(cacheImage != null)
                {
                    // The lambda defers GetStream until the image source asks for a stream.
                    imageView.Source = ImageSource.FromStream(() => cacheImage.GetStream());
                }

                spinner.IsVisible = false;

                ImageLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        private async void ImageView_SizeChanged(object sender, EventArgs e)
        {
            _isSizeAllocated = true;

            if (Source!=null)
                await LoadImageAsync(Source);
        }
    }
}
