// The stand-in device's screen (no Android type): the UI thread (device loop) on which the app's
// lifecycle and view events run and to which other threads queue their work, the activity stack,
// dialogs, HUD, toasts and the camera's scanner screen; the device user's actions and the screen as
// text. Start launches the app's MainLauncher activity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Host
{
    public static partial class Device
    {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static Thread loop;
        static bool running;
        static Exception crash;
        static Action<string> scanned;
        static Action scanCancelled;
        static View scanner;
        static bool scanning;

        internal static Resources Resources { get; private set; }

        internal static AssetManager Assets { get; private set; }

        internal static PackageManager PackageManager { get; private set; }

        /// <summary>The view classes that layouts may name: Android's and the app's.</summary>
        internal static List<Type> ViewTypes { get; private set; }

        internal static List<Activity> Activities { get; } = new List<Activity>();

        internal static List<Dialog> Dialogs { get; } = new List<Dialog>();

        internal static List<string> Toasts { get; } = new List<string>();

        internal static View Focus { get; set; }

        /// <summary>The HUD's message while it is up (set on the UI thread).</summary>
        public static string Hud { get; set; }

        static Activity Top => Activities.LastOrDefault();

        /// <summary>Installs the app of this assembly (its resources beside it) and launches its MainLauncher activity.</summary>
        public static void Start(Assembly app)
        {
            lock (gate)
                if (loop == null)
                {
                    loop = new Thread(Loop) { IsBackground = true, Name = "main" };
                    loop.Start();
                }
            Run(() =>
            {
                Close();
                string folder = Path.GetDirectoryName(app.Location);
                Resources = new Resources(app, folder);
                Assets = new AssetManager(Path.Combine(folder, "Assets"));
                PackageManager = new PackageManager(Path.Combine(folder, "Properties", "AndroidManifest.xml"));
                ViewTypes = typeof(View).Assembly.GetTypes().Concat(app.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                Type main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                StartActivity(new Intent(Application.Context, main), null, null, -1);
            });
        }

        /// <summary>The user leaves the app: the top activity pauses and stops.</summary>
        public static void Stop()
        {
            Run(() =>
            {
                Top?.PerformPause();
                Top?.PerformStop();
            });
        }

        /// <summary>Runs the action on the UI thread: now when on it, else queued.</summary>
        public static void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == loop)
                action();
            else
                Post(action);
        }

        internal static void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0)
                    {
                        running = false;
                        Monitor.PulseAll(gate);
                        Monitor.Wait(gate);
                    }
                    action = queue.Dequeue();
                    running = true;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The app dies, as on Android.
                    lock (gate)
                    {
                        crash = e;
                        queue.Clear();
                    }
                    Close();
                }
            }
        }

        static void Close()
        {
            Activities.Clear();
            Dialogs.Clear();
            Toasts.Clear();
            Hud = null;
            scanning = false;
            Focus = null;
        }

        /// <summary>Runs the action on the UI thread and waits until the UI thread has nothing left to do.</summary>
        static void Run(Action action)
        {
            string misuse = null;
            Post(() =>
            {
                try
                {
                    action();
                }
                catch (UsageException e)
                {
                    misuse = e.Message;
                }
                catch (TouchCancelled)
                {
                }
            });
            Idle();
            if (misuse != null)
                throw new ArgumentException(misuse);
        }

        static void Idle()
        {
            Exception e;
            lock (gate)
            {
                while (queue.Count > 0 || running)
                    Monitor.Wait(gate);
                e = crash;
                crash = null;
            }
            if (e != null)
                throw new InvalidOperationException("The app stopped: " + e.Message, e);
        }

        internal static void StartActivity(Intent intent, Activity caller, Android.App.Fragment fragment, int requestCode)
        {
            Post(() =>
            {
                var attribute = intent.Component?.GetCustomAttribute<ActivityAttribute>();
                if (attribute == null)
                    throw new InvalidOperationException("Unable to find explicit activity class " + intent.Component + "; have you declared this activity in your AndroidManifest.xml?");
                // The theme is only looked up, so a missing one throws NotFoundException; unlike
                // on Android, it is never applied to the activity.
                Resources.Resolve(attribute.Theme);
                var activity = (Activity)Activator.CreateInstance(intent.Component, true);
                activity.Intent = intent;
                activity.Title = Resources.Resolve(attribute.Label ?? PackageManager.Label) ?? PackageManager.PackageName;
                activity.Caller = caller;
                activity.CallerFragment = fragment;
                activity.RequestCode = requestCode;
                Activity below = Top;
                below?.PerformPause();
                Activities.Add(activity);
                activity.PerformCreate();
                below?.PerformStop();
            });
        }

        /// <summary>Takes the activity off the stack; its result goes to the one that asked, which gets it on resuming.</summary>
        internal static void Finish(Activity activity)
        {
            Post(() =>
            {
                if (!Activities.Contains(activity))
                    return;
                bool top = activity == Top;
                activity.PerformPause();
                Activities.Remove(activity);
                // The result always carries null data here; on Android, onActivityResult gets the
                // Intent that was passed to setResult.
                if (activity.RequestCode >= 0)
                    activity.Caller?.AddResult(activity.CallerFragment, activity.RequestCode, activity.ResultCode, null);
                if (top)
                {
                    Top?.PerformStart();
                    Top?.PerformResume();
                }
                activity.PerformDestroy();
            });
        }

        /// <summary>The camera's scanner screen comes over the top activity, which pauses and stops.</summary>
        public static void ShowScanner(View overlay, Action<string> onScanned, Action onCancelled)
        {
            Post(() =>
            {
                Top?.PerformPause();
                Top?.PerformStop();
                scanner = overlay;
                scanned = onScanned;
                scanCancelled = onCancelled;
                scanning = true;
            });
        }

        /// <summary>The scanner screen goes and the top activity comes back.</summary>
        public static void CloseScanner()
        {
            Post(() =>
            {
                if (!scanning)
                    return;
                scanning = false;
                Top?.PerformStart();
                Top?.PerformResume();
            });
        }

        /// <summary>
        /// One action of the device user: tap ID, type ID TEXT, ime ID, key ID del|enter, link ID,
        /// item N, menu ID, dialog positive|negative, page N, scan TEXT, back, lock on|off|change,
        /// later MINUTES (the device clock moves on), wait SECONDS.
        /// A wrong command throws ArgumentException; a crash of the app InvalidOperationException.
        /// </summary>
        public static void Act(string command)
        {
            string[] words = command.Trim().Split(' ', 2);
            string verb = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
            string[] args = rest.Split(' ', 2);
            if (verb == "wait")
            {
                Thread.Sleep(TimeSpan.FromSeconds(Amount(rest)));
                Idle();
                return;
            }
            if (verb == "later")
            {
                Later(TimeSpan.FromMinutes(Amount(rest)));
                return;
            }
            if (verb == "lock")
            {
                // The user goes to the phone's settings and comes back: the app stops and resumes.
                if (rest != "on" && rest != "off" && rest != "change")
                    throw new ArgumentException("lock on|off|change");
                Stop();
                if (rest == "change")
                    ChangeLockScreen();
                else
                    LockScreen = rest == "on";
                Run(() =>
                {
                    Top?.PerformStart();
                    Top?.PerformResume();
                });
                return;
            }
            Run(() =>
            {
                switch (verb)
                {
                    case "tap":
                        Interact(Find(rest)).Tap();
                        break;
                    case "type":
                        Interact(Find<EditText>(args[0])).Tap();
                        foreach (char c in args.Length > 1 ? args[1] : "")
                            (Focus as EditText)?.Type(c.ToString());
                        break;
                    case "ime":
                        Find<TextView>(rest).OnEditorAction(ImeAction.Done);
                        break;
                    case "key":
                        IInputConnection connection = Interact(Find<EditText>(args[0])).OnCreateInputConnection(new EditorInfo());
                        if (args.Length > 1 && args[1] == "del")
                            connection.DeleteSurroundingText(1, 0);
                        else if (args.Length > 1 && args[1] == "enter")
                            foreach (KeyEventActions action in new[] { KeyEventActions.Down, KeyEventActions.Up })
                                connection.SendKeyEvent(new KeyEvent(action, Keycode.Enter));
                        else
                            throw new UsageException("key ID del|enter");
                        break;
                    case "link":
                        var text = Interact(Find<TextView>(rest));
                        var link = (text.TextFormatted as Android.Text.SpannableString)?.Spans.OfType<Android.Text.Style.ClickableSpan>().FirstOrDefault();
                        if (link == null || !(text.MovementMethod is Android.Text.Method.LinkMovementMethod))
                            throw new UsageException(rest + " has no link to tap");
                        link.OnClick(text);
                        break;
                    case "item":
                        Interact(Shown(Window()).OfType<ListView>().FirstOrDefault() ?? throw new UsageException("no list on screen")).TapRow(Number(rest));
                        break;
                    case "menu":
                        IMenuItem item = Menu(Top).FirstOrDefault(i => Resources.IdName(i.ItemId) == rest || i.ItemId == Android.Resource.Id.Home && rest == "home");
                        if (Window().FirstOrDefault() != Top?.Content || item == null)
                            throw new UsageException("no menu item " + rest);
                        Touch();
                        Top.OnOptionsItemSelected(item);
                        break;
                    case "dialog":
                        Dialog dialog = Dialogs.LastOrDefault(d => d.Showing && d.Context == Top);
                        Button button = (dialog as AlertDialog)?.GetButton(rest == "positive" ? (int)DialogButtonType.Positive : rest == "negative" ? (int)DialogButtonType.Negative : 0);
                        (button ?? throw new UsageException("no " + rest + " button on screen")).Tap();
                        break;
                    case "page":
                        Interact(Shown(Window()).OfType<ViewPager>().FirstOrDefault() ?? throw new UsageException("no pager on screen")).SetCurrentItem(Number(rest), true);
                        break;
                    case "scan":
                        if (!scanning)
                            throw new UsageException("the scanner is not open");
                        scanned(rest);
                        break;
                    case "back":
                        Back();
                        break;
                    default:
                        throw new UsageException("unknown command " + verb);
                }
            });
        }

        static void Back()
        {
            Dialog dialog = Dialogs.LastOrDefault(d => d.Showing && d.Context == Top);
            if (scanning)
                scanCancelled();
            else if (dialog != null)
            {
                if (dialog.Cancelable)
                    dialog.Cancel();
            }
            else if (Top != null)
            {
                Touch();
                Top.OnBackPressed();
            }
        }

        /// <summary>A touch on the activity's own window counts as user interaction (not one on a dialog or the scanner).</summary>
        static T Interact<T>(T view) where T : View
        {
            if (Window().FirstOrDefault() == Top.Content)
                Touch();
            return view;
        }

        /// <summary>
        /// The finger goes down: the activity hears of the user's interaction, and what that starts (another
        /// activity, a dialog) comes up before the finger lifts. A window that has lost the focus by then gets
        /// no click or key (Android's View.onWindowFocusChanged drops the press).
        /// </summary>
        static void Touch()
        {
            Activity touched = Top;
            touched.OnUserInteraction();
            while (true)
            {
                Action action;
                lock (gate)
                {
                    if (queue.Count == 0)
                        break;
                    action = queue.Dequeue();
                }
                action();
            }
            if (Top != touched || Window().FirstOrDefault() != touched.Content)
                throw new TouchCancelled();
        }

        static double Amount(string s)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double n) && n >= 0 ? n : throw new ArgumentException("not a number: " + s);
        }

        static int Number(string s)
        {
            return int.TryParse(s, out int n) ? n : throw new UsageException("not a number: " + s);
        }

        /// <summary>The views that take the user's touches: the scanner, else the top dialog, else the top activity.</summary>
        static IEnumerable<View> Window()
        {
            if (scanning)
                return scanner == null ? new View[0] : new[] { scanner };
            if (Top == null)
                throw new UsageException("no app on screen");
            Dialog dialog = Dialogs.LastOrDefault(d => d.Showing && d.Context == Top);
            return dialog != null ? dialog.Views : new View[] { Top.Content };
        }

        static View Find(string name)
        {
            return Find<View>(name);
        }

        static T Find<T>(string name) where T : View
        {
            int id = Resources.Identifier("id/" + name);
            return Shown(Window()).OfType<T>().FirstOrDefault(v => v.Id == id && id != 0) ?? throw new UsageException("no " + typeof(T).Name + " " + name + " on screen");
        }

        /// <summary>The views on screen, parents first.</summary>
        static IEnumerable<View> Shown(IEnumerable<View> roots)
        {
            foreach (View view in roots.Where(v => v.Visibility == ViewStates.Visible))
            {
                yield return view;
                if (view is ViewGroup group)
                    foreach (View child in Shown(group.Children.Where(group.Shows)))
                        yield return child;
            }
        }

        static IEnumerable<IMenuItem> Menu(Activity activity)
        {
            if (activity is AppCompatActivity compat && compat.SupportActionBar.HomeAsUp)
                yield return new Android.Views.MenuItem(Android.Resource.Id.Home, 0, null);
            foreach (IMenuItem item in activity?.OptionsMenu?.Items ?? new List<Android.Views.MenuItem>())
                yield return item;
        }

        /// <summary>
        /// The screen as text: the activity stack, the top activity's class and title, each view on screen
        /// with an id or text as `Class id: "text"` (list rows below their list), the menu, then any
        /// dialog (title, message, its views and buttons), HUD, toasts (shown once) and the scanner.
        /// </summary>
        public static string Screen()
        {
            var s = new StringBuilder();
            Run(() =>
            {
                if (Top == null)
                    s.AppendLine("(no app on screen)");
                else
                {
                    s.AppendLine("Activities: " + string.Join(" > ", Activities.Select(a => a.GetType().Name)));
                    s.AppendLine(Top.GetType().Name + ": " + Quote(Top.Title));
                    Print(s, new[] { Top.Content });
                    List<IMenuItem> items = Menu(Top).ToList();
                    if (items.Count > 0)
                        s.AppendLine("  Menu: " + string.Join(", ", items.Select(i => i.ItemId == Android.Resource.Id.Home ? "home"
                            : Resources.IdName(i.ItemId) + " " + Quote(((Android.Views.MenuItem)i).Title))));
                    foreach (Dialog dialog in Dialogs.Where(d => d.Showing && d.Context == Top))
                    {
                        var alert = dialog as AlertDialog;
                        s.AppendLine("Dialog" + (alert?.Title == null ? "" : " " + Quote(alert.Title)) + (alert?.Message == null ? "" : ": " + Quote(alert.Message)));
                        Print(s, dialog.Views);
                        foreach (DialogButtonType kind in new[] { DialogButtonType.Positive, DialogButtonType.Negative })
                            if (alert?.GetButton((int)kind) != null)
                                s.AppendLine("  Button " + kind.ToString().ToLowerInvariant() + ": " + Quote(alert.GetButton((int)kind).Text));
                    }
                }
                if (Hud != null)
                    s.AppendLine("HUD: " + Quote(Hud));
                foreach (string toast in Toasts)
                    s.AppendLine("Toast: " + Quote(toast));
                Toasts.Clear();
                if (scanning)
                {
                    s.AppendLine("Scanner (camera)");
                    Print(s, scanner == null ? new View[0] : new[] { scanner });
                }
            });
            return s.ToString();
        }

        static void Print(StringBuilder s, IEnumerable<View> roots)
        {
            foreach (View view in Shown(roots))
            {
                string name = Resources.IdName(view.Id), text = (view as TextView)?.Text;
                if (name != null || !string.IsNullOrEmpty(text))
                    s.AppendLine("  " + view.GetType().Name + (name == null ? "" : " " + name) + (text == null ? "" : ": " + Quote(text)) + (view.Enabled ? "" : " (disabled)"));
                if (view is ListView list)
                {
                    IReadOnlyList<View> rows = list.Rows();
                    for (int i = 0; i < rows.Count; i++)
                        s.AppendLine("    [" + i + "]" + (list.CheckedItemPosition == i ? "*" : "") + " " + Quote(string.Join(" ", Shown(new[] { rows[i] }).OfType<TextView>().Select(t => t.Text))));
                }
            }
        }

        static string Quote(string text)
        {
            return "\"" + text?.Replace("\n", "\\n") + "\"";
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Device.Post(() => d(state));
            }
        }

        sealed class TouchCancelled : Exception
        {
        }

        sealed class UsageException : Exception
        {
            public UsageException(string message) : base(message)
            {
            }
        }
    }
}
