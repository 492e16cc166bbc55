/*
 * Scales image bytes to a target size given in density-independent pixels and re-encodes the
 * result as PNG, or reports an image's pixel size without changing its bytes. Both methods decode
 * the bytes with BitmapFactory.
 */
using System;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Math = System.Math;

namespace Quasarel.AppDonneur.Droid.Services
{
    class ImageResizerService: IImageResizerService
    {
        public CacheImage ResizeImage(byte[] imageData, float height, float width, bool keepAspectRatio)
        {
            // Targets are turned from dp into pixels first, so a 100 dp box on a 2.0 density
            // screen becomes 200 px.
            height = TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, height,
                Application.Context.Resources.DisplayMetrics);
            width = TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, width,
                Application.Context.Resources.DisplayMetrics);
            var sourceImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            Bitmap scaledImage;
            if (keepAspectRatio)
            {
                // Takes the smaller scale so the image fits the box: an 800x400 source in a
                // 200x200 box gives 0.5 and 0.25, so a 200x100 result.
                float widthRatio = height / sourceImage.Height;
                float heightRatio = width / sourceImage.Width;
                float ratio = Math.Min(widthRatio, heightRatio);
                height = sourceImage.Height * ratio;
                width = sourceImage.Width * ratio;
            }
            scaledImage = Bitmap.CreateScaledBitmap(sourceImage, (int)width, (int)height, false);
            using var ms = new MemoryStream();
            scaledImage.Compress(Bitmap.CompressFormat.Png, 100, ms);
            var data = ms.ToArray();
            // CreateScaledBitmap can return the source itself when the size is unchanged, so that
            // bitmap is freed only once.
            if (scaledImage != sourceImage)
            {
                scaledImage.Recycle();
                scaledImage.Dispose();
            }
            sourceImage.Recycle();
            sourceImage.Dispose();

            // Height and Width here are the pixel sizes, not the dp inputs.
            return new CacheImage()
            {
                ImageBytes = data,
                Height = height,
                Width = width
            };
        }

        public CacheImage GetOriginalImage(byte[] imageData)
        {
            var sourceImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            return new CacheImage()
            {
                ImageBytes = imageData,
                Height = sourceImage.Height,
                Width = sourceImage.Width
            };
        }
    }
}
