// Stand-in for Mono.Android's Android.Widget: the widgets the app uses, with the events its screens rely on.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { text = Attr("text") ?? ""; Hint = Attr("hint"); }
        public string Hint { get; set; }
        public string Text
        {
            get { return text; }
            set { text = value ?? ""; TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text)); }
        }
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
        internal void OnEditorAction(ImeAction action) { EditorAction?.Invoke(this, new EditorActionEventArgs(action)); }
        /// <summary>
        /// Text color is dropped in this stub.
        /// </summary>
        public void SetTextColor(Android.Graphics.Color color) { }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
            public ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { isChecked = Attr("checked") == "true"; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                if (value && this is RadioButton && Parent is RadioGroup group) group.Check((RadioButton)this);
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : ViewGroup
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        internal void Check(RadioButton button)
        {
            foreach (var other in children.OfType<RadioButton>().Where(b => b != button)) other.Checked = false;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly IList<T> objects;
        /// <summary>
        /// The text view resource id is ignored. GetView below builds a plain TextView for every
        /// row, where Android's ArrayAdapter inflates the given layout and may reuse convertView.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) { this.context = context; this.objects = objects; }
        public override int Count => objects.Count;
        public override T this[int position] => objects[position];
        public override long GetItemId(int position) { return position; }
        public override View GetView(int position, View convertView, ViewGroup parent) { return new TextView(context) { Text = objects[position]?.ToString() }; }
        /// <summary>
        /// This call does nothing here. Android uses this resource for the rows of the opened
        /// drop-down.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        internal void OnItemClick(View view, int position, long id) { ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id)); }
        /// <summary>
        /// The selected view is always null here, while Android passes the view of the selected
        /// row.
        /// </summary>
        internal void OnItemSelected(int position, long id) { ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, id)); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }

        public class AdapterContextMenuInfo : IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id) { TargetView = targetView; Position = position; Id = id; }
            public View TargetView { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        readonly List<View> headers = new List<View>(), footers = new List<View>();
        internal readonly List<(View view, long id)> rows = new List<(View, long)>();
        BaseAdapter adapter;
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public BaseAdapter Adapter { get { return adapter; } set { adapter = value; Layout(); } }
        public void AddHeaderView(View v) { headers.Add(v); v.Parent = this; Layout(); }
        public void AddFooterView(View v) { footers.Add(v); v.Parent = this; Layout(); }
        internal override IEnumerable<View> Children => rows.Select(r => r.view);

        /// <summary>Builds the rows as a screen shows them: headers, the adapter's items, footers.</summary>
        internal void Layout()
        {
            rows.Clear();
            rows.AddRange(headers.Select(h => (h, -1L)));
            for (int i = 0; adapter != null && i < adapter.Count; i++)
            {
                var view = adapter.GetView(i, null, this);
                view.Parent = this;
                rows.Add((view, adapter.GetItemId(i)));
            }
            rows.AddRange(footers.Select(f => (f, -1L)));
        }
    }

    public class Spinner : AdapterView
    {
        BaseAdapter adapter;
        public Spinner(Context context) : base(context, null) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Setting an adapter selects position 0, or -1 when the adapter is empty, without raising
        /// ItemSelected. Android's Spinner reports that first selection once it is laid out.
        /// </summary>
        public BaseAdapter Adapter { get { return adapter; } set { adapter = value; SelectedItemPosition = value != null && value.Count > 0 ? 0 : -1; } }
        public int SelectedItemPosition { get; private set; } = -1;
        public void SetSelection(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count || position == SelectedItemPosition) return;
            SelectedItemPosition = position;
            OnItemSelected(position, adapter.GetItemId(position));
        }
        internal string ItemText(int position) => position < 0 ? "" : (adapter.GetView(position, null, this) as TextView)?.Text;
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        string text = "";
        /// <summary>
        /// The duration is ignored.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast { text = text }; }
        /// <summary>
        /// Nothing is drawn. The text is added to the host's Toasts list instead of appearing
        /// briefly on screen.
        /// </summary>
        public void Show() { Host.Toasts.Add(text); }
    }
}
