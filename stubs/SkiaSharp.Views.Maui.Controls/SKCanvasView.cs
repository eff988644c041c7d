// Stand-in for SkiaSharp's MAUI views (SkiaSharp.Views.Maui.Controls), which no registry here
// serves: only the members the app calls. The canvas paints through a real SkiaSharp surface the
// size of the device's display; the device stand-in delivers touches with SendTouch.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui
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

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(SKPoint location)
        {
            Location = location;
        }

        /// <summary>Where the finger touched, in the canvas's pixels.</summary>
        public SKPoint Location { get; }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get; set; }

        /// <summary>Paints the canvas now, on a surface the size of the display.</summary>
        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int)DeviceDisplay.MainDisplayInfo.Width, (int)DeviceDisplay.MainDisplayInfo.Height);
            using SKSurface surface = SKSurface.Create(info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }

        /// <summary>A finger's touch at a point in pixels, when touch events are on.</summary>
        public void SendTouch(SKPoint location)
        {
            if (EnableTouchEvents)
            {
                Touch?.Invoke(this, new SKTouchEventArgs(location));
            }
        }
    }
}
