using System;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// Shows a photo under a centred crop frame of the given width/height ratio; the photo covers
    /// the frame and is moved with a pan. GetCroppedBytesAsync gives the framed part as a JPEG.
    /// </summary>
    public class PhotoCropperCanvasView : SKCanvasView
    {
        private const float Margin = 20;
        private readonly SKBitmap _bitmap;
        private readonly float _ratio;
        private SKPoint _offset;
        private SKPoint _panStart;

        public PhotoCropperCanvasView(byte[] photo, float ratio)
        {
            _bitmap = SKBitmap.Decode(photo);
            _ratio = ratio;
            PaintSurface += OnPaintSurface;
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        public Task<byte[]> GetCroppedBytesAsync() => Task.Run(() =>
        {
            Layout(out var crop, out var photo);
            var scale = photo.Width / _bitmap.Width;
            var source = SKRectI.Round(new SKRect((crop.Left - photo.Left) / scale, (crop.Top - photo.Top) / scale, (crop.Right - photo.Left) / scale, (crop.Bottom - photo.Top) / scale));
            source.Intersect(new SKRectI(0, 0, _bitmap.Width, _bitmap.Height));
            using (var cropped = new SKBitmap())
            {
                _bitmap.ExtractSubset(cropped, source);
                using (var image = SKImage.FromBitmap(cropped))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    return data.ToArray();
                }
            }
        });

        /// <summary>
        /// The crop frame in canvas pixels, and where the photo is drawn: scaled to cover the frame,
        /// centred and moved by the pan, never leaving part of the frame uncovered. Before the
        /// first paint the photo's own size stands for the canvas.
        /// </summary>
        private void Layout(out SKRect crop, out SKRect photo)
        {
            var size = CanvasSize.Width > 0 ? CanvasSize : new SKSize(_bitmap.Width, _bitmap.Height);
            var width = Math.Min(size.Width - 2 * Margin, (size.Height - 2 * Margin) * _ratio);
            var height = width / _ratio;
            crop = SKRect.Create((size.Width - width) / 2, (size.Height - height) / 2, width, height);
            var scale = Math.Max(width / _bitmap.Width, height / _bitmap.Height);
            var photoWidth = _bitmap.Width * scale;
            var photoHeight = _bitmap.Height * scale;
            var maxX = (photoWidth - width) / 2;
            var maxY = (photoHeight - height) / 2;
            _offset = new SKPoint(Math.Max(-maxX, Math.Min(maxX, _offset.X)), Math.Max(-maxY, Math.Min(maxY, _offset.Y)));
            photo = SKRect.Create(crop.MidX - photoWidth / 2 + _offset.X, crop.MidY - photoHeight / 2 + _offset.Y, photoWidth, photoHeight);
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            var background = BackgroundColor == Color.Default ? Color.White : BackgroundColor;
            canvas.Clear(new SKColor((byte)(background.R * 255), (byte)(background.G * 255), (byte)(background.B * 255), (byte)(background.A * 255)));
            Layout(out var crop, out var photo);
            canvas.DrawBitmap(_bitmap, photo);
            canvas.Save();
            canvas.ClipRect(crop, SKClipOperation.Difference);
            canvas.DrawColor(new SKColor(0, 0, 0, 0x80));
            canvas.Restore();
            using (var border = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.White, StrokeWidth = 2, IsAntialias = true })
            {
                canvas.DrawRect(crop, border);
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Pan distances are in units; the canvas is in pixels.
            var density = Width > 0 ? CanvasSize.Width / (float)Width : 1;
            if (e.StatusType == GestureStatus.Started)
                _panStart = _offset;
            else if (e.StatusType == GestureStatus.Running)
            {
                _offset = new SKPoint(_panStart.X + (float)e.TotalX * density, _panStart.Y + (float)e.TotalY * density);
                InvalidateSurface();
            }
        }
    }
}
