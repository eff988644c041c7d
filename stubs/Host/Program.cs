// Stand-in for the device (the phone) that hosts the app, since no phone platform runs here. It
// starts the app through its own start (MauiProgram.CreateMauiApp, the App it makes and that
// app's window), does the phone's part and no more, and takes the screen and the finger as typed
// commands, one a line, from standard input:
//   show | type NAME TEXT | tap NAME | touch NAME X Y | select NAME N | menu NAME N TEXT
//   refresh NAME | answer TEXT | back | offline | online | quit
// Usage: Host [--data FOLDER] [--api URL]
using Host;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;

string dataFolder = "device-data";
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--data": dataFolder = args[i + 1]; break;
        case "--api": PelsaVo.App.ApiBaseAddress = args[i + 1]; break;
    }
}

// The phone is set to UK English, as its users are.
System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-GB");
var ui = new UiThread();
var essentials = new DeviceEssentials(dataFolder);
var device = new Phone(ui, essentials);
ui.Invoke(() =>
{
    DispatcherProvider.SetCurrent(ui);
    essentials.Install();
    DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, DeviceFontSizes>();
    device.Start();
    return 0;
});
device.Settle();

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith('#'))
    {
        continue;
    }
    Console.WriteLine("> " + line);
    if (line == "quit")
    {
        break;
    }
    device.Run(line);
    device.Settle();
}
return 0;

namespace Host
{
    /// <summary>The phone: its window, its screen and the finger on it, and its dialogs.</summary>
    sealed partial class Phone(UiThread ui, DeviceEssentials essentials)
    {
        readonly Queue<(string Kind, object Arguments, TaskCompletionSource<object> Answer)> dialogs = new();
        MauiContext context;
        Window window;
        string shown = "";

        public void Start()
        {
            MauiApp mauiApp = PelsaVo.MauiProgram.CreateMauiApp();

            // Unlike MAUI on a phone, which draws DisplayAlert as a modal dialog with buttons to
            // tap, this alert is only printed to the output. Its task stays pending until an
            // answer command gives the Accept or Cancel text, and it then yields true for Accept
            // and false for Cancel.
            Func<Page, AlertArguments, Task<bool>> alert = async (page, arguments) =>
                (bool)await Ask("alert", arguments, arguments.Title + " | " + arguments.Message + " [" + string.Join(" / ", new[] { arguments.Accept, arguments.Cancel }.Where(b => b != null)) + "]");
            // Action sheets are handled the same way: the sheet is printed and held until an
            // answer command names one of its buttons or the cancel text, and that text becomes
            // the chosen result.
            Func<Page, ActionSheetArguments, Task<string>> actionSheet = async (page, arguments) =>
                (string)await Ask("choose", arguments, arguments.Title + " [" + string.Join(" / ", arguments.Buttons.Append(arguments.Cancel).Where(b => b != null)) + "]");
            var services = new ServiceCollection();
            services.AddSingleton<IAnimationManager>(new AnimationManager(new DeviceTicker(ui)));
            services.AddSingleton<IDispatcher>(ui);
            services.AddKeyedSingleton("Microsoft.Maui.Controls.DisplayAlert", alert);
            services.AddKeyedSingleton("Microsoft.Maui.Controls.DisplayActionSheet", actionSheet);
            context = new MauiContext(services.BuildServiceProvider());

            var application = (Application)mauiApp.Services.GetRequiredService<IApplication>();
            application.PageAppearing += (sender, page) =>
            {
                page.IsPlatformEnabled = true;
                Paint(page);
            };
            var applicationHandler = new DeviceApplicationHandler();
            applicationHandler.SetMauiContext(context);
            application.Handler = applicationHandler;
            window = (Window)((IApplication)application).CreateWindow(new ActivationState(context));
            var windowHandler = new DeviceWindowHandler();
            windowHandler.SetMauiContext(context);
            window.Handler = windowHandler;
            window.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Window.Page))
                {
                    GiveHandler(window.Page);
                }
            };
            GiveHandler(window.Page);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
        }

        /// <summary>
        /// The shell's part of the screen: shows the page of the shell's current entry, as a phone
        /// draws it when the shell or its entry changes.
        /// </summary>
        void Render(Shell shell)
        {
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content && window.Page == shell)
            {
                content.GetOrCreateContent().SendAppearing();
            }
        }

        void GiveHandler(Page page)
        {
            if (page is Shell shell)
            {
                shell.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentItem))
                    {
                        Render(shell);
                    }
                };
                ui.Post(_ => Render(shell), null);
            }
            if (page != null && page.Handler == null)
            {
                var handler = new DevicePageHandler();
                handler.SetMauiContext(context);
                page.Handler = handler;
            }
        }

        Task<object> Ask(string kind, object arguments, string text)
        {
            Console.WriteLine(kind + ": " + text);
            var answer = new TaskCompletionSource<object>();
            dialogs.Enqueue((kind, arguments, answer));
            return answer.Task;
        }

        /// <summary>Waits until the app is idle, or waits on a dialog, then says what changed.</summary>
        public void Settle()
        {
            int quiet = 0;
            var started = DateTime.UtcNow;
            while (quiet < 5)
            {
                Thread.Sleep(10);
                bool waiting = ui.Invoke(() => dialogs.Count) > 0;
                quiet = (waiting ? ui.Working : ui.Busy) ? 0 : quiet + 1;
                if (DateTime.UtcNow - started > TimeSpan.FromSeconds(30))
                {
                    Console.WriteLine("(still busy)");
                    break;
                }
            }
            string now = ui.Invoke(Describe);
            if (now != shown)
            {
                shown = now;
                Console.WriteLine("page: " + now);
            }
        }

        public void Run(string line)
        {
            try
            {
                ui.Invoke(() =>
                {
                    Command(line);
                    return 0;
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
            }
        }

        void Command(string line)
        {
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            if (dialogs.Count > 0 && words[0] != "answer" && words[0] != "show")
            {
                throw new InvalidOperationException("a dialog waits for an answer");
            }
            switch (words[0])
            {
                case "show": Show(); break;
                case "answer": Answer(rest); break;
                case "type": Type(rest); break;
                case "tap": Tap(rest); break;
                case "touch": Touch(rest); break;
                case "select": Select(rest); break;
                case "menu": Menu(rest); break;
                case "refresh": Find<ListView>(rest).BeginRefresh(); break;
                case "back": window.Page.SendBackButtonPressed(); break;
                case "offline": essentials.SetOnline(false); break;
                case "online": essentials.SetOnline(true); break;
                default: throw new InvalidOperationException("unknown command " + words[0]);
            }
        }

        void Answer(string text)
        {
            if (dialogs.Count == 0)
            {
                throw new InvalidOperationException("no dialog waits");
            }
            var (kind, arguments, answer) = dialogs.Peek();
            if (arguments is AlertArguments alert)
            {
                if (text != alert.Accept && text != alert.Cancel)
                {
                    throw new InvalidOperationException("the alert's buttons are " + alert.Accept + " / " + alert.Cancel);
                }
                dialogs.Dequeue();
                answer.SetResult(text == alert.Accept);
            }
            else
            {
                var sheet = (ActionSheetArguments)arguments;
                if (text != sheet.Cancel && !sheet.Buttons.Contains(text))
                {
                    throw new InvalidOperationException("choose one of " + string.Join(" / ", sheet.Buttons.Append(sheet.Cancel)));
                }
                dialogs.Dequeue();
                answer.SetResult(text);
            }
        }
    }
}
