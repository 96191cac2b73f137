// Stand-in for the Android system around the app: resources, layout inflation, the activity stack on one main
// thread, toasts, dialogs, menus and the mail app. Tests and the console device drive the app through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class Host
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        static Assembly app;
        static readonly Dictionary<(string, int), string> names = new Dictionary<(string, int), string>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly Dictionary<string, string> Strings = new Dictionary<string, string>();
        static readonly List<Activity> stack = new List<Activity>();
        static Loop loop;

        internal static Context ApplicationContext;
        internal static Menu OpenMenu;
        public static Dialog Dialog { get; internal set; }
        public static List<string> Toasts { get; } = new List<string>();
        public static (string To, string Subject, string Body)? Mail { get; set; }
        public static Activity Current => stack.LastOrDefault();

        /// <summary>Starts the app with the given activity on this thread, which becomes its main thread;
        /// unless told not to wait, it returns once the main thread is idle.</summary>
        public static void Launch(Type activity, bool wait = true)
        {
            if (app == null) LoadResources(activity.Assembly);
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            loop = new Loop();
            SynchronizationContext.SetSynchronizationContext(loop);
            stack.Clear(); Toasts.Clear(); Dialog = null; OpenMenu = null; Mail = null;
            ApplicationContext = new Application();
            StartActivity(new Intent(ApplicationContext, activity));
            Pump(wait ? null : () => Current != null);
        }

        static void LoadResources(Assembly assembly)
        {
            app = assembly;
            foreach (var kind in app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null).GetNestedTypes())
                foreach (var f in kind.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    names[(kind.Name, (int)f.GetValue(null))] = f.Name;
                    if (kind.Name == "Id") ids[f.Name] = (int)f.GetValue(null);
                }
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "values"), "*.xml"))
                foreach (var e in XElement.Load(file).Elements().Where(e => e.Name == "string" || e.Name == "color"))
                    Strings[e.Attribute("name").Value] = Regex.Replace(e.Value.Trim('"'), @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
        }

        /// <summary>The id of a name, or of a reference such as @+id/name.</summary>
        public static int IdOf(string name) { return ids[name.Substring(name.IndexOf('/') + 1)]; }
        internal static string NameOf(string kind, int id) { return names[(kind, id)]; }
        internal static string Value(string raw) { return raw != null && raw.StartsWith("@string/") ? Strings[raw.Substring(8)] : raw; }
        internal static XElement Load(string kind, int id) { return XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", kind.ToLowerInvariant(), NameOf(kind, id) + ".xml")); }

        internal static View Inflate(Context context, int layout) { return Build(context, Load("Layout", layout)); }
        static View Build(Context context, XElement e)
        {
            string tag = e.Name.LocalName;
            var own = typeof(View).Assembly.GetTypes();
            var type = !tag.Contains('.') ? own.First(t => (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views") && t.Name == tag)
                : own.FirstOrDefault(t => string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase)) ?? app.GetType(tag, true);
            var view = (View)Activator.CreateInstance(type, context, new Attributes(e));
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Build(context, child));
            return view;
        }

        class Attributes : Android.Util.IAttributeSet
        {
            readonly XElement element;
            public Attributes(XElement element) { this.element = element; }
            public string GetAttributeValue(string namespaceURI, string name) { return element.Attribute(XName.Get(name, namespaceURI))?.Value; }
        }

        internal static void StartActivity(Intent intent)
        {
            // Any intent without a component is treated as a mailto link and recorded in Mail,
            // instead of being handed to another app as Android does. A link without ?subject= and
            // &body= gives empty fields.
            if (intent.Component == null)
            {
                // No activity of the app handles it: the mail app receives the mailto: link.
                var m = Regex.Match(intent.Data.ToString(), @"^mailto:([^?]*)\?subject=([^&]*)&body=(.*)$", RegexOptions.Singleline);
                Mail = (Uri.UnescapeDataString(m.Groups[1].Value), Uri.UnescapeDataString(m.Groups[2].Value), Uri.UnescapeDataString(m.Groups[3].Value));
                return;
            }
            loop.Post(_ =>
            {
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                stack.Add(activity);
                // The activity below receives no OnPause or OnStop here, unlike on Android.
                activity.Create();
                activity.Resume();
            }, null);
        }

        internal static void Finish(Activity activity)
        {
            loop.Post(_ =>
            {
                bool top = activity == Current;
                // Only finishing the top activity resumes the next one. No OnPause or OnDestroy is
                // called on the finished activity, unlike on Android.
                if (stack.Remove(activity) && top && Current != null) Current.Resume();
            }, null);
        }

        /// <summary>
        /// Empties the whole stack at once and calls no activity callbacks.
        /// </summary>
        internal static void FinishAll() { loop.Post(_ => stack.Clear(), null); }

        internal static void OpenContextMenu(Activity activity, View row)
        {
            if (!(row.Parent is ListView list) || !activity.contextMenuViews.Contains(list)) return;
            int position = list.rows.FindIndex(r => r.view == row);
            var info = new AdapterView.AdapterContextMenuInfo(row, position, list.rows[position].id);
            var menu = new Menu { Info = info };
            activity.OnCreateContextMenu(menu, list, info);
            if (menu.Items.Count > 0) OpenMenu = menu;
        }

        /// <summary>Runs the main thread's work until the condition holds (or, without one, until it is idle).</summary>
        public static bool Pump(Func<bool> until = null, int seconds = 20) { return loop.Pump(until, DateTime.UtcNow.AddSeconds(seconds)); }

        static T Find<T>(int id) where T : View
        {
            var view = Current?.FindViewById<T>(id) ?? throw new InvalidOperationException("no view " + NameOf("Id", id) + " on the screen");
            for (View v = view; v != null; v = v.Parent)
                if (Hidden(v)) throw new InvalidOperationException(NameOf("Id", id) + " is not shown");
            return view;
        }

        /// <summary>Not drawn: not visible itself, or a drawer that is closed (its parents aside).</summary>
        static bool Hidden(View v) { return v.Visibility != ViewStates.Visible || (v.Parent is DrawerLayout d && d.IsDrawer(v) && !d.IsDrawerOpen(v)); }

        static void Act(Action action) { loop.Post(_ => action(), null); Pump(); }

        public static void Tap(int id)
        {
            Act(() =>
            {
                var view = Find<View>(id);
                if (view is CompoundButton button) button.Checked = button is RadioButton || !button.Checked;
                for (View v = view; v != null && !v.PerformClick(); v = v.Parent) { }
            });
        }
        public static void TypeText(int id, string text) { Act(() => Find<EditText>(id).Text = text); }
        public static void Done(int id) { Act(() => Find<TextView>(id).OnEditorAction(Android.Views.InputMethods.ImeAction.Done)); }
        public static void Pick(int id, int position)
        {
            Act(() =>
            {
                var spinner = Find<Spinner>(id);
                spinner.OnTouchEvent(new MotionEvent(MotionEventActions.Up));
                spinner.SetSelection(position);
            });
        }
        public static void Row(int id, int position) { Act(() => { var list = Find<ListView>(id); list.OnItemClick(list.rows[position].view, position, list.rows[position].id); }); }
        public static void Hold(int id, int position) { Act(() => OpenContextMenu(Current, Find<ListView>(id).rows[position].view)); }
        public static void Menu(int id)
        {
            Act(() =>
            {
                var menu = new Menu();
                Current.OnCreateOptionsMenu(menu);
                Current.OnOptionsItemSelected(menu.Items.First(i => i.ItemId == id));
            });
        }
        public static void Nav() { Act(() => ((Android.Support.V7.App.AppCompatActivity)Current).SupportActionBar.toolbar.ClickNavigation()); }
        public static void Back() { Act(() => { if (Dialog == null && OpenMenu == null) Current.OnBackPressed(); Dialog = null; OpenMenu = null; }); }

        /// <summary>Picks an item of the open context menu or a button of the open dialog by its title.</summary>
        public static void Choose(string title)
        {
            Act(() =>
            {
                if (OpenMenu != null)
                {
                    var item = OpenMenu.Items.First(i => i.Title == title);
                    OpenMenu = null;
                    Current.OnContextItemSelected(item);
                    return;
                }
                var dialog = (Android.Support.V7.App.AlertDialog)Dialog;
                var button = dialog.Buttons.First(b => b.text == title);
                Dialog = null;
                button.handler?.Invoke(dialog, new DialogClickEventArgs(button.which));
            });
        }

        /// <summary>The screen as text: title, the shown views that have an id, list rows, toasts, dialog, menu, mail.</summary>
        public static string Describe()
        {
            var s = new StringBuilder();
            if (Current == null) s.AppendLine("(the app is closed)");
            else
            {
                s.AppendLine("== " + Current.Title + " ==");
                Describe(Current.content, s);
            }
            foreach (var toast in Toasts) s.AppendLine("toast: " + toast);
            if (Dialog is Android.Support.V7.App.AlertDialog d)
                s.AppendLine("dialog: " + d.Title + ": " + d.Message + " " + string.Join(" ", d.Buttons.Select(b => "[" + b.text + "]")));
            if (OpenMenu != null) s.AppendLine("menu: " + string.Join(" | ", OpenMenu.Items.Select(i => i.Title)));
            if (Mail is var (to, subject, body)) s.AppendLine("mail to " + to + ", subject: " + subject + "\n" + body);
            return s.ToString();
        }

        static void Describe(View v, StringBuilder s)
        {
            if (Hidden(v)) return;
            string name = v.Id == -1 ? null : NameOf("Id", v.Id);
            if (name != null)
            {
                if (v is CompoundButton c) s.AppendLine(name + ": [" + (c.Checked ? "x" : " ") + "] " + c.Text);
                else if (v is TextView t) s.AppendLine(name + ": " + (t.Text == "" && t.Hint != null ? "(" + t.Hint + ")" : t.Text));
                else if (v is Spinner sp) s.AppendLine(name + ": < " + sp.ItemText(sp.SelectedItemPosition) + " > " + string.Join(" | ", Enumerable.Range(0, sp.Adapter?.Count ?? 0).Select(i => i + ") " + sp.ItemText(i))));
                else if (v is ProgressBar) s.AppendLine(name + ": (working)");
                else if (v is ListView || v.click != null) s.AppendLine(name + ":");
            }
            else if (v is TextView t && t.Text != "") s.AppendLine(t.Text);
            if (v is ListView list)
                for (int i = 0; i < list.rows.Count; i++)
                    if (list.rows[i].id == -1) Describe(list.rows[i].view, s);
                    else s.AppendLine("  " + i + ") " + string.Join(" | ", Texts(list.rows[i].view)));
            else if (!(v is Spinner))
                foreach (var child in v.Children) Describe(child, s);
        }

        static IEnumerable<string> Texts(View v)
        {
            if (v.Visibility != ViewStates.Visible) return Enumerable.Empty<string>();
            if (v is TextView t) return t.Text == "" ? Enumerable.Empty<string>() : new[] { t.Text };
            return v.Children.SelectMany(Texts);
        }

        /// <summary>The main thread: posted work runs in order; async void methods count as pending work.</summary>
        sealed class Loop : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            int pending;

            public override void Post(SendOrPostCallback d, object state) { lock (queue) { queue.Enqueue((d, state)); Monitor.PulseAll(queue); } }
            public override void Send(SendOrPostCallback d, object state) { d(state); }
            public override void OperationStarted() { lock (queue) pending++; }
            public override void OperationCompleted() { lock (queue) { pending--; Monitor.PulseAll(queue); } }

            /// <summary>
            /// Unlike Android's main looper, which always runs, this loop runs only while a caller
            /// pumps it. It returns false if the deadline passes before the work is done or the
            /// condition holds.
            /// </summary>
            public bool Pump(Func<bool> until, DateTime end)
            {
                while (true)
                {
                    if (until != null && until()) return true;
                    (SendOrPostCallback d, object state) next;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            if (pending == 0 && until == null) return true;
                            var left = end - DateTime.UtcNow;
                            if (left <= TimeSpan.Zero || !Monitor.Wait(queue, left)) return false;
                            continue;
                        }
                        next = queue.Dequeue();
                    }
                    next.d(next.state);
                }
            }
        }
    }
}
