/*
 * Draws an SVG from an embedded resource onto a SkiaSharp canvas view. Setting the resource path
 * requests a repaint, and each paint event keeps the event's canvas and calls DrawSurface.
 * DrawSurface resolves the embedded-resources service from the app's Autofac container, loads the
 * SVG stream, and draws it scaled uniformly to fit.
 */
using Autofac;
using Quasarel.AppDonneur.Core.Services.Contracts;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    public class SvgControl : SKCanvasView
    {
        #region Properties

        private SKCanvas _canvas;

        public static BindableProperty EmbeddedResourcePathProperty = BindableProperty.Create("EmbeddedResourcePath", typeof(string), typeof(SvgControl), null, BindingMode.OneWay, propertyChanged: EmbeddedResourcePathPropertyProperty_Changed);
        public string EmbeddedResourcePath
        {
            get { return (string)GetValue(EmbeddedResourcePathProperty); }
            set { SetValue(EmbeddedResourcePathProperty, value); }
        }

        #endregion Properties

        #region Constructor

        public SvgControl()
        {
            // Every repaint, including ones requested by a path change, goes through this handler.
            PaintSurface += SvgControl_PaintSurface;
        }

        #endregion Constructor

        #region Private Methods

        private static void EmbeddedResourcePathPropertyProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            // Both values are typed as object, so this compares references rather than string
            // contents.
            if (oldValue != newValue)
            {
                (bindable as SvgControl).InvalidateSurface();
            }
        }

        private void SvgControl_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Kept for DrawSurface during this paint event; before the
            // first paint it stays null and nothing is drawn.
            _canvas = e?.Surface?.Canvas;
            DrawSurface();
        }

        private void DrawSurface()
        {
            if (_canvas != null && !string.IsNullOrEmpty(EmbeddedResourcePath))
            {
                var svg = new SKSvg();
                // App.Container must already be built before the first paint with a path set; the
                // stream and picture are disposed once drawn.
                using (var stream = App.Container.Resolve<IEmbeddedResourcesService>().GetFileStream(EmbeddedResourcePath))
                using (var picture = svg.Load(stream))
                {
                    var clipBounds = _canvas.LocalClipBounds;
                    var drawableBounds = svg.Picture.CullRect;

                    // Compute the size
                    var maxLength = Math.Max(drawableBounds.Width, drawableBounds.Height);
                    var minLength = Math.Min(clipBounds.Width, clipBounds.Height);
                    // The picture's longer side is scaled to the clip's shorter side, so a 200x100
                    // picture in a 300x500 clip gets scale 1.5 and draws at 300x150.
                    var scale = minLength / maxLength;

                    var matrix = SKMatrix.CreateScale(scale, scale);

                    _canvas.DrawPicture(picture, ref matrix);
                }
            }
        }

        #endregion Private Methods
    }
}
