/*
 * Prepares a camera photo for validation. RotateAndSavePhotoAsync rotates the bytes with SkiaSharp
 * according to the given angle, crops the result to a centred square and navigates to the
 * validation page with the square PNG as parameter. Rotation and cropping each run as a
 * thread-pool task and decode the bytes afresh, so every step takes and returns encoded image
 * bytes.
 */
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class TakePictureViewModel : QuasarelViewModelBase
    {
        private readonly ICacheService _cacheService;
        private readonly IProfileService _profileService;

        public TakePictureViewModel(INavigationService navigationService,
                                    ILogProvider logService,
                                    ICacheService cacheService,
                                    IProfileService profileService)
            : base(logService, navigationService)
        {
            _cacheService = cacheService;
            _profileService = profileService;
        }

        #region Inherited methods

        public override string Title => Labels.TakePictureTitle;

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public async Task SavePhotoAsync(byte[] imageData)
        {
            await NavigationService.NavigateToAsync<TakePictureValidateViewModel, TakePictureValidateViewModelParameter>(new TakePictureValidateViewModelParameter() { PhotoBytes = imageData });
        }

        /// <summary>
        /// The whole pipeline runs inside ProcessDataLoad; SavePhotoAsync only navigates and stores
        /// nothing.
        /// </summary>
        public async Task RotateAndSavePhotoAsync(byte[] bytes, double rotation)
        {
            await ProcessDataLoad(async () =>
            {
                var rotatedBytes = await RotateImage(bytes, rotation);

                var croppedBytes = await CropToSquare(rotatedBytes);

                await SavePhotoAsync(croppedBytes);
            });
        }

        public Task<byte[]> RotateImage(byte[] bytes, double rotation)
        {
            return Task.Run<byte[]>(() =>
            {
                SKBitmap skBitmap = SKBitmap.Decode(bytes);

                // Width and height are swapped because only quarter turns are drawn; the
                // fall-through branch below never uses this bitmap.
                SKBitmap rotatedBitmap = new SKBitmap(skBitmap.Height, skBitmap.Width, true);

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the angle is shifted by a quarter turn first. Example: 0 becomes 90
                    // and is rotated; 270 becomes 0 and the bytes come back unchanged.
                    rotation = (rotation + 90) % 360;
                }

                using (var canvas = new SKCanvas(rotatedBitmap))
                {
                    // Angles in (45, 135] turn 90 degrees clockwise; translating by the new width
                    // first keeps the rotated image inside the canvas.
                    if (45 < rotation && rotation <= 135)
                    {
                        canvas.Translate(rotatedBitmap.Width, 0);
                        canvas.RotateDegrees(90);
                        canvas.DrawBitmap(skBitmap, 0, 0);
                    }
                    else if (235 < rotation && rotation <= 295)
                    {
                        // Angles in (235, 295] turn 270 degrees, with the origin moved to the
                        // bottom edge for the same reason.
                        canvas.Translate(0, rotatedBitmap.Height);
                        canvas.RotateDegrees(270);
                        canvas.DrawBitmap(skBitmap, 0, 0);
                    }
                    else
                    {
                        // Any other angle, including values outside 0 to 360, returns the original
                        // bytes unchanged rather than a PNG re-encode.
                        return bytes;
                    }
                }
                using (SKData data = rotatedBitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return data.ToArray();
                }
            });

        }

        public Task<byte[]> CropToSquare(byte[] bytes)
        {
            return Task.Run<byte[]>(() =>
            {
                SKBitmap originalBitmap = SKBitmap.Decode(bytes);

                // The side of the square is the shorter dimension, and only the longer axis gets
                // an offset. Example: a 3000×4000 image gives a side of 3000 and a vertical offset
                // of 500.
                int newSize = Math.Min(originalBitmap.Height, originalBitmap.Width);

                int newWidth = 0;
                int newHeight = 0;

                if (originalBitmap.Height > originalBitmap.Width)
                {
                    newHeight = (originalBitmap.Height - newSize) / 2;
                }
                else
                {
                    newWidth = (originalBitmap.Width - newSize) / 2;
                }

                // The rectangle named destRect is passed as DrawBitmap's source. In that example
                // the centred square (0,500)-(3000,3500) is copied into the whole newSize bitmap
                // described by sourceRect.
                var sourceRect = new SKRect(0, 0, newSize, newSize);
                var destRect = new SKRect(newWidth, newHeight, newWidth + newSize, newHeight + newSize);

                var surface = new SKBitmap(newSize, newSize, false);
                using (var canvas = new SKCanvas(surface))
                {
                    canvas.DrawBitmap(originalBitmap, destRect, sourceRect);
                }
                using (SKData data = surface.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return data.ToArray();
                }
            });
        }

        #endregion

        #region Inherited methods

        public override Task InitializeBeforeNavigationAsync() => Task.CompletedTask;

        #endregion
    }
}
