/*
 * Rotates encoded image bytes by a quarter-turn chosen from an angle in degrees, using SkiaSharp
 * on a thread-pool task. The angle is bucketed into 90, 180 or 270 degree bands; the bytes are
 * decoded, drawn rotated onto a new bitmap sized for the band, and re-encoded as JPEG at quality
 * 100. Angles outside those bands return the input array untouched.
 */
using Quasarel.AppDonneur.Core.Services.Contracts;
using SkiaSharp;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services
{
    public class ImageRotateService : IImageRotateService
    {
        public Task<byte[]> RotateImage(byte[] bytes, double rotation)
        {
            return Task.Run(() =>
            {
                // Charger l'image depuis les bytes
                SKBitmap originalBitmap = SKBitmap.Decode(bytes);

                // Déterminer les nouvelles dimensions de l'image en fonction de la rotation
                int newWidth = rotation > 135 && rotation <= 235 ? originalBitmap.Width : originalBitmap.Height;
                // Only the 180 band keeps the original width and height; the 90 and 270 bands swap
                // them. For example, a 400×300 image becomes 300×400.
                int newHeight = rotation > 135 && rotation <= 235 ? originalBitmap.Height : originalBitmap.Width;

                // Créer une nouvelle surface de dessin avec les nouvelles dimensions
                SKBitmap newBitmap = new SKBitmap(newWidth, newHeight, true);
                using (SKCanvas canvas = new SKCanvas(newBitmap))
                {
                    // Appliquer la rotation
                    if (rotation > 45 && rotation <= 135)
                    {
                        // Moving the origin to the top-right edge first keeps the
                        // clockwise-rotated drawing inside the canvas. With a 400×300 source,
                        // corner (0,0) lands at (300,0) and (400,300) lands at (0,400).
                        canvas.Translate(newBitmap.Width, 0);
                        canvas.RotateDegrees(90);
                        canvas.DrawBitmap(originalBitmap, 0, 0);
                    }
                    else if (rotation > 135 && rotation <= 235)
                    {
                        // Translating to the far corner before a half-turn maps each source point
                        // (x,y) to (W−x, H−y), so the image fills the same-sized canvas.
                        canvas.Translate(newBitmap.Width, newBitmap.Height);
                        canvas.RotateDegrees(180);
                        canvas.DrawBitmap(originalBitmap, 0, 0);
                    }
                    else if (rotation > 235 && rotation <= 295)
                    {
                        // Shifting down by the new height before the 270 turn maps (x,y) to (y,
                        // H−x); a 400×300 source has (400,300) land at (300,0).
                        canvas.Translate(0, newBitmap.Height);
                        canvas.RotateDegrees(270);
                        canvas.DrawBitmap(originalBitmap, 0, 0);
                    }
                    else
                    {
                        // Rotation de 0 degrés, pas de rotation
                        return bytes;
                    }
                }

                // Encoder la nouvelle image en tableau de bytes
                using (SKData data = newBitmap.Encode(SKEncodedImageFormat.Jpeg, 100))
                {
                    // Output is always JPEG whatever the input format, so any transparency in the
                    // source is lost.
                    return data.ToArray();
                }
            });
        }
    }


}
