// Stands in for SkiaSharp.Views.Forms SKCanvasView and SKPaintSurfaceEventArgs (SkiaSharp.Views.Forms is not served here).
// No native view: the canvas is a raster SKSurface of the view's size (one pixel per unit), kept until the size changes,
// painted when the view gets a size and on InvalidateSurface.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface) => Surface = surface;

        public SKSurface Surface { get; }
    }

    public class SKCanvasView : View
    {
        SKSurface _surface;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Size in pixels of the canvas last painted.</summary>
        public SKSize CanvasSize { get; private set; }

        public void InvalidateSurface()
        {
            var width = (int)Math.Round(Width);
            var height = (int)Math.Round(Height);
            if (width <= 0 || height <= 0)
                return;
            if (_surface == null || CanvasSize.Width != width || CanvasSize.Height != height)
            {
                _surface?.Dispose();
                _surface = SKSurface.Create(new SKImageInfo(width, height));
                CanvasSize = new SKSize(width, height);
            }
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(_surface));
            _surface.Canvas.Flush();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
