// Stand-in for SkiaSharp.Views.Forms (not served for this platform): the canvas view the app's
// XAML uses. InvalidateSurface draws for real: it raises PaintSurface with a raster SKSurface of
// the view's size (300 x 300 before layout), which LastSnapshot keeps as an image.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// The picture the last drawing produced.
        /// </summary>
        public SKImage LastSnapshot { get; private set; }

        public void InvalidateSurface()
        {
            int width = Width > 0 ? (int)Width : 300;
            int height = Height > 0 ? (int)Height : 300;
            var info = new SKImageInfo(width, height);
            using (SKSurface surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                LastSnapshot?.Dispose();
                LastSnapshot = surface.Snapshot();
            }
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
