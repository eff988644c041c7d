namespace PelsaVo;

public static class MauiProgram
{
    /// <summary>
    /// The app's start: the platform's host (here the device stand-in) builds the app from this.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();
        return builder.Build();
    }
}
