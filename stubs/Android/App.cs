// Stand-in for Mono.Android (Android.App, Android.Content and the small namespaces beside them): only what the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.App;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public bool HardwareAccelerated { get; set; }
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context => Host.ApplicationContext;
    }

    public class Activity : Android.Content.Context
    {
        internal View content;
        internal readonly HashSet<View> contextMenuViews = new HashSet<View>();
        public Android.Content.Intent Intent { get; internal set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater();
        public Window Window { get; } = new Window();
        internal virtual string Title => GetType().GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().FirstOrDefault()?.Label;

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        /// <summary>
        /// Always passes a null bundle and calls only OnCreate and then OnResume. Android passes
        /// saved state when it recreates an activity, and it also runs OnStart.
        /// </summary>
        internal void Create() { OnCreate(null); }
        internal void Resume() { OnResume(); }
        public virtual void OnBackPressed() { Finish(); }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) { return false; }

        public void SetContentView(int layoutResID) { content = Host.Inflate(this, layoutResID); }
        /// <summary>
        /// Empty in this stub, while Android's SetTheme applies the given theme.
        /// </summary>
        public void SetTheme(int resid) { }
        public T FindViewById<T>(int id) where T : View { return content?.FindViewById<T>(id); }
        public void StartActivity(Android.Content.Intent intent) { Host.StartActivity(intent); }
        public void Finish() { Host.Finish(this); }
        public void FinishAffinity() { Host.FinishAll(); }
        public void RegisterForContextMenu(View view) { contextMenuViews.Add(view); }
        public void OpenContextMenu(View view) { Host.OpenContextMenu(this, view); }
    }

    public class Dialog
    {
        public Dialog(Android.Content.Context context) { }
        public void Show() { Host.Dialog = this; }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string InputMethodService = "input_method";
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
        public string GetString(int resId) { return Resources.GetString(resId); }
        /// <summary>
        /// Ignores the name and always returns an InputMethodManager, while Android returns
        /// whichever service the name asks for.
        /// </summary>
        public object GetSystemService(string name) { return new Android.Views.InputMethods.InputMethodManager(); }
    }

    public class Intent
    {
        public const string ActionSendto = "android.intent.action.SENDTO";
        internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        internal Type Component;
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
        /// <summary>
        /// In this stub, and in GetBooleanExtra, an extra stored with another type throws
        /// InvalidCastException, while Android returns the default value.
        /// </summary>
        public int GetIntExtra(string name, int defaultValue) { return extras.TryGetValue(name, out var v) ? (int)v : defaultValue; }
        public bool GetBooleanExtra(string name, bool defaultValue) { return extras.TryGetValue(name, out var v) ? (bool)v : defaultValue; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public string GetString(int id) { return Host.Strings[Host.NameOf("String", id)]; }
    }

    public class AssetManager
    {
        public Stream Open(string fileName) { return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName)); }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Landscape = 0, Portrait = 1 }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute { }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceURI, string name);
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) { Text = text; }
        public string Text { get; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public int ToArgb { get; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public static string Encode(string s) { return System.Uri.EscapeDataString(s); }
        public override string ToString() { return text; }
    }
}

namespace Android.Preferences
{
    /// <summary>Preferences kept in a file in the Personal folder (a key and its value a line), as the app keeps its own files.</summary>
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) { return new Prefs(); }

        class Prefs : Android.Content.ISharedPreferences, Android.Content.ISharedPreferencesEditor
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs");
            readonly Dictionary<string, string> edits = new Dictionary<string, string>();

            static Dictionary<string, string> Load()
            {
                var values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath).Where(l => l.Contains('\t')))
                        values[line.Split('\t')[0]] = line.Substring(line.IndexOf('\t') + 1);
                return values;
            }
            public string GetString(string key, string defValue) { return Load().TryGetValue(key, out var v) ? v : defValue; }
            public float GetFloat(string key, float defValue) { return Load().TryGetValue(key, out var v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defValue; }
            public Android.Content.ISharedPreferencesEditor Edit() { return new Prefs(); }
            public Android.Content.ISharedPreferencesEditor PutString(string key, string value) { edits[key] = value; return this; }
            public Android.Content.ISharedPreferencesEditor PutFloat(string key, float value) { edits[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); return this; }
            public Android.Content.ISharedPreferencesEditor Remove(string key) { edits[key] = null; return this; }
            /// <summary>
            /// Writes the whole file on the calling thread before returning. Android's Apply
            /// updates memory at once and writes to disk in the background.
            /// </summary>
            public void Apply()
            {
                var values = Load();
                foreach (var pair in edits) values[pair.Key] = pair.Value;
                File.WriteAllLines(FilePath, values.Where(p => p.Value != null).Select(p => p.Key + "\t" + p.Value));
            }
        }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}
