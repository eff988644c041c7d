/*
 * Records a rectangular tap region on a SkiaSharp canvas, drawing it as a transparent outline and
 * storing its bounds, truncated to integers, in roomHotSpot.
 */
using SkiaSharp;

namespace PelsaVo;

public class interactiveButton
{
    private readonly SKPaint hotspotButton = new();

    public SKCanvas hotspotCanvas;
    public System.Drawing.Rectangle roomHotSpot;

    public int buttonX;

    public int buttonY;

    public void createHotspot(float X, float Y, float Width, float Height)
    {
        buttonX = (int)X;
        buttonY = (int)Y;

        hotspotButton.Style = SKPaintStyle.Stroke;
        hotspotButton.Color = SKColors.Transparent;
        hotspotButton.StrokeWidth = 3;
        hotspotButton.IsAntialias = true;

        // hotspotCanvas must be assigned before this call; the transparent stroke leaves nothing
        // visible.
        hotspotCanvas.DrawRect(X, Y, Width, Height, hotspotButton);
        roomHotSpot = new System.Drawing.Rectangle((int)X, (int)Y, (int)Width, (int)Height);
    }


}
