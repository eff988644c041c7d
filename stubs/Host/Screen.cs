// Part of the device stand-in (the phone that hosts the app): the screen and the finger. The
// screen is the top popup, else the page the window shows; elements are found by their x:Name.
using System.Reflection;
using Mopups.Pages;
using Mopups.Services;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

namespace Host;

sealed partial class Phone
{
    /// <summary>The page in front: the top popup, else the navigation or shell page.</summary>
    Page Front()
    {
        if (MopupService.Instance.PopupStack.Count > 0)
        {
            return MopupService.Instance.PopupStack[^1];
        }
        return window.Page switch
        {
            NavigationPage navigation => navigation.CurrentPage,
            Shell shell => shell.CurrentPage,
            Page page => page,
            _ => null
        };
    }

    string Describe()
    {
        Page front = Front();
        string name = front?.GetType().Name ?? "(none)";
        return front is PopupPage ? "popup " + name : name;
    }

    static IEnumerable<(Element Element, bool Visible)> Elements(Element root, bool visible = true)
    {
        foreach (Element child in ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>())
        {
            bool shown = visible && (child is not VisualElement v || v.IsVisible);
            yield return (child, shown);
            if (child is not ListView)
            {
                foreach (var inner in Elements(child, shown))
                {
                    yield return inner;
                }
            }
        }
    }

    T Find<T>(string name) where T : Element
    {
        return Elements(Front()).Select(e => e.Element).OfType<T>().FirstOrDefault(e => e.StyleId == name)
            ?? throw new InvalidOperationException("no " + typeof(T).Name + " named " + name + " on " + Describe());
    }

    static string Text(Element element) => element switch
    {
        Label label => label.Text,
        Button button => button.Text,
        Entry entry => entry.Text,
        Editor editor => editor.Text,
        Picker picker => picker.SelectedItem + " of " + string.Join(" / ", picker.Items),
        Image image => (image.Source as FileImageSource)?.File,
        _ => null
    };

    static string RowText(Cell cell)
    {
        return cell is ViewCell viewCell
            ? string.Join(" ", Elements(viewCell.View).Select(e => e.Element).Prepend(viewCell.View).OfType<Label>().Select(l => l.Text))
            : cell.ToString();
    }

    void Show()
    {
        Page front = Front();
        Console.WriteLine("screen: " + Describe() + (string.IsNullOrEmpty(front.Title) ? "" : " \"" + front.Title + "\""));
        foreach (var (element, visible) in Elements(front))
        {
            if (element is ListView list)
            {
                int rows = list.TemplatedItems.Count;
                Console.WriteLine("  " + list.StyleId + " list, " + rows + " rows" + (visible ? "" : " (hidden)"));
                for (int i = 0; i < rows; i++)
                {
                    Console.WriteLine("    " + i + ": " + RowText(list.TemplatedItems[i]) + (list.SelectedItem == list.TemplatedItems[i].BindingContext ? " (selected)" : ""));
                }
            }
            else if (!string.IsNullOrEmpty(element.StyleId))
            {
                string state = (visible ? "" : " (hidden)") + (element is VisualElement { IsEnabled: false } ? " (disabled)" : "");
                string text = Text(element);
                Console.WriteLine("  " + element.StyleId + " " + element.GetType().Name + (text == null && element is not InputView ? "" : " \"" + text + "\"") + state);
            }
        }
        if (front.ToolbarItems.Count > 0)
        {
            Console.WriteLine("  toolbar: " + string.Join(" / ", front.ToolbarItems.Select(t => t.Text)));
        }
        if (window.Page is Shell shell && front is not PopupPage)
        {
            Console.WriteLine("  flyout: " + string.Join(" / ", shell.Items.Select(i => i.Title)));
        }
    }

    void Type(string rest)
    {
        string[] parts = rest.Split(' ', 2);
        var input = Find<InputView>(parts[0]);
        Usable(input, parts[0]);
        // Text is set in one step, so the entry raises a single TextChanged with the whole string,
        // where typing on a real device raises one per keystroke.
        input.Text = parts.Length > 1 ? parts[1] : "";
    }

    static void Usable(VisualElement element, string name)
    {
        for (Element e = element; e != null; e = e.Parent)
        {
            if (e is VisualElement { IsVisible: false })
            {
                throw new InvalidOperationException(name + " is not visible");
            }
        }
        if (!element.IsEnabled)
        {
            throw new InvalidOperationException(name + " is disabled");
        }
    }

    static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>A button, a view with a tap gesture, a toolbar item or a flyout entry.</summary>
    void Tap(string name)
    {
        Page front = Front();
        var element = Elements(front).Select(e => e.Element).OfType<View>().FirstOrDefault(e => e.StyleId == name);
        if (element != null)
        {
            Usable(element, name);
            if (element is Button button)
            {
                // SendClicked raises Clicked and runs the command at once, whereas a real finger
                // on a MAUI button also raises Pressed and Released.
                button.SendClicked();
                return;
            }
            var gesture = element.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault()
                ?? throw new InvalidOperationException(name + " takes no taps");
            sendTapped.Invoke(gesture, [element, null]);
            return;
        }
        var item = front.ToolbarItems.FirstOrDefault(t => t.Text == name);
        if (item != null)
        {
            ((IMenuItemController)item).Activate();
            return;
        }
        if (window.Page is Shell shell && front is not PopupPage && shell.Items.FirstOrDefault(i => i.Title == name) is ShellItem entry)
        {
            shell.CurrentItem = entry;
            return;
        }
        throw new InvalidOperationException("nothing named " + name + " on " + Describe());
    }

    void Touch(string rest)
    {
        string[] parts = rest.Split(' ');
        var canvas = Find<SKCanvasView>(parts[0]);
        Usable(canvas, parts[0]);
        canvas.SendTouch(new SKPoint(float.Parse(parts[1]), float.Parse(parts[2])));
    }

    void Select(string rest)
    {
        string[] parts = rest.Split(' ');
        int index = int.Parse(parts[1]);
        var element = Find<View>(parts[0]);
        Usable(element, parts[0]);
        switch (element)
        {
            case ListView list:
                // Setting SelectedItem raises ItemSelected but not ItemTapped, which a real tap on
                // a ListView row also raises.
                list.SelectedItem = list.TemplatedItems[index].BindingContext;
                break;
            case Picker picker:
                picker.SelectedIndex = index;
                break;
            default:
                throw new InvalidOperationException(parts[0] + " has no items");
        }
    }

    void Menu(string rest)
    {
        string[] parts = rest.Split(' ', 3);
        var list = Find<ListView>(parts[0]);
        Usable(list, parts[0]);
        Cell cell = list.TemplatedItems[int.Parse(parts[1])];
        var item = cell.ContextActions.FirstOrDefault(m => m.Text.Contains(parts[2], StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException("row " + parts[1] + " has no menu item " + parts[2]);
        ((IMenuItemController)item).Activate();
    }

    /// <summary>A page shown paints its canvases.</summary>
    void Paint(Page page)
    {
        foreach (var canvas in Elements(page).Select(e => e.Element).OfType<SKCanvasView>())
        {
            canvas.InvalidateSurface();
        }
    }
}
