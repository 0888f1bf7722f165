// Stand-in for the imaging library's web controls: the enums and the attribute the editor uses.
using System;

namespace Aurigma.GraphicsMill.AjaxControls
{
    public enum ZoomMode
    {
        None = 0,
        BestFit = 1,
        BestFitShrinkOnly = 2,
        ActualSizeCentered = 3
    }

    public enum ScrollBarsStyle
    {
        None,
        Automatic
    }

    // Horizontal position is value % 3, vertical value / 3 (0 = left/top, 1 = center, 2 = right/bottom).
    public enum ViewportAlignment
    {
        LeftTop, CenterTop, RightTop,
        LeftCenter, CenterCenter, RightCenter,
        LeftBottom, CenterBottom, RightBottom
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RemoteScriptingMethodAttribute : Attribute
    {
    }
}
