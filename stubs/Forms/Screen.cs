// Stand-in for the phone's screen and touch: prints the page on screen as text and takes typed lines (tap, hold, type, back) the way a person taps and types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.TextScreen
{
    public static class Screen
    {
        private static readonly object printLock = new object();
        private static readonly List<Dialog> dialogs = new List<Dialog>();
        private static readonly List<Dialog> toasts = new List<Dialog>();
        private static readonly StringBuilder transcript = new StringBuilder();
        private static List<Page> shown = new List<Page>();
        private static HashSet<Cell> cellsShown = new HashSet<Cell>();
        private static HashSet<Cell> cellsShowing = new HashSet<Cell>();
        private static string printed;
        private static Page laidOut;
        private static Timer watcher;

        public static double Width { get; private set; } = 360;
        public static double Height { get; private set; } = 640;

        /// <summary>Everything printed so far: screens, toasts, and what stand-ins said they did.</summary>
        public static string Transcript
        {
            get
            {
                lock (printLock)
                {
                    return transcript.ToString();
                }
            }
        }

        public static Application App { get; private set; }

        /// <summary>Creates the application on the main thread and starts showing it.</summary>
        public static Application Start(Func<Application> create)
        {
            TextPlatform.Init();
            TextPlatform.MainThread.Invoke(() =>
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(printLock, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(printLock, Page.ActionSheetSignalName);
                MessagingCenter.Unsubscribe<Page, PromptArguments>(printLock, Page.PromptSignalName);
                MessagingCenter.Subscribe<Page, AlertArguments>(printLock, Page.AlertSignalName, (page, args) => dialogs.Add(Dialog.Alert(args)));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(printLock, Page.ActionSheetSignalName, (page, args) => dialogs.Add(Dialog.Sheet(args)));
                MessagingCenter.Subscribe<Page, PromptArguments>(printLock, Page.PromptSignalName, (page, args) => dialogs.Add(Dialog.Prompt(args)));
                dialogs.Clear();
                toasts.Clear();
                shown = new List<Page>();
                laidOut = null;
                App = create();
                App.SendStart();
                return Refresh(true);
            });
            if (watcher == null)
            {
                watcher = new Timer(_ => TextPlatform.MainThread.BeginInvoke(() => Refresh(true)), null, 250, 250);
            }
            return App;
        }

        /// <summary>Reads typed lines from the console until it ends or "quit" is typed.</summary>
        public static void RunConsole()
        {
            Print(Render());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var reply = Do(line);
                if (!string.IsNullOrEmpty(reply))
                {
                    Print(reply);
                }
            }
        }

        /// <summary>Prints a line to the console and keeps it in the transcript.</summary>
        public static void Print(string text)
        {
            lock (printLock)
            {
                Console.WriteLine(text);
                transcript.AppendLine(text);
            }
        }

        /// <summary>The screen as text, as it is now.</summary>
        public static string Render() => TextPlatform.MainThread.Invoke(() => Refresh(false));

        /// <summary>Runs one typed line; returns what went wrong, or an empty text.</summary>
        public static string Do(string line)
        {
            Print("> " + line);
            return TextPlatform.MainThread.Invoke(() =>
            {
                string reply;
                try
                {
                    reply = Execute(line.Trim());
                }
                catch (Exception e)
                {
                    reply = "error: " + e.Message;
                }
                Refresh(true);
                return reply;
            });
        }

        /// <summary>Waits until the text is on screen and returns the screen; throws with the screen when it doesn't come.</summary>
        public static string WaitFor(string text, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            string screen;
            while (!(screen = Render()).Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                if (DateTime.UtcNow > until)
                {
                    throw new TimeoutException($"'{text}' did not show; the screen:\n{screen}");
                }
                Thread.Sleep(100);
            }
            return screen;
        }

        /// <summary>Waits until the text is gone from the screen.</summary>
        public static string WaitGone(string text, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            string screen;
            while ((screen = Render()).Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                if (DateTime.UtcNow > until)
                {
                    throw new TimeoutException($"'{text}' stayed; the screen:\n{screen}");
                }
                Thread.Sleep(100);
            }
            return screen;
        }

        /// <summary>Gives the screen a new size and lays the page out again, as turning the phone does.</summary>
        public static void Resize(double width, double height)
        {
            Width = width;
            Height = height;
            TextPlatform.Init();
            TextPlatform.MainThread.Invoke(() =>
            {
                laidOut = null;
                return Refresh(true);
            });
        }

        /// <summary>Shows a toast for its duration; the task is true when it is tapped, false when it goes.</summary>
        public static Task<bool> Toast(string title, string text, TimeSpan duration)
        {
            var done = new TaskCompletionSource<bool>();
            var toast = new Dialog { Title = ">> " + title, Message = text, IsOpen = () => !done.Task.IsCompleted };
            toast.Buttons.Add((title, () => done.TrySetResult(true)));
            toast.Buttons.Add((text, () => done.TrySetResult(true)));
            TextPlatform.MainThread.BeginInvoke(() => toasts.Add(toast));
            Print(">> toast " + title + ": " + text);
            Task.Delay(duration).ContinueWith(_ => done.TrySetResult(false));
            return done.Task;
        }

        private static string Refresh(bool print)
        {
            var chain = Chain();
            // A page shows its alerts and action sheets once the platform has it, as a renderer marks it.
            foreach (var page in chain.Append(App?.MainPage).Where(p => p != null && !p.IsPlatformEnabled))
            {
                page.IsPlatformEnabled = true;
            }
            foreach (var page in shown.Where(p => !chain.Contains(p)).Reverse())
            {
                page.SendDisappearing();
            }
            var appearing = chain.Where(p => !shown.Contains(p)).ToList();
            shown = chain;
            if (chain.Count > 0 && laidOut != chain[0])
            {
                laidOut = chain[0];
                try
                {
                    laidOut.Layout(new Rectangle(0, 0, Width, Height));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("layout: " + e.Message);
                }
            }
            foreach (var page in appearing)
            {
                page.SendAppearing();
            }
            dialogs.RemoveAll(d => !d.IsOpen());
            toasts.RemoveAll(d => !d.IsOpen());
            var text = Draw(chain, new List<Item>());
            if (print && text != printed)
            {
                printed = text;
                Print("----\n" + text);
            }
            return text;
        }

        /// <summary>The pages on screen, from the window's root page to the page in front.</summary>
        private static List<Page> Chain()
        {
            var chain = new List<Page>();
            var modals = App?.NavigationProxy?.ModalStack;
            Page page = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : App?.MainPage;
            while (page != null)
            {
                chain.Add(page);
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        /// <summary>Writes the screen and collects what can be tapped, held or typed into.</summary>
        private static string Draw(List<Page> chain, List<Item> items)
        {
            var text = new StringBuilder();
            if (chain.Count == 0)
            {
                return "(no page)";
            }
            var front = chain[chain.Count - 1];
            (cellsShown, cellsShowing) = (cellsShowing, new HashSet<Cell>());
            var title = front.Title;
            if (string.IsNullOrEmpty(title) && NavigationPage.GetTitleView(front) is View titleView)
            {
                var parts = new List<Item>();
                Walk(titleView, parts, null);
                title = string.Join(" ", parts.Select(p => p.Line));
            }
            text.AppendLine("== " + title + " ==");
            foreach (var tabbed in chain.OfType<TabbedPage>())
            {
                var tabs = tabbed.Children.Select(child =>
                {
                    var title = child.Title ?? child.IconImageSource?.ToString() ?? "";
                    items.Add(new Item(null, new[] { title }) { Tap = () => tabbed.CurrentPage = child });
                    return child == tabbed.CurrentPage ? "*" + title + "*" : title;
                });
                text.AppendLine("tabs: " + string.Join(" | ", tabs));
            }
            var toolbar = chain.SelectMany(p => p.ToolbarItems).Select(tool =>
            {
                var name = tool.Text ?? FileName(tool.IconImageSource);
                // Secondary items, which Android puts in the overflow menu, show here in line with
                // the primary ones and are tapped directly.
                items.Add(new Item(null, new[] { name }) { Tap = () => ((IMenuItemController)tool).Activate() });
                return "[" + name + "]";
            }).ToList();
            if (toolbar.Count > 0)
            {
                text.AppendLine("toolbar: " + string.Join(" ", toolbar));
            }
            var body = new List<Item>();
            if (front is ContentPage content && content.Content != null)
            {
                Walk(content.Content, body, null);
            }
            foreach (var item in body)
            {
                if (item.Line != null)
                {
                    text.AppendLine(item.Line);
                }
            }
            items.AddRange(body);
            foreach (var toast in toasts)
            {
                text.AppendLine(toast.Title + ": " + toast.Message);
            }
            if (dialogs.Count > 0)
            {
                var dialog = dialogs[dialogs.Count - 1];
                text.AppendLine("!! " + dialog.Title);
                if (!string.IsNullOrEmpty(dialog.Message))
                {
                    text.AppendLine("   " + dialog.Message);
                }
                if (dialog.Type != null)
                {
                    text.AppendLine("   <" + dialog.Field + ": " + dialog.Value + ">");
                }
                text.AppendLine("   " + string.Join(" ", dialog.Buttons.Select(b => "[" + b.Label + "]")));
            }
            return text.ToString().TrimEnd();
        }

        private static void Walk(Element element, List<Item> items, Item row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            Item item = null;
            switch (element)
            {
                case Label label:
                    var said = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(said))
                    {
                        item = new Item(said, Names(label, said)) { Tap = Tapper(label, row) };
                    }
                    break;
                case Button button:
                    var caption = string.IsNullOrEmpty(button.Text) ? FileName(button.ImageSource) : button.Text;
                    item = new Item("[" + caption + "]", Names(button, button.Text, FileName(button.ImageSource)))
                    {
                        // Only Clicked is raised: the Pressed and Released events that a tap on a
                        // phone's button also raises never come.
                        Tap = () => ((IButtonController)button).SendClicked()
                    };
                    break;
                case ImageButton imageButton:
                    item = new Item("[" + FileName(imageButton.Source) + "]", Names(imageButton, FileName(imageButton.Source)))
                    {
                        // As with Button, only Clicked is raised, never Pressed or Released.
                        Tap = () => ((IButtonController)imageButton).SendClicked()
                    };
                    break;
                case SearchBar search:
                    item = Input(search, search.Placeholder, search.Text, false, value => search.Text = value);
                    break;
                case Entry entry:
                    item = Input(entry, entry.Placeholder, entry.Text, entry.IsPassword, value => entry.Text = value);
                    break;
                case Editor editor:
                    item = Input(editor, editor.Placeholder, editor.Text, false, value => editor.Text = value);
                    break;
                case CheckBox check:
                    item = new Item("(" + (check.IsChecked ? "x" : " ") + ") " + Name(check), Names(check)) { Tap = () => check.IsChecked = !check.IsChecked };
                    break;
                case Switch toggle:
                    item = new Item("(" + (toggle.IsToggled ? "on" : "off") + ") " + Name(toggle), Names(toggle)) { Tap = () => toggle.IsToggled = !toggle.IsToggled };
                    break;
                case Picker picker:
                    item = new Item("{" + picker.Title + ": " + picker.SelectedItem + "}", Names(picker, picker.Title))
                    {
                        Tap = () => dialogs.Add(Dialog.Menu(picker.Title, picker.Items.Select((entry, index) => (entry, (Action)(() => picker.SelectedIndex = index)))))
                    };
                    break;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        item = new Item("(busy)", new string[0]);
                    }
                    break;
                case WebView web:
                    // Nothing is loaded: the Navigating and Navigated events a phone's web view
                    // raises never come, and the page's content is not shown.
                    item = new Item("(web: " + ((web.Source as UrlWebViewSource)?.Url ?? "html") + ")", Names(web));
                    break;
                case Image image:
                    var tap = Tapper(image, null);
                    if (tap != null)
                    {
                        item = new Item("[" + FileName(image.Source) + "]", Names(image, FileName(image.Source))) { Tap = tap };
                    }
                    else if (row != null && image.Source is FileImageSource icon && !string.IsNullOrEmpty(icon.File))
                    {
                        // An icon in a list row tells of the row (a missed call, say): its file name is shown.
                        item = new Item(icon.File, Names(image, icon.File));
                    }
                    break;
                case ListView list:
                    WalkList(list, items);
                    return;
                case TableView table:
                    WalkTable(table, items);
                    return;
            }
            if (item != null && element is VisualElement disabled && !disabled.IsEnabled)
            {
                item.Line += " (disabled)";
                item.Tap = null;
                item.Type = null;
            }
            if (item != null)
            {
                if (row != null)
                {
                    row.Parts.Add(item);
                    item.Tap = item.Tap ?? row.Tap;
                    item.Hold = row.Hold;
                    item.Line = null;
                }
                items.Add(item);
            }
            if (element is ILayoutController layout)
            {
                foreach (var child in layout.Children.ToList())
                {
                    Walk(child, items, row);
                }
            }
        }

        private static void WalkList(ListView list, List<Item> items)
        {
            if (list.Header is View header)
            {
                Walk(header, items, null);
            }
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < rows.Count; g++)
                {
                    var group = rows.GetGroup(g);
                    if (group.HeaderContent != null)
                    {
                        WalkCell(group.HeaderContent, items, "# ", null);
                    }
                    for (var i = 0; i < group.Count; i++)
                    {
                        var groupIndex = g;
                        var index = i;
                        var cell = group[i];
                        WalkCell(cell, items, "- ", () => list.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < rows.Count; i++)
                {
                    var index = i;
                    var cell = rows[i];
                    WalkCell(cell, items, "- ", () => list.NotifyRowTapped(index, cell));
                }
            }
            if (list.Footer is View footer)
            {
                Walk(footer, items, null);
            }
        }

        private static void WalkTable(TableView table, List<Item> items)
        {
            var model = ((ITableViewController)table).Model;
            for (var s = 0; s < table.Root.Count; s++)
            {
                var section = table.Root[s];
                if (!string.IsNullOrEmpty(section.Title))
                {
                    items.Add(new Item("# " + section.Title, new string[0]));
                }
                for (var r = 0; r < section.Count; r++)
                {
                    var cell = section[r];
                    var sectionIndex = s;
                    var rowIndex = r;
                    WalkCell(cell, items, "- ", () =>
                    {
                        typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(cell, null);
                        model.RowSelected(sectionIndex, rowIndex);
                    });
                }
            }
        }

        /// <summary>A row is one line of its texts; each text in it can be tapped, and holding it shows its actions.</summary>
        private static void WalkCell(Cell cell, List<Item> items, string mark, Action tap)
        {
            if (!cell.IsEnabled && tap != null)
            {
                tap = null;
            }
            // A row that comes on screen appears, as the platform's list makes its view.
            if (cellsShowing.Add(cell) && !cellsShown.Contains(cell))
            {
                cell.SendAppearing();
            }
            var row = new Item(null, new string[0]) { Tap = tap };
            if (cell.ContextActions.Count > 0)
            {
                row.Hold = () => dialogs.Add(Dialog.Menu(null, cell.ContextActions.Select(action => (action.Text, (Action)(() => ((IMenuItemController)action).Activate())))));
            }
            items.Add(row);
            switch (cell)
            {
                case TextCell textCell:
                    AddPart(row, items, textCell.Text);
                    AddPart(row, items, textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    AddPart(row, items, textCell: switchCell.Text);
                    row.Parts.Add(new Item("(" + (switchCell.On ? "on" : "off") + ")", new[] { switchCell.Text }) { Tap = () => switchCell.On = !switchCell.On });
                    break;
                case EntryCell entryCell:
                    AddPart(row, items, entryCell.Label);
                    var input = Input(entryCell, entryCell.Placeholder ?? entryCell.Label, entryCell.Text, false, value => entryCell.Text = value);
                    row.Parts.Add(input);
                    items.Add(input);
                    break;
                case ViewCell viewCell when viewCell.View != null:
                    Walk(viewCell.View, items, row);
                    break;
            }
            row.Line = mark + string.Join(" | ", row.Parts.Select(p => p.Shown));
            row.Names = row.Parts.Select(p => p.Shown).ToArray();
            if (row.Hold != null)
            {
                row.Line += "  (hold: " + string.Join(", ", cell.ContextActions.Select(a => a.Text)) + ")";
            }
        }

        private static void AddPart(Item row, List<Item> items, string textCell)
        {
            if (!string.IsNullOrWhiteSpace(textCell))
            {
                var part = new Item(textCell, new[] { textCell }) { Tap = row.Tap, Hold = row.Hold };
                row.Parts.Add(part);
                items.Add(part);
                part.Line = null;
            }
        }

        private static Item Input(Element element, string placeholder, string value, bool password, Action<string> type)
        {
            var shown = password && !string.IsNullOrEmpty(value) ? new string('*', value.Length) : value;
            return new Item("<" + (placeholder ?? Name(element)) + ": " + shown + ">", Names(element, placeholder)) { Type = type };
        }

        /// <summary>What happens when a person taps the view: its own or a parent's tap gesture, else the row it stands in.</summary>
        private static Action Tapper(View view, Item row)
        {
            for (Element element = view; element != null && !(element is Page) && !(element is Cell); element = element.Parent)
            {
                if (element is View current)
                {
                    // Only the first tap recognizer fires, and its NumberOfTapsRequired is
                    // ignored; on a phone every matching recognizer fires, and one needing two
                    // taps waits for a double tap.
                    var gesture = current.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (gesture != null)
                    {
                        return () => gesture.SendTapped(current);
                    }
                }
            }
            return row?.Tap;
        }

        private static string[] Names(Element element, params string[] texts)
        {
            return texts.Concat(new[] { Name(element), element.AutomationId, element.StyleId })
                .Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToArray();
        }

        /// <summary>The x:Name the element has in the XAML it comes from.</summary>
        private static string Name(Element element)
        {
            for (Element scoped = element; scoped != null; scoped = scoped.Parent)
            {
                var scope = NameScope.GetNameScope(scoped);
                if (scope != null)
                {
                    var names = scope.GetType().GetField("_names", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(scope) as IDictionary;
                    if (names != null)
                    {
                        foreach (DictionaryEntry entry in names)
                        {
                            if (entry.Value == element)
                            {
                                return (string)entry.Key;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private static string FileName(ImageSource source)
        {
            return (source as FileImageSource)?.File ?? (source as UriImageSource)?.Uri?.ToString() ?? "image";
        }

        private static string Execute(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var items = new List<Item>();
            Draw(Chain(), items);
            var dialog = dialogs.LastOrDefault();
            switch (verb)
            {
                case "tap":
                case "hold":
                    var targets = dialog != null
                        ? dialog.Buttons.Select(b => new Item(b.Label, new[] { b.Label }) { Tap = b.Act }).ToList()
                        : toasts.SelectMany(t => t.Buttons.Select(b => new Item(b.Label, new[] { b.Label }) { Tap = b.Act })).Concat(items).ToList();
                    var target = Find(targets, rest, verb == "tap" ? (Func<Item, bool>)(i => i.Tap != null) : i => i.Hold != null);
                    if (target == null)
                    {
                        return $"nothing to {verb} called '{rest}'";
                    }
                    if (dialog != null)
                    {
                        dialogs.Remove(dialog);
                    }
                    (verb == "tap" ? target.Tap : target.Hold)();
                    return "";
                case "type":
                    if (dialog?.Type != null)
                    {
                        var field = dialog.Field != null && rest.StartsWith(dialog.Field + " ", StringComparison.OrdinalIgnoreCase) ? rest.Substring(dialog.Field.Length + 1) : rest;
                        dialog.Type(field);
                        return "";
                    }
                    var inputs = items.Where(i => i.Type != null)
                        .SelectMany(i => i.Names.Select(n => (Item: i, Name: n)))
                        .Where(p => rest.StartsWith(p.Name + " ", StringComparison.OrdinalIgnoreCase) || rest.Equals(p.Name, StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(p => p.Name.Length).ToList();
                    if (inputs.Count == 0)
                    {
                        return $"no field for '{rest}'";
                    }
                    var chosen = inputs[0];
                    // Typing only sets the text: the Completed event of an Entry and the search
                    // command of a SearchBar, which a phone raises when return is pressed, never
                    // come, nor do Focused and Unfocused.
                    chosen.Item.Type(rest.Length > chosen.Name.Length ? rest.Substring(chosen.Name.Length + 1) : "");
                    return "";
                case "back":
                    if (dialog != null)
                    {
                        dialogs.Remove(dialog);
                        dialog.Cancel?.Invoke();
                        return "";
                    }
                    var modals = App.NavigationProxy.ModalStack;
                    var root = modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
                    // When nothing handles back and no modal is open, the app stays on screen,
                    // whereas on Android the activity would be closed.
                    if (!root.SendBackButtonPressed() && modals.Count > 0)
                    {
                        root.Navigation.PopModalAsync();
                    }
                    return "";
                default:
                    return "say: tap <text>, hold <row text>, type <field> <text>, back, quit";
            }
        }

        /// <summary>The item named exactly so, else the first whose name starts with, then contains, the text.</summary>
        private static Item Find(List<Item> items, string text, Func<Item, bool> can)
        {
            var able = items.Where(can).ToList();
            return able.FirstOrDefault(i => i.Names.Any(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase)))
                ?? able.FirstOrDefault(i => i.Names.Any(n => n.StartsWith(text, StringComparison.OrdinalIgnoreCase)))
                ?? able.FirstOrDefault(i => i.Names.Any(n => n.Contains(text, StringComparison.OrdinalIgnoreCase)));
        }

        private class Item
        {
            public Item(string line, string[] names)
            {
                Line = line;
                Shown = line;
                Names = names;
            }

            public string Line { get; set; }
            public string Shown { get; }
            public string[] Names { get; set; }
            public Action Tap { get; set; }
            public Action Hold { get; set; }
            public Action<string> Type { get; set; }
            public List<Item> Parts { get; } = new List<Item>();
        }

        private class Dialog
        {
            public string Title { get; set; }
            public string Message { get; set; }
            public List<(string Label, Action Act)> Buttons { get; } = new List<(string Label, Action Act)>();
            public Func<bool> IsOpen { get; set; } = () => true;
            public Action Cancel { get; set; }
            public string Field { get; set; }
            public string Value { get; set; }
            public Action<string> Type { get; set; }

            public static Dialog Alert(AlertArguments args)
            {
                var dialog = new Dialog { Title = args.Title, Message = args.Message, IsOpen = () => !args.Result.Task.IsCompleted, Cancel = () => args.SetResult(false) };
                if (args.Accept != null)
                {
                    dialog.Buttons.Add((args.Accept, () => args.SetResult(true)));
                }
                if (args.Cancel != null)
                {
                    dialog.Buttons.Add((args.Cancel, () => args.SetResult(false)));
                }
                return dialog;
            }

            public static Dialog Sheet(ActionSheetArguments args)
            {
                var dialog = new Dialog { Title = args.Title ?? "choose", IsOpen = () => !args.Result.Task.IsCompleted, Cancel = () => args.SetResult(args.Cancel) };
                foreach (var choice in args.Buttons.Where(b => b != null).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null))
                {
                    dialog.Buttons.Add((choice, () => args.SetResult(choice)));
                }
                return dialog;
            }

            public static Dialog Prompt(PromptArguments args)
            {
                var dialog = new Dialog { Title = args.Title, Message = args.Message, Field = args.Placeholder ?? "answer", Value = args.InitialValue, IsOpen = () => !args.Result.Task.IsCompleted, Cancel = () => args.SetResult(null) };
                dialog.Type = value => dialog.Value = value;
                dialog.Buttons.Add((args.Accept, () => args.SetResult(dialog.Value)));
                dialog.Buttons.Add((args.Cancel, () => args.SetResult(null)));
                return dialog;
            }

            public static Dialog Menu(string title, IEnumerable<(string, Action)> choices)
            {
                var dialog = new Dialog { Title = title ?? "choose" };
                dialog.Buttons.AddRange(choices);
                return dialog;
            }
        }
    }
}
