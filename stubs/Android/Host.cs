// Stand-in for the Android runtime's part in running an app, and for the device's screen and
// touch: the launcher finds the [Activity(MainLauncher = true)] activity, starts it and runs the
// main-thread queue; the screen is the page on top as numbered text lines, touch is commands read
// from standard input. AndroidHost is also the tests' handle on the same.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Threading;
using Android.App;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.Runtime
{
    public static class AndroidHost
    {
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<Alert> alerts = new List<Alert>();
        static MainQueue queue = new MainQueue();
        static Thread mainThread;
        static bool resolving;
        static string lastScreen;
        static bool ended;
        static Action idled;
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();

        /// <summary>Every line printed: screens, toasts, sounds.</summary>
        public static List<string> Output { get; } = new List<string>();

        internal static Activity TopActivity => activities.LastOrDefault();
        internal static bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        // Nothing to run, and no async work in flight unless it waits on the user (an alert is up)
        // or nothing has run for 3 seconds.
        static bool Idle => ended || queue.Operations <= 0 || alerts.Count > 0 || queue.QuietFor > TimeSpan.FromSeconds(3);

        /// <summary>Boots the device (settings read now), starts the app's launcher activity on a
        /// fresh main-thread queue and runs until idle.</summary>
        public static void Start()
        {
            ended = false;
            lastScreen = null;
            queue = new MainQueue();
            activities.Clear();
            alerts.Clear();
            Receivers.Clear();
            (PopupNavigation.PopupStack as IList)?.Clear();
            var subscriptions = typeof(MessagingCenter).GetField("_subscriptions", BindingFlags.NonPublic | BindingFlags.Instance);
            (subscriptions?.GetValue(MessagingCenter.Instance) as IDictionary)?.Clear();
            Xamarin.Forms.Application.Current = null;
            DeviceState.Load();
            Android.App.Application.Context = new Context();
            StartActivity(AppAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in the dlls of " + AppContext.BaseDirectory));
            RunUntilIdle();
        }

        public static void RunUntilIdle() => RunUntil(() => true, TimeSpan.FromMinutes(2));

        /// <summary>Runs the queue and its timers until idle with the condition true; false on timeout.</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            DateTime deadline = DateTime.UtcNow + timeout;
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(queue);
            try
            {
                while (true)
                {
                    if (queue.RunOne())
                    {
                        continue;
                    }
                    if (Idle)
                    {
                        PrintScreen();
                        idled?.Invoke();
                        if (condition())
                        {
                            return true;
                        }
                    }
                    if (DateTime.UtcNow >= deadline)
                    {
                        return false;
                    }
                    queue.Wait(20);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs a launcher command, then runs until idle.</summary>
        public static void Do(string command)
        {
            Post(() => Execute(command));
            RunUntilIdle();
        }

        /// <summary>The screen as the launcher prints it: a header, then numbered lines.</summary>
        public static string[] Screen()
        {
            List<Line> lines = Lines(out string title);
            return new[] { "== " + title + " ==" }.Concat(lines.Select((l, i) => (i + 1) + ". " + l.Text)).ToArray();
        }

        // The launcher: each line read from standard input runs once the app is idle.
        static void Main()
        {
            Start();
            var ready = new AutoResetEvent(true);
            bool wanted = false;
            idled = () =>
            {
                if (wanted)
                {
                    wanted = false;
                    ready.Set();
                }
            };
            var reader = new Thread(() =>
            {
                for (string line; ready.WaitOne() && (line = Console.ReadLine()) != null; )
                {
                    Post(() =>
                    {
                        wanted = true;
                        Execute(line);
                    });
                }
                Post(End);
            });
            reader.IsBackground = true;
            reader.Start();
            RunUntil(() => ended, TimeSpan.FromDays(365));
        }

        internal static void Print(string line)
        {
            lock (Output)
            {
                Output.Add(line);
                Console.WriteLine(line);
            }
        }

        static void PrintScreen()
        {
            string[] screen = Screen();
            if (string.Join("\n", screen) != lastScreen)
            {
                lastScreen = string.Join("\n", screen);
                Array.ForEach(screen, Print);
            }
        }

        internal static void Post(Action action) => queue.Enqueue(action);

        internal static void StartTimer(TimeSpan interval, Func<bool> callback) => queue.AddTimer(interval, callback);

        internal static void End()
        {
            ended = true;
            Post(() => { });
        }

        internal static void ShowDialog(string title, string message, IEnumerable<(string, Action)> buttons, Action cancel) =>
            alerts.Add(new Alert { Title = title, Message = message, Buttons = buttons.ToList(), Cancel = cancel });

        // Delivered on the main thread to the receivers registered for its action then.
        internal static void Broadcast(Intent intent) => Post(() => Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList()
            .ForEach(r => r.Receiver.OnReceive(Android.App.Application.Context, intent)));

        internal static void StartActivity(Type type) => Post(() =>
        {
            Activity previous = TopActivity;
            var activity = (Activity)Activator.CreateInstance(type);
            activities.Add(activity);
            activity.Create();
            if (previous?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                Finish(previous);
            }
        });

        static void Finish(Activity activity)
        {
            activities.Remove(activity);
            activity?.Destroy();
            ended = ended || activities.Count == 0;
        }

        // The assemblies in the app's folder that use this one; the first one found also resolves
        // the app's dependencies (managed and native) through its deps.json.
        internal static IEnumerable<Assembly> AppAssemblies()
        {
            foreach (string path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Where(UsesAndroid))
            {
                if (!resolving)
                {
                    var resolver = new AssemblyDependencyResolver(path);
                    AssemblyLoadContext.Default.Resolving += (context, name) =>
                        resolver.ResolveAssemblyToPath(name) is string file ? context.LoadFromAssemblyPath(file) : null;
                    AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
                        resolver.ResolveUnmanagedDllToPath(name) is string file ? NativeLibrary.Load(file) : IntPtr.Zero;
                    resolving = true;
                }
                yield return Assembly.Load(AssemblyName.GetAssemblyName(path));
            }
        }

        static bool UsesAndroid(string path)
        {
            using (var pe = new PEReader(File.OpenRead(path)))
            {
                MetadataReader metadata = pe.HasMetadata ? pe.GetMetadataReader() : null;
                return metadata?.AssemblyReferences.Any(r => metadata.GetString(metadata.GetAssemblyReference(r).Name) == "Mono.Android") == true;
            }
        }

        // An alert, else the top popup, else the top modal page, else the main page; a navigation
        // page shows its current page.
        static List<Line> Lines(out string title)
        {
            var lines = new List<Line>();
            Xamarin.Forms.Application app = Xamarin.Forms.Application.Current;
            Page page = PopupNavigation.PopupStack.LastOrDefault() ?? app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page is NavigationPage navigation)
            {
                page = navigation.CurrentPage;
            }
            Alert alert = ended ? null : alerts.LastOrDefault();
            title = ended ? "(ended)" : alert != null ? "[alert] " + alert.Title : page == null ? "(no page)" : string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title;
            if (alert != null)
            {
                lines.AddRange(new[] { alert.Message }.Where(m => m != null).Select(m => new Line { Text = m }));
                lines.AddRange(alert.Buttons.Select(b => new Line { Text = "[button] " + b.Item1, Tap = () =>
                {
                    alerts.Remove(alert);
                    b.Item2();
                } }));
            }
            else if (!ended && page != null)
            {
                Walk(page, lines, null);
            }
            return lines;
        }

        static void Walk(Element element, List<Line> lines, Line row)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            Line line = Describe(element, row);
            if (line != null)
            {
                line.Text = (row == null ? "" : "  ") + line.Text;
                line.Enabled = ((VisualElement)element).IsEnabled;
                lines.Add(line);
            }
            if (!(element is ListView list))
            {
                foreach (Element child in ((IElementController)element).LogicalChildren)
                {
                    Walk(child, lines, row);
                }
                return;
            }
            if (list.HeaderElement != null)
            {
                Walk(list.HeaderElement, lines, row);
            }
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                int index = i;
                Cell cell = cells[i];
                var rowLine = new Line { Text = "[row]" + (cell is TextCell text ? " " + text.Text : ""), Tap = () => list.NotifyRowTapped(index, cell) };
                lines.Add(rowLine);
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    Walk(viewCell.View, lines, rowLine);
                }
            }
        }

        // A line per control, with what a tap (on a plain label: on its row) and typed text do.
        static Line Describe(Element element, Line row)
        {
            var view = element as View;
            var gestures = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            Action tapped = gestures?.Count > 0 ? () => gestures.ForEach(g => g.SendTapped(view)) : row?.Tap;
            string state = element is VisualElement visual && !visual.IsEnabled ? ", disabled] " : "] ";
            switch (element)
            {
                case Label label:
                    return new Line { Text = (gestures.Count > 0 ? "[link] " : "") + (label.FormattedText?.ToString() ?? label.Text), Tap = tapped };
                case Entry entry:
                    string shown = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    return new Line { Text = "[entry" + state + (string.IsNullOrEmpty(shown) ? "(" + entry.Placeholder + ")" : shown), Tap = tapped, Input = text =>
                    {
                        entry.Text = text;
                        entry.SendCompleted();
                    } };
                case Button button:
                    return new Line { Text = "[button" + state + button.Text, Tap = button.SendClicked };
                case Picker picker:
                    string chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)";
                    string items = " {" + string.Join(" | ", picker.Items.Select((t, i) => i + " " + t)) + "}";
                    return new Line { Text = "[picker" + state + picker.Title + ": " + chosen + items, Tap = tapped, Input = text => picker.SelectedIndex = int.Parse(text) };
                case Switch toggle:
                    return new Line { Text = "[switch" + state + (toggle.IsToggled ? "on" : "off"), Tap = () => toggle.IsToggled = !toggle.IsToggled };
                case CheckBox check:
                    return new Line { Text = "[checkbox" + state + (check.IsChecked ? "on" : "off"), Tap = () => check.IsChecked = !check.IsChecked };
                case Stepper stepper:
                    return new Line { Text = "[stepper" + state + Number(stepper.Value), Tap = tapped, Input = text => stepper.Value = double.Parse(text, CultureInfo.InvariantCulture) };
                case Slider slider:
                    return new Line { Text = "[slider" + state + Number(slider.Value), Tap = tapped, Input = text => slider.Value = double.Parse(text, CultureInfo.InvariantCulture) };
                default:
                    string image = (element as Image)?.Source is FileImageSource file ? "[image] " + file.File : "[tap]";
                    return gestures?.Count > 0 ? new Line { Text = image, Tap = tapped } : null;
            }
        }

        static string Number(double value) => value.ToString(CultureInfo.InvariantCulture);

        static void Execute(string command)
        {
            string[] words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.FirstOrDefault();
            string key = verb == "tap" ? string.Join(" ", words.Skip(1)) : words.ElementAtOrDefault(1);
            string rest = words.ElementAtOrDefault(2);
            bool pointed = (verb == "tap" || verb == "type" || verb == "pick") && !string.IsNullOrEmpty(key);
            Line line = pointed ? Find(key) : null;
            if (pointed && line == null)
            {
                return;
            }
            switch (verb)
            {
                case null:
                    break;
                case "tap" when pointed:
                case "type" when pointed:
                case "pick" when pointed:
                    Action act = verb == "tap" ? line.Tap : line.Input == null ? null : () => line.Input(rest ?? "");
                    if (act == null || !line.Enabled)
                    {
                        Print("? cannot " + verb + (line.Enabled ? ": " : " (disabled): ") + line.Text.Trim());
                    }
                    act?.Invoke();
                    break;
                case "scan" when key != null:
                    DeviceState.Scan(key, rest);
                    break;
                case "back":
                    Back();
                    break;
                case "sleep":
                    Xamarin.Forms.Application.Current?.SendSleep();
                    break;
                case "resume":
                    Xamarin.Forms.Application.Current?.SendResume();
                    break;
                case "quit":
                    End();
                    break;
                default:
                    Print("? commands: tap N|TEXT, type N TEXT, pick N INDEX, scan CODE [TYPE], back, sleep, resume, quit");
                    break;
            }
        }

        // Line N, or the first line that contains the text.
        static Line Find(string key)
        {
            List<Line> lines = Lines(out _);
            Line line = int.TryParse(key, out int number) ? lines.ElementAtOrDefault(number - 1) : lines.FirstOrDefault(l => l.Text.Contains(key, StringComparison.OrdinalIgnoreCase));
            if (line == null)
            {
                Print("? no line " + key);
            }
            return line;
        }

        // As Android's back key: an alert is cancelled, a popup or the top page may handle it, else
        // the top popup, modal or navigation page is popped; with nothing to pop the activity ends.
        static void Back()
        {
            Xamarin.Forms.Application app = Xamarin.Forms.Application.Current;
            Page top = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            Alert alert = alerts.LastOrDefault();
            var popup = PopupNavigation.PopupStack.LastOrDefault();
            if (alert != null)
            {
                alerts.Remove(alert);
                alert.Cancel?.Invoke();
            }
            else if (popup != null)
            {
                if (!popup.SendBackButtonPressed() && PopupNavigation.PopupStack.LastOrDefault() == popup)
                {
                    PopupNavigation.PopAsync();
                }
            }
            else if (top?.SendBackButtonPressed() == true)
            {
                return;
            }
            else if (top != app?.MainPage)
            {
                // Unless the page closed itself.
                if (app.NavigationProxy.ModalStack.LastOrDefault() == top)
                {
                    app.NavigationProxy.PopModalAsync();
                }
            }
            else if (top is NavigationPage navigation && navigation.StackDepth > 1)
            {
                navigation.PopAsync();
            }
            else
            {
                Finish(TopActivity);
            }
        }
    }

    sealed class Line
    {
        internal string Text;
        internal bool Enabled = true;
        internal Action Tap;
        internal Action<string> Input;
    }

    sealed class Alert
    {
        internal string Title;
        internal string Message;
        internal List<(string, Action)> Buttons;
        internal Action Cancel;
    }

    // The main thread's looper with its timers, and the main thread's SynchronizationContext,
    // counting the async operations in flight.
    sealed class MainQueue : SynchronizationContext
    {
        readonly Queue<Action> actions = new Queue<Action>();
        readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        DateTime lastAction = DateTime.UtcNow;
        int operations;

        internal int Operations => operations;
        internal TimeSpan QuietFor => DateTime.UtcNow - lastAction;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        internal void Enqueue(Action action)
        {
            lock (actions)
            {
                actions.Enqueue(action);
                Monitor.PulseAll(actions);
            }
        }

        internal void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (actions)
            {
                timers.Add((DateTime.UtcNow + interval, interval, callback));
            }
        }

        // Runs the next action, else a timer that is due (again later if it returns true).
        internal bool RunOne()
        {
            Action action = null;
            lock (actions)
            {
                int due = timers.FindIndex(t => t.Due <= DateTime.UtcNow);
                // Queued actions always run before any due timer here, whereas Android's looper
                // delivers posted and delayed messages in the order they fall due.
                if (actions.Count > 0)
                {
                    action = actions.Dequeue();
                    lastAction = DateTime.UtcNow;
                }
                else if (due >= 0)
                {
                    var timer = timers[due];
                    timers.RemoveAt(due);
                    action = () =>
                    {
                        if (timer.Callback())
                        {
                            AddTimer(timer.Interval, timer.Callback);
                        }
                    };
                }
            }
            try
            {
                // An exception is printed and the queue keeps running, whereas on Android an
                // uncaught exception on the main thread ends the app.
                action?.Invoke();
            }
            catch (Exception e)
            {
                AndroidHost.Print("[error] " + e.GetType().Name + ": " + e.Message);
                Console.Error.WriteLine(e);
            }
            return action != null;
        }

        internal void Wait(int milliseconds)
        {
            lock (actions)
            {
                DateTime next = timers.Select(t => t.Due).DefaultIfEmpty(DateTime.MaxValue).Min();
                if (actions.Count == 0)
                {
                    Monitor.Wait(actions, (int)Math.Max(0, Math.Min(milliseconds, (next - DateTime.UtcNow).TotalMilliseconds)) + 1);
                }
            }
        }
    }
}
