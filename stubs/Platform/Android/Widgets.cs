// Stand-in for Mono.Android's Android.Widget, Android.Webkit and Android.Text: the widgets the
// app's layouts hold, adapters whose rows are made once when set, and toasts printed when shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Emulation;
using Android.Graphics;
using Android.Views;

namespace Android.Text
{
    public enum InputTypes { ClassText = 1, ClassNumber = 2 }

    public class TextChangedEventArgs : EventArgs { }
}

namespace Android.Widget
{
    public class TextView : View
    {
        internal string text = "";
        public TextView(Context context) : base(context) { }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => text;
            set { text = value ?? ""; TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs()); }
        }
        public string Hint { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        internal Color? TextColor;

        public void SetTextColor(Color color) => TextColor = color;

        internal override void EnterText(string value) => Text = value;

        internal override string Details() => " \"" + text + "\"" + (string.IsNullOrEmpty(Hint) ? "" : " hint=\"" + Hint + "\"")
            + (TextColor == null ? "" : " color=" + TextColor) + (Background == null ? "" : " background=" + Background);
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class RadioButton : Button
    {
        public RadioButton(Context context) : base(context) { }
        public bool Checked { get; set; }

        internal override void PerformClick()
        {
            Checked = true;
            base.PerformClick();
        }

        internal override string Details() => base.Details() + (Checked ? " (checked)" : "");
    }

    public class ImageView : View
    {
        internal string Image;
        public ImageView(Context context) : base(context) { }
        public void SetImageResource(int resId) => Image = "drawable " + resId;
        /// <summary>
        /// Only the byte count is kept and nothing is drawn.
        /// </summary>
        public void SetImageBitmap(Bitmap bitmap) => Image = bitmap == null ? null : "bitmap " + bitmap.Bytes.Length + " bytes";
        internal override string Details() => Image == null ? "" : " [" + Image + "]";
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class ProgressBar : View { public ProgressBar(Context context) : base(context) { } }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }

    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;
        /// <summary>
        /// The duration is ignored, and Show prints at once.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Phone.Print("toast", text);
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool IsEnabled(int position) => true;
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly T[] items;
        /// <summary>
        /// The resource id is ignored, so rows are always plain TextViews.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) { this.context = context; items = objects; }
        public override int Count => items.Length;
        public override Java.Lang.Object GetItem(int position) => items[position]?.ToString();
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { text = items[position]?.ToString() ?? "" };
    }

    public class AdapterView : ViewGroup
    {
        BaseAdapter adapter;
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public int Position { get; internal set; }
            public View View { get; internal set; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public int Position { get; internal set; }
            public View View { get; internal set; }
        }

        public class NothingSelectedEventArgs : EventArgs { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public int SelectedItemPosition { get; private set; } = -1;
        public int Count => adapter?.Count ?? 0;

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                foreach (var row in children.ToList()) RemoveView(row);
                // Rows are built once, here, so later changes to the adapter's data never show,
                // where Android asks the adapter for rows as it lays them out.
                for (int i = 0; i < Count; i++) AddView(adapter.GetView(i, null, this));
                // Setting an adapter fires no ItemSelected, where Android's Spinner reports its
                // first selection after layout. A ListView also reports 0 here.
                SelectedItemPosition = Count > 0 ? 0 : -1;
            }
        }

        public Java.Lang.Object GetItemAtPosition(int position) => adapter.GetItem(position);

        internal void Choose(int position)
        {
            if (position < 0 || position >= Count) throw new ArgumentOutOfRangeException(nameof(position), "no row " + position);
            if (this is Spinner)
            {
                SelectedItemPosition = position;
                // Fires even when the row was already selected, where Android's Spinner fires only
                // on a change.
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs { Position = position, View = children[position] });
            }
            else ItemClick?.Invoke(this, new ItemClickEventArgs { Position = position, View = children[position] });
        }

        internal override IEnumerable<View> Children => this is Spinner ? Enumerable.Empty<View>() : children;

        internal override string Details() => this is Spinner && SelectedItemPosition >= 0
            ? " selected=\"" + GetItemAtPosition(SelectedItemPosition) + "\" of [" + string.Join(" | ", Enumerable.Range(0, Count).Select(GetItemAtPosition)) + "]"
            : "";
    }

    public class ListView : AdapterView { public ListView(Context context) : base(context) { } }

    public class Spinner : AdapterView { public Spinner(Context context) : base(context) { } }

    public class DatePicker : View
    {
        public DatePicker(Context context) : base(context) { }
        public DateTime DateTime { get; set; } = DateTime.Today;

        public class DateChangedEventArgs : EventArgs
        {
            public int Year { get; internal set; }
            public int MonthOfYear { get; internal set; }
            public int DayOfMonth { get; internal set; }
        }

        public event EventHandler<DateChangedEventArgs> DateChanged;

        internal override void EnterText(string value)
        {
            DateTime = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            DateChanged?.Invoke(this, new DateChangedEventArgs { Year = DateTime.Year, MonthOfYear = DateTime.Month - 1, DayOfMonth = DateTime.Day });
        }

        internal override string Details() => " " + DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    public class TimePicker : View
    {
        public TimePicker(Context context) : base(context) { }
        public int Hour { get; set; }
        public int Minute { get; set; }

        public class TimeChangedEventArgs : EventArgs
        {
            public int HourOfDay { get; internal set; }
            public int Minute { get; internal set; }
        }

        public event EventHandler<TimeChangedEventArgs> TimeChanged;

        internal override void EnterText(string value)
        {
            var time = TimeSpan.ParseExact(value, "h\\:mm", CultureInfo.InvariantCulture);
            Hour = time.Hours;
            Minute = time.Minutes;
            TimeChanged?.Invoke(this, new TimeChangedEventArgs { HourOfDay = Hour, Minute = Minute });
        }

        internal override string Details() => " " + Hour.ToString("00") + ":" + Minute.ToString("00");
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebView : View
    {
        internal string Html;
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        /// <summary>
        /// Stores the markup only: the mime type and encoding are ignored, nothing is rendered and
        /// no script runs.
        /// </summary>
        public void LoadData(string data, string mimeType, string encoding) => Html = data;
        internal override string Details() => Html == null ? "" : " html=\"" + Html + "\"";
    }
}
