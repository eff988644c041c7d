// Stand-in for the Mopups popup library, which no registry here serves: only the members the app
// calls. A popup is a page shown over the current one; the device stand-in shows and taps the top
// popup of MopupService.Instance.PopupStack.
using Mopups.Enums;
using Mopups.Pages;

namespace Mopups
{
    /// <summary>How a popup comes in and goes out; the stand-in keeps it and plays nothing.</summary>
    public interface IPopupAnimation
    {
    }
}

namespace Mopups.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Mopups.Animations
{
    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public Easing EasingIn { get; set; }
    }
}

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
        public IPopupAnimation Animation { get; set; }
    }
}

namespace Mopups.Services
{
    public class MopupService
    {
        public static MopupService Instance { get; } = new MopupService();

        readonly List<PopupPage> popupStack = new List<PopupPage>();

        /// <summary>The open popups, the top one last.</summary>
        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            popupStack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            while (popupStack.Count > 0)
            {
                PopupPage page = popupStack[^1];
                popupStack.RemoveAt(popupStack.Count - 1);
                page.SendDisappearing();
            }
            return Task.CompletedTask;
        }
    }
}
