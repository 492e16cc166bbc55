// Stands in for SkiaSharp.Extended.Svg.SKSvg (SkiaSharp.Extended.Svg is not served here): the SVG is read and drawn by Svg.Skia.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        readonly global::Svg.Skia.SKSvg _svg = new global::Svg.Skia.SKSvg();

        /// <summary>The picture of the last SVG loaded.</summary>
        public SKPicture Picture => _svg.Picture;

        public SKPicture Load(Stream stream) => _svg.Load(stream);
    }
}
