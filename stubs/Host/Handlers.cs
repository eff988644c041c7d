// Part of the device stand-in (the phone that hosts the app): handlers with no platform view,
// enough for pages to be shown, pushed and popped and for alerts to reach the device.
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Host;

sealed class DeviceApplicationHandler : ElementHandler<IApplication, object>
{
    public DeviceApplicationHandler() : base(new PropertyMapper<IApplication, DeviceApplicationHandler>())
    {
    }

    protected override object CreatePlatformElement() => new object();
}

sealed class DeviceWindowHandler : ElementHandler<IWindow, object>, IWindowHandler
{
    public DeviceWindowHandler() : base(new PropertyMapper<IWindow, DeviceWindowHandler>())
    {
    }

    protected override object CreatePlatformElement() => new object();
}

sealed class DevicePageHandler : ViewHandler<IView, object>
{
    static readonly CommandMapper<IView, DevicePageHandler> commands = new()
    {
        // A navigation page's push or pop is done as soon as it is asked for.
        ["RequestNavigation"] = (handler, view, request) => ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request).NavigationStack),
    };

    public DevicePageHandler() : base(new PropertyMapper<IView, DevicePageHandler>(), commands)
    {
    }

    protected override object CreatePlatformView() => new object();
}

/// <summary>The phone's named font sizes (FontSize="Large" and the like), as Android has them.</summary>
sealed class DeviceFontSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Title => 24,
        NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        _ => 14
    };
}
