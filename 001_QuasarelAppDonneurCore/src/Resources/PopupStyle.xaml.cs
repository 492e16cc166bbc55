namespace Quasarel.AppDonneur.Core.Resources
{
    using Rg.Plugins.Popup.Pages;
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupStyle : ResourceDictionary
    {
        public PopupStyle() => this.InitializeComponent();

        /// <summary>
        /// Fills a white shape with rounded corners. The bottom-left corner sits 40 pixels higher
        /// than the bottom-right one, so the lower edge slopes.
        /// </summary>
        public void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var skCanvasView = sender as SKCanvasView;
            var canvas = e.Surface.Canvas;
            // Clearing to transparent lets what lies behind show through outside the rounded
            // corners.
            canvas.Clear(SKColors.Transparent);

            var paint = new SKPaint { Color = SKColors.White, IsAntialias = true, Style = SKPaintStyle.Fill, StrokeWidth = 2 };

            // Radius is in canvas pixels, as CanvasSize is. Corners stay apart only while width ≥
            // 100 and height ≥ 140.
            var radius = 50;

            float width = skCanvasView.CanvasSize.Width;
            float height = skCanvasView.CanvasSize.Height;
            // Each corner is a curve's control point, placed between that curve's start and end.
            var points = new SKPoint[12];

            // start point on the top of the left side
            points[1] = new SKPoint(0, 0);

            // start point on the top of the right side
            points[4] = new SKPoint(width, 0);

            // end point on the bottom of the right side
            points[7] = new SKPoint(width, height);

            // end point on the bottom of the left side
            points[10] = new SKPoint(0, height - 40);

            // control point - bottom of left side
            points[0] = new SKPoint(points[1].X, points[1].Y + radius);

            // control point - top of left side
            points[2] = new SKPoint(points[1].X + radius, points[1].Y);

            // control point - top of right side
            points[3] = new SKPoint(points[4].X - radius, points[4].Y);

            // control point - bottom of right side
            points[5] = new SKPoint(points[4].X, points[4].Y + radius);

            // control point - above the bottom right corner
            points[6] = new SKPoint(points[7].X, points[7].Y - radius);

            // control point - left of the bottom right corner
            points[8] = new SKPoint(points[7].X - radius, points[7].Y);

            // control point - right of the bottom left corner
            points[9] = new SKPoint(points[10].X + radius, points[10].Y);

            // control point - above the bottom left corner
            points[11] = new SKPoint(points[10].X, points[10].Y - radius);

            // Filling closes the path back to points[0]. With height 200, the bottom-left curve
            // runs from (50,160) to (0,110).
            var path = new SKPath();
            path.MoveTo(points[0]);
            path.QuadTo(points[1], points[2]);
            path.LineTo(points[3]);
            path.QuadTo(points[4], points[5]);
            path.LineTo(points[6]);
            path.QuadTo(points[7], points[8]);
            path.LineTo(points[9]);
            path.QuadTo(points[10], points[11]);

            canvas.DrawPath(path, paint);
        }
    }
}
