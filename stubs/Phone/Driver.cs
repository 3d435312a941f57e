// Stand-in for the tablet's screen and touch: prints the top page as text and turns typed commands into taps,
// typing and key presses on the app's real controls. Tests use it the way a person uses the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lottie.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ShopInspection;
using ShopInspection.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace Phone
{
    public class Driver
    {
        public const string Help = "commands: screen | tap <target> [row] | type <target> <text> | enter <target> | pick <target> <item> | toggle <target> | hold <list> <row> | answer <button> | back | outside | tab <title> | cell <row> <col> | budini [<vehicle> <position> <psi> <tread> | done] | sleep | pace <ms> | quit  (a target is a number from 'screen' or a text shown on it; quote texts with spaces when more follows)";

        public App App { get; private set; }

        // Virtual time the app runs after a command before the screen is printed; 0: until it is idle.
        int pace;

        public string Start()
        {
            UiLoop.Install();
            App = new App();
            App.SendStart();
            var settled = Settle();
            return Screen() + settled;
        }

        // Runs one command line and returns what it led to.
        public string Run(string line)
        {
            var args = Split(line);
            if (args.Count == 0)
                return "";
            UiLoop.Install();
            try
            {
                var command = args[0].ToLowerInvariant();
                var result = Execute(command, args.Skip(1).ToList());
                var settled = Settle();
                return command == "screen" || command == "help" ? result + settled : result + Screen() + settled;
            }
            catch (DriverException e)
            {
                return e.Message;
            }
        }

        string Execute(string command, List<string> args)
        {
            switch (command)
            {
                case "screen":
                    return Screen();
                case "help":
                    return Help;
                case "tap":
                    {
                        // "tap <list> <row>" taps a row; otherwise the whole line names the target
                        if (args.Count > 1 && int.TryParse(args[args.Count - 1], out int row)
                            && Find(string.Join(" ", args.Take(args.Count - 1))) is ListView list)
                            return Tap(list, row);
                        return Tap(Find(string.Join(" ", args)), 0);
                    }
                case "type":
                    {
                        var target = Find(Arg(args, 0));
                        var text = string.Join(" ", args.Skip(1));
                        if (target is InputView input && Usable(target))
                        {
                            input.Focus();
                            // Sets the whole text in one assignment after focusing, so TextChanged
                            // fires at most once with the full text, where typing on the tablet's
                            // keyboard changes the text one keystroke at a time; the field also
                            // stays focused afterwards.
                            input.Text = text;
                            return "";
                        }
                        throw new DriverException("can't type into " + Describe(target));
                    }
                case "enter":
                    {
                        var target = Find(Arg(args, 0));
                        if (target is Entry entry && Usable(entry))
                        {
                            entry.SendCompleted();
                            return "";
                        }
                        throw new DriverException("no return key on " + Describe(target));
                    }
                case "pick":
                    {
                        var picker = Find(Arg(args, 0)) as Picker;
                        if (picker == null || !Usable(picker))
                            throw new DriverException("not a usable picker");
                        var item = string.Join(" ", args.Skip(1));
                        var items = PickerItems(picker);
                        int index = items.FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
                        if (index < 0 && int.TryParse(item, out int n) && n >= 1 && n <= items.Count)
                            index = n - 1;
                        if (index < 0)
                            throw new DriverException("no item '" + item + "' in " + string.Join(" | ", items));
                        // Sets the selection directly, where a Picker on the tablet first opens
                        // its selection dialog and takes the item when it is chosen there.
                        picker.SelectedIndex = index;
                        return "";
                    }
                case "toggle":
                    {
                        var target = Find(Arg(args, 0));
                        if (target is Switch sw && Usable(sw))
                            sw.IsToggled = !sw.IsToggled;
                        else if (target is CheckBox box && Usable(box))
                            box.IsChecked = !box.IsChecked;
                        else
                            throw new DriverException("can't toggle " + Describe(target));
                        return "";
                    }
                case "hold":
                    {
                        var list = Find(Arg(args, 0)) as ListView;
                        int row = Number(Arg(args, 1));
                        if (list == null || !Usable(list))
                            throw new DriverException("not a usable list");
                        if (row < 1 || row > list.Cells.Count)
                            throw new DriverException("no row " + row);
                        var gesture = list.GestureRecognizers.OfType<PressedGestureRecognizer>().FirstOrDefault();
                        if (gesture == null || gesture.Command == null)
                            throw new DriverException("the list does nothing on a long press");
                        gesture.Command.Execute(row);
                        return "";
                    }
                case "answer":
                    {
                        var alert = AlertRequest.Pending.FirstOrDefault();
                        if (alert == null)
                            throw new DriverException("no alert is shown");
                        var button = string.Join(" ", args);
                        if (string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase))
                            alert.Answer(true);
                        else if (string.Equals(button, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                            alert.Answer(false);
                        else
                            throw new DriverException("the alert's buttons are: " + string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)));
                        return "";
                    }
                case "back":
                    {
                        var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                        if (popup != null)
                        {
                            if (!popup.SendBackButtonPressed())
                                PopupNavigation.Instance.RemovePageAsync(popup);
                            return "";
                        }
                        var page = TopPage();
                        // At the root of the navigation stack nothing further happens, whereas on
                        // Android an unhandled back press at the root closes the activity.
                        if (!page.SendBackButtonPressed() && page.Navigation.NavigationStack.Count > 1)
                            page.Navigation.PopAsync();
                        return "";
                    }
                case "outside":
                    {
                        var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                        if (popup == null)
                            throw new DriverException("no popup is shown");
                        popup.SendBackgroundClick();
                        return "";
                    }
                case "tab":
                    {
                        var tabs = Tabs();
                        var title = string.Join(" ", args);
                        var child = tabs?.Children.FirstOrDefault(c => string.Equals(c.Title, title, StringComparison.OrdinalIgnoreCase));
                        if (child == null)
                            throw new DriverException("no tab '" + title + "'");
                        tabs.CurrentPage = child;
                        return "";
                    }
                case "cell":
                    {
                        int row = Number(Arg(args, 0)), col = Number(Arg(args, 1));
                        var cell = Walk(Root()).OfType<GridStackLayout>().FirstOrDefault(g => g.Row == row && g.Col == col);
                        if (cell == null)
                            throw new DriverException("no cell at row " + row + ", column " + col);
                        return Tap(cell, 0);
                    }
                case "budini":
                    // the Budini gauge app the app opened: take readings, then return them to the app
                    if (args.Count == 0)
                        return NativePages.BudiniScreen();
                    if (args.Count == 1 && args[0].ToLowerInvariant() == "done")
                        return NativePages.BudiniDone();
                    if (args.Count == 4)
                        return NativePages.BudiniReading(args[0], args[1], args[2], args[3]);
                    throw new DriverException("budini: 'budini <vehicle> <position> <psi> <tread>' takes a reading, 'budini done' returns them to the app");
                case "pace":
                    // a person glancing at the screen every <ms> of app time (to see progress), 0 to wait for the app again
                    pace = Number(Arg(args, 0));
                    return "";
                case "sleep":
                    App.SendSleep();
                    Settle();
                    App.SendResume();
                    return "";
                default:
                    throw new DriverException("unknown command '" + command + "'. " + Help);
            }
        }

        string Tap(Element target, int row)
        {
            if (!Usable(target))
                throw new DriverException(Describe(target) + " can't be used now");
            switch (target)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return "";
                case ToolbarItem item:
                    item.Activate();
                    return "";
                case ListView list:
                    if (row < 1 || row > list.Cells.Count)
                        throw new DriverException("tap <list> <row>: the list has " + list.Cells.Count + " rows");
                    // Any row can be tapped, including rows a real list would first have to be
                    // scrolled to.
                    list.NotifyRowTapped(row - 1);
                    return "";
                case AnimationView animation:
                    animation.Click();
                    return "";
                case RadioButton radio:
                    radio.IsChecked = true;
                    return "";
                case Switch sw:
                    sw.IsToggled = !sw.IsToggled;
                    return "";
                case CheckBox box:
                    box.IsChecked = !box.IsChecked;
                    return "";
                case InputView input:
                    input.Focus();
                    return "";
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    // Each tap recognizer fires on this single tap, even one whose
                    // NumberOfTapsRequired asks for a double tap, which a real single touch would
                    // not trigger.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    return "";
            }
            throw new DriverException(Describe(target) + " does nothing on a tap");
        }

        // Runs the UI dispatcher until the app is idle or waits on the person; reports errors the app raised.
        string Settle()
        {
            UiLoop.RunUntilIdle(pace > 0 ? TimeSpan.FromMilliseconds(pace) : (TimeSpan?)null);
            var text = new StringBuilder();
            foreach (var error in UiLoop.Errors)
                text.AppendLine("app error: " + error);
            UiLoop.Errors.Clear();
            var alert = AlertRequest.Pending.FirstOrDefault();
            if (alert != null)
                text.AppendLine(AlertText(alert));
            return text.ToString();
        }

        // The page on top of the navigation stack.
        Page NavigationTop()
        {
            Page page = App.MainPage;
            while (page is NavigationPage nav && nav.CurrentPage != null)
                page = nav.CurrentPage;
            return page;
        }

        // The page shown: the current tab when the navigation top is a TabbedPage.
        public Page TopPage()
        {
            var top = NavigationTop();
            return top is TabbedPage tabs && tabs.CurrentPage != null ? tabs.CurrentPage : top;
        }

        TabbedPage Tabs()
        {
            return NavigationTop() as TabbedPage;
        }

        // The page a person sees and touches: the top popup, else the top page.
        Element Root()
        {
            return (Element)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? TopPage();
        }

        public string Screen()
        {
            var text = new StringBuilder();
            int number = 0;
            var tabs = Tabs();
            var page = TopPage();
            var navigationRoot = tabs ?? page;
            text.AppendLine("== " + (navigationRoot.Title ?? navigationRoot.GetType().Name) + " ==");
            if (tabs != null)
                text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + c.Title + "]" : c.Title)));
            var toolbar = navigationRoot.ToolbarItems.Concat(tabs != null ? page.ToolbarItems : Enumerable.Empty<ToolbarItem>()).ToList();
            foreach (var item in toolbar)
                text.AppendLine($"[{++number}] " + Describe(item));
            // Every visible element is printed, including those a real screen would show only
            // after scrolling, and popups are printed after the page rather than drawn over it.
            foreach (var element in Visible(page))
                Print(text, element, ref number);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                text.AppendLine("== popup " + popup.GetType().Name + " ==");
                foreach (var element in Visible(popup))
                    Print(text, element, ref number);
            }
            return text.ToString();
        }

        static string AlertText(AlertRequest alert)
        {
            return $"!! alert: {alert.Title}: {alert.Message} [{string.Join(" | ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]";
        }

        void Print(StringBuilder text, Element element, ref int number)
        {
            if (element is GridStackLayout cell)
            {
                // a damage diagram's cells are touched with "cell <row> <col>", not listed one by one
                if (cell.Row == 0 && cell.Col == 0)
                    text.AppendLine("diagram cells: use cell <row> <col>");
                return;
            }
            if (Interactive(element))
                text.Append($"[{++number}] ");
            else if (!(element is Label || element is Image || element is ProgressBar || element is WebView))
                return;
            text.AppendLine(Describe(element));
        }

        static string Describe(Element element)
        {
            string disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    return "label: " + label.Text + disabled + (label.BackgroundColor.IsDefault || label.BackgroundColor.A == 0 ? "" : "  (background " + label.BackgroundColor.ToHex() + ")");
                case Entry entry:
                    return $"entry \"{entry.Placeholder}\": {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text)}{disabled}"
                        + (entry is Xfx.XfxEntry xfx && !string.IsNullOrEmpty(xfx.ErrorText) ? "  (error: " + xfx.ErrorText + ")" : "");
                case Editor editor:
                    return "editor: " + editor.Text + disabled;
                case Button button:
                    return "button: " + button.Text + disabled;
                case Switch sw:
                    return "switch: " + (sw.IsToggled ? "on" : "off") + disabled;
                case CheckBox box:
                    return "checkbox: " + (box.IsChecked ? "[x]" : "[ ]") + disabled;
                case Picker picker:
                    return $"picker \"{picker.Title}\": {(picker.SelectedIndex >= 0 ? PickerItems(picker)[picker.SelectedIndex] : "(none)")}  items: {string.Join(" | ", PickerItems(picker))}{disabled}";
                case ListView list:
                    var rows = new StringBuilder("list: " + list.Cells.Count + " rows" + disabled);
                    for (int i = 0; i < list.Cells.Count; i++)
                        rows.Append($"\n      {i + 1}. " + string.Join("  ", Visible(list.Cells[i]).Select(CellText).Where(s => !string.IsNullOrEmpty(s)))
                            + (list.Cells[i] is ViewCell cell && cell.View != null && !cell.View.BackgroundColor.IsDefault && cell.View.BackgroundColor.A > 0 ? "  (highlighted)" : ""));
                    return rows.ToString();
                case Image image:
                    return "image: " + SourceName(image.Source) + disabled;
                case AnimationView animation:
                    return "animation: " + animation.Animation + disabled;
                case RadioButton radio:
                    return "radio: " + (radio.IsChecked ? "(o) " : "( ) ") + radio.Text + disabled;
                case ProgressBar bar:
                    return "progress: " + (int)(bar.Progress * 100) + "%";
                case WebView web:
                    return "web page";
                case ToolbarItem item:
                    return "toolbar: " + (string.IsNullOrEmpty(item.Text) ? SourceName(item.IconImageSource) : item.Text) + (item.IsEnabled ? "" : " (disabled)");
            }
            var texts = Visible(element).OfType<Label>().Select(l => l.Text).Where(s => !string.IsNullOrEmpty(s));
            return "tap area " + element.GetType().Name + ": " + string.Join(" ", texts) + disabled;
        }

        static string CellText(Element element)
        {
            if (element is Label label)
                return label.Text;
            if (element is Image image)
                return SourceName(image.Source);
            return null;
        }

        static string SourceName(ImageSource source)
        {
            return source is FileImageSource file ? file.File : source == null ? "(none)" : "(picture)";
        }

        static bool Interactive(Element element)
        {
            return !(element is GridStackLayout) && (element is Button || element is InputView || element is Switch || element is CheckBox || element is Picker
                || element is ListView || element is AnimationView || element is RadioButton
                || (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));
        }

        /// <summary>
        /// Only IsEnabled and IsVisible on the element and its parents up to the page are checked;
        /// unlike a real touch screen, InputTransparent and views covering the target do not stop
        /// it from being used.
        /// </summary>
        static bool Usable(Element element)
        {
            if (element is MenuItem item && !item.IsEnabled)
                return false;
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement v && (!v.IsVisible || !v.IsEnabled))
                    return false;
                if (e is Page)
                    break;
            }
            return true;
        }

        // The visible elements of a page or view, in reading order; list rows and popups are printed apart.
        static IEnumerable<Element> Visible(Element root)
        {
            foreach (var child in root.LogicalChildren)
            {
                if (child is VisualElement v && !v.IsVisible)
                    continue;
                if (child is Page)
                    continue;
                yield return child;
                if (child is ListView || child is Picker)
                    continue;
                foreach (var e in Visible(child))
                    yield return e;
            }
        }

        static IEnumerable<Element> Walk(Element root)
        {
            foreach (var child in root.LogicalChildren)
            {
                yield return child;
                foreach (var e in Walk(child))
                    yield return e;
            }
        }

        static List<string> PickerItems(Picker picker)
        {
            var items = new List<string>();
            if (picker.ItemsSource != null)
            {
                foreach (var item in picker.ItemsSource)
                {
                    if (picker.ItemDisplayBinding is Binding binding && item != null && !string.IsNullOrEmpty(binding.Path))
                        items.Add(item.GetType().GetProperty(binding.Path)?.GetValue(item)?.ToString() ?? item.ToString());
                    else
                        items.Add(item?.ToString());
                }
            }
            else
                items.AddRange(picker.Items);
            return items;
        }

        // Finds what a target names: a number from the screen listing, or a text shown on the element.
        Element Find(string target)
        {
            var elements = new List<Element>();
            var tabs = Tabs();
            var page = TopPage();
            elements.AddRange((tabs ?? page).ToolbarItems);
            if (tabs != null)
                elements.AddRange(page.ToolbarItems);
            elements.AddRange(Visible(page).Where(Interactive));
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                elements.AddRange(Visible(popup).Where(Interactive));
            if (int.TryParse(target, out int n))
            {
                if (n < 1 || n > elements.Count)
                    throw new DriverException("no element [" + n + "] on the screen");
                return elements[n - 1];
            }
            // The top popup covers the page: look there first, then on the page.
            elements.Reverse();
            var match = elements.FirstOrDefault(e => Names(e).Any(s => string.Equals(s, target, StringComparison.OrdinalIgnoreCase)))
                ?? elements.FirstOrDefault(e => Names(e).Any(s => s != null && s.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0));
            if (match == null)
                throw new DriverException("nothing called '" + target + "' on the screen");
            return match;
        }

        static IEnumerable<string> Names(Element element)
        {
            switch (element)
            {
                case Button b: yield return b.Text; break;
                case Entry e: yield return e.Placeholder; yield return e.Text; break;
                case Editor ed: yield return ed.Text; break;
                case Picker p: yield return p.Title; break;
                case ToolbarItem t: yield return t.Text; yield return SourceName(t.IconImageSource); break;
                case RadioButton r: yield return r.Text; break;
                case AnimationView a: yield return a.Animation; break;
                case Image i: yield return SourceName(i.Source); break;
            }
            if (element is View view)
            {
                // a labelled control: the label just before it in the same layout
                var siblings = view.Parent?.LogicalChildren.ToList();
                if (siblings != null)
                {
                    int index = siblings.IndexOf(view);
                    if (index > 0 && siblings[index - 1] is Label before)
                        yield return before.Text;
                }
                foreach (var label in Visible(view).OfType<Label>())
                    yield return label.Text;
            }
        }

        static string Arg(List<string> args, int index)
        {
            if (index >= args.Count)
                throw new DriverException("missing argument. " + Help);
            return args[index];
        }

        static int Number(string text)
        {
            if (!int.TryParse(text, out int n))
                throw new DriverException("'" + text + "' is not a number");
            return n;
        }

        static List<string> Split(string line)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            foreach (var c in line.Trim())
            {
                if (c == '"')
                    quoted = !quoted;
                else if (c == ' ' && !quoted)
                {
                    if (current.Length > 0)
                        args.Add(current.ToString());
                    current.Clear();
                }
                else
                    current.Append(c);
            }
            if (current.Length > 0)
                args.Add(current.ToString());
            return args;
        }
    }

    public class DriverException : Exception
    {
        public DriverException(string message) : base(message) { }
    }
}
