/*
 * Lets the user pick a photo through Xamarin.Essentials, turns it upright using its EXIF
 * orientation tag, and returns it as JPEG bytes at quality 100, or null when the pick is
 * cancelled. LoadAndRotateBitmap decodes the whole file and, if reading EXIF throws an
 * IOException, returns the decoded bitmap unrotated.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Media;
using Quasarel.AppDonneur.Core.Services.Contracts;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Droid.Services
{
    public class MediaPickerService : IMediaPickerService
    {
        public async Task<byte[]> PickPhotoAsync()
        {
            var photoPick = await MediaPicker.PickPhotoAsync();
            if (photoPick != null)
            {
                // FullPath is the picked file's local path, which both BitmapFactory and
                // ExifInterface read.
                var bitmap = LoadAndRotateBitmap(photoPick.FullPath);
                using var stream = new MemoryStream();
                await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 100, stream);
                return stream.ToArray();
            }

            return null;
        }

        private Bitmap LoadAndRotateBitmap(string filePath)
        {
            Bitmap bitmap = BitmapFactory.DecodeFile(filePath);
            ExifInterface exifInterface = null;
            try
            {
                exifInterface = new ExifInterface(filePath);
                // EXIF orientation is a string from "1" to "8"; "1", an absent tag or any other
                // value matches no case and leaves the bitmap unrotated.
                string rotationAmount = exifInterface.GetAttribute(ExifInterface.TagOrientation);
                var matrix = new Matrix();
                if (rotationAmount != null)
                {
                    switch (rotationAmount)
                    {
                        // Orientation 3 is upside down, so a 180 degree turn restores it; 4 gets
                        // the same turn, with no mirroring applied.
                        case "3":
                            matrix.PreRotate(180);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        case "4":
                            matrix.PreRotate(180);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        // Orientation 6 needs a 90 degree clockwise turn, so a 4000x3000 photo
                        // becomes 3000x4000; 5 gets the same turn, with no mirroring applied.
                        case "5":
                            matrix.PreRotate(90);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        case "6":
                            matrix.PreRotate(90);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        // Orientation 8 needs a 90 degree counter-clockwise turn; 7 gets the same
                        // turn, with no mirroring applied.
                        case "7":
                            matrix.PreRotate(-90);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                        case "8":
                            matrix.PreRotate(-90);
                            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                            matrix.Dispose();
                            matrix = null;
                            break;
                    }
                }
                return bitmap;
            }
            catch (IOException e)
            {
                // An IOException while reading EXIF is written to the console and the bitmap is
                // returned as decoded; other exception types propagate.
                Console.WriteLine("An exception was thrown when reading exif from media file...:" + e.Message);
                return bitmap;

            }
        }
    }
}
