// Stand-in for the Android device's display and touch input: prints the top page as text and runs typed commands on the app's main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.Device
{
    /// <summary>
    /// The device's screen. It owns the app's main thread (<see cref="Loop"/>), shows the device's lines (toasts, opened links,
    /// calls) and dialogs (accounts, photos, permissions), and after the start and after each command, once the app is idle,
    /// prints the top page. Commands come from <see cref="Execute"/> (tests) or a reader (<see cref="RunConsole"/>).
    /// Only one screen at a time: it sets the process-wide hooks of Xamarin.Forms and the device.
    /// </summary>
    public sealed class Screen : IDisposable
    {
        sealed class CommandError : Exception { public CommandError(string message) : base(message) { } }

        sealed class DeviceDialog
        {
            public string Title;
            public IReadOnlyList<string> Answers;
            public readonly TaskCompletionSource<string> Result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        readonly TextWriter output;
        readonly object gate = new object();
        readonly StringBuilder printed = new StringBuilder();
        readonly List<DeviceDialog> deviceDialogs = new List<DeviceDialog>();
        bool background;

        /// <summary>How long the app must stay quiet to count as idle, and the longest wait for it.</summary>
        public TimeSpan QuietPeriod { get; } = TimeSpan.FromMilliseconds(300);
        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(8);

        public MainLoop Loop { get; } = new MainLoop();
        /// <summary>The activity started with <see cref="Launch"/>: sleep and resume go through its lifecycle.</summary>
        public Android.App.Activity Activity { get; private set; }
        public bool HasQuit { get; private set; }

        public Screen(TextWriter output)
        {
            this.output = output;
            Loop.Crashed += Report;
            PlatformHost.MainThread = Loop;
            DeviceHooks.Show = line => Emit(">> " + line);
            DeviceHooks.Dialog = AskAsync;
        }

        /// <summary>The device is switched off: its hooks are released and the dialogs still open are closed.</summary>
        public void Dispose()
        {
            Loop.Dispose();
            foreach (var dialog in PlatformHost.PendingDialogs) dialog.Answer(null);
            lock (deviceDialogs) deviceDialogs.ForEach(d => d.Result.TrySetResult(null));
            if (PlatformHost.MainThread == Loop) PlatformHost.MainThread = null;
            if (Activity != null) PlatformHost.PropertiesPath = null;
            DeviceHooks.Show = Console.WriteLine;
            DeviceHooks.Dialog = null;
        }

        /// <summary>Runs start on the main thread, waits until the app is idle and prints the screen; returns what was printed.</summary>
        public string Run(Action start)
        {
            Perform(start);
            return Print();
        }

        /// <summary>
        /// The launcher's start: the activity gets the Intent and is created, started and resumed on the main thread. The app's
        /// Application.Properties are kept in the device's data folder (DeviceHooks.DataFolder), like its other storage.
        /// </summary>
        public string Launch(Android.App.Activity activity, Android.Content.Intent intent) => Run(() =>
        {
            PlatformHost.PropertiesPath = Path.Combine(DeviceHooks.DataFolder, "properties.json");
            Activity = activity;
            activity.Intent = intent;
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
        });

        /// <summary>The Intent a launcher gives the app: flavour (Cliente|Manager|Admin), type (Standard|Team) and the Firebase settings.</summary>
        public static Android.Content.Intent LaunchIntent(string version, string type, string firebaseUrl, string storageUrl = null)
        {
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionMain);
            intent.PutExtra("AppVersion", version).PutExtra("AppType", type)
                .PutExtra("FirebaseProjectId", "dortetec").PutExtra("FirebaseAppId", "1:000000000000:android:0000000000000000")
                .PutExtra("FirebaseApiKey", "local-api-key").PutExtra("FirebaseDbUrl", firebaseUrl)
                .PutExtra("FirebaseStorageUrl", storageUrl ?? firebaseUrl);
            return intent;
        }

        /// <summary>Reads commands, one a line ('#' starts a comment), until quit or the end of input; echoes them when asked (piped scripts).</summary>
        public void RunConsole(TextReader input, bool echo)
        {
            string line;
            while (!HasQuit && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (echo) Emit("> " + line);
                Execute(line);
            }
            if (!HasQuit) Execute("quit");
        }

        /// <summary>Runs one command and returns what the screen printed for it (and any device lines shown since the last command).</summary>
        public string Execute(string command)
        {
            var (verb, rest) = Split(command.Trim());
            try
            {
                switch (verb.ToLowerInvariant())
                {
                    case "tap": Perform(() => Tap(Find(rest, "tap", CanTap))); break;
                    case "type":
                        var (field, text) = Split(rest);
                        Perform(() => Type(Find(field, "type into", n => n.Target is InputView), Unquote(text)));
                        break;
                    case "enter": Perform(() => Enter(Find(rest, "enter", n => n.Target is Entry || n.Target is SearchBar))); break;
                    case "pick":
                        var (control, value) = Split(rest);
                        Perform(() => Pick(Find(control, "pick", n => n.Target is Picker || n.Target is DatePicker || n.Target is TimePicker), Unquote(value)));
                        break;
                    case "answer": Perform(() => Answer(Unquote(rest))); break;
                    case "back": Perform(Back); break;
                    case "sleep": Perform(Sleep); break;
                    case "resume": Perform(Resume); break;
                    case "link": Perform(() => { Application.Current.SendOnAppLinkRequestReceived(new Uri(Unquote(rest))); if (background) Resume(); }); break;
                    case "push": Perform(() => Push(rest)); break;
                    case "show": break;
                    case "wait":
                        if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) throw new CommandError("wait SECONDS");
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        break;
                    case "quit":
                        if (!background && Application.Current != null) Perform(Sleep);  // leaving the app puts it to sleep (it saves its state)
                        HasQuit = true;
                        return Take();
                    default: throw new CommandError($"unknown command \"{verb}\" (tap, type, enter, pick, answer, back, sleep, resume, link, push, show, wait, quit)");
                }
            }
            catch (CommandError e)
            {
                Emit("?? " + e.Message);
                return Take();
            }
            return Print();
        }

        /// <summary>The screen as text, read on the main thread.</summary>
        public string Render()
        {
            string text = null;
            if (!Loop.Invoke(() => text = RenderNow(), IdleTimeout)) return "!! the app is not responding\n";
            return text;
        }

        string RenderNow()
        {
            var lines = new List<string>();
            if (background) lines.Add("== (app in background)");
            else lines.AddRange(ScreenView.Read().Lines);
            lines.AddRange(DialogLines());
            return string.Join("\n", lines) + "\n";
        }

        IEnumerable<string> DialogLines()
        {
            DeviceDialog device;
            lock (deviceDialogs) device = deviceDialogs.LastOrDefault();
            if (device != null) { yield return $"!! Dialog \"{device.Title}\" [{string.Join(" | ", device.Answers)}]"; yield break; }
            var dialog = PlatformHost.PendingDialogs.LastOrDefault();
            if (dialog == null) yield break;
            var line = new StringBuilder("!! Alert \"").Append(dialog.Title).Append('"');
            if (!string.IsNullOrEmpty(dialog.Message)) line.Append(" \"").Append(dialog.Message.Replace("\r", "").Replace("\n", "\\n")).Append('"');
            line.Append(" [").Append(string.Join(" | ", dialog.Buttons)).Append(']');
            yield return line.ToString();
        }

        string Print()
        {
            Loop.WaitIdle(QuietPeriod, IdleTimeout);
            Emit(Render().TrimEnd('\n'));
            return Take();
        }

        /// <summary>An exception of the app's: one line on the screen, the whole of it on standard error.</summary>
        void Report(Exception e)
        {
            if (e is AggregateException || e is System.Reflection.TargetInvocationException) e = e.GetBaseException();
            Emit($"!! {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        void Emit(string text)
        {
            lock (gate)
            {
                output.WriteLine(text);
                output.Flush();
                printed.AppendLine(text);
            }
        }

        string Take()
        {
            lock (gate)
            {
                var text = printed.ToString();
                printed.Clear();
                return text;
            }
        }

        /// <summary>Runs an action on the main thread; a command's own error is rethrown, the app's exceptions are shown.</summary>
        void Perform(Action action)
        {
            try
            {
                if (!Loop.Invoke(action, IdleTimeout)) Emit("!! the app is not responding");
            }
            catch (CommandError) { throw; }
            catch (Exception e) { Report(e); }
        }

        // ---- targets ----

        /// <summary>
        /// The element a command means: TARGET is an x:Name, AutomationId or visible text (placeholders too), exact else a unique part,
        /// "TARGET#2" for the second match; only elements the command applies to count.
        /// </summary>
        Node Find(string target, string what, Func<Node, bool> applies)
        {
            target = Unquote(target);
            if (string.IsNullOrEmpty(target)) throw new CommandError($"{what} what?");
            int index = 0;
            var numbered = Regex.Match(target, @"^(.+)#(\d+)$");
            if (numbered.Success) { target = numbered.Groups[1].Value; index = int.Parse(numbered.Groups[2].Value) - 1; }
            if (target.Length > 1 && target.StartsWith("#")) target = target.Substring(1);
            if (background) throw new CommandError("the app is in background (resume)");
            var nodes = ScreenView.Read().Nodes.Where(applies).ToList();
            var found = nodes.Where(n => n.Matches(target, true)).ToList();
            if (found.Count == 0)
            {
                found = nodes.Where(n => n.Matches(target, false)).ToList();
                if (found.Count > 1 && !numbered.Success)
                    throw new CommandError($"\"{target}\" is ambiguous: {string.Join(", ", found.Select(n => n.Line().Trim()))}");
            }
            if (index >= found.Count) throw new CommandError(found.Count == 0 ? $"nothing to {what} called \"{target}\"" : $"only {found.Count} match \"{target}\"");
            return found[index];
        }

        static bool CanTap(Node n) => n.Tabs != null || n.Item != null || n.Target is Button
            || n.Target is CheckBox || Tappable(n.Target as Element) != null || SpanTaps(n.Target) != null;

        /// <summary>The element itself or its nearest ancestor with a tap gesture (a touch lands on what is under the finger).</summary>
        static Element Tappable(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return e;
            return null;
        }

        static Span SpanTaps(object target) =>
            (target as Label)?.FormattedText?.Spans.FirstOrDefault(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        void Tap(Node node)
        {
            switch (node.Target)
            {
                case Page tab when node.Tabs != null: node.Tabs.CurrentPage = tab; return;
                case global::Android.Gms.Maps.Model.Marker marker: ((global::Android.Gms.Maps.GoogleMap)node.Item).TapMarker(marker); return;
                case Button button: button.SendClicked(); return;
                case CheckBox check: check.IsChecked = !check.IsChecked; return;
            }
            var tappable = Tappable(node.Target as Element);
            if (tappable != null && (node.ItemsView == null || IsInside(tappable, node.ItemsView))) { PlatformHost.Tap(tappable); return; }
            if (SpanTaps(node.Target) is Span span) { PlatformHost.Tap(span); return; }
            switch (node.ItemsView)
            {
                case ListView list: list.SendItemTapped(node.Item); return;
                case ItemsView items: items.SendItemTapped(node.Item); return;
            }
            throw new CommandError($"{node.Line().Trim()} does not react to a tap");
        }

        static bool IsInside(Element element, Element ancestor)
        {
            for (var e = element.Parent; e != null; e = e.Parent) if (e == ancestor) return true;
            return false;
        }

        static void Type(Node node, string text)
        {
            var input = (InputView)node.Target;
            input.Text = text;
        }

        static void Enter(Node node)
        {
            switch (node.Target)
            {
                case Entry entry: entry.SendCompleted(); break;
                case SearchBar search: search.OnSearchButtonPressed(); break;
            }
        }

        static void Pick(Node node, string value)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (node.Target)
            {
                case Picker picker:
                    var items = picker.Items.ToList();
                    int index = items.FindIndex(i => i == value);
                    if (index < 0) index = items.FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                    {
                        var parts = items.Select((i, n) => (i, n)).Where(p => p.i.Contains(value, StringComparison.OrdinalIgnoreCase)).ToList();
                        if (parts.Count == 1) index = parts[0].n;
                        else if (int.TryParse(value, out var n) && n >= 0 && n < items.Count) index = n;
                        else throw new CommandError($"\"{value}\" is not one of: {string.Join(" | ", items)}");
                    }
                    picker.SelectedIndex = index;
                    break;
                case DatePicker date:
                    if (!DateTime.TryParseExact(value, "yyyy-MM-dd", inv, DateTimeStyles.None, out var day)) throw new CommandError("a date is yyyy-MM-dd");
                    date.Date = day;
                    break;
                case TimePicker time:
                    if (!TimeSpan.TryParseExact(value, @"h\:mm", inv, out var t)) throw new CommandError("a time is HH:mm");
                    time.Time = t;
                    break;
            }
        }

        // ---- dialogs ----

        /// <summary>DeviceHooks.Dialog: a system dialog (accounts, photos, permissions) stays on top of the app until answered.</summary>
        Task<string> AskAsync(string title, IReadOnlyList<string> answers)
        {
            var dialog = new DeviceDialog { Title = title, Answers = answers };
            lock (deviceDialogs) deviceDialogs.Add(dialog);
            return dialog.Result.Task;
        }

        /// <summary>Answers the dialog on top: a device dialog, else the app's last alert.</summary>
        void Answer(string text)
        {
            DeviceDialog device;
            lock (deviceDialogs) device = deviceDialogs.LastOrDefault();
            if (device != null)
            {
                Loop.Answered();
                lock (deviceDialogs) deviceDialogs.Remove(device);
                device.Result.SetResult(device.Answers.FirstOrDefault(a => string.Equals(a, text, StringComparison.OrdinalIgnoreCase)) ?? text);
                return;
            }
            var dialog = PlatformHost.PendingDialogs.LastOrDefault() ?? throw new CommandError("no dialog to answer");
            var button = dialog.Buttons.FirstOrDefault(b => b == text) ?? dialog.Buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            if (button == null)
            {
                var parts = dialog.Buttons.Where(b => b != null && text.Length > 0 && b.Contains(text, StringComparison.OrdinalIgnoreCase)).ToList();
                button = parts.Count == 1 ? parts[0] : throw new CommandError($"\"{text}\" is not one of: {string.Join(" | ", dialog.Buttons)}");
            }
            dialog.Answer(button);
        }

        // ---- device ----

        /// <summary>The back button: closes the dialog on top, else the app handles it or pops a page; with nothing to pop the app goes to background.</summary>
        void Back()
        {
            if (background) throw new CommandError("the app is in background (resume)");
            DeviceDialog device;
            lock (deviceDialogs) device = deviceDialogs.LastOrDefault();
            if (device != null)
            {
                lock (deviceDialogs) deviceDialogs.Remove(device);
                device.Result.SetResult(null);
                return;
            }
            var dialog = PlatformHost.PendingDialogs.LastOrDefault();
            if (dialog != null) { dialog.Answer(null); return; }
            if (!PlatformHost.SendBackButtonPressed()) Sleep();
        }

        void Sleep()
        {
            background = true;
            if (Activity != null) { Activity.PerformPause(); Activity.PerformStop(); }
            else Application.Current?.SendSleep();
        }

        void Resume()
        {
            background = false;
            if (Activity != null) { Activity.PerformStart(); Activity.PerformResume(); }
            else Application.Current?.SendResume();
        }

        /// <summary>The user opens a notification with that data (KEY=VALUE ...); from the background it brings the app back.</summary>
        void Push(string pairs)
        {
            var data = new Dictionary<string, object>();
            foreach (var pair in Tokens(pairs))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0) throw new CommandError("push KEY=VALUE ...");
                data[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            CrossFirebasePushNotification.Current.RaiseNotificationOpened(data);
            if (background) Resume();
        }

        // ---- parsing ----

        /// <summary>The first word (or "quoted words") and the rest of the line.</summary>
        static (string Head, string Tail) Split(string line)
        {
            line = line.TrimStart();
            if (line.StartsWith("\""))
            {
                int close = line.IndexOf('"', 1);
                if (close > 0) return (line.Substring(1, close - 1), line.Substring(close + 1).Trim());
            }
            int space = line.IndexOf(' ');
            return space < 0 ? (line, "") : (line.Substring(0, space), line.Substring(space + 1).Trim());
        }

        static IEnumerable<string> Tokens(string line)
        {
            for (var (first, rest) = Split(line); first.Length > 0; (first, rest) = Split(rest)) yield return first;
        }

        static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }
    }
}
