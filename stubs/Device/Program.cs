// Stands in for the phone: does what MainActivity.OnCreate and OnStart do (the Xamarin.Forms
// platform, the log file, the app and its start), then for the screen and touch. After each
// command the current page is written (again whenever it changes); commands come one a line
// from standard input: tap <text> (<text>#n: the n-th with that text), type <placeholder or name> <text>, back, menu, refresh,
// push <title> | <body>, quit. Alerts, confirms and action sheets take the next line as answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelleVex.SA;
using BelleVex.SA.Services.Logging;
using BelleVex.SA.Services.Notification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelleVex.Device
{
    public static class Program
    {
        private static readonly UiLoop Loop = new UiLoop();
        private static readonly SemaphoreSlim Ready = new SemaphoreSlim(0);
        private static readonly Queue<Action<string>> Prompts = new Queue<Action<string>>();
        private static string _printed;
        private static bool _waiting = true;
        private static DateTime _busySince = DateTime.MaxValue;

        public static void Main(string[] args)
        {
            Start();
            new Thread(ReadCommands) { IsBackground = true }.Start();
            Loop.Run(OnIdle, TimeSpan.FromMilliseconds(400));
        }

        /// <summary>
        /// What the phone does before the first command: the platform, then MainActivity's start.
        /// </summary>
        public static void Start()
        {
            Xamarin.Forms.Device.PlatformServices = new PlatformServices(Loop);
            Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
            Xamarin.Forms.Device.Info = new PhoneInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            // Xamarin.Forms' warnings (such as a binding to a property its source lacks), one line each.
            Log.Listeners.Add(new DelegateLogListener((category, message) => Console.Error.WriteLine($"[{category}] {message}")));
            // An alert gets the accept result only when the line equals the accept button's text
            // or is y, yes or ok. Any other line counts as cancel, and so does any line for an
            // alert with no accept button. On a phone, only pressing a button answers an alert.
            MessagingCenter.Subscribe<Page, AlertArguments>(Loop, Page.AlertSignalName, (page, alert) => Ask(
                $"[alert] {alert.Title}: {alert.Message} [{string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(x => x != null))}]",
                answer => alert.SetResult(alert.Accept != null && (string.Equals(answer, alert.Accept, StringComparison.OrdinalIgnoreCase) || new[] { "y", "yes", "ok" }.Contains(answer.ToLowerInvariant())))));
            // The typed line comes back as the chosen button even when no button has that text,
            // whereas a phone's action sheet only returns one of its buttons.
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Loop, Page.ActionSheetSignalName, (page, sheet) => Ask(
                $"[choose] {sheet.Title}: {string.Join(" / ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(x => x != null))}",
                answer => sheet.SetResult(answer)));

            new LocalLogService().Initialize(typeof(Program).Assembly);
            Loop.Invoke(() =>
            {
                var app = new App();
                app.SendStart();
            });
        }

        private static void Ask(string question, Action<string> answer)
        {
            Console.WriteLine(question);
            Prompts.Enqueue(answer);
        }

        private static void ReadCommands()
        {
            while (true)
            {
                Ready.Wait();
                string line = Console.ReadLine();
                if (line == null)
                {
                    Loop.Invoke(Loop.Quit);
                    return;
                }
                Loop.Invoke(() => Handle(line.Trim()));
            }
        }

        private static void OnIdle()
        {
            Screen.Show();
            string page = Screen.Render();
            if (PlatformServices.TimersDueSoon > 0)
            {
                return;
            }
            if (page.Contains("[busy]") && DateTime.Now - _busySince < TimeSpan.FromSeconds(30))
            {
                _busySince = _busySince == DateTime.MaxValue ? DateTime.Now : _busySince;
                return;
            }
            _busySince = DateTime.MaxValue;
            if (page != _printed)
            {
                // The next command waits until the page has stayed the same for a while.
                Console.Write(page);
                _printed = page;
                return;
            }
            if (_waiting)
            {
                _waiting = false;
                Ready.Release();
            }
        }

        public static void Handle(string line)
        {
            _waiting = true;
            Console.WriteLine("> " + line);
            _printed = null;
            if (Prompts.Count > 0)
            {
                Prompts.Dequeue()(line);
                return;
            }
            string word = line.Split(' ')[0].ToLowerInvariant();
            string rest = line.Length > word.Length ? line.Substring(word.Length).Trim() : string.Empty;
            switch (word)
            {
                case "tap":
                    Tap(rest);
                    break;
                case "type":
                    Type(rest);
                    break;
                case "back":
                    // The result of SendBackButtonPressed is dropped, so a back press that no page
                    // handles leaves the app on screen, whereas on a phone the activity then
                    // leaves the app.
                    Application.Current.MainPage.SendBackButtonPressed();
                    break;
                case "menu":
                    Tap("BurgerButtonIcon");
                    break;
                case "refresh":
                    // The list the visible rows belong to, else a visible list that shows no rows.
                    ListView Empty(Element e) => e is ListView l ? (l.IsVisible && l.IsPullToRefreshEnabled ? l : null)
                        : e is VisualElement v && !v.IsVisible ? null : ((IElementController)e).LogicalChildren.Select(Empty).FirstOrDefault(x => x != null);
                    var list = Screen.Items(Screen.CurrentPage).Select(x => x.List).OfType<ListView>().FirstOrDefault(x => x.IsPullToRefreshEnabled) ?? Empty(Screen.CurrentPage);
                    if (list == null)
                        Console.WriteLine("[device] nothing to refresh");
                    else
                        ((IListViewController)list).SendRefreshing();
                    break;
                case "push":
                    // As MainActivity.ManagePush: the in-app message a second after the intent.
                    var parts = rest.Split('|');
                    string title = parts[0].Trim(), body = parts.Length > 1 ? parts[1].Trim() : string.Empty;
                    if (!string.IsNullOrEmpty(body))
                    {
                        Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                        {
                            DependencyService.Get<INotificationService>().ShowPush(body, title);
                            return false;
                        });
                    }
                    break;
                case "quit":
                    Loop.Quit();
                    break;
                default:
                    Console.WriteLine("[device] commands: tap <text>, type <placeholder or name> <text>, back, menu, refresh, push <title> | <body>, quit");
                    break;
            }
        }

        private static void Tap(string text)
        {
            var item = Screen.Find(text, x => true);
            if (item != null && !item.Enabled)
            {
                Console.WriteLine($"[device] {text} is disabled");
                return;
            }
            switch (item?.Element)
            {
                case null:
                    Console.WriteLine($"[device] nothing to tap: {text}");
                    return;
                case Button button:
                    // Only Clicked is raised here; a touch on a phone also raises Pressed and
                    // Released.
                    if (button.IsEnabled)
                        ((IButtonController)button).SendClicked();
                    return;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case Picker picker:
                    // Each choice is the item's ToString whether or not ItemDisplayBinding is set,
                    // whereas the Xamarin.Forms picker lists the text that binding gives.
                    var choices = picker.Items.Count > 0 ? picker.Items.ToList() : picker.ItemsSource?.Cast<object>().Select(x => picker.ItemDisplayBinding == null ? x?.ToString() : x?.ToString()).ToList() ?? new List<string>();
                    Ask($"[choose] {picker.Title}: {string.Join(" / ", choices)}", answer =>
                    {
                        int index = choices.FindIndex(x => string.Equals(x, answer, StringComparison.OrdinalIgnoreCase));
                        if (index >= 0)
                            picker.SelectedIndex = index;
                    });
                    return;
            }
            for (Element element = item.Element; element != null && element != item.List; element = element.Parent)
            {
                var gesture = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (gesture != null)
                {
                    gesture.SendTapped((View)element);
                    return;
                }
            }
            if (item.List != null)
            {
                var rows = ((ITemplatedItemsView<Cell>)item.List).TemplatedItems;
                ((IListViewController)item.List).NotifyRowTapped(rows.IndexOf(item.Cell), item.Cell);
                return;
            }
            Console.WriteLine($"[device] {text} does not react to a tap");
        }

        /// <summary>
        /// The field is named by its placeholder, its name, or the label just before it, and a
        /// field without a placeholder by its kind (entry, editor); the rest of the line is typed
        /// into it (a picker takes the item of that text, a time or date picker that time or date).
        /// </summary>
        private static void Type(string rest)
        {
            var items = Screen.Reachable(Screen.CurrentPage);
            var words = rest.Split(' ');
            for (int count = words.Length; count > 0; count--)
            {
                string target = string.Join(" ", words.Take(count));
                string text = string.Join(" ", words.Skip(count));
                for (int i = 0; i < items.Count; i++)
                {
                    var element = items[i].Element;
                    string placeholder = (element as InputView)?.Placeholder ?? (element as SearchBar)?.Placeholder;
                    bool named = string.Equals(placeholder, target, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(element.AutomationId, target, StringComparison.OrdinalIgnoreCase)
                        || (Screen.CurrentPage.FindByName(target) == element)
                        || (i > 0 && string.Equals(items[i - 1].Text, target, StringComparison.OrdinalIgnoreCase))
                        || (string.IsNullOrEmpty(placeholder) && (items[i].Text.StartsWith("[" + target.ToLowerInvariant() + " ") || items[i].Text.StartsWith("[" + target.ToLowerInvariant() + "]")));
                    if (named && !items[i].Enabled && (element is InputView || element is Picker || element is SearchBar))
                    {
                        Console.WriteLine($"[device] {target} is disabled");
                        return;
                    }
                    if (named && element is InputView input)
                    {
                        input.Text = text;
                        return;
                    }
                    if (named && element is SearchBar search)
                    {
                        search.Text = text;
                        return;
                    }
                    if (named && element is Picker picker)
                    {
                        var choices = picker.Items.Count > 0 ? picker.Items.ToList() : picker.ItemsSource?.Cast<object>().Select(x => x?.ToString()).ToList() ?? new List<string>();
                        int index = choices.FindIndex(x => string.Equals(x, text, StringComparison.OrdinalIgnoreCase));
                        if (index >= 0)
                        {
                            picker.SelectedIndex = index;
                            return;
                        }
                    }
                    if (named && element is TimePicker timePicker && TimeSpan.TryParse(text, out TimeSpan time))
                    {
                        timePicker.Time = time;
                        return;
                    }
                    if (named && element is DatePicker datePicker && DateTime.TryParse(text, out DateTime date))
                    {
                        datePicker.Date = date;
                        return;
                    }
                    if (named && element is Telerik.XamarinForms.Input.RadShapeRating rating && double.TryParse(text, out double stars))
                    {
                        rating.Value = stars;
                        return;
                    }
                    if (named && element is Telerik.XamarinForms.Input.RadDatePicker radDatePicker && DateTime.TryParse(text, out DateTime day))
                    {
                        radDatePicker.Date = day;
                        return;
                    }
                }
            }
            Console.WriteLine($"[device] no field for: {rest}");
        }
    }
}
