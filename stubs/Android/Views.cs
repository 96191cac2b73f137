// Stand-in for Mono.Android's Android.Views: views, menus and inflaters, only what the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Start = 8388611, End = 8388613 }

    public enum MotionEventActions { Up = 1 }

    public class MotionEvent
    {
        internal MotionEvent(MotionEventActions action) { Action = action; }
        public MotionEventActions Action { get; }
    }

    public class View
    {
        internal readonly IAttributeSet attrs;
        internal EventHandler click;
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context)
        {
            this.attrs = attrs;
            var id = Attr("id");
            if (id != null) Id = Host.IdOf(id);
            ContentDescription = Attr("contentDescription");
            Visibility = Attr("visibility") == "gone" ? ViewStates.Gone : Attr("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        }
        internal string Attr(string name) { return Host.Value(attrs?.GetAttributeValue(Host.AndroidNs, name)); }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public string ContentDescription { get; set; }
        public ViewGroup Parent { get; internal set; }
        /// <summary>
        /// WindowToken is always null here, and Window.CurrentFocus below is too. On Android, an
        /// attached view returns its window's token.
        /// </summary>
        public object WindowToken => null;
        public event EventHandler Click { add { click += value; } remove { click -= value; } }
        public bool PerformClick() { click?.Invoke(this, EventArgs.Empty); return click != null; }
        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();
        public T FindViewById<T>(int id) where T : View
        {
            if (Id == id && this is T self) return self;
            return Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }
        public virtual bool OnTouchEvent(MotionEvent e) { return true; }
        /// <summary>
        /// The drawing calls here have empty bodies, so colors, backgrounds and invalidation have
        /// no effect.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public void SetBackgroundResource(int resid) { }
        public void Invalidate() { }
        public void ClearFocus() { }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> children = new List<View>();
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal override IEnumerable<View> Children => children;
        public void AddView(View child) { children.Add(child); child.Parent = this; }
    }

    public class Window
    {
        public View CurrentFocus => null;
    }

    public class LayoutInflater
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }
        /// <summary>
        /// The root is ignored here. Android's Inflate with a non-null root attaches the new view
        /// to it and returns the root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) { return Host.Inflate(context, resource); }
    }

    public class MenuInflater
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in Host.Load("Menu", menuRes).Descendants("item"))
                ((Menu)menu).Add(Host.Value(item.Attribute(System.Xml.Linq.XName.Get("title", Host.AndroidNs))?.Value)).ItemId = Host.IdOf(item.Attribute(System.Xml.Linq.XName.Get("id", Host.AndroidNs)).Value);
        }
    }

    public interface IContextMenuContextMenuInfo { }

    public interface IMenuItem
    {
        int ItemId { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
    }

    public interface IContextMenu : IMenu { }

    internal class MenuItem : IMenuItem
    {
        public string Title;
        public int ItemId { get; set; }
        public IContextMenuContextMenuInfo MenuInfo { get; set; }
        public override string ToString() { return Title; }
    }

    internal class Menu : IContextMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();
        public IContextMenuContextMenuInfo Info;
        IMenuItem IMenu.Add(string title) { return Add(title); }
        public MenuItem Add(string title)
        {
            var item = new MenuItem { Title = title, MenuInfo = Info };
            Items.Add(item);
            return item;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }

    public class InputMethodManager
    {
        /// <summary>
        /// No keyboard exists in this stub, so this call does nothing and always reports success.
        /// </summary>
        public bool HideSoftInputFromWindow(object windowToken, int flags) { return true; }
    }
}
