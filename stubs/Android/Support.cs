// Stand-in for the Android support libraries (v4 DrawerLayout and ContextCompat, v7 AppCompat and Toolbar).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id)
        {
            // Resources are not looked up here: the color comes from the host's string table, and
            // a missing entry throws KeyNotFoundException.
            return (int)Convert.ToUInt32(Host.Strings[Host.NameOf("Color", id)].TrimStart('#').PadLeft(8, 'F'), 16);
        }
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> open = new HashSet<View>();
        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<DrawerStateChangedEventArgs> DrawerStateChanged;
        public void AddDrawerListener(IDrawerListener listener) { listeners.Add(listener); }

        internal bool IsDrawer(View v) { return (GravityOf(v) & 7) != 0; }
        static int GravityOf(View v)
        {
            var gravity = v.Attr("layout_gravity") ?? "";
            return gravity.Contains("start") || gravity.Contains("left") ? 3 : gravity.Contains("end") || gravity.Contains("right") ? 5 : 0;
        }
        internal View FindDrawer(int gravity) { return children.FirstOrDefault(c => GravityOf(c) == (gravity & 7)); }

        public bool IsDrawerOpen(View drawer) { return open.Contains(drawer); }
        public bool IsDrawerOpen(int drawerGravity) { return open.Contains(FindDrawer(drawerGravity)); }
        public void OpenDrawer(View drawer) { Set(drawer, true); }
        public void CloseDrawer(View drawer) { Set(drawer, false); }
        public void CloseDrawers() { foreach (var d in open.ToList()) Set(d, false); }

        void Set(View drawer, bool isOpen)
        {
            // A null drawer is ignored, and any view is accepted as a drawer. Android's
            // DrawerLayout throws for a view that is not a sliding drawer.
            if (drawer == null || open.Contains(drawer) == isOpen) return;
            if (isOpen) open.Add(drawer); else open.Remove(drawer);
            // as on a device, the listeners hear of it once the drawer has moved, after the current callback
            System.Threading.SynchronizationContext.Current.Post(_ =>
            {
                // This stub raises DrawerStateChanged once, always with state 0. Android's
                // DrawerLayout also reports dragging and settling states while the drawer moves.
                DrawerStateChanged?.Invoke(this, new DrawerStateChangedEventArgs(0));
                foreach (var l in listeners)
                    if (isOpen) l.OnDrawerOpened(drawer); else l.OnDrawerClosed(drawer);
            }, null);
        }

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }

        public class DrawerStateChangedEventArgs : EventArgs
        {
            public DrawerStateChangedEventArgs(int newState) { NewState = newState; }
            public int NewState { get; }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        internal readonly View navigationView;
        internal Android.Support.V7.App.ActionBarDrawerToggle toggle;
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { navigationView = new View(context); }
        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        internal void ClickNavigation()
        {
            if (NavigationClick != null) NavigationClick(this, new NavigationClickEventArgs(navigationView));
            else toggle?.Toggle();
        }

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view) { View = view; }
            public View View { get; }
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { SupportActionBar = new ActionBar(toolbar); }
        internal override string Title => SupportActionBar?.Title ?? base.Title;
    }

    public class ActionBar
    {
        internal readonly Android.Support.V7.Widget.Toolbar toolbar;
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar) { this.toolbar = toolbar; }
        public string Title { get; set; }
        /// <summary>
        /// These two calls do nothing in this stub, unlike AppCompat, where they set whether the
        /// home button shows and can be pressed.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetHomeButtonEnabled(bool enabled) { }
    }

    public class ActionBarDrawerToggle : Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout drawerLayout;
        readonly Android.Support.V7.Widget.Toolbar toolbar;
        readonly string openText, closeText;

        public ActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
            this.toolbar = toolbar;
            toolbar.toggle = this;
            openText = activity.GetString(openDrawerContentDescRes);
            closeText = activity.GetString(closeDrawerContentDescRes);
        }

        /// <summary>
        /// Only the navigation view's content description changes here. AppCompat's SyncState also
        /// redraws the drawer indicator icon.
        /// </summary>
        public void SyncState() { toolbar.navigationView.ContentDescription = drawerLayout.IsDrawerOpen((int)GravityFlags.Start) ? closeText : openText; }
        internal void Toggle()
        {
            var drawer = drawerLayout.FindDrawer((int)GravityFlags.Start);
            if (drawerLayout.IsDrawerOpen(drawer)) drawerLayout.CloseDrawer(drawer); else drawerLayout.OpenDrawer(drawer);
        }
        public virtual void OnDrawerOpened(View drawerView) { SyncState(); }
        public virtual void OnDrawerClosed(View drawerView) { SyncState(); }
    }

    public class AlertDialog : Dialog
    {
        internal string Title, Message;
        internal readonly List<(string text, EventHandler<DialogClickEventArgs> handler, int which)> Buttons = new List<(string, EventHandler<DialogClickEventArgs>, int)>();
        AlertDialog(Context context) : base(context) { }

        public class Builder
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler, -1)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.Buttons.Add((text, handler, -2)); return this; }
            /// <summary>
            /// Create returns the same dialog object on every call here, while AppCompat's builder
            /// makes a new dialog each time.
            /// </summary>
            public AlertDialog Create() { return dialog; }
        }
    }
}
