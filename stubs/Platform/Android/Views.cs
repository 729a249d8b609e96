// Stand-in for Mono.Android's Android.Views: a view tree inflated from the app's layout XML
// (embedded in the app assembly as Resources/layout/NAME.xml), with the events the app uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Emulation;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum MotionEventActions { Down = 0, Up = 1 }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128 }

    [Flags]
    public enum SystemUiFlags { Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, ImmersiveSticky = 4096 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; internal set; }
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View(null);
        /// <summary>
        /// Does nothing, so KeepScreenOn has no effect here.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public string TransitionName { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        /// <summary>
        /// Never null here, where Android gives null until parameters are set or the view is added
        /// to a parent.
        /// </summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-2, -2);
        public ViewGroup Parent { get; internal set; }
        internal Android.Graphics.Color? Background;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = color;
        /// <summary>
        /// Moves no focus and always reports success.
        /// </summary>
        public bool RequestFocus() => true;

        public class LongClickEventArgs : EventArgs { }

        public class FocusChangeEventArgs : EventArgs { }

        public class TouchEventArgs : EventArgs
        {
            public MotionEvent Event { get; internal set; }
        }

        internal virtual void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        internal void PerformLongClick() => LongClick?.Invoke(this, new LongClickEventArgs());
        internal void PerformTouch() => Touch?.Invoke(this, new TouchEventArgs { Event = new MotionEvent { Action = MotionEventActions.Down } });
        internal virtual void EnterText(string text) => throw new InvalidOperationException("this view takes no text");

        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        internal IEnumerable<View> Tree() => new[] { this }.Concat(Children.SelectMany(c => c.Tree()));

        internal View Find(int id) => Tree().FirstOrDefault(v => v.Id == id);

        public T FindViewById<T>(int id) where T : View => Find(id) as T;

        internal bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

        internal virtual string Details() => "";

        internal void Describe(StringBuilder text, int depth)
        {
            if (Visibility == ViewStates.Gone) return;
            text.Append(new string(' ', 2 * depth)).Append(GetType().Name);
            var name = LayoutInflater.IdName(Id);
            if (name != null) text.Append(' ').Append(name);
            if (Visibility == ViewStates.Invisible) text.Append(" (invisible)");
            text.Append(Details()).AppendLine();
            foreach (var child in Children) child.Describe(text, depth + 1);
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        internal override IEnumerable<View> Children => children;

        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view)) view.Parent = null;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        static Dictionary<(string kind, int value), string> names;

        /// <summary>The name of a value of the app's Resource class (kind Id or Layout), read once.</summary>
        static string NameIn(string kind, int value)
        {
            if (Phone.App == null) return null;
            names ??= Phone.App.GetTypes().Where(t => t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields().Where(f => f.IsLiteral).Select(f => (key: (t.Name, (int)f.GetRawConstantValue()), f.Name)))
                .GroupBy(p => p.key).ToDictionary(g => g.Key, g => g.First().Name);
            return names.TryGetValue((kind, value), out var name) ? name : null;
        }

        internal static string IdName(int id) => id == 0 ? null : NameIn("Id", id);

        internal static int IdValue(string name) => (int)(Phone.App.GetTypes()
            .First(t => t.Name == "Id" && t.DeclaringType?.Name == "Resource")
            .GetField(name)?.GetRawConstantValue() ?? 0);

        internal Context Owner;

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Inflate(Owner ?? root?.Context, resource);
            if (attachToRoot) root.AddView(view);
            return view;
        }

        internal static View Inflate(Context context, int layoutId)
        {
            var name = NameIn("Layout", layoutId) ?? throw new InvalidOperationException("no layout " + layoutId);
            using var stream = Phone.App.GetManifestResourceStream("Resources/layout/" + name + ".xml")
                ?? throw new InvalidOperationException("layout " + name + ".xml is missing");
            return Build(context, XElement.Load(stream));
        }

        static View Build(Context context, XElement element)
        {
            // Tags are matched by the simple class name of this assembly's views, and a tag with
            // no match throws, where Android inflates any view class and handles tags such as
            // include and merge.
            var type = typeof(View).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type, context);
            string Attribute(string name) => (string)element.Attribute(XName.Get(name, AndroidNs));
            var id = Attribute("id");
            if (id != null) view.Id = IdValue(id.Substring(id.IndexOf('/') + 1));
            if (view is Android.Widget.TextView textView)
            {
                textView.text = Attribute("text") ?? "";
                textView.Hint = Attribute("hint");
            }
            // Only id, text, hint and visibility are read, and all other attributes, sizes
            // included, are ignored.
            view.Visibility = Attribute("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            if (view is ViewGroup group)
                foreach (var child in element.Elements()) group.AddView(Build(context, child));
            return view;
        }
    }
}
